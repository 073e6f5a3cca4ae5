/*
 * Classifies curves as intersecting or not, in one of two modes chosen on every solve. When the
 * second input is empty or not connected, each curve is tested against every other curve in the
 * first list, and both members of a hitting pair are marked. Otherwise, each curve of the first
 * list is tested only against the second list and stops at its first hit. Both modes check
 * axis-aligned bounding boxes first and run the exact curve–curve intersection only on overlapping
 * pairs, at the document tolerance. The Parallel flag, which is saved with the file and toggled
 * from the context menu, picks Parallel.For or a sequential loop, and the mode also picks the
 * icon.
 */
using Grasshopper.Kernel;
using Rhino.Geometry.Intersect;
using System.Windows.Forms;
using Flexibility.Properties;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Rhino.Geometry;
using System;
using System.Runtime.CompilerServices;

namespace Flexibility.Intersections
{
    // Tests for intersections between lists of curves
    public class Collision_Many_Many_Curve_Custom : GH_Component
    {
        /// <summary>
        /// Backing field for Parallel; new instances start in parallel mode until Read restores a
        /// saved value.
        /// </summary>
        bool _Parallel = true;

        //Constructor
        public Collision_Many_Many_Curve_Custom()
          : base("Collision Many|Many Curve Custom", "Collision Many|Many", //nickname changed to fit name
              "Flexibility(Plugin)!!!\n\f: Tests for intersections between lists of curves", //desc
              "Flexibility", "Intersect")
        {
        }

        /// <summary>
        /// The setter refreshes the caption under the component, so the text always reflects the
        /// flag.
        /// </summary>
        public bool Parallel
        {
            get { return _Parallel; }

            set
            {
                _Parallel = value;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            Message = "Parallel: " + (Parallel ? "Yes" : "No");
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Setting the property instead of the field updates the caption as soon as the stored
            // value is loaded.
            Parallel = reader.GetBoolean("Parallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("Parallel", Parallel);
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendSeparator(menu);

            // Clicking flips the mode and expires the solution, so the outputs are recomputed with
            // the new setting right away.
            ToolStripMenuItem ParallelItem = new ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                Parallel = !Parallel;
                ExpireSolution(true);
            })
            {
                Checked = Parallel,
                BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed
            };

            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = Color.Orange;
            // Hover shows orange; on leave the colour is taken again from the current flag.
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(ParallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "List of curves to be tested", GH_ParamAccess.list);
            pManager.AddCurveParameter("CurveIX", "CrvIX", "List of curves to test against", GH_ParamAccess.list);
            // Being optional lets the component run with only the first list, which switches it
            // into self-collision mode.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("int-Curve", "intCrv", "Intersecting curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("noint-Curve", "noCrv", "Non-intersecting curves", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result", "R", "Intersection result", GH_ParamAccess.list);
        }

        /// <summary>
        /// Remembers the mode of the last solve so the icon is only invalidated when the mode
        /// actually changes; it starts false, so the two-list icon shows until the first solve.
        /// </summary>
        bool _isSelfCollision = false;
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> crv = new List<Curve>();
            // With no curves on the first input, the component returns without setting any output.
            if (!da.GetDataList(0, crv) || crv.Count == 0) return;

            List<Curve> crvIX = new List<Curve>();
            bool hasIX = da.GetDataList(1, crvIX);
            // A connected second input that holds no curves is treated as absent, so it also
            // selects self-collision mode.
            bool hasSecondInput = hasIX && crvIX != null && crvIX.Count > 0;

            // Update icon if self-collision state changes (UI side effect, but necessary for dynamic icon)
            bool newSelfCollisionState = !hasSecondInput;
            if (_isSelfCollision != newSelfCollisionState)
            {
                _isSelfCollision = newSelfCollisionState;
                // The redraw is sent to the UI thread, because the solve may not run on it, so the
                // Icon getter is read again with the new state.
                Rhino.RhinoApp.InvokeOnUiThread((System.Action)delegate { OnDisplayExpired(true); });
            }

            // Falls back to 0.001 when there is no active document. The same value is passed as
            // both the intersection and the overlap tolerance.
            double tolerance = Rhino.RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.001;

