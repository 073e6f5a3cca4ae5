// Stand-in for RhinoCommon's Unroller, which Rhino3dm lacks. Planar faces are unfolded about the
// edges they share, each turned flat onto the face it was reached from, and the whole laid on
// world XY; a face that is not planar is flattened on its own, its points placed by their distances
// along its u and v directions (exact for cylinders and cones cut along a ruling; the simplified form).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Unroller
    {
        private readonly Brep _brep;
        public Unroller(Brep brep) { _brep = brep; }
        public bool ExplodeOutput { get; set; }
        public double ExplodeSpacing { get; set; }

        /// <summary>Adds the flat pieces (one brep, sewn where they meet, or one per face when exploded) and returns how many.</summary>
        public int PerformUnroll(List<Brep> flatBreps)
        {
            if (_brep == null || _brep.Faces.Count == 0) return 0;
            var pieces = new List<Brep>();
            var placed = new Dictionary<int, Transform>();
            var planes = _brep.Faces.Select(f => f.TryGetPlane(out Plane p, 1e-6) ? (Plane?)(f.OrientationIsReversed ? new Plane(p.Origin, p.YAxis, p.XAxis) : p) : null).ToArray();
            for (int root = 0; root < _brep.Faces.Count; root++)
            {
                if (placed.ContainsKey(root)) continue;
                if (planes[root] == null) { pieces.Add(Flatten(_brep.Faces[root])); placed[root] = Transform.Identity; continue; }
                var toXY = Transform.PlaneToPlane(planes[root].Value, Plane.WorldXY);
                var queue = new Queue<int>(); queue.Enqueue(root); placed[root] = toXY;
                while (queue.Count > 0)
                {
                    int f = queue.Dequeue();
                    foreach (int e in _brep.Faces[f].AdjacentEdges())
                        foreach (int g in _brep.Edges[e].AdjacentFaces().Where(g => g != f && planes[g] != null && !placed.ContainsKey(g)))
                        {
                            var hinge = _brep.Edges[e];
                            var turn = Transform.Rotation(planes[g].Value.ZAxis, planes[f].Value.ZAxis, hinge.PointAtStart);
                            placed[g] = placed[f] * turn;
                            queue.Enqueue(g);
                        }
                }
            }
            foreach (var kv in placed.Where(kv => planes[kv.Key] != null))
            {
                var face = _brep.Faces[kv.Key].DuplicateFace(false);
                face.Transform(kv.Value);
                pieces.Add(face);
            }
            if (ExplodeOutput) flatBreps.AddRange(pieces);
            else if (pieces.Count > 0) flatBreps.Add(BrepStandIn.Sew(pieces, 1e-6));
            return ExplodeOutput ? pieces.Count : 1;
        }

        private static Brep Flatten(BrepFace face)
        {
            const int n = 16;
            Interval du = face.Domain(0), dv = face.Domain(1);
            var grid = Enumerable.Range(0, n + 1).Select(i => Enumerable.Range(0, n + 1).Select(j => face.PointAt(du.ParameterAt(i / (double)n), dv.ParameterAt(j / (double)n))).ToArray()).ToArray();
            var flat = new List<Point3d>();
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                {
                    double x = 0, y = 0;
                    for (int k = 1; k <= i; k++) x += grid[k][j].DistanceTo(grid[k - 1][j]);
                    for (int k = 1; k <= j; k++) y += grid[i][k].DistanceTo(grid[i][k - 1]);
                    flat.Add(new Point3d(x, y, 0));
                }
            return NurbsSurface.CreateFromPoints(flat, n + 1, n + 1, 3, 3)?.ToBrep();
        }
    }
}
