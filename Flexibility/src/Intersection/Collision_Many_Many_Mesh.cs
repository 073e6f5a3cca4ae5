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
    /// Sorts meshes into those that intersect at least one other mesh in the same list and those
    /// that intersect none.
    /// </summary>
    public class Collision_Many_Many_Mesh : GH_Component
    {
        // Parallel processing variable
        private bool _Parallel = true; // Stores whether parallel processing is enabled

        public Collision_Many_Many_Mesh()
            : base("Collision Many|Many Mesh", "Collision Many|Many Mesh Fast",
                "Flexibility(Plugin)!!!\n\fTest for many|many collision between Meshes Fast",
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
            pManager.AddMeshParameter("Mesh", "Ms", "List of Meshes", GH_ParamAccess.list); // Meshes to check for intersection
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output parameters
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting Meshes", GH_ParamAccess.list); // Intersecting meshes
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting Meshes", GH_ParamAccess.list); // Non-intersecting meshes
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list); // Intersection status for each mesh
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Data access
            List<Mesh> meshes = new List<Mesh>(); // List of meshes to check
            // An empty input gives empty outputs.
            DA.GetDataList(0, meshes); // Retrieve input meshes

            // Bags for thread-safe parallel processing
            List<Mesh> intersectingMeshesBag = new List<Mesh>();
            List<Mesh> nonIntersectingMeshesBag = new List<Mesh>();
            List<bool> results = new List<bool>();

            // Convert to array for processing
            Mesh[] meshArray = meshes.ToArray();

            // Cache bounding boxes to avoid redundant calculations
            BoundingBox[] bounds = meshArray.Select(m => m != null ? m.GetBoundingBox(true) : BoundingBox.Empty).ToArray();

            // Track which meshes have intersections
            bool[] hasIntersections = new bool[meshArray.Length];

            // Action definition for intersection check
            Action<int> intersectionAction = (i) =>
            {
                // Get current mesh and its bounding box for comparison
                Mesh meshI = meshArray[i];
                if (meshI == null) return;
                BoundingBox boundI = bounds[i];

                // Compare against remaining meshes
                for (int j = i + 1; j < meshArray.Length; j++)
                {
                    if (meshArray[j] == null) continue;
                    if (!QuickBoundingBoxIntersection(boundI, bounds[j])) continue; // Quick bounding box check

                    // Precise intersection test using Rhino geometry library
                    Line[] intersections = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(meshI, meshArray[j]);
                    // A null return is treated the same as no intersection.
                    if (intersections != null && intersections.Length != 0)
                    {
                        hasIntersections[i] = true;
                        // Required because the task for j only checks higher indices.
                        hasIntersections[j] = true; // Mark both meshes if intersection found
                    }
                }
            };

            // Parallel or sequential execution
            if (Parallel)
                System.Threading.Tasks.Parallel.For(0, meshes.Count, intersectionAction);
            else
            {
                for (int i = 0; i < meshes.Count; i++)
                    intersectionAction(i);
            }

            // Populate outputs based on intersection results
            for (int i = 0; i < meshArray.Length; i++)
            {
                if (hasIntersections[i])
                {
                    intersectingMeshesBag.Add(meshArray[i]);
                    results.Add(true);
                }
                else
                {
                    nonIntersectingMeshesBag.Add(meshArray[i]);
                    results.Add(false);
                }
            }

            // Set output data
            DA.SetDataList(0, intersectingMeshesBag.ToList());
            DA.SetDataList(1, nonIntersectingMeshesBag.ToList());
            DA.SetDataList(2, results);
        }

        /// <summary>
        /// Boxes that only touch still pass to the precise test.
        /// </summary>
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b) =>
            !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
            a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
            a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);

        // Protected Icon property to get the component's icon
        protected override Bitmap Icon => Properties.Resources.ColMesh;



        // Unique component GUID for identification
        public override Guid ComponentGuid => new Guid("DCBA4321-ABCD-9876-1234-ECBA654321BC");
    }
}