            if (!hasSecondInput)
            {
                // SELF INTERSECTION CASE
                List<Curve> intersectingBag = new List<Curve>();
                List<Curve> nonIntersectingBag = new List<Curve>();
                List<bool> result = new List<bool>();

                // Create arrays for parallel processing
                var curveArray = crv.ToArray();
                // Null entries get BoundingBox.Empty so the box array stays index-aligned with
                // curveArray.
                var bounds = curveArray.Select(c => c?.GetBoundingBox(true) ?? BoundingBox.Empty).ToArray();

                // Use boolean array for lock-free marking
                var hasIntersections = new bool[curveArray.Length];

                // Parallel check for intersections
                Action<int> checkIntersection = (i) =>
                {
                    var currentCurve = curveArray[i];
                    // A null curve is never compared, so it stays unmarked and lands in the
                    // non-intersecting output with Result false.
                    if (currentCurve == null) return;

                    var currentBounds = bounds[i];

                    // Only later indices are checked, so each pair is intersected once but both
                    // curves are marked. For curves 0, 1, 2 where only 0 and 2 cross, Result is
                    // true, false, true.
                    for (int j = i + 1; j < curveArray.Length; j++)
                    {
                        var otherCurve = curveArray[j];
                        if (otherCurve == null) continue;

                        // Quick bounding box check
                        if (!QuickBoundingBoxIntersection(currentBounds, bounds[j]))
                            continue;

                        var intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(currentCurve, otherCurve, tolerance, tolerance);
                        // Any event, whether a point crossing or an overlap segment, counts as an
                        // intersection.
                        if (intersections != null && intersections.Count > 0)
                        {
                            hasIntersections[i] = true;
                            hasIntersections[j] = true;
                        }
                    }
                };

                // Execute parallel or sequential
                if (Parallel)
                    System.Threading.Tasks.Parallel.For(0, curveArray.Length, checkIntersection);
                else
                {
                    for (int i = 0; i < curveArray.Length; i++)
                        checkIntersection(i);
                }

                // Sort results (fast, single-threaded)
                for (int i = 0; i < curveArray.Length; i++)
                {
                    // This runs after all workers finish, so the output lists keep the input
                    // order.
                    if (hasIntersections[i])
                    {
                        intersectingBag.Add(curveArray[i]);
                        result.Add(true);
                    }
                    else
                    {
                        nonIntersectingBag.Add(curveArray[i]);
                        result.Add(false);
                    }
                }

                da.SetDataList(0, intersectingBag.ToList());
                da.SetDataList(1, nonIntersectingBag.ToList());
                da.SetDataList(2, result);
            }
            else
            {
                // COMPARISON CASE - Two different lists with bounding box optimization
                ConcurrentBag<Curve> intersectingBag = new ConcurrentBag<Curve>();
                ConcurrentBag<Curve> nonIntersectingBag = new ConcurrentBag<Curve>();
                // One slot per input curve, written only at its own index, so Result lines up with
                // the first input even in parallel.
                bool[] result = new bool[crv.Count];

                // Pre-compute bounding boxes
                var curveBounds = crv.Select(c => c?.GetBoundingBox(true) ?? BoundingBox.Empty).ToArray();
                // Boxes for the second list are computed once here instead of once per curve of
                // the first list.
                var curveIXBounds = crvIX.Select(c => c?.GetBoundingBox(true) ?? BoundingBox.Empty).ToArray();

                // Parallel check with early exit
                Action<int> processCurve = (i) =>
                {
                    // Unlike self mode, only the first list is classified; curves of the second
                    // list are never added to any output.
                    bool hasIntersection = false;
                    var currentCurve = crv[i];

                    if (currentCurve == null)
                    {
                        // Null curves give Result false but go into neither output list, so the
                        // list counts can add up to less than the input count.
                        result[i] = false; // Thread-safe since each index is unique
                        return;
                    }

                    var currentBounds = curveBounds[i];

                    // Check against all curves in crvIX
                    for (int j = 0; j < crvIX.Count; j++)
                    {
                        // Null curves in the second list are skipped and never make a curve count
                        // as intersecting.
                        var otherCurve = crvIX[j];
                        if (otherCurve == null) continue;

                        // Quick bounding box check
                        if (!QuickBoundingBoxIntersection(currentBounds, curveIXBounds[j]))
                            continue;

                        var intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(currentCurve, otherCurve, tolerance, tolerance);
                        if (intersections != null && intersections.Count > 0)
                        {
                            hasIntersection = true;
                            break; // Early exit
                        }
                    }

                    // Adding to a ConcurrentBag lets threads share the output lists, but a bag
                    // keeps no order, so the two curve outputs may differ in order from the input;
                    // only Result is index-aligned.
                    result[i] = hasIntersection;
                    if (hasIntersection)
                        intersectingBag.Add(currentCurve);
                    else
                        nonIntersectingBag.Add(currentCurve);
                };

                // Execute
                if (Parallel)
                    System.Threading.Tasks.Parallel.For(0, crv.Count, processCurve);
                else
                {
                    // The sequential path runs the same closure per index, giving the same
                    // classification as the parallel one.
                    for (int i = 0; i < crv.Count; i++)
                        processCurve(i);
                }

                // Set outputs
                da.SetDataList(0, intersectingBag.ToList());
                da.SetDataList(1, nonIntersectingBag.ToList());
                da.SetDataList(2, result);
            }
        }

        // Helper method for fast bounding box intersection
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b)
        {
            // Reports overlap unless some axis separates the boxes; with strict comparisons, boxes
            // that only touch still count as overlapping.
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Self-collision mode shows one icon and two-list mode shows the other.
                return _isSelfCollision ? Resources.CoCurve : Resources.CoCurvePlusY;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("AABBCCDD-1234-5678-90AB-CDEF12345678"); }
        }
    }
}
