/*
 * Sorts each Brep of a first list by whether it meets any Brep of a second list, as a Grasshopper
 * component. SolveInstance reads both lists and a tolerance and caches one bounding box per Brep.
 * It then runs a per-index check, through Parallel.For or a plain loop depending on the Parallel
 * flag. Each check rejects pairs by box overlap before calling the exact Brep–Brep intersection.
 * The flag is shown as the component message, toggled from the context menu, and saved in the file
 * under the key "Parallel".
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Flexibility.Intersections
{
    public class Collision_Many_Many_Brep_Custom : GH_Component
    {
        // Parallel processing variable
        private bool _Parallel = true;

        public Collision_Many_Many_Brep_Custom()
            : base("Collision Many|Many Brep Custom", "Collision Many|Many",
                "Flexibility(Plugin)!!!\n\fTest for many|many collision between BREPs with external BrepIx input",
                "Flexibility", "Intersect")
        {
        }

        // Parallel property with update on change
        public bool Parallel
        {
            get => _Parallel;
            // Each assignment, including the one in Read, refreshes the message, so the label
            // follows every change of the flag.
            set
            {
                _Parallel = value;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            string message = "Parallel: " + (Parallel ? "Yes" : "No");
            Message = message;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Uses the same key that Write stores, so both names must match for a saved file to
            // restore the setting.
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
            ToolStripMenuItem ParallelItem = new ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                Parallel = !Parallel;
                // Expiring with recompute set to true reruns SolveInstance at once in the new
                // execution mode.
                ExpireSolution(true);  // Update immediately on toggle
            })
            {
                Checked = Parallel,
                BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed
            };

            // Mouse hover colors
            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = Color.Orange;
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(ParallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input parameters
            pManager.AddBrepParameter("Brep", "Br", "List of Brep geometries", GH_ParamAccess.list);
            pManager.AddBrepParameter("BrepIx", "BrIx", "List of Breps to check against", GH_ParamAccess.list);
            // Defaults to the active document's absolute tolerance as it is when the component
            // registers its inputs.
            pManager.AddNumberParameter("t", "t", "Tolerance", GH_ParamAccess.item, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            pManager.AddNumberParameter("ot", "ot", "Overlap tolerance", GH_ParamAccess.item, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output parameters
            pManager.AddBrepParameter("int-Brep", "intBr", "Intersecting BREPs", GH_ParamAccess.list);
            pManager.AddBrepParameter("noint-Brep", "noBr", "Non-intersecting BREPs", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result", "R", "Intersection result", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> breps = new List<Brep>();
            List<Brep> brepsIx = new List<Brep>();
            // Starts at the document tolerance and is replaced by input t only when that input
            // yields a value.
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            // If either list cannot be read, the method returns before any output is set.
            if (!da.GetDataList(0, breps)) return;
            if (!da.GetDataList(1, brepsIx)) return;
            da.GetData(2, ref tolerance);

            ConcurrentBag<Brep> intersectingBag = new ConcurrentBag<Brep>();
            ConcurrentBag<Brep> nonIntersectingBag = new ConcurrentBag<Brep>();
            // Has one slot per input Brep, and each iteration writes only its own index, so
            // parallel iterations never share an element.
            bool[] result = new bool[breps.Count];

            // Computes each box once, so the inner loop reuses it across up to breps.Count ×
            // brepsIx.Count pairs.
            BoundingBox[] brepBounds = breps.Select(b => b.GetBoundingBox(true)).ToArray();
            BoundingBox[] brepIxBounds = brepsIx.Select(b => b.GetBoundingBox(true)).ToArray();

            Action<int> parallelAction = i =>
            {
                bool intersects = false;
                Brep brep = breps[i];
                BoundingBox brepBound = brepBounds[i];

                // Tests this Brep against each Brep of the second list; for example, 2 inputs and
                // 3 check Breps make at most 6 pair tests, fewer after box rejects and early
                // exits.
                for (int j = 0; j < brepsIx.Count; j++)
                {
                    if (!QuickBoundingBoxIntersection(brepBound, brepIxBounds[j]))
                        continue;

                    Curve[] intersectionCurves;
                    Point3d[] intersectionPoints;
                    bool hasIntersection = Rhino.Geometry.Intersect.Intersection.BrepBrep(brep, brepsIx[j],
                        tolerance,
                        out intersectionCurves, out intersectionPoints);

                    // A pair counts as touching when the exact test yields at least one curve or
                    // point. The first such pair ends the loop, so if a Brep's second check hits,
                    // its third is never tested.
                    if (intersectionCurves.Length > 0 || intersectionPoints.Length > 0)
                    {
                        intersects = true;
                        break;
                    }
                }

                result[i] = intersects;
                // ConcurrentBag accepts adds from several threads but keeps no order, so the two
                // Brep outputs need not follow input order, while result does.
                if (intersects)
                    intersectingBag.Add(brep);
                else
                    nonIntersectingBag.Add(brep);
            };

            if (Parallel)
                System.Threading.Tasks.Parallel.For(0, breps.Count, parallelAction);
            else
                for (int i = 0; i < breps.Count; i++)
                    parallelAction(i);

            da.SetDataList(0, intersectingBag.ToList());
            da.SetDataList(1, nonIntersectingBag.ToList());
            da.SetDataList(2, result);
        }

        /// <summary>
        /// Boxes overlap unless they are apart on some axis. The comparisons are strict, so boxes
        /// that only touch, such as a.Max.X = 2 and b.Min.X = 2, still go on to the exact test.
        /// </summary>
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b) =>
            !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
            a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
            a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);

        protected override Bitmap Icon => Properties.Resources.ColBrepPus;
        public override Guid ComponentGuid => new Guid("B67890AB-4567-1234-ABCD-1234567890AB");
    }
}
