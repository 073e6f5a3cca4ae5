/*
 * Merges a list of Breps into one by folding them together pair by pair with Brep.MergeSurfaces,
 * using the document's distance and angle tolerances. With three inputs, breps[0] merges with
 * breps[1], and that result then merges with breps[2]. Optionally the merged Brep's kinky faces
 * are split and it is added to the active Rhino document.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.surface
{
    public class SurfaceMerge : GH_Component
    {
        private readonly double angleToleranceRadians;
        public SurfaceMerge() : base("SurfaceMerge", "SurfMerge", "Flexibility.Gh\n\f SurfaceMerge", "Flexibility.Gh", "Surface") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddBrepParameter("Breps", "Breps", "BrebsToMerg", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Smooth?", "Smooth?", "Smooth?", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("roundless", "roundless", "roundless", GH_ParamAccess.item, 0.0);
            // Only X and Y of these points are used; they become the two Point2d UV arguments of
            // every merge call, and Z is ignored.
            pManager.AddPointParameter("UV.ptA", "UV.ptA", "uvPoint", GH_ParamAccess.item, new Point3d(0, 0, 0));
            pManager.AddPointParameter("UV.ptB", "UV.ptB", "uvPoint", GH_ParamAccess.item, new Point3d(1, 0, 0));
            pManager.AddBooleanParameter("SplitKinkyFaces", "splitF", "SplitKinkyFaces", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("bake?", "bake?", "bake?", GH_ParamAccess.item, false);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess da) {
            var breps = new List<Brep>();
            bool smooth = false;
            double Roundless = 0.0;
            Point3d ptA = new Point3d(0, 0, 0);
            Point3d ptB = new Point3d(1, 0, 0);
            var splitKinkyFacess = false;
            var bake = false;
            da.GetDataList(0, breps);
            da.GetData(1, ref smooth);
            da.GetData(2, ref Roundless);
            da.GetData(3, ref ptA);
            da.GetData(4, ref ptB);
            da.GetData(5, ref splitKinkyFacess);
            da.GetData(6, ref bake);
            // The first Brep seeds the running result; the loop below then merges each later Brep
            // into it in list order.
            var mergedBreps = breps[0];

            for (int i = 1; i < breps.Count; i++)
            {
                // The same UV points, roundness value and smooth flag are applied at every step,
                // not per pair.
                mergedBreps = Brep.MergeSurfaces(mergedBreps, breps[i], DocumentTolerance(), Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians, new Point2d(ptA.X, ptA.Y), new Point2d(ptB.X, ptB.Y), Roundless, smooth);
                // One failed merge stops the whole fold with an error, and nothing is written to
                // the output.
                if (mergedBreps == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The surfaces could not be merged.");
                    return;
                }
            }
            // Splitting happens in place on the merged Brep before it is output and before any
            // baking.
            if (splitKinkyFacess) mergedBreps.Faces.SplitKinkyFaces();
            da.SetData(0, mergedBreps);
            if (bake)
            {
                da.SetData(0, mergedBreps);
                // Baking adds the Brep to the active document, then replaces that object, passing
                // the split choice as Replace's split-kinky-surfaces flag.
                var id = Rhino.RhinoDoc.ActiveDoc.Objects.AddBrep(mergedBreps);
                var split = false;
                if (splitKinkyFacess) split = true;
                Rhino.RhinoDoc.ActiveDoc.Objects.Replace(id, mergedBreps, split);
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.MergSrf;
        public override Guid ComponentGuid {
            get { return new Guid("171175A7-D045-4513-BB5C-493153121675"); }
        }
    }
}
