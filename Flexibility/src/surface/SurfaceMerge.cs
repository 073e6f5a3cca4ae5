using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Rhino;
using Grasshopper.Kernel.Types;
using System.Windows.Forms;

namespace Flexibility.surface
{
    /// <summary>
    /// Component to MergeSurface.
    /// </summary>
    public class SurfaceMerge : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SurfaceMerge()
            : base("Surface Merge", "SurfMerge",
                  "Flexibility"+MainForm.ReadMe+@" SurfaceMerge",
                  "Flexibility", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "B", "BrebsToMerg", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Smooth?", "S?", "Smooth?", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("roundless", "r", "roundless", GH_ParamAccess.item, 0.0);
            // Only the X and Y of these points are used, as surface parameters for the merge.
            pManager.AddPointParameter("UV.ptA", "UV.ptA", "uvPoint", GH_ParamAccess.item, new Point3d(0,0,0));
            pManager.AddPointParameter("UV.ptB", "UV.ptB", "uvPoint", GH_ParamAccess.item, new Point3d(1,0,0));
            pManager.AddBooleanParameter("SplitKinkyFaces", "splitF", "SplitKinkyFaces", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("bake?", "bak?", "bake?", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
#pragma warning disable 618
            List<Brep> breps=new List<Brep>();
            bool smooth = false;
            double roundless = 0;
            Point3d pta = new Point3d(0, 0, 0);
            Point3d ptb = new Point3d(1, 0, 0);
            bool split = false;
            bool bake = false;

            da.GetDataList(0, breps);
            da.GetData(1, ref smooth);
            da.GetData(2, ref roundless);
            da.GetData(3, ref pta);
            da.GetData(4, ref ptb);
            da.GetData(5, ref split);
            da.GetData(6, ref bake);


            // An empty Breps input throws here because index 0 is read without a count check.
            Brep brepsUnion = breps[0];
            for (int i = 1; i < breps.Count; i++)
            {
                // Breps merge pairwise into the running result, so with three breps A is merged
                // with B, then that result with C, and input order affects the outcome.
                brepsUnion = Brep.MergeSurfaces(brepsUnion, breps[i], DocumentTolerance(), RhinoDoc.ActiveDoc.ModelAngleToleranceRadians,
                    new Point2d(pta.X, pta.Y), new Point2d(ptb.X, ptb.Y), roundless, smooth);
                if (brepsUnion == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The surfaces could not be merged."); return; }
            }
            // Faces are split before output and before baking, so the baked object matches what is
            // shown.
            if (split) brepsUnion.Faces.SplitKinkyFaces();
            da.SetData(0, brepsUnion);
            // Baking happens only when requested; every solve with bake on adds another object to
            // the active document.
            if (!bake) return;
            da.SetData(0, brepsUnion);
            Guid g = RhinoDoc.ActiveDoc.Objects.AddBrep(brepsUnion);
            bool del = false;
            // The last argument of Replace is set only when faces were split.
            if (split) del = true;
            RhinoDoc.ActiveDoc.Objects.Replace(g, brepsUnion, del);
#pragma warning restore
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { 
                
                return Properties.Resources.MergSrf; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("171175A7-D045-4513-BB5C-493153121675"); }
        }
    }
}
