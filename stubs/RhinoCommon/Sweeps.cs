// Stand-in for RhinoCommon's lofts, sweeps, network surfaces, rail revolves, periodic surfaces and surface merges,
// which Rhino3dm lacks: surfaces through sections carried along the rails (freeform or roadlike frames, the sections'
// shapes blended between where they lie; sampled, then a cubic surface through the grid of points: the simplified
// form; polyline sections and the rail's kinks stay kinks, the rows at a kink mitred), and coplanar faces merged into one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class Sweeps
    {
        private const int Across = 24, Along = 24;

        /// <summary>
        /// The surface through the rows of points (uniform parameters): each row interpolated
        /// across (degree 3 unless given), then their control points along the rows, of the degree
        /// given, kinked at the given rows, or periodic (closed round through the last row back to the first).
        /// </summary>
        internal static NurbsSurface Through(List<List<Point3d>> rows, int degree, bool periodic, int acrossDegree = 3, IList<int> kinks = null)
        {
            var across = rows.Select(r => CurveStandIn.Interpolate(r, acrossDegree, 0) as NurbsCurve).ToList();
            if (across.Any(c => c == null)) return null;
            int n = across[0].Points.Count;
            var along = Enumerable.Range(0, n).Select(j =>
            {
                var column = across.Select(c => c.Points[j].Location).ToList();
                return periodic ? CurveStandIn.InterpolatePeriodic(column, degree) as NurbsCurve : Kinked(column, degree, kinks ?? new int[0]);
            }).ToList();
            if (along.Any(c => c == null)) return null;
            int m = along[0].Points.Count;
            var s = NurbsSurface.Create(3, false, along[0].Degree + 1, across[0].Degree + 1, m, n);
            for (int i = 0; i < m; i++) for (int j = 0; j < n; j++) s.Points.SetPoint(i, j, along[j].Points[i].Location);
            for (int k = 0; k < along[0].Knots.Count; k++) s.KnotsU[k] = along[0].Knots[k];
            for (int k = 0; k < across[0].Knots.Count; k++) s.KnotsV[k] = across[0].Knots[k];
            return s;
        }

        /// <summary>
        /// A curve through the points (uniform parameters), kinked at the given indices: each run
        /// between them interpolated on its own (all of the degree the shortest allows), the runs
        /// joined end to end at knots of full multiplicity.
        /// </summary>
        private static NurbsCurve Kinked(List<Point3d> pts, int degree, IList<int> kinks)
        {
            var cuts = new[] { 0 }.Concat(kinks).Concat(new[] { pts.Count - 1 }).ToList();
            int p = Math.Min(degree, Enumerable.Range(1, cuts.Count - 1).Min(k => cuts[k] - cuts[k - 1]));
            var runs = Enumerable.Range(1, cuts.Count - 1).Select(k => CurveStandIn.Interpolate(pts.GetRange(cuts[k - 1], cuts[k] - cuts[k - 1] + 1), p, 0) as NurbsCurve).ToList();
            if (runs.Any(r => r == null)) return null;
            var cps = runs.SelectMany((r, k) => r.Points.Select(q => q.Location).Skip(k == 0 ? 0 : 1)).ToList();
            var knots = runs.SelectMany((r, k) => r.Knots.Skip(k == 0 ? 0 : p).Select(x => x + k)).ToList();
            var nc = new NurbsCurve(3, false, p + 1, cps.Count);
            for (int i = 0; i < cps.Count; i++) nc.Points.SetPoint(i, cps[i]);
            for (int i = 0; i < knots.Count; i++) nc.Knots[i] = knots[i];
            return nc;
        }

        /// <summary>
        /// Each section's points at the same shares of its length, and the degree across them:
        /// where every section is a polyline, at each share where one of them has a corner
        /// (degree 1, so the corners stay kinks); else at even shares (degree 3).
        /// </summary>
        private static (List<List<Point3d>> points, int degree) Sample(IList<Curve> sections)
        {
            var polylines = sections.Select(s => s.TryGetPolyline(out Polyline p) ? p : null).ToList();
            if (polylines.Any(p => p == null)) return (sections.Select(Section).ToList(), 3);
            var shares = polylines.SelectMany(p => Enumerable.Range(0, p.Count).Select(i => new Polyline(p.Take(i + 1)).Length / p.Length)).OrderBy(x => x).ToList();
            shares = shares.Where((x, i) => i == 0 || x - shares[i - 1] > 1e-9).ToList();
            return (sections.Select(s => shares.Select(x => { s.NormalizedLengthParameter(x, out double t); return s.PointAt(t); }).ToList()).ToList(), 1);
        }

        private static List<Point3d> Section(Curve c) => c.DivideByCount(Across - 1, true).Concat(c.IsClosed ? new[] { c.Domain.T1 } : new double[0]).Select(c.PointAt).ToList();

        /// <summary>Where along the rail the shape lies: the rail's parameter nearest it.</summary>
        internal static double Station(Curve rail, Curve shape)
        {
            rail.ClosestPoints(shape, out Point3d onRail, out _);
            rail.ClosestPoint(onRail, out double t);
            return t;
        }

        /// <summary>
        /// The rail's steps, the shapes' stations among them so the rows pass through each, and
        /// which steps are the rail's kinks: a rail with kinks is divided piece by piece between
        /// them (at least three steps a piece).
        /// </summary>
        private static (List<double> steps, List<int> kinks) Steps(Curve rail, IEnumerable<double> stations)
        {
            var ends = new List<double> { rail.Domain.T0 };
            while (rail.GetNextDiscontinuity(Continuity.G1_continuous, ends[ends.Count - 1], rail.Domain.T1, out double k)) ends.Add(k);
            if (ends.Count == 1) return (Among(rail, rail.DivideByCount(Along - 1, true), Along, stations), new List<int>());
            ends.Add(rail.Domain.T1);
            double length = rail.GetLength();
            var ts = Enumerable.Range(1, ends.Count - 1).SelectMany(k =>
            {
                var piece = rail.Trim(ends[k - 1], ends[k]);
                var inner = piece.DivideByCount(Math.Max(3, (int)Math.Round((Along - 1) * piece.GetLength() / length)), false);
                return new[] { ends[k - 1] }.Concat(inner).Concat(k == ends.Count - 1 ? new[] { ends[k] } : new double[0]);
            });
            var steps = Among(rail, ts, Along, stations);
            return (steps, ends.Skip(1).Take(ends.Count - 2).Select(k => steps.IndexOf(k)).ToList());
        }

        /// <summary>The rail's parameters (count of them along it) with the stations added where none lies within a quarter step.</summary>
        internal static List<double> Among(Curve rail, IEnumerable<double> parameters, int count, IEnumerable<double> stations)
        {
            var ts = parameters.ToList();
            double gap = rail.Domain.Length / (4.0 * count);
            foreach (var s in stations) if (ts.All(t => Math.Abs(t - s) > gap)) ts.Add(s);
            ts.Sort();
            return ts;
        }

        /// <summary>The turn and scale (about a0) that carries the span from a0 to b0 to the one from a to b, then the move to a.</summary>
        internal static Transform Span(Point3d a0, Point3d b0, Point3d a, Point3d b)
        {
            var rot = Transform.Rotation(b0 - a0, b - a, a0);
            double scale = (b - a).Length / Math.Max(1e-12, (b0 - a0).Length);
            return Transform.Translation(a - a0) * Transform.Scale(a0, scale) * rot;
        }

        /// <summary>The shapes' points (as local to each) blended between their stations, held past the ends.</summary>
        internal static List<Point3d> Blend(List<(double station, List<Point3d> points)> shapes, double t)
        {
            if (t <= shapes[0].station) return shapes[0].points;
            for (int k = 1; k < shapes.Count; k++)
                if (t <= shapes[k].station)
                {
                    var (a, b) = (shapes[k - 1], shapes[k]);
                    double w = (t - a.station) / Math.Max(1e-12, b.station - a.station);
                    return a.points.Zip(b.points, (p, q) => p + (q - p) * w).ToList();
                }
            return shapes[shapes.Count - 1].points;
        }

        /// <summary>
        /// Each section, placed in the rail's frame where it lies, carried to the frame at each step,
        /// the sections' shapes blended between their stations; with an up direction the frames are
        /// roadlike, keeping their y axis nearest it. At a kink of the rail the row is mitred: each
        /// point carried along the rail onto the plane that halves the turn, the rows between two
        /// kinks carried by shares of it.
        /// </summary>
        internal static (List<List<Point3d>> rows, int across, List<int> kinks) AlongRail(Curve rail, IEnumerable<Curve> sections, Vector3d up)
        {
            Func<double, Plane> frame = t =>
            {
                rail.PerpendicularFrameAt(t, out Plane f);
                if (!up.IsValid) return f;
                var y = up - (up * f.ZAxis) * f.ZAxis;
                return new Plane(f.Origin, Vector3d.CrossProduct(y, f.ZAxis), y);
            };
            var (points, across) = Sample(sections.ToList());
            var shapes = sections.Zip(points, (s, pts) =>
            {
                double station = Station(rail, s);
                var f = frame(station);
                return (station, pts.Select(p => { f.RemapToPlaneSpace(p, out Point3d local); return local; }).ToList());
            }).OrderBy(s => s.station).ToList();
            var (ts, kinks) = Steps(rail, shapes.Select(s => s.station));
            double e = 1e-6 * rail.Domain.Length;
            // How far each point of the row at a kink, in the frame from the side given, is carried along the rail onto the plane halving the turn.
            double[] Carry(int k, int side)
            {
                if (k < 0 || k >= ts.Count) return null;
                var f = frame(ts[k] + side * e); f.Origin = rail.PointAt(ts[k]);
                var halving = rail.TangentAt(ts[k] - e) + rail.TangentAt(ts[k] + e);
                return Blend(shapes, ts[k]).Select(l => -((f.PointAt(l.X, l.Y, l.Z) - f.Origin) * halving) / (f.ZAxis * halving)).ToArray();
            }
            // Each piece between kinks: the carry tapers from the mitre at either end, so a straight piece stays ruled.
            var bounds = new[] { -1 }.Concat(kinks).Concat(new[] { ts.Count }).ToList();
            var rows = new List<List<Point3d>>();
            for (int k = 1; k < bounds.Count; k++)
            {
                int a = Math.Max(bounds[k - 1], 0), b = Math.Min(bounds[k], ts.Count - 1);
                double[] from = Carry(bounds[k - 1], 1), to = Carry(bounds[k], -1);
                for (int i = bounds[k - 1] + 1; i <= b; i++)
                {
                    // The kink ending the piece is in the piece's own frame, from before it.
                    var f = frame(i == bounds[k] ? ts[i] - e : ts[i]); f.Origin = rail.PointAt(ts[i]);
                    double w = (ts[i] - ts[a]) / Math.Max(1e-12, ts[b] - ts[a]);
                    rows.Add(Blend(shapes, ts[i]).Select((l, j) => f.PointAt(l.X, l.Y, l.Z) + f.ZAxis * ((from?[j] ?? 0) * (1 - w) + (to?[j] ?? 0) * w)).ToList());
                }
            }
            return (rows, across, kinks);
        }

        /// <summary>
        /// The sections' ends kept on the two rails: each section brought back to where the rails
        /// start (turned and scaled with the span between them), blended between their stations,
        /// then turned and scaled out to each step.
        /// </summary>
        private static (List<List<Point3d>> rows, int across, List<int> kinks) BetweenRails(Curve rail1, Curve rail2, IEnumerable<Curve> sections)
        {
            Transform Span(Point3d a, Point3d b) => Sweeps.Span(rail1.PointAtStart, rail2.PointAtStart, a, b);
            var (points, across) = Sample(sections.ToList());
            var shapes = sections.Zip(points, (s, pts) =>
            {
                double station = Station(rail1, s);
                rail2.ClosestPoints(s, out Point3d b, out _);
                Span(rail1.PointAt(station), b).TryGetInverse(out Transform back);
                return (station, pts.Select(p => { p.Transform(back); return p; }).ToList());
            }).OrderBy(s => s.station).ToList();
            var (t1, kinks) = Steps(rail1, shapes.Select(s => s.station));
            return (t1.Select(t =>
            {
                var a = rail1.PointAt(t);
                var b = rail2.PointAt(LengthShare(rail2, LengthShare(rail1, t, true), false));
                var xf = Span(a, b);
                return Blend(shapes, t).Select(p => { var q = p; q.Transform(xf); return q; }).ToList();
            }).ToList(), across, kinks);
        }

        /// <summary>The share of the curve's length up to the parameter, or (back) the parameter at the share.</summary>
        private static double LengthShare(Curve c, double x, bool toShare)
        {
            if (toShare) return x <= c.Domain.T0 ? 0 : c.Trim(c.Domain.T0, x)?.GetLength() / c.GetLength() ?? 0;
            return c.LengthParameter(x * c.GetLength(), out double t) ? t : c.Domain.ParameterAt(x);
        }

        /// <summary>The surface through the rows of a sweep, of the degree across, kinked at the kinks.</summary>
        private static Brep[] Swept((List<List<Point3d>> rows, int across, List<int> kinks) net)
        {
            var s = Through(net.rows, 3, false, net.across, net.kinks);
            return s == null ? new Brep[0] : new[] { s.ToBrep() };
        }

        extension(Brep)
        {
            /// <summary>
            /// A surface through the section curves (each sampled at the same shares of its length),
            /// from the start point and to the end point when given: ruled between sections for a
            /// straight loft, else a cubic through them; closed round to the first when asked.
            /// </summary>
            public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
            {
                var rows = curves.Where(c => c != null).Select(Section).ToList();
                if (rows.Count == 0) return new Brep[0];
                int n = rows[0].Count;
                if (start.IsValid) rows.Insert(0, Enumerable.Repeat(start, n).ToList());
                if (end.IsValid) rows.Add(Enumerable.Repeat(end, n).ToList());
                if (rows.Count < 2) return new Brep[0];
                var s = Through(rows, loftType == LoftType.Straight ? 1 : 3, closed);
                return s == null ? new Brep[0] : new[] { s.ToBrep() };
            }

            public static Brep[] CreateFromSweep(Curve rail, Curve shape, bool closed, double tolerance) => Brep.CreateFromSweep(rail, new[] { shape }, closed, tolerance);

            public static Brep[] CreateFromSweep(Curve rail, IEnumerable<Curve> shapes, bool closed, double tolerance) => Swept(AlongRail(rail, shapes, Vector3d.Unset));

            public static Brep[] CreateFromSweep(Curve rail, IEnumerable<Curve> shapes, Point3d startPoint, Point3d endPoint, SweepFrame frameType, Vector3d roadlikeNormal, bool closed, SweepBlend blendType, SweepMiter miterType, double tolerance, SweepRebuild rebuildType, int rebuildPointCount, double refitTolerance) =>
                Swept(AlongRail(rail, shapes, frameType == SweepFrame.Roadlike ? roadlikeNormal : Vector3d.Unset));

            /// <summary>
            /// A sweep along each segment of the rail (split at its kinks) in turn, the first shape
            /// carried from the end of one segment on to the next, the pieces joined.
            /// </summary>
            public static Brep[] CreateFromSweepSegmented(Curve rail, IEnumerable<Curve> shapes, bool closed, double tolerance)
            {
                var shape = shapes.FirstOrDefault();
                if (shape == null) return new Brep[0];
                var pieces = new List<Brep>();
                foreach (var segment in rail.GetSubCurves().SelectMany(c => c.DuplicateSegments() is { Length: > 0 } s ? s : new[] { c }))
                {
                    var (rows, across, kinks) = AlongRail(segment, new[] { shape }, Vector3d.Unset);
                    var piece = Through(rows, 3, false, across, kinks);
                    if (piece == null) continue;
                    pieces.Add(piece.ToBrep());
                    shape = CurveStandIn.Interpolate(rows[rows.Count - 1], across, 0);
                }
                return Brep.JoinBreps(pieces, Math.Max(tolerance, 1e-6)) ?? new Brep[0];
            }

            public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, Curve shape, bool closed, double tolerance) => Brep.CreateFromSweep(rail1, rail2, new[] { shape }, closed, tolerance);

            public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool closed, double tolerance) => Swept(BetweenRails(rail1, rail2, shapes));

            public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, Point3d start, Point3d end, bool closed, double tolerance, SweepRebuild rebuild, int rebuildPointCount, double refitTolerance, bool preserveHeight, bool autoAdjust) =>
                Brep.CreateFromSweep(rail1, rail2, shapes, closed, tolerance);

            public static Brep MergeSurfaces(Surface surface0, Surface surface1, double tolerance, double angleToleranceRadians) => Brep.MergeSurfaces(surface0?.ToBrep(), surface1?.ToBrep(), tolerance, angleToleranceRadians);
            /// <summary>
            /// Two planar faces in one plane that meet become one face over their joint outline
            /// (straight runs of it one edge each); other surfaces are joined where they meet.
            /// </summary>
            public static Brep MergeSurfaces(Brep brep0, Brep brep1, double tolerance, double angleToleranceRadians)
            {
                if (brep0?.Faces.Count == 1 && brep1?.Faces.Count == 1 && brep0.Faces[0].TryGetPlane(out Plane p0, tolerance) && brep1.Faces[0].TryGetPlane(out Plane p1, tolerance)
                    && p0.ZAxis.IsParallelTo(p1.ZAxis, angleToleranceRadians) != 0 && Math.Abs(p0.DistanceTo(p1.Origin)) <= tolerance)
                {
                    var outlines = Curve.CreateBooleanUnion(new[] { brep0, brep1 }.Select(b => Curve.JoinCurves(b.DuplicateNakedEdgeCurves(true, false), tolerance).FirstOrDefault()), tolerance);
                    if (outlines.Length == 1)
                    {
                        var outline = outlines[0];
                        if (outline.TryGetPolyline(out Polyline pl)) { pl.MergeColinearSegments(angleToleranceRadians, true); outline = new PolylineCurve(pl); }
                        var merged = Brep.CreatePlanarBreps(outline, tolerance)?.FirstOrDefault();
                        if (merged != null)
                        {
                            if (merged.Faces[0].NormalAt(merged.Faces[0].Domain(0).Mid, merged.Faces[0].Domain(1).Mid) * brep0.Faces[0].NormalAt(brep0.Faces[0].Domain(0).Mid, brep0.Faces[0].Domain(1).Mid) < 0) merged.Flip();
                            return merged;
                        }
                    }
                }
                return Brep.JoinBreps(new[] { brep0, brep1 }, tolerance)?.FirstOrDefault();
            }

            public static Brep MergeSurfaces(Brep brep0, Brep brep1, double tolerance, double angleToleranceRadians, Point2d point0, Point2d point1, double roundness, bool smooth) =>
                Brep.MergeSurfaces(brep0, brep1, tolerance, angleToleranceRadians);
        }

        /// <summary>The piecewise-linear value at x through the points (xs, ys), held level past the ends.</summary>
        private static double Piecewise(double x, IList<double> xs, IList<double> ys)
        {
            if (x <= xs[0]) return ys[0];
            for (int k = 1; k < xs.Count; k++)
                if (x <= xs[k]) return ys[k - 1] + (ys[k] - ys[k - 1]) * (x - xs[k - 1]) / Math.Max(1e-12, xs[k] - xs[k - 1]);
            return ys[xs.Count - 1];
        }

        extension(NurbsSurface)
        {
            /// <summary>
            /// A Gordon surface on the network: the curves crossing the first one are the v family,
            /// the rest the u family; each family ordered along the other and turned to run one way.
            /// The lofts of either family (linear between curves, each curve reparameterised so its
            /// crossings line up), less the bilinear patch of the crossings, are sampled; error 1
            /// when a family has fewer than two curves or two curves do not cross.
            /// </summary>
            public static NurbsSurface CreateNetworkSurface(IEnumerable<Curve> curves, int continuity, double edgeTolerance, double interiorTolerance, double angleTolerance, out int error)
            {
                error = 1;
                var all = curves.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
                if (all.Count < 4) return null;
                double tol = Math.Max(edgeTolerance, 1e-6);
                Func<Curve, Curve, double[]> meet = (a, b) => { var x = Intersect.Intersection.CurveCurve(a, b, tol, tol); return x.Count == 0 ? null : new[] { x[0].ParameterA, x[0].ParameterB }; };
                var us = all.Where(c => c == all[0] || meet(all[0], c) == null).ToList();
                var vs = all.Except(us).ToList();
                if (us.Count < 2 || vs.Count < 2 || us.Any(u => vs.Any(v => meet(u, v) == null))) return null;
                vs = vs.OrderBy(v => meet(us[0], v)[0]).ToList();
                us = us.OrderBy(u => meet(vs[0], u)[0]).ToList();
                foreach (var u in us) if (meet(u, vs[0])[0] > meet(u, vs[vs.Count - 1])[0]) u.Reverse();
                foreach (var v in vs) if (meet(v, us[0])[0] > meet(v, us[us.Count - 1])[0]) v.Reverse();
                int nu = us.Count, nv = vs.Count;
                var sn = new double[nu][]; var tn = new double[nv][]; var P = new Point3d[nu, nv];
                for (int i = 0; i < nu; i++) sn[i] = new double[nv];
                for (int j = 0; j < nv; j++) tn[j] = new double[nu];
                for (int i = 0; i < nu; i++)
                    for (int j = 0; j < nv; j++)
                    {
                        var m = meet(us[i], vs[j]);
                        sn[i][j] = us[i].Domain.NormalizedParameterAt(m[0]); tn[j][i] = vs[j].Domain.NormalizedParameterAt(m[1]);
                        P[i, j] = us[i].PointAt(m[0]);
                    }
                var ubar = Enumerable.Range(0, nv).Select(j => sn.Average(r => r[j])).ToList();
                var vbar = Enumerable.Range(0, nu).Select(i => tn.Average(r => r[i])).ToList();
                // Each curve's map from the shared parameter to its own, through its crossings, with the ends held.
                Func<IEnumerable<double>, List<double>> ends = xs => new[] { 0.0 }.Concat(xs).Concat(new[] { 1.0 }).ToList();
                List<double> uKnots = ends(ubar), vKnots = ends(vbar);
                var uMaps = sn.Select(ends).ToList(); var vMaps = tn.Select(ends).ToList();
                var idx = Enumerable.Range(0, nu).Select(i => (double)i).ToList(); var jdx = Enumerable.Range(0, nv).Select(j => (double)j).ToList();
                Func<double, double, Point3d> at = (u, v) =>
                {
                    var lu = us.Select((c, i) => new Vector3d(c.PointAt(c.Domain.ParameterAt(Piecewise(u, uKnots, uMaps[i]))))).ToList();
                    var lv = vs.Select((c, j) => new Vector3d(c.PointAt(c.Domain.ParameterAt(Piecewise(v, vKnots, vMaps[j]))))).ToList();
                    double fi = Piecewise(v, vbar, idx), fj = Piecewise(u, ubar, jdx);
                    int i0 = Math.Min((int)fi, nu - 2), j0 = Math.Min((int)fj, nv - 2); double a = fi - i0, b = fj - j0;
                    Func<List<Vector3d>, int, double, Vector3d> mix = (l, k, w) => l[k] * (1 - w) + l[k + 1] * w;
                    var t = (1 - a) * ((1 - b) * new Vector3d(P[i0, j0]) + b * new Vector3d(P[i0, j0 + 1])) + a * ((1 - b) * new Vector3d(P[i0 + 1, j0]) + b * new Vector3d(P[i0 + 1, j0 + 1]));
                    return new Point3d(mix(lu, i0, a) + mix(lv, j0, b) - t);
                };
                int cu = (nv - 1) * 4 + 1, cv = (nu - 1) * 4 + 1;
                var pts = new List<Point3d>();
                for (int x = 0; x < cu; x++) for (int y = 0; y < cv; y++) pts.Add(at(x / (cu - 1.0), y / (cv - 1.0)));
                error = 0;
                return NurbsSurface.CreateFromPoints(pts, cu, cv, 3, 3);
            }

            /// <summary>
            /// The profile turned round the axis to each point of the rail (a closed rail all the
            /// way round, back to its start), scaled by the rail's distance from the axis against
            /// the profile's (and its height along the axis too when asked).
            /// </summary>
            public static NurbsSurface CreateRailRevolvedSurface(Curve profile, Curve rail, Line axis, bool scaleHeight)
            {
                var pts = Section(profile);
                Func<Point3d, double> radius = p => axis.ClosestPoint(p, false).DistanceTo(p);
                var start = rail.PointAtStart; double r0 = Math.Max(1e-12, radius(start));
                var dir = axis.Direction; dir.Unitize();
                Func<Point3d, Vector3d> radial = p => { var v = p - axis.ClosestPoint(p, false); v.Unitize(); return v; };
                var ts = rail.DivideByCount(Along - 1, true).ToList();
                if (rail.IsClosed) ts.Add(rail.Domain.T1);
                double turned = 0;
                var rows = ts.Select(t =>
                {
                    var q = rail.PointAt(t);
                    // The angle carried on past a full turn, so a closed rail ends at 360 degrees.
                    double angle = Vector3d.VectorAngle(radial(start), radial(q), new Plane(axis.From, dir));
                    while (angle < turned - Math.PI) angle += 2 * Math.PI;
                    turned = angle;
                    double s = radius(q) / r0;
                    return pts.Select(p =>
                    {
                        var foot = axis.ClosestPoint(p, false);
                        var moved = (scaleHeight ? axis.From + (foot - axis.From) * s : foot) + (p - foot) * s;
                        moved.Transform(Transform.Rotation(angle, dir, axis.From));
                        return moved;
                    }).ToList();
                }).ToList();
                return Through(rows, 3, false);
            }
        }

        extension(Surface)
        {
            /// <summary>
            /// The surface made periodic in the direction: sampled on a grid (without the repeated
            /// row where it is closed), then a surface through the samples, periodic (uniform,
            /// unclamped knots) that way.
            /// </summary>
            public static Surface CreatePeriodicSurface(Surface surface, int direction, bool bSmooth)
            {
                Interval along = surface.Domain(direction), across = surface.Domain(1 - direction);
                bool closed = surface.IsClosed(direction);
                int m = Along, n = Across;
                var rows = Enumerable.Range(0, m).Select(i => Enumerable.Range(0, n).Select(j =>
                {
                    double a = along.ParameterAt(i / (double)(closed ? m : m - 1)), b = across.ParameterAt(j / (double)(n - 1));
                    return direction == 0 ? surface.PointAt(a, b) : surface.PointAt(b, a);
                }).ToList()).ToList();
                var s = Through(rows, 3, true);
                return direction == 0 ? s : s?.Transpose() as NurbsSurface;
            }
        }
    }

    /// <summary>A one-rail sweep with its settings; roadlike settings keep the sections upright to a view's up direction.</summary>
    public class SweepOneRail
    {
        private Vector3d _up = Vector3d.Unset;
        public int MiterType { get; set; }
        public double AngleToleranceRadians { get; set; }
        public bool GlobalShapeBlending { get; set; }
        public void SetToRoadlikeTop() => _up = Vector3d.ZAxis;
        public void SetToRoadlikeFront() => _up = Vector3d.YAxis;
        public void SetRoadlikeUpDirection(Vector3d up) => _up = up;
        public Brep[] PerformSweepRebuild(Curve rail, IEnumerable<Curve> crossSections, int rebuildCount) => PerformSweep(rail, crossSections);
        public Brep[] PerformSweepRefit(Curve rail, IEnumerable<Curve> crossSections, double refitTolerance) => PerformSweep(rail, crossSections);
        public Brep[] PerformSweep(Curve rail, IEnumerable<Curve> crossSections) =>
            Brep.CreateFromSweep(rail, crossSections, rail.PointAtStart, rail.PointAtEnd, _up.IsValid ? SweepFrame.Roadlike : SweepFrame.Freeform, _up, false, SweepBlend.Global, (SweepMiter)MiterType, 0.01, SweepRebuild.None, 0, 0);
    }
}
