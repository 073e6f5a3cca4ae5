/*
 * Removes Breps that match another Brep within a tolerance and reports the counts before and
 * after. When UnifyUVN is true, the list first passes through uvns.tafkik. Each Brep is compared
 * with every entry of a shrinking copy of the list, all matches but the lowest-indexed one are
 * removed from that copy, and the copy becomes the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;


namespace Flexibility.Gh.action
{
    public class RemoveDuplicateBrep : GH_Component
    {

        public RemoveDuplicateBrep()
            : base("RemoveDuplicateBrep", "RemoveDupBrep", "Flexibility.Gh\n\f RemoveDuplicateBrep", "Flexibility.Gh", "Action")
        {
           
        
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "Brep", "Breps to dupliucate it ", GH_ParamAccess.list);
            // The default tolerance is the document's, and the 0.001 set in SolveInstance applies
            // only if no value is read.
            pManager.AddNumberParameter("Tolerance", "tol", "Tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager[0].Optional = false;
            pManager.AddBooleanParameter("UnifyUVN", "UnifyUVN", "RemoveDUPLICATE if Unify \f U ,\f V ,\f N direction", GH_ParamAccess.item,true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "Breps", "Breps dupliucate it", GH_ParamAccess.list);

        }
       
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> src = new List<Brep>();
            double tol=0.001;
            bool unify = true;

            da.GetDataList(0, src);
            da.GetData(1, ref tol);
            da.GetData(2, ref unify);
            if (unify)src=uvns.tafkik(src);

            // src1 is a separate list, so removals from it leave the indices of the src loop
            // intact.
            List<Brep> src1 = src.ToList();
            List<object> l = new List<object>();
            bool b = false;
            for (int i = 0; i < src.Count; i++)
            {

                List<int> listCount = new List<int>();
                for (int ic = 0; ic < src1.Count; ic++)
                {
                    // While src[i] is still in the copy it matches itself, so a count above one
                    // means at least one other match.
                    b = src[i].IsDuplicate(src1[ic],tol);
                    if (b) listCount.Add(ic);

                }
                if (listCount.Count > 1)
                {
                    // The lowest match is kept. Each removal shifts later entries down by one,
                    // hence subtracting j: matches at 0, 3 and 5 keep 0 and then remove index 3,
                    // then index 4.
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
            // before counts the list after unification, not the raw input.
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
              return Flexibility.Gh.Properties.Resources.dup_brep;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("723B9FC5-8BAC-4807-9037-742BA001840B"); }
        }
    }
}
