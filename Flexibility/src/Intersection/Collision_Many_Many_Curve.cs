using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Windows.Forms;

namespace Flexibility.Intersections
{
    /// <summary>
    /// Sorts curves into those that intersect at least one other curve in the same list and those
    /// that intersect none.
    /// </summary>
    public class Collision_Many_Many_Curve : GH_Component
    {
        // Parallel processing variable
        private bool _Parallel = true; // Stores whether parallel processing is enabled

        public Collision_Many_Many_Curve()
            : base("Collision Many|Many Curve", "Collision Many|Many Curve Fast",
                "Flexibility(Plugin)!!!\n\fTest for many|many collision between Curves Fast",
                "Flexibility", "Intersect")
        {
        }

        // Parallel property with update on change
        public bool Parallel
        {
            get => _Parallel; // Getter for parallel processing toggle
            set
            {
                _Parallel = value; // Setter for parallel processing toggle
                UpdateMessage(); // Update the component's message based on the new value
            }
        }

        private void UpdateMessage()
        {
            string message = "Parallel: " + (Parallel ? "Yes" : "No");
            Message = message; // Update the displayed message
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            Parallel = reader.GetBoolean("Parallel"); // Read the parallel setting from file
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("Parallel", Parallel); // Save the parallel setting to file
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            Menu_AppendSeparator(menu); // Separator in the menu
            ToolStripMenuItem ParallelItem = new ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                Parallel = !Parallel; // Toggle the Parallel property
                ExpireSolution(true); // Update immediately on toggle
            })
            {
                Checked = Parallel, // Visual check state
                BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed // Highlight when enabled
            };

            // Mouse hover colors
            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = Color.Orange;
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(ParallelItem); // Add menu item to the dropdown
        }



        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input parameters
            pManager.AddCurveParameter("Curve", "Cr", "List of Curves", GH_ParamAccess.list); // Curves to check for intersection
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output parameters
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting Curves", GH_ParamAccess.list); // Intersecting curves
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting Curves", GH_ParamAccess.list); // Non-intersecting curves
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list); // Intersection status for each curve
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Data access
            List<Curve> curves = new List<Curve>(); // List of curves to check
            // No early return here: an empty input yields empty output lists.
            DA.GetDataList(0, curves); // Retrieve input curves

            // Bags for thread-safe parallel processing
            List<Curve> intersectingCurvesBag = new List<Curve>();
            List<Curve> nonIntersectingCurvesBag = new List<Curve>();
            List<bool> results = new List<bool>();

            // Convert to array for processing
            Curve[] curveArray = curves.ToArray();

            // Cache bounding boxes to avoid redundant calculations
            BoundingBox[] bounds = curveArray.Select(c => c == null ? BoundingBox.Empty : c.GetBoundingBox(true)).ToArray();

            // Track which curves have intersections
            bool[] hasIntersections = new bool[curveArray.Length];

            // Action definition for intersection check
            Action<int> intersectionAction = (i) =>
            {
                // Get current curve and its bounding box for comparison
                Curve curveI = curveArray[i];
                BoundingBox boundI = bounds[i];
                if (curveI == null) return;

                // Compare against remaining curves
                for (int j = i + 1; j < curveArray.Length; j++)
                {
                    if (curveArray[j] == null || !QuickBoundingBoxIntersection(boundI, bounds[j])) continue; // Quick bounding box check

                    // Precise intersection test using Rhino geometry library
                    CurveIntersections intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(curveI, curveArray[j],
                                                                   RhinoDoc.ActiveDoc.ModelAbsoluteTolerance,
                                                                   RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

                    if (intersections != null && intersections.Count > 0)
                    {
                        // Flags are only ever set to true, so two tasks that mark the same index
                        // store the same value.
                        hasIntersections[i] = true;
                        // Marking j here is required, because the task for j never looks back at
                        // lower indices.
                        hasIntersections[j] = true; // Mark both curves if intersection found
                    }
                }
            };

            // Parallel or sequential execution
            if (Parallel)
                System.Threading.Tasks.Parallel.For(0, curves.Count, intersectionAction);
            else
            {
                for (int i = 0; i < curves.Count; i++)
                    intersectionAction(i);
            }

            // Populate outputs based on intersection results
            for (int i = 0; i < curveArray.Length; i++)
            {
                if (hasIntersections[i])
                {
                    intersectingCurvesBag.Add(curveArray[i]);
                    // Results are appended in input order, so Results lines up with the input
                    // list.
                    results.Add(true);
                }
                else
                {
                    nonIntersectingCurvesBag.Add(curveArray[i]);
                    results.Add(false);
                }
            }

            // Set output data
            DA.SetDataList(0, intersectingCurvesBag.ToList());
            DA.SetDataList(1, nonIntersectingCurvesBag.ToList());
            DA.SetDataList(2, results);
        }

        /// <summary>
        /// Strict comparisons mean boxes that just touch still go on to the precise test.
        /// </summary>
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b) =>
            !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
            a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
            a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);

        // Protected Icon property to get the component's icon
        protected override Bitmap Icon => Properties.Resources.CoCurve;



        // Unique component GUID for identification
        public override Guid ComponentGuid => new Guid("ACDE4321-BACB-9876-1234-87654321DCBA");
    }
}
