/*
 * Removes curves that are equal by GeometryBase.GeometryEquals and outputs the rest, showing the
 * counts before and after in the message. Each input curve is compared with every entry of a copy
 * of the list, and all of its matches except the first are removed from that copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;


namespace Flexibility.Gh.action
{
    public class RemoveDuplicateCurves : GH_Component
    {

        public RemoveDuplicateCurves()
            : base("RemoveDuplicateCurves", "RemoveDupCrvs", "Flexibility.Gh\n\f RemoveDuplicateCurves", "Flexibility.Gh", "Action")
        {
           
        
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves to duplicate", GH_ParamAccess.list);
            pManager[0].Optional = false;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves to duplicate", GH_ParamAccess.list);

        }
       
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> src = new List<Curve>();
  

            da.GetDataList(0, src);

            // Removals happen only on this copy, so the loop over src keeps stable indices.
            List<Curve> src1 = src.ToList();
           
            List<object> l = new List<object>();
            bool b = false;
            for (int i = 0; i < src.Count; i++)
            {

                List<int> listCount = new List<int>();
                for (int ic = 0; ic < src1.Count; ic++)
                {
                    // The curve is also compared with its own entry in the copy, so a count of one
                    // means no other match.
                    b = GeometryBase.GeometryEquals(src[i], src1[ic]);
                    if (b) listCount.Add(ic);

                }
                if (listCount.Count > 1)
                {
                    // The first, lowest index is kept. Indices are ascending, and each earlier
                    // removal shifts the rest down by one: matches at 1, 2 and 6 keep 1 and then
                    // remove index 2, then index 5.
                    listCount.RemoveAt(0);
                    listCount.Sort();
                    for (int j = 0; j < listCount.Count ; j++)
                    {
                        int numder = listCount[j] - j;
                        src1.RemoveAt(numder);
                    }
                }

            }
           da.SetDataList(0,src1);
            string before = src.Count.ToString();
            string After = src1.Count.ToString();
            Message = "" + '\f' +
                    "before=" + before
                    + "\f" + "After=" + After;
          
        }
       

      

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
              return Flexibility.Gh.Properties.Resources.dup_Curveeee;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("17E8D3BC-853B-442C-8E5A-FFF88D6656B2"); }
        }
    }
}
