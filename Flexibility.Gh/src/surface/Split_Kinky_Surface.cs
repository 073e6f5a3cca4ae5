/*
 * Turns a single surface into a Brep and splits its faces at kinks. It outputs the Brep and the
 * boolean returned by SplitKinkyFaces.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Component with one surface input and two outputs, Brep and Result.
    /// </summary>
    public class Split_Kinky_Surface : GH_Component
    {
        public Split_Kinky_Surface() : base("SplitKinkySurface", "Split Kinky Surface", "Flexibility.Gh\n\f Split Kinky Surface", "Flexibility.Gh", "Surface") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item); }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item); pManager.AddBooleanParameter("Result", "Result", "Result", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess da) {
            Surface r = null;
            da.GetData(0, ref r);
            Brep b = Brep.TryConvertBrep(r);
            // SplitKinkyFaces changes the Brep's own face list in place, so b is output
            // afterwards; result holds only its success flag.
            var result = b.Faces.SplitKinkyFaces();
            Brep brepout = b;
            da.SetData(0, brepout);
            da.SetData(1, result);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Split_Kinky_Surface;
        public override Guid ComponentGuid { get { return new Guid("A3F4F6B0-9061-40C3-99B0-DB082E324966"); } }
    }
}
