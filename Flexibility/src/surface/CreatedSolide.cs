/*
 * Passes the whole input list to Brep.CreateSolid at document tolerance and outputs the solids it
 * forms. The list is treated as one set of pieces, so faces from different input Breps can close a
 * single solid.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;
using Grasshopper.Kernel.Data;



namespace Flexibility.surface
{
    public class CreatedSolide : GH_Component
    {
        public CreatedSolide()
          : base("Created Solide", "CreatedSolide", "Flexibility\n\u000C CreatedSolide from Brep", "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access, so one solve sees every Brep in the branch together.
            pManager.AddBrepParameter("Brep", "Br", "Breps To Created Solide", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Breps To Created Solide", GH_ParamAccess.list);
            }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> B = new List<Brep>();
            da.GetDataList(0, B);
            // A null result, when nothing closes, leaves the output empty.
            Brep[] j = Brep.CreateSolid(B, GH_Component.DocumentTolerance());
            da.SetDataList(0, j);
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.CreatedSolide;

        public override Guid ComponentGuid => new Guid("C64AF6AC-C971-446B-B879-72B96D2F1DA6");
    }
}
