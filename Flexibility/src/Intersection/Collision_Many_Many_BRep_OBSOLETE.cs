/*
 * Splits a list of Breps into those that touch or cross at least one other Brep in the list and
 * those that touch none. SolveInstance drops null inputs, precomputes one bounding box per Brep,
 * and tests each unordered pair once: QuickBoundingBoxIntersection filters out pairs whose boxes
 * cannot meet before the exact Rhino Brep–Brep intersection runs. Hits are recorded in a shared
 * bool array, filled either by Parallel.For or by a plain loop depending on the Parallel flag,
 * which is saved with the document and toggled from the context menu.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Flexibility.Properties;
using System.Drawing;

namespace Flexibility.Intersections
{
    public class Collision_Many_Many_BRep_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Backing field for Parallel; new instances start in parallel mode until Read restores a
        /// saved value.
        /// </summary>
        bool _Parallel = true;

        public Collision_Many_Many_BRep_OBSOLETE()
          : base("Collision Many|Many Brep", "Collision Many|Many Brep Fast",
              "Flexibility(Plugin)!!!\n\fn\f \"Test for many|many collision between BREPs Fast", //desc
              "Flexibility", "Intersect")
        {
        }

        /// <summary>
        /// The setter also refreshes the caption under the component, so the text matches the flag,
        /// including right after Read.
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
            // Assigning through the property rather than the field updates the caption as soon as
            // the saved value is loaded.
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

            // Clicking flips the mode and calls ExpireSolution(true), so the component recomputes
            // at once in the new mode.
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
            // On leave the colour comes from the current flag again: green for parallel,
            // violet-red for sequential.
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(ParallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "List of BREPs", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting BREPs", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting BREPs", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list);
        }

        /// <summary>
        /// A Brep is marked intersecting if any pair that contains it has curves or points in
        /// common at the active document's absolute tolerance. For Breps A, B, C where only A and C
        /// overlap, Results is true, false, true; Intersections holds A and C; Non-Intersections
        /// holds B.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Brep> Brps = new List<Brep>();
            DA.GetDataList(0, Brps);

            List<Brep> intersectingBag = new List<Brep>();
            List<Brep> nonIntersectingBag = new List<Brep>();
            List<bool> result = new List<bool>();

            // Create arrays for parallel processing
            Brps.RemoveAll(b => b == null);
            // After null removal this array and the box array share indices, so bounds[i] belongs
            // to brepArray[i].
            var brepArray = Brps.ToArray();
            // Null breps are removed from the list above so that every box can be computed.
            var bounds = brepArray.Select(b => b.GetBoundingBox(true)).ToArray();

            // Use boolean array for lock-free marking
            var hasIntersections = new bool[brepArray.Length];

            // Parallel check for intersections
            Action<int> checkIntersection = (i) =>
            {
                // Worker i compares only against indices greater than i, so each pair is tested
                // once, yet both members get marked. Entries only go from false to true, so the
                // order of writes does not change the result.
                var currentBrep = brepArray[i];
                var currentBounds = bounds[i];

                // Check against all subsequent breps
                for (int j = i + 1; j < brepArray.Length; j++)
                {
                    // Quick bounding box check first
                    if (!QuickBoundingBoxIntersection(currentBounds, bounds[j]))
                        continue;

                    // Perform exact intersection check
                    if (Rhino.Geometry.Intersect.Intersection.BrepBrep(currentBrep, brepArray[j],
                        RhinoDoc.ActiveDoc.ModelAbsoluteTolerance,
                        out var iX, out var pX) &&
                        (iX.Length > 0 || pX.Length > 0))
                    {
                        // Mark both as intersecting (no locks needed - bool array assignment is atomic)
                        hasIntersections[i] = true;
                        hasIntersections[j] = true;
                        // Could break here since we found an intersection
                        // But we continue to ensure all potential partners get marked
                    }
                }
            };

            // Execute parallel or sequential
            if (Parallel)
                System.Threading.Tasks.Parallel.For(0, Brps.Count, checkIntersection);
            else
            {
                for (int i = 0; i < Brps.Count; i++)
                    checkIntersection(i);
            }

            // Sort results (fast, single-threaded)
            for (int i = 0; i < brepArray.Length; i++)
            {
                // This pass runs after every worker has finished, and it keeps the input order
                // within each output list.
                if (hasIntersections[i])
                {
                    intersectingBag.Add(brepArray[i]);
                    result.Add(true);
                }
                else
                {
                    nonIntersectingBag.Add(brepArray[i]);
                    result.Add(false);
                }
            }

            // Set outputs
            DA.SetDataList(0, intersectingBag.ToList());
            DA.SetDataList(1, nonIntersectingBag.ToList());
            DA.SetDataList(2, result);
        }

        // Helper method for fast bounding box intersection
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b)
        {
            // The boxes are disjoint only if they are separated on some axis. The comparisons are
            // strict, so boxes that merely touch, e.g. a.Max.X = 5 and b.Min.X = 5, still pass to
            // the exact test.
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        protected override System.Drawing.Bitmap Icon => Resources.ColBrep;
        /// <summary>
        /// Grasshopper matches saved instances to this class by this id.
        /// </summary>
        public override Guid ComponentGuid => new Guid("EC431928-1234-5678-ABCD-9F87654321AB");
        public override GH_Exposure Exposure => GH_Exposure.hidden; // removed from TAB
    }
}
