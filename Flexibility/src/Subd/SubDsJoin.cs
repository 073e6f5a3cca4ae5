/*
 * Joins a list of SubDs with SubD.JoinSubDs, using a tolerance and a toggle for creasing the
 * joined edges. The tolerance defaults to the document tolerance. The returned collection goes out
 * as a list.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Subd
{
    public class SubDsJoin : GH_Component
    {
        public SubDsJoin()
          : base("SubDsJoin", "SubDsJoin",
              "Flexibility\n\f SubDs Join",
              "Flexibility", "SubD")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("subds","s", "subds To Join", GH_ParamAccess.list);
           // DocumentTolerance is evaluated when the inputs are registered, so the stored default
           // reflects the tolerance at that moment.
           pManager.AddNumberParameter("Tolerance", "tol", "Tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddBooleanParameter("joinedgeCreases", "Crs?", "Creases?", GH_ParamAccess.item,false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("subds", "S", "subds To Join", GH_ParamAccess.list);
       
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<SubD> subds =new List<SubD>(); 
            // The 0.001 fallback applies only if GetData does not write the tolerance.
            double tolerance=0.001;
            bool joinedgeCreases=false;
            da.GetDataList(0, subds);
            da.GetData(1, ref tolerance);
            da.GetData(2, ref joinedgeCreases);
            var result =SubD.JoinSubDs(subds, tolerance, joinedgeCreases);
            

            // The output is list access, so each SubD returned by the join becomes its own item.
            da.SetDataList(0, result);
        }
        protected override System.Drawing.Bitmap Icon =>Properties.Resources.SubDjoin;

        public override Guid ComponentGuid
        {
            get { return new Guid("5F17FC55-2505-4882-8EF9-1B0E90D1CAA2"); }
        }
    }
}
