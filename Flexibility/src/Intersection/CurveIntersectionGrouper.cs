/*
 * Groups curves into connected sets, where two curves are linked when Rhino reports at least one
 * intersection event between them, and membership carries through chains of such links. Bounding
 * boxes are computed in parallel. Each pair is then screened by a box test with the first box
 * grown by the tolerance, before the exact CurveCurve call. A union-find structure merges the
 * indices of linked curves, and the resulting groups become consecutive branches of a DataTree.
 */
using Rhino.Geometry.Intersect;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Data;

namespace Flexibility.Intersections
{
    public static class CurveIntersectionGrouper
    {
        /// <summary>
        /// Groups curves that intersect with each other into connected sets
        /// </summary>
        /// <param name="curves">The input list of curves</param>
        /// <param name="includeNonIntersecting">Whether to include single curves that don't intersect with others</param>
        /// <param name="tolerance">Intersection tolerance</param>
        /// <returns>A data tree containing grouped curves</returns>
        public static DataTree<Curve> GroupIntersectingCurves(List<Curve> curves, bool includeNonIntersecting = true, double? tolerance = null)
        {
            // Null or empty input returns an empty tree.
            var tree = new DataTree<Curve>();
            if (curves == null || curves.Count == 0)
                return tree;

            // An explicit tolerance wins; otherwise the active document's absolute tolerance is
            // used, or 0.001 when no document is open.
            double tol = tolerance ?? (RhinoDoc.ActiveDoc != null ? RhinoDoc.ActiveDoc.ModelAbsoluteTolerance : 0.001);
            int n = curves.Count;
            var bounds = new BoundingBox[n];
            var curveArray = curves.ToArray();

            // Compute bounding boxes in parallel
            Parallel.For(0, n, i =>
            {
                // Null slots keep the default box but are never compared, since both loops skip
                // null curves.
                if (curveArray[i] != null)
                    bounds[i] = curveArray[i].GetBoundingBox(true);
            });

            var uf = new UnionFind<Curve>(n);

            // Union pairs of curves that actually intersect
            for (int i = 0; i < n; i++)
            {
                if (curveArray[i] == null) continue;

                var a = curveArray[i];
                var boxA = bounds[i];
                // Only the first box of each pair grows by tol, so two curves whose boxes are up
                // to tol apart still reach the exact test.
                boxA.Inflate(tol);

                for (int j = i + 1; j < n; j++)
                {
                    if (curveArray[j] == null) continue;
                    if (!BoxIntersectsFast(in boxA, in bounds[j])) continue;

                    // With overlap tolerance 0.0, any returned event, point or overlap, links the
                    // pair.
                    var events = Rhino.Geometry.Intersect.Intersection.CurveCurve(a, curveArray[j], tol, 0.0);

                    if (events != null && events.Count > 0)
                    {
                        // Linking is transitive: if A crosses B and B crosses C, all three share a
                        // group even when A and C never meet.
                        uf.Union(i, j);
                    }
                }
            }

            // Build groups
            var groups = uf.GetGroups(curveArray, includeNonIntersecting);

            int pathIndex = 0;
            foreach (var group in groups)
            {
                // Branch paths run {0}, {1}, … over the groups kept, so dropped singles leave no
                // gaps in the numbering.
                var path = new GH_Path(pathIndex++);
                foreach (var curve in group)
                {
                    tree.Add(curve, path);
                }
            }

            return tree;
        }

        /// <summary>
        /// Fast AABB overlap test
        /// </summary>
        private static bool BoxIntersectsFast(in BoundingBox a, in BoundingBox b)
        {
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        /// <summary>
        /// Union-Find data structure for grouping
        /// </summary>
        private class UnionFind<T>
        {
            private readonly int[] parent;
            private readonly int[] rank;

            public UnionFind(int size)
            {
                parent = new int[size];
                rank = new int[size];
                for (int i = 0; i < size; i++)
                    parent[i] = i;
            }

            public int Find(int x)
            {
                // Path compression points every node on the way directly at the root, which keeps
                // later lookups short.
                if (parent[x] != x)
                    parent[x] = Find(parent[x]);
                return parent[x];
            }

            public void Union(int x, int y)
            {
                int rootX = Find(x);
                int rootY = Find(y);

                if (rootX == rootY) return;

                // Union by rank hangs the shallower tree under the deeper one. For example,
                // Union(0,1) on fresh sets makes 0 the root with rank 1, and Union(2,0) then hangs
                // 2 under 0 without raising the rank.
                if (rank[rootX] < rank[rootY])
                    parent[rootX] = rootY;
                else
                {
                    parent[rootY] = rootX;
                    if (rank[rootX] == rank[rootY])
                        rank[rootX]++;
                }
            }

            public List<List<T>> GetGroups(T[] elements, bool includeSingles)
            {
                var groups = new Dictionary<int, List<T>>();

                for (int i = 0; i < elements.Length; i++)
                {
                    // Null elements are skipped, so they appear in no group even when singles are
                    // included.
                    if (elements[i] == null) continue;
                    int root = Find(i);
                    if (!groups.TryGetValue(root, out var list))
                    {
                        list = new List<T>();
                        groups[root] = list;
                    }
                    list.Add(elements[i]);
                }

                var result = new List<List<T>>();
                foreach (var group in groups.Values)
                {
                    // A one-member group is kept only when includeSingles is true; groups of two
                    // or more are always kept.
                    if (group.Count > 1 | includeSingles)
                        result.Add(group);
                }

                return result;
            }
        }
    }
}
