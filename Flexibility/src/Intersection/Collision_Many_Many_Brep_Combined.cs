/*
 * Grasshopper component that sorts a list of Breps into intersecting and non-intersecting sets. It
 * either tests each Brep against every other Brep in the same list or, when a second list is
 * supplied, against each Brep of that list. SolveInstance computes bounding boxes once, drops
 * pairs whose boxes are apart through QuickBoundingBoxIntersection, and only then calls Rhino's
 * Brep-Brep intersection. The work for each input index sits in one delegate, run through
 * Parallel.For or a plain loop depending on the Parallel flag. That flag is toggled from the
 * context menu, shown in the component message, and saved with the document through Write and
 * Read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Flexibility.Intersections
{
    /// <summary>
    /// Flexibility(Plugin) single method for brep set collision detection
    /// 
    /// Features:
    /// 1. Self-collision if BrepIx is null: individually test items of Brep input for intersection with other Breps in Brep input
    /// 2. If BrepIx has data: tests individually items of Brep input against BrepIx items
    /// 3. Smart bounding box filtering
    /// 4. Configurable parallelization for performance
    /// 5. Multiple tolerance parameters
    /// </summary>
    public class Collision_Many_Many_Brep_Combined : GH_Component
    {
        /// <summary>
        /// New instances start in parallel mode; a saved document replaces this value in Read.
        /// </summary>
        private bool _Parallel = true;

        /// <summary>
        /// Registers the name, nickname, description, and the tab and panel where the component
        /// appears.
        /// </summary>
        public Collision_Many_Many_Brep_Combined()
          : base("Collision Many|Many Brep", "Collision Many|Many",
              "Flexibility(Plugin)!!!\nTest for many|many collision between BREPs (Self or against BrepIx)",
              "Flexibility", "Intersect")
        {
        }

        public bool Parallel
        {
            get => _Parallel;
            // Every assignment, including the one made while reading a file, refreshes the label
            // under the component so it matches the stored flag.
            set
            {
                _Parallel = value;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            Message = $"Parallel: {(Parallel ? "Yes" : "No")}";
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The flag is restored through the property so the message label is rebuilt too;
            // base.Read then loads the parameters.
            Parallel = reader.GetBoolean("Parallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // This key must match the one read in Read, or the flag will not survive saving and
            // reopening.
            writer.SetBoolean("Parallel", Parallel);
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);

            // Parallel toggle with color feedback
            var parallelItem = new ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                // Flipping the flag alone does not recompute; ExpireSolution(true) reruns
                // SolveInstance in the new mode.
                Parallel = !Parallel;
                ExpireSolution(true);
            })
            {
                // Green means parallel is on and violet-red means it is off; the colour is set
                // when the menu is built and restored on MouseLeave after the orange hover colour.
                Checked = Parallel,
                BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed
            };

            parallelItem.MouseEnter += (sender, e) => parallelItem.BackColor = Color.Orange;
            parallelItem.MouseLeave += (sender, e) => parallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(parallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "List of Brep geometries", GH_ParamAccess.list);
            pManager.AddBrepParameter("BrepIx", "BrIx", "Optional list of Breps to check against", GH_ParamAccess.list);
            // Both tolerance defaults follow the active document's absolute tolerance, or 0.001
            // when no document is open.
            pManager.AddNumberParameter("t", "t", "Tolerance", GH_ParamAccess.item, RhinoDoc.ActiveDoc != null ? RhinoDoc.ActiveDoc.ModelAbsoluteTolerance : 0.001);
            pManager.AddNumberParameter("ot", "ot", "Overlap tolerance", GH_ParamAccess.item, RhinoDoc.ActiveDoc != null ? RhinoDoc.ActiveDoc.ModelAbsoluteTolerance : 0.001);
            pManager[1].Optional = true; // BrepIx is optional
            pManager[2].Optional = true; // Tolerance is optional
            pManager[3].Optional = true; // Overlap tolerance is optional
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("int-Brep", "intBr", "Intersecting BREPs", GH_ParamAccess.list);
            pManager.AddBrepParameter("noint-Brep", "noBr", "Non-intersecting BREPs", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result", "R", "Intersection result", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Get inputs
            List<Brep> breps = new List<Brep>();
            // With no Breps nothing is written, so all three outputs stay empty.
            if (!da.GetDataList(0, breps) || breps == null || breps.Count == 0)
                return;

            List<Brep> brepsIx = new List<Brep>();
            // A missing or empty BrepIx list selects self-collision mode instead of comparing
            // against nothing.
            bool hasCombinationData = da.GetDataList(1, brepsIx) && brepsIx != null && brepsIx.Count > 0;
            double tol = RhinoDoc.ActiveDoc != null ? RhinoDoc.ActiveDoc.ModelAbsoluteTolerance : 0.001;
            // GetData leaves these locals unchanged when an input has no data, so the document
            // tolerance is the fallback.
            double tolerance = tol;
            double overlapTolerance = tol;
            da.GetData(2, ref tolerance);
            da.GetData(3, ref overlapTolerance);

            // A zero or negative tolerance is replaced by RhinoMath.ZeroTolerance before any
            // intersection call.
            if (tolerance <= 0) tolerance = RhinoMath.ZeroTolerance;

            // Prepare concurrent bags for results
            var intersectingBag = new ConcurrentBag<Brep>();
            var nonIntersectingBag = new ConcurrentBag<Brep>();

            // Number of breps
            int count = breps.Count;

            // Precompute bounding boxes (done once, not per-pair)
            BoundingBox[] brepBounds = breps
                .Select(b => b != null && b.IsValid ? b.GetBoundingBox(true) : BoundingBox.Empty)
                .ToArray();

            if (hasCombinationData)
            {
                // Mode: individual items checked against BrepIx items
                BoundingBox[] brepIxBounds = brepsIx
                    .Select(b => b != null && b.IsValid ? b.GetBoundingBox(true) : BoundingBox.Empty)
                    .ToArray();

                // Result per input brep: true if intersecting any BrepIx item
                bool[] result = new bool[count];

                // Each call writes only its own result[i] slot, and the bags are concurrent
                // collections, so the delegate can run on several threads at once.
                Action<int> process = (i) =>
                {
                    Brep A = breps[i];
                    // A null or invalid input Brep goes into neither Brep output and keeps the
                    // default false in Result.
                    if (A == null || !A.IsValid) return;
                    BoundingBox bbA = brepBounds[i];
                    bool hit = false;

                    for (int j = 0; j < brepsIx.Count; j++)
                    {
                        Brep IX = brepsIx[j];
                        if (IX == null || !IX.IsValid) continue;
                        // Null or invalid BrepIx items were given BoundingBox.Empty, which is
                        // invalid, so the box test rejects them.
                        if (!QuickBoundingBoxIntersection(bbA, brepIxBounds[j])) continue;

                        Curve[] intCurves;
                        Point3d[] intPoints;
                        bool didIntersect = Rhino.Geometry.Intersect.Intersection.BrepBrep(A, IX, tolerance, out intCurves, out intPoints);
                        // A true return alone does not count as a hit; at least one intersection
                        // curve or point must come back.
                        if (didIntersect && (intCurves?.Length > 0 || intPoints?.Length > 0))
                        {
                            hit = true;
                            // One hit is enough to classify this Brep, so the remaining BrepIx
                            // items are skipped.
                            break;
                        }
                    }

                    result[i] = hit;
                    if (hit) intersectingBag.Add(A);
                    else nonIntersectingBag.Add(A);
                };

                // Execute in parallel or sequential mode
                if (Parallel)
                    System.Threading.Tasks.Parallel.For(0, count, process);
                else
                {
                    for (int i = 0; i < count; i++)
                        process(i);
                }

                // Output lists
                da.SetDataList(0, intersectingBag.ToList());
                // The two Brep lists come from bags whose order does not follow the input indices;
                // only Result is aligned one-to-one with the input list.
                da.SetDataList(1, nonIntersectingBag.ToList());
                da.SetDataList(2, result.ToList());
            }
            else
            {
                // Mode: self-collision among breps
                bool[] hasIntersections = new bool[count];

                // Each call compares index i only with later indices, so every unordered pair is
                // tested once across all i; for 4 Breps that is 3+2+1+0 = 6 tests.
                Action<int> process = (i) =>
                {
                    Brep A = breps[i];
                    if (A == null || !A.IsValid) return;
                    BoundingBox bbA = brepBounds[i];

                    for (int j = i + 1; j < count; j++)
                    {
                        Brep B = breps[j];
                        if (B == null || !B.IsValid) continue;
                        if (!QuickBoundingBoxIntersection(bbA, brepBounds[j])) continue;

                        Curve[] intCurves;
                        Point3d[] intPoints;
                        bool didIntersect = Rhino.Geometry.Intersect.Intersection.BrepBrep(A, B, tolerance, out intCurves, out intPoints);
                        if (didIntersect && (intCurves?.Length > 0 || intPoints?.Length > 0))
                        {
                            hasIntersections[i] = true;
                            // Both members of a pair are marked because the pair is never tested
                            // again from j's side. Flags are only ever set to true, never cleared,
                            // so concurrent writes to one index from different i give the same
                            // outcome.
                            hasIntersections[j] = true;
                        }
                    }
                };

                // Execute in parallel or sequential mode
                if (Parallel)
                    System.Threading.Tasks.Parallel.For(0, count, process);
                else
                {
                    for (int i = 0; i < count; i++)
                        process(i);
                }

                // Sequential final sorting for predictable order
                var result = new List<bool>(count);
                // Classification waits until all pair tests finish, because any index's flag can
                // be set by another i until then.
                for (int i = 0; i < count; i++)
                {
                    var brep = breps[i];
                    if (hasIntersections[i])
                    {
                        // A null entry gives false in Result but appears in no Brep output. A
                        // non-null invalid Brep is skipped in the tests and ends up among the
                        // non-intersecting ones, while in BrepIx mode it is left out.
                        if (brep != null) intersectingBag.Add(brep);
                        result.Add(true);
                    }
                    else
                    {
                        if (brep != null) nonIntersectingBag.Add(brep);
                        result.Add(false);
                    }
                }

                // Outputs
                da.SetDataList(0, intersectingBag.ToList());
                da.SetDataList(1, nonIntersectingBag.ToList());
                da.SetDataList(2, result);
            }
        }

        /// <summary>
        /// Axis-aligned overlap test that counts touching boxes as overlapping, so a.Max.X = 1 and
        /// b.Min.X = 1 pass. If either box is invalid, as BoundingBox.Empty is, it returns false.
        /// </summary>
        private static bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b)
        {
            return a.IsValid && b.IsValid &&
                   !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        /// <summary>
        /// Falls back to the ColBrep resource when ColBrepPus is null.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ColBrepPus ?? Properties.Resources.ColBrep;

        /// <summary>
        /// Grasshopper matches saved instances to the component by this id, so it must stay
        /// constant.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B67890AB-4567-1234-ABCD-1234567890AB");
    }
}
