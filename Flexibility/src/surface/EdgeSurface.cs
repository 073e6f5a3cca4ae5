/*
 * Makes a surface from edge curves with Brep.CreateEdgeSurface, which takes two to four boundary
 * curves, and can split its faces at kinks. The switch decides whether the Brep is run through
 * SplitKinkyFaces before output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;

namespace Flexibility.surface
{
    public class EdgeSurface : GH_Component
    {
        public EdgeSurface()
          : base("Edge Surface", "EdgeSrf", "Flexibility\n\u000C EdgeSurface", "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve List edge", GH_ParamAccess.list);
            // Off by default, so the edge surface is output as created.
            pManager.AddBooleanParameter("SplitKinkyFaces", "SplitF?", "SplitKinkyFaces", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curves = new List<Curve>();
            bool SplitKinkyFacest = false;
            da.GetDataList(0, curves);
            da.GetData(1, ref SplitKinkyFacest);
            Brep f = null;
            Brep rf = Brep.CreateEdgeSurface(curves);
            if (SplitKinkyFacest)
            {
                f = Brep.TryConvertBrep(rf);
                // SplitKinkyFaces splits faces at creases in place on f, which is then the Brep
                // set as output.
                f.Faces.SplitKinkyFaces();
            }
            else
                f = rf;
            da.SetData(0, f);

        }





        protected override System.Drawing.Bitmap Icon => Properties.Resources.EG;

        /// <summary>
        /// Tertiary places it in the third group of the Surface panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("8E4C9AA4-9A90-4C4C-8101-D784F0CC3223");
    }
}
