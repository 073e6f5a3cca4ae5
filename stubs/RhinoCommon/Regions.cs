// Stand-in for RhinoCommon's planar curve regions (Curve.CreateBooleanRegions), which Rhino3dm
// lacks: the curves are split where they cross, and the bounded faces of the resulting planar
// graph are traced by always taking the sharpest turn.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    /// <summary>The closed regions found among planar curves.</summary>
    public class CurveBooleanRegions
    {
        private readonly List<Curve[]> _regions;
        internal CurveBooleanRegions(List<Curve[]> regions) { _regions = regions; }
        public int RegionCount => _regions.Count;
        public Curve[] RegionCurves(int regionIndex) => _regions[regionIndex].Select(c => c.DuplicateCurve()).ToArray();
    }

    public static class RegionsStandIn
    {
        extension(Curve)
        {
            public static CurveBooleanRegions CreateBooleanRegions(IEnumerable<Curve> curves, Plane plane, bool combineRegions, double tolerance) =>
                new CurveBooleanRegions(Faces(curves.ToList(), plane, tolerance));

            /// <summary>The regions that hold one of the points.</summary>
            public static CurveBooleanRegions CreateBooleanRegions(IEnumerable<Curve> curves, Plane plane, IEnumerable<Point3d> points, bool combineRegions, double tolerance)
            {
                var pts = points.ToList();
                return new CurveBooleanRegions(Faces(curves.ToList(), plane, tolerance).Where(r => pts.Any(p => r[0].Contains(p, plane, tolerance) == PointContainment.Inside)).ToList());
            }
        }

        private static List<Curve[]> Faces(List<Curve> curves, Plane plane, double tolerance)
        {
            double tol = Math.Max(tolerance, 1e-6);
            var pieces = new List<Curve>();
            for (int i = 0; i < curves.Count; i++)
            {
                var ts = curves.Where((c, j) => j != i).SelectMany(c => Intersection.CurveCurve(curves[i], c, tol, tol).Select(e => e.ParameterA)).OrderBy(t => t).ToList();
                if (curves[i].IsClosed && ts.Count == 1) ts.Add(curves[i].Domain.T0);
                pieces.AddRange(ts.Count == 0 ? new[] { curves[i] } : curves[i].Split(ts.Distinct().OrderBy(t => t)));
            }
            var nodes = new List<Point3d>();
            Func<Point3d, int> node = p => { int k = nodes.FindIndex(q => q.DistanceTo(p) <= tol); if (k < 0) { nodes.Add(p); k = nodes.Count - 1; } return k; };
            // Half-edges: piece index, forward or back, from node, to node, leaving angle in the plane.
            var halves = new List<(int piece, bool fwd, int from, int to, double angle)>();
            foreach (var (c, i) in pieces.Select((c, i) => (c, i)))
            {
                int a = node(c.PointAtStart), b = node(c.PointAtEnd);
                halves.Add((i, true, a, b, Angle(c.TangentAtStart, plane)));
                halves.Add((i, false, b, a, Angle(-c.TangentAtEnd, plane)));
            }
            var used = new bool[halves.Count];
            var faces = new List<Curve[]>();
            for (int h0 = 0; h0 < halves.Count; h0++)
            {
                if (used[h0]) continue;
                var loop = new List<int>(); int h = h0;
                while (h >= 0 && !used[h] && loop.Count <= halves.Count)
                {
                    used[h] = true; loop.Add(h);
                    var cur = halves[h];
                    var arrive = cur.fwd ? -pieces[cur.piece].TangentAtEnd : pieces[cur.piece].TangentAtStart;
                    double back = Angle(arrive, plane);
                    h = Enumerable.Range(0, halves.Count).Where(k => halves[k].from == cur.to && !(halves[k].piece == cur.piece && halves[k].fwd != cur.fwd && pieces[cur.piece].IsClosed == false))
                        .OrderBy(k => Turn(back, halves[k].angle)).DefaultIfEmpty(-1).First();
                }
                if (h != h0 || loop.Count == 0) continue;
                var segs = loop.Select(k => { var c = pieces[halves[k].piece].DuplicateCurve(); if (!halves[k].fwd) c.Reverse(); return c; }).ToArray();
                var joined = Curve.JoinCurves(segs, tol);
                if (joined.Length != 1 || !joined[0].IsClosed) continue;
                if (joined[0].ClosedCurveOrientation(plane) == CurveOrientation.CounterClockwise) faces.Add(new[] { joined[0] });
            }
            return faces;
        }

        private static double Angle(Vector3d v, Plane plane) => Math.Atan2(v * plane.YAxis, v * plane.XAxis);

        /// <summary>How far to turn clockwise from the reverse of the arriving direction to the leaving one (smallest first keeps faces on the left).</summary>
        private static double Turn(double back, double leave)
        {
            double d = back - leave;
            while (d <= 1e-12) d += 2 * Math.PI;
            while (d > 2 * Math.PI) d -= 2 * Math.PI;
            return d;
        }
    }
}
