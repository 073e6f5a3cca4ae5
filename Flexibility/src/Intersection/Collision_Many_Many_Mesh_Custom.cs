/*
 * Sorts input meshes into intersecting and non-intersecting lists and reports one boolean per
 * input mesh. When the second input holds meshes, each mesh of the first list is tested against
 * every mesh of the second; otherwise every pair within the first list is tested. Both paths
 * compute bounding boxes once, skip pairs whose boxes are apart, and only then call MeshMeshFast.
 * The per-mesh work runs through Parallel.For or a plain loop depending on the Parallel flag,
 * which is saved with the document and toggled from the context menu.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using System.Windows.Forms;
using Rhino;

namespace Flexibility.Intersections
{
    public class Collision_Many_Many_Mesh_Custom : GH_Component
    {
        /// <summary>
        /// Read by SolveInstance to choose between Parallel.For and a sequential loop.
        /// </summary>
        private bool _Parallel = true;
        /// <summary>
        /// Records whether the last solve ran in self-collision mode; the Icon property reads it.
        /// </summary>
        private bool _isSelfCollision = false;

        public Collision_Many_Many_Mesh_Custom()
          : base("Collision Many|Many Mesh Custom", "Collision Many|Many",
              "Flexibility(Plugin)!!!\n\f: Test for many|many collision between Meshes",
              "Flexibility", "Intersect")
        { }

        public bool Parallel
        {
            get => _Parallel;
            // Every assignment, including the one in Read, refreshes the text shown under the
            // component.
            set
            {
                _Parallel = value;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            string msg = $"Parallel: {(Parallel ? "Yes" : "No")}";
            Message = msg;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Reads the key that Write stores; going through the property also updates Message.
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
            // Flips the flag and expires the solution so the outputs are recomputed in the new
            // mode.
            var ParallelItem = new ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                Parallel = !Parallel;
                ExpireSolution(true);
            })
            {
                Checked = Parallel,
                BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed
            };
            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = Color.Orange;
            // Restores the state colour after the hover colour, using the flag's current value.
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(ParallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh geometry", GH_ParamAccess.list);
            pManager.AddMeshParameter("MeshIx", "MIx", "List of meshes to check against", GH_ParamAccess.list);
            // Leaving this input empty switches SolveInstance to self-collision among the first
            // list.
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("int-Mesh", "intM", "Intersecting Meshes", GH_ParamAccess.list);
            pManager.AddMeshParameter("noint-Mesh", "noM", "Non-intersecting Meshes", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result", "R", "Intersection Result", GH_ParamAccess.list);
        }


        /// If MeshIx is not provided, code will go to else statement where Self-Collision is checked
        /// If MeshIx is provided, code will concentrate on many-many collison checking
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var meshes = new List<Mesh>();
            // A missing or empty first input sets no outputs.
            if (!da.GetDataList(0, meshes) || meshes.Count == 0) return;

            var meshIx = new List<Mesh>();
            bool hasMeshIx = da.GetDataList(1, meshIx) && meshIx != null && meshIx.Count > 0;

            bool newSelfCollisionValue = !hasMeshIx;
            // A redraw is requested only when the mode changes, so the icon matches the active
            // mode.
            if (_isSelfCollision != newSelfCollisionValue)
            {
                _isSelfCollision = newSelfCollisionValue;
                RhinoApp.InvokeOnUiThread(new System.Action(() => OnDisplayExpired(true)));
            }
            if (hasMeshIx)
            {
                // Bags allow concurrent adds, so the order of the first two outputs need not
                // follow input order; the result array keeps input order by index.
                var IntersectingBag = new ConcurrentBag<Mesh>();
                var NonIntersectingBag = new ConcurrentBag<Mesh>();
                var result = new bool[meshes.Count];
                // Boxes are computed once per mesh, not once per pair; null meshes get an empty
                // box so indices stay aligned with the input lists.
                var meshBounds = meshes.Select(m =>  m != null ? m.GetBoundingBox(true) : BoundingBox.Empty).ToArray();
                var meshIxBounds = meshIx.Select(m => m != null ? m.GetBoundingBox(true) : BoundingBox.Empty).ToArray();

                // Each call writes only its own result slot, so parallel calls never write the
                // same entry.
                Action<int> checkAction = (i) =>
                {
                    bool intersecting = false;
                    Mesh m = meshes[i];

                    if (m == null)
                    {
                        // A null mesh gets false but joins neither bag, so the bags together can
                        // hold fewer items than the result list.
                        result[i] = false;
                        return;
                    }
                    var mBox = meshBounds[i];
                    for (int j = 0; j < meshIx.Count; j++)
                    {
                        Mesh m2 = meshIx[j];
                        if (m2 == null) continue;
                        var m2Box = meshIxBounds[j];
                        // The cheap box test rejects distant pairs before the costly mesh test.
                        if (!QuickBoundingBoxIntersection(mBox, m2Box)) continue;
                        var intersect = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(m, m2);
                        if (intersect != null && intersect.Length > 0)
                        {
                            intersecting = true;
                            // The first hit is enough to classify this mesh, so remaining
                            // candidates are skipped.
                            break;
                        }
                    }
                    result[i] = intersecting;
                    if (intersecting)
                        IntersectingBag.Add(m);
                    else
                        NonIntersectingBag.Add(m);
                };

                if (Parallel)
                    System.Threading.Tasks.Parallel.For(0, meshes.Count, checkAction);
                else
                    for (int i = 0; i < meshes.Count; i++)
                        checkAction(i);

                da.SetDataList(0, IntersectingBag.ToList());
                da.SetDataList(1, NonIntersectingBag.ToList());
                da.SetDataList(2, result);
            }
            else
            {
                var intersectingBag = new ConcurrentBag<Mesh>();
                var nonIntersectingBag = new ConcurrentBag<Mesh>();
                var results = new List<bool>();
                // Shared across tasks; entries are only ever set to true, so the order of writes
                // does not change the outcome.
                var hasIntersections = new bool[meshes.Count];
                var bounds = meshes.Select(m =>  m != null ? m.GetBoundingBox(true) : BoundingBox.Empty).ToArray();

                Action<int> intersectionAction = (i) =>
                {
                    var mesh1 = meshes[i];
                    // A null entry stays false and later lands in the non-intersecting list with a
                    // false result.
                    if (mesh1 == null) return;

                    var box1 = bounds[i];

                    // Starting at i + 1 tests each unordered pair once; for three meshes the pairs
                    // are (0,1), (0,2) and (1,2).
                    for (int j = i + 1; j < meshes.Count; j++)
                    {
                        var mesh2 = meshes[j];
                        if (mesh2 == null) continue;

                        if (!QuickBoundingBoxIntersection(box1, bounds[j])) continue;

                        var intersection = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(mesh1, mesh2);
                        if (intersection != null && intersection.Length > 0)
                        {
                            // A hit marks both meshes, since j's own pass never revisits index i.
                            hasIntersections[i] = true;
                            hasIntersections[j] = true;
                        }
                    }
                };

                if (Parallel)
                {
                    System.Threading.Tasks.Parallel.For(0, meshes.Count, intersectionAction);
                }
                else
                {
                    for (int i = 0; i < meshes.Count; i++)
                        intersectionAction(i);
                }

                // Runs after all tests finish, building outputs sequentially in input order.
                for (int i = 0; i < meshes.Count; i++)
                {
                    if (hasIntersections[i])
                    {
                        intersectingBag.Add(meshes[i]);
                        results.Add(true);
                    }
                    else
                    {
                        nonIntersectingBag.Add(meshes[i]);
                        results.Add(false);
                    }
                }

                da.SetDataList(0, intersectingBag.ToList());
                da.SetDataList(1, nonIntersectingBag.ToList());
                da.SetDataList(2, results);
            }
        }


        /// <summary>
        /// Boxes are apart only if separated on some axis; the strict comparisons make touching
        /// boxes count as overlapping, e.g. a.Max.X = 1 and b.Min.X = 1 is not a separation.
        /// </summary>
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b)
        {
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        /// <summary>
        /// Picks the icon from the mode used by the last solve.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => _isSelfCollision ? Properties.Resources.ColMeshPluss : Properties.Resources.ColMesh;
        public override Guid ComponentGuid => new Guid("A1234567-8901-2345-6789-ABCDE1234567");
    }
}
