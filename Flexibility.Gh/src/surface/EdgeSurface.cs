/*
 * Builds a surface from a list of boundary curves with Brep.CreateEdgeSurface. It can split that
 * brep's faces at kinks before output. The split flag chooses between the edge surface as made and
 * a brep whose kinked faces are broken into separate faces.
 */
#region

using System;
using System.Collections.Generic;
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;

#endregion

namespace Flexibility.Gh.surface
{
    public class EdgeSurface : GH_Component
    {
        public EdgeSurface()
            : base("EdgeSurface", "EdgeSrf",
                "Flexibility.Gh\n" + '\f' + " EdgeSurface",
                "Flexibility.Gh", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // CreateEdgeSurface takes two, three or four edge curves, so the list length should
            // fall in that range.
            pManager.AddCurveParameter("Curve", "Crv", "Curve List edge", GH_ParamAccess.list);
            pManager.AddBooleanParameter("SplitKinkyFaces", "SplitFaces", "SplitKinkyFaces", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var crv = new List<Curve>();
            var split = false;

            da.GetDataList(0, crv);
            da.GetData(1, ref split);

            Brep brp = null;

            var r = Brep.CreateEdgeSurface(crv);

            // SplitKinkyFaces changes the converted brep's face list in place. That changed brep
            // is what gets output, not r.
            if (split)
            {
                var br = Brep.TryConvertBrep(r);
                br.Faces.SplitKinkyFaces();
                brp = br;
            }
            else
            {
                brp = r;
            }

            // The output is a single brep item, not a list.
            da.SetData(0, brp);
        }

        protected override System.Drawing.Bitmap Icon => Resources.edgeSurface;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("8E4C9AA4-9A90-4C4C-8101-D784F0CC3223");
    }
}
