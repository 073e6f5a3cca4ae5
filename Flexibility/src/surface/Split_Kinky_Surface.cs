/*
 * Converts one input surface to a Brep, splits that Brep's faces where they have kinks, and
 * outputs the changed Brep along with the boolean the split call returns.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using Grasshopper;

namespace Flexibility.surface
{
    public class Split_Kinky_Surface : GH_Component
    {
        public Split_Kinky_Surface() : base(
            "Split Kinky Surface", "Split Kinky Surface",
            "Flexibility\n\f Split Kinky Surface",
            "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result", "R", "Result", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Surface Srf = null;
            da.GetData(0, ref Srf);
            var brep = Brep.TryConvertBrep(Srf);
            // The split acts on the Brep's own face list, so it must run before the Brep is set as
            // output for that output to carry the split faces.
            var result = brep.Faces.SplitKinkyFaces();
            da.SetData(0, brep);
            // Second output holds the split call's boolean, not a check made here.
            da.SetData(1, result);   
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Split_Kinky_Surface;
        public override Guid ComponentGuid => new Guid("A3F4F6B0-9061-40C3-99B0-DB082E324966");
    }
}
