/*
 * Counts how often each text item occurs in a list and lists the distinct items from most to least
 * frequent. One grouped query feeds three outputs: the value and count pairs, the distinct values
 * (optionally only those whose count equals CountN), and the counts themselves.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
namespace Flexibility.number
{
    public class Remove_Duplicate_Number : GH_Component
    {
        public Remove_Duplicate_Number() : base("Remove Duplicate Number", "Remove Duplicate Number",
              "Flexibility\n" +
              "\f Remove Duplicate Number",
              "Flexibility", "Number")
        {
        }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("list", "list", "list", GH_ParamAccess.list);
            pManager.AddIntegerParameter("CountN", "N", "remove numbers that Duplicat CountN in list", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Explaining", "Exp", "Explaining", GH_ParamAccess.list);
            pManager.AddTextParameter("Unique", "Uni", "Unique", GH_ParamAccess.list);
            pManager.AddNumberParameter("Indices ", "Inx ", "Indices ", GH_ParamAccess.list);

        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            List<string> num = new List<string>();
            int rm = 2;
            da.GetDataList(0, num);
            da.GetData(1, ref rm);
            List<double> L = new List<double>();
            List<string> Remains = new List<string>();
            List<string> lst1 = num.Union(num).ToList();
            List<string> lst2 = lst1.ToList();
            // Groups come out in first-appearance order, and the stable descending sort keeps that
            // order among ties. For example, {a, b, a, c, a, b} gives a:3, b:2, c:1.
            var result = (from a in (
                from d in num
                group d by d into c
                select new
                {
                    c = c,
                    count = c.Count()
                })
                          orderby a.count descending
                          select new
                          {
                              Value = a.c.Key,
                              Count = a.count
                          });
            foreach (var x in result)
            {
                var c = x.Value;
                var count = x.Count;
                // L and Remains stay index-aligned, so L[i] is the count of Remains[i].
                L.Add(count);
                Remains.Add(c);
            }
            List<string> rem = Remains;
            var result2 = result;

            // With CountN 2 the example keeps only {b}, and with 0 every distinct value is kept.
            // IndexOf finds the matching count because Remains holds no duplicates.
            if (rm != 0)
            {
                var list = new List<string>();
                foreach (var item in Remains)
                {
                    if (L[Remains.IndexOf(item)] == rm)
                        list.Add(item);
                }

                rem = list;

            }
            else
            {
                rem = Remains;
            }
            // The anonymous value and count pairs go out as generic items, and the query is
            // enumerated again here.
            da.SetDataList(0, result2);
            da.SetDataList(1, rem);


            var L2 = L;
            // The Indices output gets the counts of all distinct values, whatever CountN is.
            da.SetDataList(2, L2);
        }

        protected override Bitmap Icon => Properties.Resources.remove_dup_numbers;
        public override Guid ComponentGuid => new Guid("{4ACA407C-E4B4-45E4-9307-3F06EBF74AB2}");

    }
}
