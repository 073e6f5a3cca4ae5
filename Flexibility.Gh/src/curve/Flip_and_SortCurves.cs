using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    /// <summary>
    /// Grasshopper component that reverses curves whose direction disagrees with a guide curve,
    /// then optionally reorders them along a second guide.
    /// </summary>
    public class Flip_and_SortCurves : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Flip_and_SortCurves class.
        /// </summary>
        public Flip_and_SortCurves()
          : base("Flip and SortCurves", "Flip and SortCurves",
              "Flexibility.Gh\n\f Flip and SortCurves", "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("GuideFlip ", "GuideFlip ", "GuideFlip ", GH_ParamAccess.item);
            pManager.AddCurveParameter("GuideSort", "GuideSort", "GuideSort", GH_ParamAccess.item);
            // Both guides are optional so either step can be skipped; when a guide is missing its
            // step is not run.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[0].MutableNickName = false;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Curves", "Curves", "Curves", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flag", "Flag", "Flag", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var A = new List<Curve>();
            Curve B = null;
            Curve D = null;
            // The Get results are kept as flags that gate the flip and sort steps below; a false
            // result leaves A empty or the guide null.
            var ghCurves = da.GetDataList(0, A);
            var ghflipRef = da.GetData(1, ref B);
            var ghsortRef = da.GetData(2, ref D);

            // Dynamic because it holds either the plain input list or whatever the node-in-code
            // sort returns.
            dynamic curve;

            //fliped curves
            var P = new List<Point3d>();
            RhinoList<bool> flags = new RhinoList<bool>();

            // Non-short-circuit & is harmless here since both operands are plain booleans already
            // evaluated.
            if (ghCurves & ghflipRef)
            {
                foreach (var crv in A)
                {
                    // True means the curve ran against the guide and is reversed in place, so the
                    // sort below sees the flipped start points.
                    bool flag = !Curve.DoDirectionsMatch(B, crv);
                    flags.Add(flag);
                    if (flag)
                        crv.Reverse();
                }
                // Flags are only written when a flip guide was supplied, so the Flag output stays
                // empty otherwise.
                da.SetDataList(1, flags);
            }

            //srot by guidCurve
            if (ghCurves & ghsortRef)
            {
                // Each curve is represented by its start point, which after flipping is
                // its start relative to the guide.
                foreach (var a in A)
                    P.Add(a.PointAtStart);
                // Relies on the sort returning a tree-like result; a null return would fail on
                // AllData.
                curve = sort(A, P, D).AllData();
            }
            else
                curve = A;

            da.SetDataList(0, curve);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.flip_and_sort_list;
        private dynamic sort(List<Point3d> B, Curve D)
        {
            var cf= Rhino.NodeInCode.Components.FindComponent("SortAlongCurve");
            var inputs1 = new object[] { B, D };

            if (cf != null)
            {
                string[] messages;
                var rr = cf.Evaluate(inputs1, true, out messages);
                return rr;
            } 
            else
            return null;

        }
        /// <summary>
        /// Runs a component found by name through node-in-code, passing curves, their key points
        /// and the guide, and returns its first output.
        /// </summary>
        private dynamic sort(List<Curve> list, List<Point3d> points, Curve curve)
        {
            var cf = Rhino.NodeInCode.Components.FindComponent("Flexibility.SortAlongCurve");
            var inputs1 = new object[] { list, points, curve };

            if (cf != null)
            {
                string[] messages;
                var rr = cf.Evaluate(inputs1, true, out messages);
                return rr[0];
            }
            else
            return null;

        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("63D9D63B-5DB7-4B45-A1C0-3419C33FBC19"); }
        }
    }
}
