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
    /// Sorts Breps into those that intersect at least one other Brep in the same list and those
    /// that intersect none.
    /// </summary>
    public class Collision_Many_Many_Brep : GH_Component
    {
        // Parallel processing variable
        private bool _Parallel = true; // Stores whether parallel processing is enabled

        public Collision_Many_Many_Brep()
            : base("Collision Many|Many Brep", "Collision Many|Many Brep Fast",
                "Flexibility(Plugin)!!!\n\fn\f \"" + "Test for many|many collision between BREPs Fast",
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



        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Register input parameters
            pManager.AddBrepParameter("Brep", "Br", "List of BREPs", GH_ParamAccess.list); // List of Breps
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Register output parameters
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting BREPs", GH_ParamAccess.list); // List of intersecting Breps
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting BREPs", GH_ParamAccess.list); // List of non-intersecting Breps
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list); // Intersection result
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Data access
            List<Brep> breps = new List<Brep>(); // List of Breps to check for intersections
            // An empty input produces three empty outputs, because the loops run zero times.
            DA.GetDataList(0, breps); // Retrieve input Breps

            // Bags for thread-safe parallel processing
            List<Brep> intersectingBrepsBag = new List<Brep>(); // List of Breps with intersections
            List<Brep> nonIntersectingBrepsBag = new List<Brep>(); // List of Breps without intersections
            List<bool> results = new List<bool>(); // Result of intersection check for each Brep

            // Convert to array for processing
            Brep[] brepArray = breps.ToArray();

            // Cache bounding boxes to avoid redundant calculations
            BoundingBox[] bounds = brepArray.Select(b => b == null ? BoundingBox.Empty : b.GetBoundingBox(true)).ToArray();

            // Track which Breps have intersections
            bool[] hasIntersections = new bool[brepArray.Length];

            // Action definition for intersection check
            Action<int> intersectionAction = (i) =>
            {
                Brep brepI = brepArray[i]; // Brep at index i
                BoundingBox boundI = bounds[i]; // Bounding box for Brep at index i
                if (brepI == null) return; // Null items intersect nothing

                // Each unordered pair is tested once. With 5 Breps that is 10 calls at most,
                // before box rejection.
                for (int j = i + 1; j < brepArray.Length; j++)
                {
                    if (brepArray[j] == null || !QuickBoundingBoxIntersection(boundI, bounds[j])) continue; // Quick bounding box check

                    // Precise intersection test using Rhino geometry library
                    if (Rhino.Geometry.Intersect.Intersection.BrepBrep(brepI, brepArray[j], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance,
                                              out Curve[] intersectionCurves,
                                              out Point3d[] intersectionPoints) &&
                        (intersectionCurves.Length != 0 || intersectionPoints.Length != 0))
                    {
                        // Both indices are set because the later index never re-tests earlier
                        // ones. Writes are only ever true.
                        hasIntersections[i] = true;
                        hasIntersections[j] = true;
                    }
                }
            };

            // Parallel or sequential execution
            if (Parallel)
                System.Threading.Tasks.Parallel.For(0, breps.Count, intersectionAction);
            else
            {
                for (int i = 0; i < breps.Count; i++)
                    intersectionAction(i);
            }

            // Populate results
            for (int i = 0; i < brepArray.Length; i++)
            {
                if (hasIntersections[i])
                {
                    intersectingBrepsBag.Add(brepArray[i]);
                    // Results follow input order and line up with the input list.
                    results.Add(true);
                }
                else
                {
                    nonIntersectingBrepsBag.Add(brepArray[i]);
                    results.Add(false);
                }
            }

            // Set outputs
            DA.SetDataList(0, intersectingBrepsBag.ToList());
            DA.SetDataList(1, nonIntersectingBrepsBag.ToList());
            DA.SetDataList(2, results);
        }

        /// <summary>
        /// Strict comparisons make touching boxes count as overlapping.
        /// </summary>
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b) =>
            !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
            a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
            a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);

        // Protected Icon property to get the component's icon
        protected override Bitmap Icon => Properties.Resources.ColBrep;



        // Unique component GUID for identification
        public override Guid ComponentGuid => new Guid("EC431928-1234-5678-ABCD-9F87654321AB");
    }
}
