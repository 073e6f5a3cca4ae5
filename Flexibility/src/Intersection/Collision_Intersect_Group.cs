/*
 * Sorts input curves, meshes and breps into clusters of pieces that touch one another, as a
 * Grasshopper component. For each kind, bounding boxes are computed in parallel, each pair with
 * overlapping boxes gets an exact Rhino intersection test, and each hit merges the two indices in
 * a union-find, so pieces linked by a chain of contacts end up in one group. Groups are written as
 * branches {0}, {1}, … of that kind's output tree, and single pieces are kept only when
 * NoIntersect is true. The three kinds are handled separately, so a curve crossing a brep never
 * joins its group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using static Rhino.Geometry.Intersect.Intersection;

namespace Flexibility.Intersections
{
    public class Collision_Intersect_Group : GH_Component
    {
        /// <summary>
        /// Passes the display name, nickname, description, tab "Flexibility" and panel "Intersect"
        /// to the base component.
        /// </summary>
        public Collision_Intersect_Group()
          : base("Collision Many|Many", "Intersect_Group", "Flexibility(Plugin)!!\n\u000C \"Test for many|many collision between  Geometries And move this Intersect_Group Branch", "Flexibility", "Intersect")
        {
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Collision_Group;
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        /// <summary>
        /// Grasshopper stores this GUID in saved definitions, so changing it breaks components
        /// already placed in files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B1488F56-D33E-41C5-BB25-432C1330B78A");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "List of Curves", GH_ParamAccess.list);
            pManager.AddMeshParameter("Meshes", "M", "List of Meshes", GH_ParamAccess.list);
            pManager.AddBrepParameter("Breps", "B", "List of Breps", GH_ParamAccess.list);

            pManager.AddBooleanParameter("NoIntersect", "NI",
                "Output non-intersecting groups", GH_ParamAccess.item, true);

            // All three geometry lists are optional, so the component can run with any mix of
            // them, or with none.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("CurveGroups", "CG", "Intersecting Curve Groups", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("MeshGroups", "MG", "Intersecting Mesh Groups", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("BrepGroups", "BG", "Intersecting Brep Groups", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            List<Mesh> meshes = new List<Mesh>();
            List<Brep> breps = new List<Brep>();
            // The registered default for input 3 is true, so this false is kept only if DA.GetData
            // assigns nothing.
            bool noIntersect = false;

            // An unconnected optional list leaves its list empty, so the Count checks below skip
            // that kind and its output tree stays empty.
            DA.GetDataList(0, curves);
            DA.GetDataList(1, meshes);
            DA.GetDataList(2, breps);
            DA.GetData(3, ref noIntersect);

            GH_Structure<IGH_Goo> curveTree = new GH_Structure<IGH_Goo>();
            GH_Structure<IGH_Goo> meshTree = new GH_Structure<IGH_Goo>();
            GH_Structure<IGH_Goo> brepTree = new GH_Structure<IGH_Goo>();

            // --- Intersecting based on input
            if (curves != null && curves.Count > 0)
            {
                // The flag is passed to both steps; AddGroupsToTree applies the same singleton
                // rule that GetGroups already applied.
                var curveGroups = OptimizedCurveIntersection(curves, noIntersect);
                AddGroupsToTree(curveGroups, curveTree, noIntersect);
            }

            if (meshes != null && meshes.Count > 0)
            {
                var meshGroups = OptimizedMeshIntersection(meshes, noIntersect);
                AddGroupsToTree(meshGroups, meshTree, noIntersect);
            }

            if (breps != null && breps.Count > 0)
            {
                var brepGroups = OptimizedBrepIntersection(breps, noIntersect);
                AddGroupsToTree(brepGroups, brepTree, noIntersect);
            }

            DA.SetDataTree(0, curveTree);
            DA.SetDataTree(1, meshTree);
            DA.SetDataTree(2, brepTree);
        }

        private List<List<Curve>> OptimizedCurveIntersection(List<Curve> curves, bool noIntersect)
        {
            var bounds = new BoundingBox[curves.Count];
            var curveArray = curves.ToArray();

            // Each iteration writes only its own slot of bounds, so the loop needs no locking;
            // GetBoundingBox(true) asks for the tight box.
            Parallel.For(0, curves.Count, i =>
            {
                bounds[i] = curveArray[i].GetBoundingBox(true);
            });

            var unionFind = new OptimizedUnionFind<Curve>(curves.Count);

            for (int i = 0; i < curves.Count; i++)
            {
                var curveA = curveArray[i];
                var boundsA = bounds[i];

                // Starting j at i + 1 tests each unordered pair once: 10 curves give 45 pairs.
                for (int j = i + 1; j < curves.Count; j++)
                {
                    // Pieces whose boxes don't overlap can't intersect, so the costly exact test
                    // is skipped for them.
                    if (!BoxIntersectsFast(boundsA, bounds[j])) continue;

                    // Any event, whether a crossing point or an overlap, counts as contact; the
                    // tolerance comes from the active Rhino document.
                    var events = Rhino.Geometry.Intersect.Intersection.CurveCurve(curveA, curveArray[j], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, 0.0);
                    if (events != null && events.Count > 0)
                        unionFind.Union(i, j);
                }
            }

            return unionFind.GetGroups(curveArray, noIntersect);
        }

        private List<List<Mesh>> OptimizedMeshIntersection(List<Mesh> meshes, bool noIntersect)
        {
            var bounds = new BoundingBox[meshes.Count];
            var meshArray = meshes.ToArray();

            Parallel.For(0, meshes.Count, i =>
            {
                bounds[i] = meshArray[i].GetBoundingBox(true);
            });

            var unionFind = new OptimizedUnionFind<Mesh>(meshes.Count);

            for (int i = 0; i < meshes.Count; i++)
            {
                var meshA = meshArray[i];
                var boundsA = bounds[i];

                for (int j = i + 1; j < meshes.Count; j++)
                {
                    if (!BoxIntersectsFast(boundsA, bounds[j])) continue;

                    // MeshMeshFast returns intersection lines; a non-empty array is taken as
                    // contact, with no tolerance involved.
                    var intersectResult = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(meshA, meshArray[j]);
                    if (intersectResult.Length > 0)
                        unionFind.Union(i, j);
                }
            }

            return unionFind.GetGroups(meshArray, noIntersect);
        }

        private List<List<Brep>> OptimizedBrepIntersection(List<Brep> breps, bool noIntersect)
        {
            var bounds = new BoundingBox[breps.Count];
            var brepArray = breps.ToArray();

            Parallel.For(0, breps.Count, i =>
            {
                bounds[i] = brepArray[i].GetBoundingBox(true);
            });

            var unionFind = new OptimizedUnionFind<Brep>(breps.Count);

            for (int i = 0; i < breps.Count; i++)
            {
                var brep1 = brepArray[i];
                var boundsA = bounds[i];

                for (int j = i + 1; j < breps.Count; j++)
                {
                    if (!BoxIntersectsFast(boundsA, bounds[j])) continue;

                    // Only the returned intersection curves are checked, so two breps that meet
                    // only at points stay in separate groups.
                    if (Rhino.Geometry.Intersect.Intersection.BrepBrep(brep1, brepArray[j],
                        RhinoDoc.ActiveDoc.ModelAbsoluteTolerance,
                        out var crv, out var pts))
                    {
                        if (crv.Length > 0)
                            unionFind.Union(i, j);
                    }
                }
            }

            return unionFind.GetGroups(brepArray, noIntersect);
        }

        // Fast bounding box intersection test
        private static bool BoxIntersectsFast(in BoundingBox a, in BoundingBox b)
        {
            // The comparisons are strict, so boxes that only touch still count as overlapping:
            // a.Max.X = 5 and b.Min.X = 5 pass this test.
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                    a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                    a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        /// <summary>
        /// Each group becomes one branch; index grows only for groups that are written, so the
        /// paths run {0}, {1}, … without gaps.
        /// </summary>
        private void AddGroupsToTree<T>(List<List<T>> groups, GH_Structure<IGH_Goo> tree, bool noIntersect)
            where T : GeometryBase
        {
            int index = 0;
            foreach (var group in groups)
            {
                // With noIntersect false, groups of one are dropped here, so only real clusters
                // appear.
                if (group.Count > 1 || (noIntersect && group.Count == 1))
                {
                    var path = new GH_Path(index++);
                    foreach (var geom in group)
                    {
                        tree.Append(new GH_ObjectWrapper(geom), path);
                    }
                }
            }
        }

        // Helper classes
        private class OptimizedUnionFind<T>
        {
            /// <summary>
            /// parent[i] points toward the root of i's set, and a root points to itself; rank
            /// bounds the height of the tree under a root.
            /// </summary>
            private readonly int[] parent;
            private readonly int[] rank;

            public OptimizedUnionFind(int size)
            {
                parent = new int[size];
                rank = new int[size];
                // Every index starts as its own one-member set.
                for (int i = 0; i < size; i++) parent[i] = i;
            }

            public int Find(int x)
            {
                // Path compression: every node on the way is linked straight to the root, so later
                // finds are short.
                if (parent[x] != x)
                    parent[x] = Find(parent[x]);
                return parent[x];
            }

            public void Union(int x, int y)
            {
                int rootX = Find(x);
                int rootY = Find(y);

                // Both indices are already in one set, so nothing changes.
                if (rootX == rootY) return;

                // Union by rank puts the lower tree under the higher one; on a tie rootX wins and
                // grows. Union(0, 1) on fresh sets gives parent[1] = 0 and rank[0] = 1.
                if (rank[rootX] < rank[rootY]) parent[rootX] = rootY;
                else
                {
                    parent[rootY] = rootX;
                    if (rank[rootX] == rank[rootY]) rank[rootX]++;
                }
            }

            /// <summary>
            /// elements must be the same array, in the same order, that the indices refer to, so
            /// that position i maps to set member i.
            /// </summary>
            public List<List<T>> GetGroups(T[] elements, bool includeSingles)
            {
                var groupsDict = new Dictionary<int, List<T>>();

                for (int i = 0; i < elements.Length; i++)
                {
                    // All members of one set share a root, and that root is the key that collects
                    // them.
                    var root = Find(i);
                    if (!groupsDict.TryGetValue(root, out var list))
                    {
                        list = new List<T>();
                        groupsDict[root] = list;
                    }
                    // Because i rises, each group keeps its members in input order.
                    list.Add(elements[i]);
                }

                var finalGroups = new List<List<T>>();
                foreach (var group in groupsDict.Values)
                {
                    // A group of one holds a piece that touched nothing; it is kept only when
                    // includeSingles is true.
                    if (group.Count > 1 || includeSingles)
                        finalGroups.Add(group);
                }
                return finalGroups;
            }
        }
    }
}
