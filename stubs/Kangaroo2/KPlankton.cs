// Stand-in for the KPlankton half-edge mesh that the Kangaroo plug-in carries: a mesh's vertices
// (in the mesh's order) and its edges as pairs of half-edges stored side by side, each with the face
// on its left (-1 on the outside of a naked edge), and the half-edges out of each vertex in turn
// round it.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace KPlankton
{
    public class KPlanktonMesh
    {
        public KPlanktonVertexList Vertices { get; } = new KPlanktonVertexList();
        public KPlanktonHalfEdgeList Halfedges { get; } = new KPlanktonHalfEdgeList();
    }

    public class KPlanktonVertex
    {
        internal KPlanktonVertex(Point3d point) { Point = point; }
        internal Point3d Point { get; }
        public Point3d ToPoint3d() => Point;
    }

    public class KPlanktonHalfedge
    {
        internal KPlanktonHalfedge(int start, int face) { StartVertex = start; AdjacentFace = face; }
        internal int StartVertex { get; }
        public int AdjacentFace { get; internal set; }
        internal int NextHalfedge { get; set; } = -1;
    }

    public class KPlanktonVertexList
    {
        private readonly List<KPlanktonVertex> _vertices = new List<KPlanktonVertex>();
        internal KPlanktonHalfEdgeList Halfedges { get; set; }
        internal List<int> Outgoing { get; } = new List<int>();

        public int Count => _vertices.Count;
        public KPlanktonVertex this[int index] => _vertices[index];
        internal void Add(Point3d point) { _vertices.Add(new KPlanktonVertex(point)); Outgoing.Add(-1); }

        /// <summary>The half-edges out of the vertex, each next one after the pair of the last one.</summary>
        public int[] GetHalfedges(int index)
        {
            var result = new List<int>();
            int first = Outgoing[index], h = first;
            while (h >= 0 && result.Count <= Halfedges.Count)
            {
                result.Add(h);
                h = Halfedges[Halfedges.GetPairHalfedge(h)].NextHalfedge;
                if (h == first) break;
            }
            return result.ToArray();
        }

        public int[] GetVertexNeighbours(int index) => GetHalfedges(index).Select(h => Halfedges[Halfedges.GetPairHalfedge(h)].StartVertex).ToArray();
        public int GetValence(int index) => GetHalfedges(index).Length;
    }

    public class KPlanktonHalfEdgeList
    {
        private readonly List<KPlanktonHalfedge> _halfedges = new List<KPlanktonHalfedge>();
        public int Count => _halfedges.Count;
        public KPlanktonHalfedge this[int index] => _halfedges[index];
        public int GetPairHalfedge(int index) => index ^ 1;
        internal void Add(KPlanktonHalfedge h) => _halfedges.Add(h);
    }

    public static class RhinoSupport
    {
        /// <summary>
        /// The mesh as half-edges: each face's edges in its order (the face on their left), the
        /// other half of each edge outside a naked one; a vertex on the border starts its turn
        /// round it at its half-edge along the border.
        /// </summary>
        public static KPlanktonMesh ToKPlanktonMesh(this Mesh mesh)
        {
            var pm = new KPlanktonMesh();
            pm.Vertices.Halfedges = pm.Halfedges;
            foreach (var v in mesh.Vertices) pm.Vertices.Add(new Point3d(v));
            var byEnds = new Dictionary<(int, int), int>();
            int HalfEdge(int a, int b)
            {
                if (byEnds.TryGetValue((a, b), out int h)) return h;
                h = pm.Halfedges.Count;
                pm.Halfedges.Add(new KPlanktonHalfedge(a, -1)); pm.Halfedges.Add(new KPlanktonHalfedge(b, -1));
                byEnds[(a, b)] = h; byEnds[(b, a)] = h + 1;
                return h;
            }
            for (int f = 0; f < mesh.Faces.Count; f++)
            {
                var face = mesh.Faces[f];
                var corners = face.IsQuad ? new[] { face.A, face.B, face.C, face.D } : new[] { face.A, face.B, face.C };
                var ring = corners.Select((c, k) => HalfEdge(c, corners[(k + 1) % corners.Length])).ToArray();
                for (int k = 0; k < ring.Length; k++)
                {
                    pm.Halfedges[ring[k]].AdjacentFace = f;
                    pm.Halfedges[ring[k]].NextHalfedge = ring[(k + 1) % ring.Length];
                }
            }
            var border = Enumerable.Range(0, pm.Halfedges.Count).Where(h => pm.Halfedges[h].AdjacentFace < 0).ToList();
            foreach (int h in border)
                pm.Halfedges[h].NextHalfedge = border.Where(n => pm.Halfedges[n].StartVertex == pm.Halfedges[h ^ 1].StartVertex).DefaultIfEmpty(-1).First();
            for (int h = 0; h < pm.Halfedges.Count; h++)
            {
                int v = pm.Halfedges[h].StartVertex;
                if (pm.Vertices.Outgoing[v] < 0 || pm.Halfedges[h].AdjacentFace < 0) pm.Vertices.Outgoing[v] = h;
            }
            return pm;
        }
    }
}
