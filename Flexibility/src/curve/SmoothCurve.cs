/*
 * Grasshopper component that smooths one curve over several passes with Rhino's Curve.Smooth, and
 * can rebuild the curve after each pass. RegisterInputParams declares ten inputs, and their order
 * fixes the indices that SolveInstance reads with GetData. SolveInstance copies the input curve,
 * runs the smoothing loop (with the optional rebuild) the requested number of times, and writes
 * the result to the single output. The remaining members only set toolbar placement, the icon and
 * a fixed identity.
 */
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Render;
using System;
using System.Drawing;

namespace Flexibility.curve
{
    public class SmoothCurve : GH_Component
    {
        public SmoothCurve() : base("SmoothCurve", "SmoothCurve", "Flexibility\n\u000C SmoothCurve", "Flexibility", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Input curve to smooth", GH_ParamAccess.item);
            pManager.AddNumberParameter("smoothfactor", "f", "0<=Smoothing factor<=1", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("XSmooth", "X", "Smooth in X direction", GH_ParamAccess.item,true);
            pManager.AddBooleanParameter("YSmooth", "Y", "Smooth in Y direction", GH_ParamAccess.item,true);
            pManager.AddBooleanParameter("ZSmooth", "Z", "Smooth in Z direction", GH_ParamAccess.item,true);
            pManager.AddBooleanParameter("FixBoundry", "FixB", "Fix start and end points of curve", GH_ParamAccess.item,false);
            pManager.AddPlaneParameter("Plan", "Pln", "Reference plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("coordinate", "coorS", @"Coordinate system
World = 0

 
World coordinates
CPlane = 1

 
Construction plane coordinates
Object = 2

 
Object u, v, and n coordinates
", GH_ParamAccess.item, 0);
            // pManager[7] is the coordinate input added just above, so this cast depends on it
            // staying the eighth registered parameter. The named values 0, 1 and 2 are later cast
            // straight to SmoothingCoordinateSystem.
            Grasshopper.Kernel.Parameters.Param_Integer param = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[7];
            param.AddNamedValue("World",0);
            param.AddNamedValue("CPlane",1);
            param.AddNamedValue("Object",2);
            pManager.AddIntegerParameter("Loop", "Loop", "Number of smoothing iterations", GH_ParamAccess.item, 1);
            // Any value below 1 skips the rebuild step inside the loop in SolveInstance.
            pManager.AddIntegerParameter("rebuild", "rebld", "Point count to rebuild curve (set 0 to skip)", GH_ParamAccess.item, 0);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Smoothed curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // get input
            Curve Crv = null;
            double smoothingFactor=0;
            bool X=false;
            bool Y = false;
            bool Z = false;
            bool FixBoundry=false;
            Plane workingPlane = Plane.WorldXY;
            int coorS = 0;
            int loop = 0;
            int rebuild = 0;
            
            // Each read returns early when its input has no usable value, and the component then
            // sets no output at all. The initial values above only exist to satisfy the ref calls.
            if (!DA.GetData(0, ref Crv)) { return; }
            if (!DA.GetData(1, ref smoothingFactor)) { return; }
            if (!DA.GetData(2, ref X)) { return; }
            if (!DA.GetData(3, ref Y)) { return; }
            if (!DA.GetData(4, ref Z)) { return; }
            if (!DA.GetData(5, ref FixBoundry)) { return; }
            if (!DA.GetData(6, ref workingPlane)) { return; }
            if (!DA.GetData(7, ref coorS)) { return; }
            if (!DA.GetData(8, ref loop)) { return; }
            if (!DA.GetData(9, ref rebuild)) { return; }

            // set output
            if (Crv != null)
            {
                // Working on a copy leaves the input curve object untouched. If loop is 0 or less,
                // the loop body never runs and this unchanged copy is the output.
                Curve tc = Crv.DuplicateCurve();
                for (int i = 0; i < loop; i++)
                {
                    // Each pass feeds the previous pass's curve back in, so the effect compounds:
                    // with loop = 3 and f = 0.5 the curve is smoothed three times with factor 0.5.
                    tc = tc.Smooth(smoothingFactor, X, Y, Z, FixBoundry, (SmoothingCoordinateSystem)coorS, workingPlane);

                    // When rebuild is positive, the curve is refitted after every pass to exactly
                    // that many control points, keeping its current degree and preserving end
                    // tangents. For example, rebuild = 10 gives a 10-point curve after each pass.
                    if (rebuild >= 1)
                    {
                        // Rebuild can return null, in which case the curve from this pass is kept.
                        Curve rebuilt = tc.DuplicateCurve().Rebuild(rebuild, tc.Degree, true);
                        if (rebuilt != null) { tc = rebuilt; }

                    }
                }
                DA.SetData(0, tc);
            }
        }

       
        /// <summary>
        /// Places the component in the fifth group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

       
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.SmoothCurve;

      
        /// <summary>
        /// Grasshopper matches saved definitions to the component by this value, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("E5473E39-79EF-4995-8C7C-C882B3668A40"); }
        }
    }
}
