// Stand-in for RhinoCommon's planar curve regions (Curve.CreateBooleanRegions), which Rhino3dm
// lacks: the curves are split where they cross, and the bounded faces of the resulting planar
// graph are traced by always taking the sharpest turn. Combined, regions that share an edge are
// one region, outlined by the edges they do not share.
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
            public static CurveBooleanRegions CreateBooleanRegions(IEnumerable<Curve> curves, Plane plane, bool combineRegions, double tolerance)
            {
                var faces = Faces(curves.ToList(), plane, tolerance, out var pieces);
                return new CurveBooleanRegions(Regions(faces, pieces, combineRegions, plane, tolerance));
            }

            /// <summary>The regions that hold one of the points.</summary>
            public static CurveBooleanRegions CreateBooleanRegions(IEnumerable<Curve> curves, Plane plane, IEnumerable<Point3d> points, bool combineRegions, double tolerance)
            {
                var pts = points.ToList();
                var faces = Faces(curves.ToList(), plane, tolerance, out var pieces).Where(r => pts.Any(p => r.outline.Contains(p, plane, tolerance) == PointContainment.Inside)).ToList();
                return new CurveBooleanRegions(Regions(faces, pieces, combineRegions, plane, tolerance));
            }
        }

        /// <summary>Each face alone, or, combined, the faces that share edges as one region: its outlines, the largest first.</summary>
        private static List<Curve[]> Regions(List<(Curve outline, List<(int piece, bool fwd)> edges)> faces, List<Curve> pieces, bool combine, Plane plane, double tolerance)
        {
            // When not combined, each region is one outline traced from the split pieces. A curve
            // lying inside another without crossing it forms its own face, and the outer face
            // keeps no hole. RhinoCommon gives such a region its inner boundary as further curves.
            if (!combine) return faces.Select(f => new[] { f.outline }).ToList();
            var group = Enumerable.Range(0, faces.Count).ToArray();
            int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
            for (int i = 0; i < faces.Count; i++)
                for (int j = i + 1; j < faces.Count; j++)
                    if (faces[i].edges.Any(e => faces[j].edges.Contains((e.piece, !e.fwd)))) group[Root(i)] = Root(j);
            var regions = new List<Curve[]>();
            foreach (var members in Enumerable.Range(0, faces.Count).GroupBy(Root))
            {
                var edges = members.SelectMany(i => faces[i].edges).ToList();
                var outside = edges.Where(e => !edges.Contains((e.piece, !e.fwd)))
                    .Select(e => { var c = pieces[e.piece].DuplicateCurve(); if (!e.fwd) c.Reverse(); return c; }).ToList();
                regions.Add(Curve.JoinCurves(outside, Math.Max(tolerance, 1e-6)).OrderByDescending(c => AreaMassProperties.Compute(c)?.Area ?? 0).ToArray());
            }
            return regions;
        }

        private static List<(Curve outline, List<(int piece, bool fwd)> edges)> Faces(List<Curve> curves, Plane plane, double tolerance, out List<Curve> pieces)
        {
            double tol = Math.Max(tolerance, 1e-6);
            var parts = pieces = new List<Curve>();
            for (int i = 0; i < curves.Count; i++)
            {
                var ts = curves.Where((c, j) => j != i).SelectMany(c => Intersection.CurveCurve(curves[i], c, tol, tol).Select(e => e.ParameterA)).OrderBy(t => t).ToList();
                if (curves[i].IsClosed && ts.Count == 1) ts.Add(curves[i].Domain.T0);
                parts.AddRange(ts.Count == 0 ? new[] { curves[i] } : curves[i].Split(ts.Distinct().OrderBy(t => t)));
            }
            var nodes = new List<Point3d>();
            Func<Point3d, int> node = p => { int k = nodes.FindIndex(q => q.DistanceTo(p) <= tol); if (k < 0) { nodes.Add(p); k = nodes.Count - 1; } return k; };
            // Half-edges: piece index, forward or back, from node, to node, leaving angle in the plane.
            var halves = new List<(int piece, bool fwd, int from, int to, double angle)>();
            foreach (var (c, i) in parts.Select((c, i) => (c, i)))
            {
                int a = node(c.PointAtStart), b = node(c.PointAtEnd);
                halves.Add((i, true, a, b, Angle(c.TangentAtStart, plane)));
                halves.Add((i, false, b, a, Angle(-c.TangentAtEnd, plane)));
            }
            var used = new bool[halves.Count];
            var faces = new List<(Curve, List<(int, bool)>)>();
            for (int h0 = 0; h0 < halves.Count; h0++)
            {
                if (used[h0]) continue;
                var loop = new List<int>(); int h = h0;
                while (h >= 0 && !used[h] && loop.Count <= halves.Count)
                {
                    used[h] = true; loop.Add(h);
                    var cur = halves[h];
                    var arrive = cur.fwd ? -parts[cur.piece].TangentAtEnd : parts[cur.piece].TangentAtStart;
                    double back = Angle(arrive, plane);
                    h = Enumerable.Range(0, halves.Count).Where(k => halves[k].from == cur.to && !(halves[k].piece == cur.piece && halves[k].fwd != cur.fwd && parts[cur.piece].IsClosed == false))
                        .OrderBy(k => Turn(back, halves[k].angle)).DefaultIfEmpty(-1).First();
                }
                if (h != h0 || loop.Count == 0) continue;
                var segs = loop.Select(k => { var c = parts[halves[k].piece].DuplicateCurve(); if (!halves[k].fwd) c.Reverse(); return c; }).ToArray();
                var joined = Curve.JoinCurves(segs, tol);
                if (joined.Length != 1 || !joined[0].IsClosed) continue;
                if (joined[0].ClosedCurveOrientation(plane) == CurveOrientation.CounterClockwise) faces.Add((joined[0], loop.Select(k => (halves[k].piece, halves[k].fwd)).ToList()));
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
