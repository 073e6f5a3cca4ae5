/*
 * Counts how often each text value occurs in a list and reports the values ordered by that count.
 * It can optionally keep only the values that occur exactly CountN times. Values are compared as
 * strings, so "1" and "1.0" count as different. Example: a,b,a,c,a,b gives Unique a,b,c with
 * counts 3,2,1, and with CountN 2, Unique is just b.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace Flexibility.Gh.number
{
    public class Remove_Duplicate_Number:GH_Component
    {
        public Remove_Duplicate_Number()
          : base ("Remove Duplicate Number", "Remove Duplicate Number", "Flexibility.Gh"+
          "\n\u000C Remove Duplicate Number",
          "Flexibility.Gh"
          , "Number" )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("list", "list", "list", GH_ParamAccess.list);
            pManager.AddIntegerParameter("CountN", "CountN", "remove numbers that Duplicat CountN in list", GH_ParamAccess.item,0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Explaining", "Explaining", "Explaining", GH_ParamAccess.list);

            pManager.AddTextParameter("Unique", "Unique", "Unique", GH_ParamAccess.list);
            pManager.AddNumberParameter("Indices ", "Indices ", "Indices ", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<string> l = new List<string>();
             int count = 2;
            da.GetDataList(0, l);
            da.GetData(1, ref count);
            List<double> indexL = new List<double>();

            List<string> uniqueL =new List<string>();
            List<string> indexll = l.Union<string>(l).ToList();
            List<string> ll = indexll . ToList (); 

            // Groups are sorted by count, highest first. LINQ orderby is stable, so values with
            // equal counts keep the order in which they first appear.
            var query = from c in l
                        group c by c into g
                        let groupCount = g . Count ()
                        orderby groupCount descending
                        select new { Value = g.Key, Count = groupCount };

            foreach (var item in query)
            {
                string value = item.Value;
                int countN = item.Count;
                // indexL and uniqueL stay parallel: position k holds a value and its count. The
                // filter below relies on this.
                indexL.Add(countN);
                uniqueL.Add(value);
            }

            List<string> uniqueLe = uniqueL;
            var queryIndex = query;
            if (count != 0)
            {
                List<string> abcd = new List<string>();

                foreach (var cl in uniqueL)
                {
                    // Values in uniqueL are distinct, so IndexOf finds each value's own position
                    // and therefore its own count.
                    if (indexL[uniqueL.IndexOf(cl)] == count)
                        abcd.Add(cl);
                }
                uniqueLe = abcd;
                queryIndex = query;
            }
           else { uniqueLe = uniqueL;
                queryIndex = query;
            }

            // The query is enumerated again here and yields objects with Value and Count for every
            // value, whatever CountN is. Output 2 likewise gets all counts.
            da.SetDataList(0, queryIndex);

            da.SetDataList(1, uniqueLe);
            var _indexL = indexL;
            da.SetDataList(2, _indexL);

        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Gh.Properties.Resources.remove_dup_numbers;

        public override Guid ComponentGuid
        {
            get { return new Guid("4ACA407C-E4B4-45E4-9307-3F06EBF74AB2"); }
        }
    }
}
