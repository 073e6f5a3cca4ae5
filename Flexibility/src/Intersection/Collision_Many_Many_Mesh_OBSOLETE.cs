/*
 * Splits a list of meshes into those that meet at least one other mesh in the list and those that
 * meet none. SolveInstance computes a bounding box per mesh, then tests each unordered pair once:
 * QuickBoundingBoxIntersection filters out distant pairs before the fast mesh–mesh intersection
 * runs. Hits go into a shared bool array, filled by Parallel.For or a plain loop depending on the
 * Parallel flag. That flag is saved with the document, shown as the component caption and toggled
 * from the context menu.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Flexibility.Properties;

namespace Flexibility.Intersections
{
    public class Collision_Many_Many_Mesh_OBSOLETE : GH_Component
    {
        /// <summary>
        /// New instances start in parallel mode; Read overwrites this with the saved value.
        /// </summary>
        bool _Parallel = true;
        public Collision_Many_Many_Mesh_OBSOLETE()
          : base("Collision Many|Many Mesh", "Collision Many|Many Mesh Fast",
              "Flexibility(Plugin)!!!\n\fTest for many|many collision between Meshes Fast", //desc
              "Flexibility", "Intersect")
        {
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar tab while saved definitions that use
        /// it can still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden; // removed from TAB  

        /// <summary>
        /// The setter keeps the caption in step with the flag, including when Read restores it.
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
            // Goes through the property so the caption updates right after loading.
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
                // Expiring with recompute makes the toggle take effect at once.
                ExpireSolution(true);
            })
            {
                Checked = Parallel,
                BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed
            };

            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = Color.Orange;
            // When the mouse leaves, the colour is reset from the current flag: green when
            // parallel, violet-red when sequential.
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(ParallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Ms", "List of Meshes", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting Meshes", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting Meshes", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list);
        }

        /// <summary>
        /// A mesh is marked intersecting if any pair that includes it yields intersection segments.
        /// For meshes A, B, C where only B and C cross, Results is false, true, true, and
        /// Non-Intersections holds A alone.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Mesh> Msh = new List<Mesh>();
            DA.GetDataList(0, Msh);

            List<Mesh> intersectingBag = new List<Mesh>();
            List<Mesh> nonIntersectingBag = new List<Mesh>();
            List<bool> result = new List<bool>();

            // Create arrays for parallel processing
            var meshArray = Msh.ToArray();
            // The box array shares indices with meshArray, so bounds[i] belongs to meshArray[i].
            var bounds = meshArray.Select(m => m.GetBoundingBox(true)).ToArray();

            // Use boolean array for lock-free marking
            var hasIntersections = new bool[meshArray.Length];

            // Parallel check for intersections
            Action<int> checkIntersection = (i) =>
            {
                // Worker i only looks at later indices, so each pair is intersected once while
                // both members get marked. Marks only go from false to true, so concurrent writes
                // cannot undo a hit.
                var currentMesh = meshArray[i];
                var currentBounds = bounds[i];

                // Check against all subsequent meshes
                for (int j = i + 1; j < meshArray.Length; j++)
                {
                    // Quick bounding box check first
                    if (!QuickBoundingBoxIntersection(currentBounds, bounds[j]))
                        continue;

                    // Perform exact intersection check
                    var intersections = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(currentMesh, meshArray[j]);
                    // MeshMeshFast takes no tolerance argument here, unlike the Brep and curve
                    // tests.
                    if (intersections != null && intersections.Length > 0)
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
                System.Threading.Tasks.Parallel.For(0, Msh.Count, checkIntersection);
            else
            {
                // Running the same closure in index order gives the same marks as the parallel
                // branch.
                for (int i = 0; i < Msh.Count; i++)
                    checkIntersection(i);
            }

            // Sort results (fast, single-threaded)
            for (int i = 0; i < meshArray.Length; i++)
            {
                // This partition runs after all workers are done, and it keeps the input order
                // inside both output lists.
                if (hasIntersections[i])
                {
                    intersectingBag.Add(meshArray[i]);
                    result.Add(true);
                }
                else
                {
                    nonIntersectingBag.Add(meshArray[i]);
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
            // Boxes count as overlapping unless one axis separates them. Because the comparisons
            // are strict, boxes that share only a face still go on to the exact mesh test.
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        protected override System.Drawing.Bitmap Icon => Resources.ColMesh;
        /// <summary>
        /// Grasshopper uses this id to match saved instances to this class.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DCBA4321-ABCD-9876-1234-ECBA654321BC");
    }
}
