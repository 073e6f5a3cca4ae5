/*
 * Flags which curves in a list cross at least one other curve in the same list, and splits them
 * into intersecting and non-intersecting outputs. SolveInstance caches each curve's bounding box.
 * For every unordered pair whose boxes overlap, it runs a curve-curve intersection at the active
 * document's absolute tolerance and flags both curves on any hit. The pair rows run through
 * Parallel.For or a plain loop according to the Parallel flag, which is stored with the document
 * and toggled from the context menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flexibility.Properties;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Rhino;
using Rhino.Geometry;
using System.Drawing;
using System.Collections.Concurrent;

namespace Flexibility.Intersections
{
    public class Collision_Many_Many_Curve_OBSOLETE : GH_Component
    {
        private bool _Parallel = true;
        public Collision_Many_Many_Curve_OBSOLETE() : base("Collision Many|Many Curve", "Collision Many|Many Curve Fast", "Flexibility(Plugin)!!!\n" +
            "\fTest for many|many collision between Curves Fast", "Flexibility", "Intersect")
        {
        }
        public bool Parallel
        {
            get => _Parallel;
            set
            {
                // Updating Message here keeps the label correct whether the flag changes from the
                // menu or from Read.
                _Parallel = value;
                UpdateMessage();
            }
        }
        private void UpdateMessage()
        {
            var msg = $"Parallel: {(Parallel ? "Yes" : "No")}";
            Message = msg;
        }
        public override bool Read(GH_IReader reader)
        {
            // Going through the property refreshes Message after the document loads.
            Parallel = reader.GetBoolean("Parallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("Parallel", Parallel);
            return base.Write(writer);
        }
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendSeparator(menu);
            var ParallelItem = new System.Windows.Forms.ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                // Toggling expires the solution with recompute, so the outputs follow the new mode
                // immediately.
                Parallel = !Parallel;
                ExpireSolution(true);
            })
            {
                Checked = Parallel,
                BackColor = Parallel ? System.Drawing.Color.LightGreen : System.Drawing.Color.MediumVioletRed
            };
            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = System.Drawing.Color.Orange;
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? System.Drawing.Color.LightGreen : System.Drawing.Color.MediumVioletRed;
            menu.Items.Add(ParallelItem);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Cr", "List of Curves", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting Curves", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting Curves", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list);
        }

        /// <summary>
        /// Writes one flag per input curve to results, in input order, alongside the two sorted
        /// curve lists.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var featureBZSrfs = new List<Curve>();
            DA.GetDataList(0, featureBZSrfs);

            var intersecting = new List<Curve>();
            var nonIntersecting = new List<Curve>();
            var results = new List<bool>();

            // Convert list to array for efficient access
            var curves = featureBZSrfs.ToArray();
            var bounds = curves.Select(c => c.GetBoundingBox(true)).ToArray();
            var hasIntersections = new bool[curves.Length];

            // Because j starts at i+1, each pair is tested once; for example, 5 curves give 10
            // pair tests. Rows only ever set flags to true, so running them in parallel does not
            // change the outcome.
            var action = (Action<int>)(i =>
            {
                var current = curves[i];
                var bounds1 = bounds[i];
                for (int j = i + 1; j < curves.Length; j++)
                {
                    if (!QuickBoundingBoxIntersection(bounds1, bounds[j]))
                        continue;
                    // The tolerance is read from RhinoDoc.ActiveDoc at solve time, so the results
                    // follow the tolerance of the open document.
                    var result = Rhino.Geometry.Intersect.Intersection.CurveCurve(current, curves[j], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    if (result != null && result.Count > 0)
                    {
                        hasIntersections[i] = true;
                        hasIntersections[j] = true;
                    }
                }
            });

            if (Parallel)
                System.Threading.Tasks.Parallel.For(0, featureBZSrfs.Count, action);
            else
            {
                for (int i = 0; i < featureBZSrfs.Count; i++)
                    action(i);
            }

            // Sort results
            for (int i = 0; i < curves.Length; i++)
            {
                // The split runs after every row has completed, so each flag is final before it is
                // read.
                if (hasIntersections[i])
                {
                    intersecting.Add(curves[i]);
                    results.Add(true);
                }
                else
                {
                    nonIntersecting.Add(curves[i]);
                    results.Add(false);
                }
            }

            // Set output
            DA.SetDataList(0, intersecting.ToList());
            DA.SetDataList(1, nonIntersecting.ToList());
            DA.SetDataList(2, results);
        }

        /// <summary>
        /// Same strict separating-axis test as the geometry component: touching boxes still count
        /// as overlapping.
        /// </summary>
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b)
        {
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }
        protected override Bitmap Icon => Resources.CoCurve;

        public override Guid ComponentGuid => new Guid("ACDE4321-BACB-9876-1234-87654321DCBA");
        /// <summary>
        /// Hidden exposure keeps the component off the panel, while the fixed GUID lets documents
        /// that already contain it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
