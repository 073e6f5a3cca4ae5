/*
 * Builds a patch mesh from an optional outer boundary curve, hole curves, two-sided inner curves,
 * inner points and an optional pullback surface. All of these are passed to Mesh.CreatePatch along
 * with the trim and division settings. The boundary curve is first approximated by a polyline,
 * since CreatePatch takes the outer boundary in that form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Flexibility;
using Rhino.Geometry;

namespace Flexibility.mesh
{
    public class patch_Mesh : GH_Component
    {
        public patch_Mesh()
          : base("patch Mesh", "patchMesh",
              "Flexibility\n\f" + " patch Mesh", "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("outerBoundary", "out", "outerBoundary", GH_ParamAccess.item);
            pManager.AddCurveParameter("Holes", "Holes", "Holes", GH_ParamAccess.list);
            pManager.AddCurveParameter("innerBothSide", "inner", "innerBothSide", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("pullbackSurface", "pulSrf", "pullbackSurface", GH_ParamAccess.item);
            pManager.AddPointParameter("innerPoints", "Pts", "innerPts", GH_ParamAccess.list);
            pManager.AddBooleanParameter("trimback", "trimb", "trimback", GH_ParamAccess.item,true);
            pManager.AddIntegerParameter("divisions", "div", "divisions", GH_ParamAccess.item,2);
            // All five geometric inputs are optional, so each may arrive null or empty. Only
            // trimback and divisions always carry values.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);


        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Despite its name, inner receives input 0, the outer boundary curve.
            Curve inner = null;
            List<Curve> crv = new List<Curve>();
            List<Curve> crv1 = new List<Curve>();
            Surface pullSrf = null;
            List<Point3d> pts = new List<Point3d>();
            bool TrimBack = true;
            int division = 2;


            da.GetData(0, ref inner);
            da.GetDataList(1, crv);
            da.GetDataList(2, crv1);
            da.GetData(3, ref pullSrf);
            da.GetDataList(4, pts);
            da.GetData(5, ref TrimBack);
            da.GetData(6, ref division);



            Polyline polich = null;
            if (inner != null)
            {
                // The curve is approximated within the document tolerance and angle tolerance, and
                // the two zero arguments leave the minimum and maximum edge length unconstrained.
                PolylineCurve poompoomi = inner.ToPolyline(GH_Component.DocumentTolerance(),
                                           GH_Component.DocumentAngleTolerance(), 0, 0);
                polich = poompoomi.ToPolyline();

            }
            // Holes go in as inner boundary curves and crv1 as curves kept on both sides. The
            // angle tolerance here is fixed at 0.001 radians rather than the document value, and
            // polich stays null when no boundary was given.
            Mesh m = Mesh.CreatePatch(polich, 0.001,pullSrf, crv, crv1, pts, TrimBack, division);

            da.SetData(0, m);
        }

        protected override Bitmap Icon => Properties.Resources.PatchMeshh;
        public override Guid ComponentGuid => new Guid("F46DB856-2285-45AF-B623-C23E0BDE205A");
    }
}
