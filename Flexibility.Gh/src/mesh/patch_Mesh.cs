/*
 * Wraps Mesh.CreatePatch as a Grasshopper component. The optional outer boundary curve is first
 * approximated by a polyline using the document tolerances. It is then passed to CreatePatch
 * together with the hole curves, two-sided inner curves, pullback surface, inner points, trimback
 * flag and division count. Whatever CreatePatch returns is the only output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Flexibility.Gh.mesh
{
    public class patch_Mesh : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the patch_Mesh class.
        /// </summary>
        public patch_Mesh()
          : base("patch Mesh", 
              "patchMesh",
              "Flexibility.Gh\n"+"\f patch Mesh",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("outerBoundary", 
                "outerB", 
                "outerBoundary", 
                GH_ParamAccess.item);
            // Passed to CreatePatch as its inner boundary curves, the holes of the patch.
            pManager.AddCurveParameter("Holes",
                "Holes", 
                "Holes",
                GH_ParamAccess.list);
            // Passed to CreatePatch as its inner both-side curves, kept separate from the hole
            // curves above.
            pManager.AddCurveParameter("innerBothSide",
                "innerBside", 
                "innerBothSide", 
                GH_ParamAccess.list);
            pManager.AddSurfaceParameter("pullbackSurface", 
                "pullbackSrf", 
                "pullbackSurface", 
                GH_ParamAccess.item);
            pManager.AddPointParameter("innerPoints", 
                "innerPoints", 
                "innerPts", 
                GH_ParamAccess.list);
            pManager.AddBooleanParameter("trimback", 
                "trimback", 
                "trimback", 
                GH_ParamAccess.item,
                true);
            pManager.AddIntegerParameter("divisions", 
                "divisions",
                "divisions",
                GH_ParamAccess.item,
                2);
            // All five geometry inputs are optional, so any of them may arrive empty or null;
            // trimback and divisions fall back to their defaults.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", 
                "Mesh", 
                "Mesh", 
                GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Starts null so that an unconnected boundary input leaves it null rather than an
            // empty curve.
            Curve outerBoundary = null;
            var interiorCurves = new List<Curve>();
            var interiorCurves2 = new List<Curve>();

            Surface pullbackSurface = null;
            var innerParams = new List<Point3d>();
            var trimBack = true;
            var divisions = 2;
            da.GetData(0, ref outerBoundary);
            da.GetDataList(1, interiorCurves);
            da.GetDataList(2, interiorCurves2);
            da.GetData(3, ref pullbackSurface);
            da.GetDataList(4, innerParams);
            da.GetData(5, ref trimBack);
            da.GetData(6, ref divisions);

            // Stays null when no boundary curve is given, and CreatePatch then receives null for
            // the outer boundary.
            Polyline outboundry = null;
            if (outerBoundary != null)
            {
                // The curve is approximated within the document tolerance and angle tolerance, and
                // the two zeros set no minimum or maximum edge length. The returned PolylineCurve
                // is then turned into the plain Polyline that CreatePatch takes.
                var or = outerBoundary.ToPolyline(DocumentTolerance(), DocumentAngleTolerance(), 0, 0);
                outboundry = or.ToPolyline();
            }
            // Arguments follow CreatePatch's order: outer boundary, angle tolerance in radians
            // (fixed at 0.001 here), pullback surface, inner boundary curves, inner both-side
            // curves, inner points, trimback and divisions.
            var mesh = Mesh.CreatePatch(outboundry, 0.001, pullbackSurface, interiorCurves, interiorCurves2, innerParams, trimBack, divisions);

            // The mesh is passed on as returned, with no duplication or normal rebuild.
            da.SetData(0, mesh);

        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.PatchMeshh;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F46DB856-2285-45AF-B623-C23E0BDE205A"); }
        }
    }
}
