// Stand-in for more RhinoCommon curve, mesh and surface members that Rhino3dm lacks: equidistant
// division, extremes, smoothing, simplification, fillets (points and rounded corners), blends and arc-line-arc blends,
// planar unions, projections and pulls, extrusions and point-grid surfaces, computed from Rhino3dm's geometry (simplified forms where
// noted).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public enum SmoothingCoordinateSystem { World = 0, CPlane = 1, Object = 2 }

    public static class CurveMore
    {
        /// <summary>
        /// The curve's pieces between the others' crossings and overlap ends, each with a point just
        /// inside and one just outside the curve beside its middle, and whether its middle lies on
        /// one of the curves given as earlier (a shared edge is then kept once).
        /// </summary>
        private static IEnumerable<(Curve piece, Point3d inner, Point3d outer, bool onEarlier)> Pieces(Curve curve, IEnumerable<Curve> others, IEnumerable<Curve> earlier, Plane plane, double tolerance)
        {
            double eps = Math.Max(10 * tolerance, 1e-6);
            foreach (var piece in SplitAtCrossings(curve, others, tolerance))
            {
                double t = piece.Domain.Mid; var mid = piece.PointAt(t);
                var side = Vector3d.CrossProduct(plane.ZAxis, piece.TangentAt(t)); side.Unitize();
                Point3d a = mid + side * eps, b = mid - side * eps;
                bool aInside = curve.Contains(a, plane, eps / 10) == PointContainment.Inside;
                yield return (piece, aInside ? a : b, aInside ? b : a, earlier.Any(c => c.Contains(mid, plane, tolerance) == PointContainment.Coincident));
            }
        }

        /// <summary>
        /// The curve split where the others cross it and where their overlaps start and end. Each
        /// crossing end is set on the middle of the two curves' crossing points, the same point
        /// whichever curve is split, so pieces of both join exactly.
        /// </summary>
        public static Curve[] SplitAtCrossings(Curve curve, IEnumerable<Curve> others, double tolerance)
        {
            var events = others.SelectMany(c => Intersection.CurveCurve(curve, c, tolerance, tolerance)).OrderBy(e => e.ParameterA).ToList();
            if (events.Count == 0) return new[] { curve };
            var pieces = curve.Split(events.SelectMany(e => e.IsOverlap ? new[] { e.OverlapA.T0, e.OverlapA.T1 } : new[] { e.ParameterA }).OrderBy(t => t));
            foreach (var piece in pieces)
                foreach (var e in events.Where(e => !e.IsOverlap))
                {
                    var mid = 0.5 * (e.PointA + e.PointB);
                    if (piece.PointAtStart.DistanceTo(e.PointA) <= tolerance) piece.SetStartPoint(mid);
                    if (piece.PointAtEnd.DistanceTo(e.PointA) <= tolerance) piece.SetEndPoint(mid);
                }
            return pieces;
        }

        extension(Curve curve)
        {
            /// <summary>
            /// The curve offset to the side of the direction point, with a line across the ribbon
            /// at each vertex (each end for a smooth curve) and a ruled strip between each two (the
            /// blend radius is not used: the simplified form).
            /// </summary>
            public Curve RibbonOffset(double distance, double blendRadius, Point3d directionPoint, Vector3d pathNormal, double tolerance, out Curve[] crossSections, out Surface[] ruledSurfaces)
            {
                crossSections = new Curve[0]; ruledSurfaces = new Surface[0];
                var offset = curve.Offset(directionPoint, pathNormal, distance, tolerance, CurveOffsetCornerStyle.Sharp)?.FirstOrDefault();
                if (offset == null) return null;
                var near = curve.TryGetPolyline(out Polyline pl) && offset.TryGetPolyline(out Polyline opl) && pl.Count == opl.Count ? pl.Zip(opl, (a, b) => (a, b)).ToList()
                    : new List<(Point3d, Point3d)> { (curve.PointAtStart, offset.PointAtStart), (curve.PointAtEnd, offset.PointAtEnd) };
                crossSections = near.Select(x => (Curve)new LineCurve(x.Item1, x.Item2)).ToArray();
                ruledSurfaces = near.Zip(near.Skip(1), (a, b) =>
                {
                    curve.ClosestPoint(a.Item1, out double t0); curve.ClosestPoint(b.Item1, out double t1);
                    offset.ClosestPoint(a.Item2, out double s0); offset.ClosestPoint(b.Item2, out double s1);
                    if (curve.IsClosed && t1 <= t0) t1 = curve.Domain.T1;
                    if (offset.IsClosed && s1 <= s0) s1 = offset.Domain.T1;
                    return (Surface)NurbsSurface.CreateRuledSurface(curve.Trim(t0, t1), offset.Trim(s0, s1));
                }).Where(x => x != null).ToArray();
                return offset;
            }

            /// <summary>
            /// Each control point moves by the factor towards the mean of its neighbours, only along
            /// the chosen axes of the world, the given plane or the curve's own plane (world for a 3D curve).
            /// </summary>
            public Curve Smooth(double smoothFactor, bool bXSmooth, bool bYSmooth, bool bZSmooth, bool bFixBoundaries, SmoothingCoordinateSystem coordinateSystem, Plane plane)
            {
                var nc = curve.ToNurbsCurve();
                int n = nc.Points.Count;
                var pts = Enumerable.Range(0, n).Select(i => nc.Points[i].Location).ToList();
                var frame = coordinateSystem == SmoothingCoordinateSystem.World ? Plane.WorldXY : plane;
                if (coordinateSystem == SmoothingCoordinateSystem.Object && !curve.TryGetPlane(out frame)) frame = Plane.WorldXY;
                bool closed = nc.IsClosed;
                for (int i = 0; i < n; i++)
                {
                    bool end = i == 0 || i == n - 1;
                    if (end && (bFixBoundaries || !closed)) continue;
                    var prev = pts[i == 0 ? n - 2 : i - 1]; var next = pts[i == n - 1 ? 1 : i + 1];
                    var move = smoothFactor * (0.5 * (prev + next) - pts[i]);
                    var p = pts[i] + (bXSmooth ? (move * frame.XAxis) * frame.XAxis : Vector3d.Zero) + (bYSmooth ? (move * frame.YAxis) * frame.YAxis : Vector3d.Zero) + (bZSmooth ? (move * frame.ZAxis) * frame.ZAxis : Vector3d.Zero);
                    nc.Points.SetPoint(i, p, nc.Points[i].Weight);
                }
                return nc;
            }
        }

        extension(Curve curve)
        {
            /// <summary>Points along the curve, each the given straight distance from the one before.</summary>
            public Point3d[] DivideEquidistant(double distance)
            {
                if (distance <= 0) return null;
                var ts = CurveStandIn.Samples(curve);
                var pts = new List<Point3d> { curve.PointAtStart };
                int i = 0;
                while (i < ts.Length - 1)
                {
                    var from = pts[pts.Count - 1];
                    int j = i + 1;
                    while (j < ts.Length && curve.PointAt(ts[j]).DistanceTo(from) < distance) j++;
                    if (j >= ts.Length) break;
                    double a = ts[j - 1], b = ts[j];
                    for (int k = 0; k < 60; k++) { double m = (a + b) / 2; if (curve.PointAt(m).DistanceTo(from) < distance) a = m; else b = m; }
                    pts.Add(curve.PointAt(b));
                    i = j - 1;
                    ts[i] = b;
                }
                return pts.ToArray();
            }

            /// <summary>Parameters where the curve turns back along the direction (its local extremes).</summary>
            public double[] ExtremeParameters(Vector3d direction)
            {
                var ts = CurveStandIn.Samples(curve);
                Func<double, double> slope = t => curve.TangentAt(t) * direction;
                var result = new List<double>();
                for (int i = 0; i + 1 < ts.Length; i++)
                {
                    double a = ts[i], b = ts[i + 1], fa = slope(a), fb = slope(b);
                    if (Math.Sign(fa) == Math.Sign(fb) || fa == 0) continue;
                    for (int k = 0; k < 60; k++) { double m = (a + b) / 2; if (Math.Sign(slope(m)) == Math.Sign(fa)) a = m; else b = m; }
                    result.Add((a + b) / 2);
                }
                return result.ToArray();
            }

            /// <summary>A polyline without the vertices that lie on a straight run; null when there are none.</summary>
            public Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians)
            {
                if (!curve.TryGetPolyline(out Polyline pl) || pl.Count < 3) return null;
                int before = pl.Count;
                pl.ReduceSegments(distanceTolerance);
                pl.CollapseShortSegments(distanceTolerance);
                return pl.Count < before ? new PolylineCurve(pl) : null;
            }

            /// <summary>
            /// The curve made longer from its end to a point: a straight line, an arc tangent to the
            /// curve there, or (smooth) a parabola leaving along the tangent.
            /// </summary>
            public Curve Extend(CurveEnd side, CurveExtensionStyle style, Point3d endPoint)
            {
                bool atStart = side == CurveEnd.Start;
                var from = atStart ? curve.PointAtStart : curve.PointAtEnd;
                var tangent = atStart ? -curve.TangentAtStart : curve.TangentAtEnd;
                var arc = new Arc(from, tangent, endPoint);
                Curve piece = style == CurveExtensionStyle.Arc && arc.IsValid ? new ArcCurve(arc)
                    : style == CurveExtensionStyle.Smooth ? NurbsCurve.Create(false, 2, new[] { from, from + tangent * (from.DistanceTo(endPoint) / 2), endPoint })
                    : new LineCurve(from, endPoint);
                if (atStart) piece.Reverse();
                var result = new PolyCurve();
                if (atStart) result.Append(piece);
                result.Append(curve.DuplicateCurve());
                if (!atStart) result.Append(piece);
                return result;
            }

            /// <summary>
            /// The points of the curve's samples projected along the direction onto the mesh,
            /// as a polyline (the simplified form of Rhino's projection).
            /// </summary>
            public static Curve[] ProjectToMesh(Curve curveToProject, Mesh mesh, Vector3d direction, double tolerance)
            {
                var hits = CurveStandIn.Samples(curveToProject).Select(t => MeshRay(mesh, curveToProject.PointAt(t), direction)).Where(p => p.IsValid).ToList();
                return hits.Count < 2 ? new Curve[0] : new Curve[] { new PolylineCurve(hits) };
            }

            /// <summary>
            /// Where a fillet of the radius touches two curves meeting in a corner: from the hints,
            /// the centre is met by the tangent lines offset inwards, then both touch points move
            /// to the centre's closest points, until they settle.
            /// </summary>
            public static bool GetFilletPoints(Curve curve0, Curve curve1, double radius, double t0Base, double t1Base, out double t0, out double t1, out Plane filletPlane)
            {
                t0 = t0Base; t1 = t1Base; filletPlane = Plane.Unset;
                var centre = Point3d.Unset;
                for (int k = 0; k < 50; k++)
                {
                    Vector3d d0 = curve0.TangentAt(t0), d1 = curve1.TangentAt(t1);
                    if (Vector3d.CrossProduct(d0, d1).Length < 1e-9) return false;
                    var n0 = d1 - (d1 * d0) * d0; n0.Unitize();
                    var n1 = (d0 * d1) * d1 - d0; n1.Unitize();
                    var l0 = new Line(curve0.PointAt(t0) + radius * n0, d0); var l1 = new Line(curve1.PointAt(t1) + radius * n1, d1);
                    if (!Intersection.LineLine(l0, l1, out double a, out double b, 0, false)) return false;
                    centre = l0.PointAt(a);
                    curve0.ClosestPoint(centre, out t0); curve1.ClosestPoint(centre, out t1);
                }
                filletPlane = new Plane(centre, curve0.PointAt(t0) - centre, curve1.PointAt(t1) - centre);
                return Math.Abs(curve0.PointAt(t0).DistanceTo(centre) - radius) < 1e-6 && Math.Abs(curve1.PointAt(t1).DistanceTo(centre) - radius) < 1e-6;
            }

            /// <summary>The curve's segments with every corner between them rounded by an arc of the radius; null when one does not fit.</summary>
            public static Curve CreateFilletCornersCurve(Curve curveToFillet, double radius, double tolerance, double angleTolerance)
            {
                var segs = curveToFillet.DuplicateSegments();
                int corners = curveToFillet.IsClosed ? segs.Length : segs.Length - 1;
                if (corners < 1) return null;
                var starts = segs.Select(c => c.Domain.T0).ToArray(); var ends = segs.Select(c => c.Domain.T1).ToArray();
                var arcs = new Arc[corners];
                for (int k = 0; k < corners; k++)
                {
                    Curve a = segs[k], b = segs[(k + 1) % segs.Length];
                    if (!GetFilletPoints(a, b, radius, a.Domain.T1, b.Domain.T0, out double ta, out double tb, out _)) return null;
                    ends[k] = ta; starts[(k + 1) % segs.Length] = tb;
                    arcs[k] = new Arc(a.PointAt(ta), a.TangentAt(ta), b.PointAt(tb));
                }
                var result = new PolyCurve();
                for (int k = 0; k < segs.Length; k++)
                {
                    if (ends[k] <= starts[k]) return null;
                    result.Append(segs[k].Trim(starts[k], ends[k]));
                    if (k < corners) result.Append(arcs[k]);
                }
                return result;
            }

            /// <summary>
            /// An arc of the radius leaving the start along its direction, turning towards the end,
            /// the line tangent to it and to the arc arriving at the end along the end direction.
            /// </summary>
            public static Curve CreateArcLineArcBlend(Point3d startPt, Vector3d startDir, Point3d endPt, Vector3d endDir, double radius)
            {
                var normal = Vector3d.CrossProduct(startDir, endPt - startPt);
                if (normal.Length < 1e-12) normal = Vector3d.CrossProduct(startDir, endDir);
                if (normal.Length < 1e-12 || radius <= 0) return null;
                var plane = new Plane(startPt, startDir, Vector3d.CrossProduct(normal, startDir));
                Func<Vector3d, Vector3d> left = v => Vector3d.CrossProduct(plane.ZAxis, v);
                Func<Vector3d, Vector3d> flat = v => { var f = v - (v * plane.ZAxis) * plane.ZAxis; f.Unitize(); return f; };
                Vector3d d0 = flat(startDir), d1 = flat(endDir);
                double turn0 = Math.Sign(left(d0) * (endPt - startPt)) >= 0 ? 1 : -1, turn1 = Math.Sign(left(-d1) * (startPt - endPt)) >= 0 ? -1 : 1;
                Point3d c0 = startPt + radius * turn0 * left(d0), c1 = endPt - radius * turn1 * left(-d1);
                var D = c1 - c0; double L = D.Length; D.Unitize();
                double sin = -radius * (turn1 - turn0) / L;
                if (Math.Abs(sin) > 1) return null;
                var u = Math.Sqrt(1 - sin * sin) * D + sin * left(D);
                Point3d t0 = c0 - radius * turn0 * left(u), t1 = c1 - radius * turn1 * left(u);
                var result = new PolyCurve();
                if (t0.DistanceTo(startPt) > 1e-9) result.Append(new Arc(startPt, d0, t0));
                if (t1.DistanceTo(t0) > 1e-9) result.Append(new Line(t0, t1));
                if (endPt.DistanceTo(t1) > 1e-9) result.Append(new Arc(t1, u, endPt));
                return result;
            }

            /// <summary>A cubic blend from the point at tA to the point at tB, leaving and arriving along the curves' tangents (turned when reversed).</summary>
            public static Curve CreateBlendCurve(Curve curveA, double tA, bool reverseA, BlendContinuity continuityA, Curve curveB, double tB, bool reverseB, BlendContinuity continuityB)
            {
                return CubicBlend(curveA.PointAt(tA), curveA.TangentAt(tA) * (reverseA ? -1 : 1), curveB.PointAt(tB), curveB.TangentAt(tB) * (reverseB ? -1 : 1));
            }

            /// <summary>A blend from the end of one curve to the start of the other: a cubic leaving and arriving along their tangents.</summary>
            public static Curve CreateBlendCurve(Curve curveA, Curve curveB, BlendContinuity continuity, double bulgeA, double bulgeB)
            {
                return CubicBlend(curveA.PointAtEnd, curveA.TangentAtEnd * bulgeA, curveB.PointAtStart, curveB.TangentAtStart * bulgeB);
            }

            /// <summary>
            /// The union of closed planar curves: each split where the others cross it, the pieces
            /// outside all the others joined into outlines.
            /// </summary>
            public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance)
            {
                var list = curves.Where(c => c != null && c.IsClosed).ToList();
                if (list.Count == 0 || !list[0].TryGetPlane(out Plane plane, Math.Max(tolerance, 1e-6))) return new Curve[0];
                bool InAny(IEnumerable<Curve> cs, Point3d p) => cs.Any(o => o.Contains(p, plane, tolerance) == PointContainment.Inside);
                var keep = list.SelectMany((c, i) => Pieces(c, list.Where(o => o != c), list.Take(i), plane, tolerance)
                    .Where(x => !x.onEarlier && !InAny(list.Where(o => o != c), x.outer)).Select(x => x.piece));
                return Curve.JoinCurves(keep.ToList(), Math.Max(tolerance, 1e-6));
            }

            /// <summary>
            /// Where the two curves swept along their vectors meet: for points along the first, the
            /// point on its sweep line that the second's sweep passes through, interpolated.
            /// </summary>
            public static Curve[] CreateCurve2View(Curve curveA, Curve curveB, Vector3d vectorA, Vector3d vectorB, double tolerance, double angleTolerance)
            {
                if (curveA == null || curveB == null) return new Curve[0];
                var pb = CurveStandIn.Samples(curveB).Select(curveB.PointAt).ToArray();
                var pts = new List<Point3d>();
                foreach (var t in CurveStandIn.Samples(curveA).Where((x, k) => k % 4 == 0))
                {
                    var p = curveA.PointAt(t);
                    for (int j = 0; j + 1 < pb.Length; j++)
                    {
                        // p + s·vectorA = b0 + w·(b1 - b0) + u·vectorB, by Cramer's rule.
                        Vector3d c2 = pb[j] - pb[j + 1], c3 = -vectorB, d = pb[j] - p;
                        double det = vectorA * Vector3d.CrossProduct(c2, c3);
                        if (Math.Abs(det) < 1e-12) continue;
                        double w = vectorA * Vector3d.CrossProduct(d, c3) / det;
                        if (w < -1e-9 || w > 1 + 1e-9) continue;
                        pts.Add(p + vectorA * (d * Vector3d.CrossProduct(c2, c3) / det));
                        break;
                    }
                }
                return pts.Count < 2 ? new Curve[0] : new[] { Curve.CreateInterpolatedCurve(pts, 3) };
            }

            /// <summary>
            /// The first closed planar curve less the others: its pieces outside them all, and their
            /// pieces inside it and outside each other, joined.
            /// </summary>
            public static Curve[] CreateBooleanDifference(Curve curveA, IEnumerable<Curve> subtractors, double tolerance)
            {
                var subs = subtractors.Where(c => c != null && c.IsClosed).ToList();
                if (curveA == null || !curveA.TryGetPlane(out Plane plane, Math.Max(tolerance, 1e-6))) return new Curve[0];
                bool In(Curve c, Point3d p) => c.Contains(p, plane, tolerance) == PointContainment.Inside;
                var keep = Pieces(curveA, subs, new Curve[0], plane, tolerance).Where(x => !subs.Any(s => In(s, x.inner))).Select(x => x.piece)
                    .Concat(subs.SelectMany((s, i) => Pieces(s, subs.Where(o => o != s).Concat(new[] { curveA }), new[] { curveA }.Concat(subs.Take(i)), plane, tolerance)
                        .Where(x => !x.onEarlier && In(curveA, x.outer) && !subs.Any(o => o != s && In(o, x.outer))).Select(x => x.piece)));
                return Curve.JoinCurves(keep.ToList(), Math.Max(tolerance, 1e-6));
            }
            public static Curve[] CreateBooleanDifference(Curve curveA, Curve curveB, double tolerance) => Curve.CreateBooleanDifference(curveA, new[] { curveB }, tolerance);

            /// <summary>The part two closed planar curves share: the pieces of each inside the other, joined.</summary>
            public static Curve[] CreateBooleanIntersection(Curve curveA, Curve curveB, double tolerance)
            {
                if (curveA == null || curveB == null || !curveA.TryGetPlane(out Plane plane, Math.Max(tolerance, 1e-6))) return new Curve[0];
                var keep = Pieces(curveA, new[] { curveB }, new Curve[0], plane, tolerance).Where(x => curveB.Contains(x.inner, plane, tolerance) == PointContainment.Inside).Select(x => x.piece)
                    .Concat(Pieces(curveB, new[] { curveA }, new[] { curveA }, plane, tolerance).Where(x => !x.onEarlier && curveA.Contains(x.inner, plane, tolerance) == PointContainment.Inside).Select(x => x.piece));
                return Curve.JoinCurves(keep.ToList(), Math.Max(tolerance, 1e-6));
            }

            /// <summary>
            /// A fillet arc of the radius (at least the tolerance) between two curves near the
            /// picked points, on their tangent lines there. Trimmed, the result is the first curve
            /// and the second cut back (or drawn on) to the arc, then the arc; joined when asked.
            /// </summary>
            public static Curve[] CreateFilletCurves(Curve curve0, Point3d point0, Curve curve1, Point3d point1, double radius, bool join, bool trim, bool arcExtension, double tolerance, double angleTolerance)
            {
                radius = Math.Max(radius, Math.Max(tolerance, 1e-9));
                curve0.ClosestPoint(point0, out double t0); curve1.ClosestPoint(point1, out double t1);
                var l0 = new Line(curve0.PointAt(t0), curve0.PointAt(t0) + curve0.TangentAt(t0));
                var l1 = new Line(curve1.PointAt(t1), curve1.PointAt(t1) + curve1.TangentAt(t1));
                if (!Intersection.LineLine(l0, l1, out double a, out double b) || double.IsNaN(a)) return null;
                var corner = l0.PointAt(a);
                var d0 = Away(curve0, corner, point0); var d1 = Away(curve1, corner, point1);
                double half = Vector3d.VectorAngle(d0, d1) / 2;
                if (half <= 1e-9 || Math.Abs(half - Math.PI / 2) < 1e-9) return null;
                double reach = radius / Math.Tan(half);
                Point3d s = corner + d0 * reach, e = corner + d1 * reach;
                var bis = d0 + d1; bis.Unitize();
                var arc = new Arc(s, corner + bis * (radius / Math.Sin(half) - radius), e);
                if (!arc.IsValid) return null;
                var arcCurve = new ArcCurve(arc);
                var result = trim ? new List<Curve> { UpTo(curve0, arcCurve.PointAtStart, corner), UpTo(curve1, arcCurve.PointAtEnd, corner), arcCurve } : new List<Curve> { arcCurve };
                return join ? Curve.JoinCurves(result, Math.Max(tolerance, 1e-6)) : result.ToArray();
            }
        }

        /// <summary>The unit direction from the corner along the curve, toward its far end.</summary>
        private static Vector3d Away(Curve c, Point3d corner, Point3d picked)
        {
            var far = c.PointAtStart.DistanceTo(corner) > c.PointAtEnd.DistanceTo(corner) ? c.PointAtStart : c.PointAtEnd;
            var d = far - corner; d.Unitize(); return d;
        }

        /// <summary>
        /// The part of the curve from its end away from the corner up to the point (ending there
        /// exactly), a line added when the point lies past it.
        /// </summary>
        private static Curve UpTo(Curve c, Point3d p, Point3d corner)
        {
            bool startFar = c.PointAtStart.DistanceTo(corner) > c.PointAtEnd.DistanceTo(corner);
            c.ClosestPoint(p, out double t);
            var q = c.PointAt(t);
            Curve part = startFar ? c.Trim(c.Domain.T0, t) : c.Trim(t, c.Domain.T1);
            if (part == null) part = c.DuplicateCurve();
            if (q.DistanceTo(p) < 1e-9) { if (startFar) part.SetEndPoint(p); else part.SetStartPoint(p); return part; }
            var joined = Curve.JoinCurves(new Curve[] { part, new LineCurve(q, p) }, 1e-9);
            return joined.Length == 1 ? joined[0] : part;
        }

        /// <summary>The first point where the line through the point along the direction (either way) meets the mesh.</summary>
        internal static Point3d MeshRay(Mesh mesh, Point3d from, Vector3d direction)
        {
            var box = mesh.GetBoundingBox(true);
            double reach = box.Diagonal.Length + from.DistanceTo(box.Center) + 1;
            var dir = direction; dir.Unitize();
            var a = from - dir * reach; var b = from + dir * reach;
            var hits = Intersection.MeshLine(mesh, new Line(a, b));
            return hits.Length == 0 ? Point3d.Unset : hits.OrderBy(p => p.DistanceTo(from)).First();
        }

        extension(Intersection)
        {
            /// <summary>Where the line crosses the mesh's triangles.</summary>
            public static Point3d[] MeshLine(Mesh mesh, Line line)
            {
                var hits = new List<Point3d>();
                foreach (var t in MoreStandIns.Triangles(mesh))
                    if (MoreStandIns.SegmentTriangle(line.From, line.To, t, out Point3d p) && !hits.Any(h => h.DistanceTo(p) < 1e-9)) hits.Add(p);
                return hits.ToArray();
            }

            /// <summary>Each point moved along the direction (either way) to the nearest brep it meets.</summary>
            public static Point3d[] ProjectPointsToBreps(IEnumerable<Brep> breps, IEnumerable<Point3d> points, Vector3d direction, double tolerance)
            {
                var meshes = breps.Select(b => { var m = new Mesh(); foreach (var part in Mesh.CreateFromBrep(b, MeshingParameters.Default)) m.Append(part); return m; }).ToList();
                return points.SelectMany(p => meshes.Select(m => MeshRay(m, p, direction)).Where(q => q.IsValid).OrderBy(q => q.DistanceTo(p)).Take(1)).ToArray();
            }
        }

        extension(Mesh mesh)
        {
            /// <summary>Each hole (a loop of naked edges) closed with triangles.</summary>
            public bool FillHoles()
            {
                var holes = mesh.GetNakedEdges();
                if (holes == null) return true;
                foreach (var hole in holes.Where(h => h.IsClosed))
                {
                    var patch = Mesh.CreateFromClosedPolyline(hole);
                    if (patch != null) mesh.Append(patch);
                }
                mesh.Vertices.CombineIdentical(true, true);
                mesh.UnifyNormals();
                return true;
            }

            /// <summary>The points of the curve's samples pulled to the nearest points of the mesh.</summary>
            public PolylineCurve PullCurve(Curve curve, double tolerance) =>
                new PolylineCurve(CurveStandIn.Samples(curve).Select(t => mesh.ClosestPoint(curve.PointAt(t))));

            /// <summary>Splits the vertices along the given topology edges only.</summary>
            public bool UnweldEdge(IEnumerable<int> edgeIndices, bool modifyNormals)
            {
                MeshStandIn.ResplitEdges(mesh, new HashSet<int>(edgeIndices));
                if (modifyNormals) mesh.RebuildNormals();
                return true;
            }

            /// <summary>
            /// A mesh of triangles filling the outer polyline in its plane, each segment divided into
            /// the divisions: the holes (divided as finely) left open, the inner curves' and points'
            /// points taken in (the triangles beyond the outline kept when not trimmed back); its
            /// vertices pulled onto the surface when one is given.
            /// </summary>
            public static Mesh CreatePatch(Polyline outerBoundary, double angleToleranceRadians, Surface pullbackSurface, IEnumerable<Curve> innerBoundaryCurves, IEnumerable<Curve> innerBothSideCurves, IEnumerable<Point3d> innerPoints, bool trimback, int divisions)
            {
                if (outerBoundary == null || outerBoundary.Count < 3) return null;
                var closed = new Polyline(outerBoundary);
                if (closed.IsClosed) closed.RemoveAt(closed.Count - 1);
                if (Plane.FitPlaneToPoints(closed, out Plane plane) != PlaneFitResult.Success) return null;
                Point2d Flat(Point3d p) { plane.ClosestParameter(p, out double x, out double y); return new Point2d(x, y); }
                int n = Math.Max(1, divisions);
                var outer = closed.SelectMany((p, k) => Enumerable.Range(0, n).Select(j => p + (closed[(k + 1) % closed.Count] - p) * ((double)j / n))).ToList();
                double spacing = outer.Select((p, k) => p.DistanceTo(outer[(k + 1) % outer.Count])).Average();
                List<Point3d> Divided(Curve c, bool loop)
                {
                    int count = Math.Max(loop ? 3 : 1, (int)Math.Ceiling(c.GetLength() / spacing));
                    return c.DivideByCount(count, true).Select(c.PointAt).ToList();
                }
                var loops = new List<List<Point3d>> { outer };
                loops.AddRange((innerBoundaryCurves ?? new Curve[0]).Where(c => c != null && c.IsClosed).Select(c => Divided(c, true)));
                var extra = (innerBothSideCurves ?? new Curve[0]).Where(c => c != null).SelectMany(c => Divided(c, false)).Concat(innerPoints ?? new Point3d[0]).ToList();
                // Triangulated in the plane; each vertex where its point is.
                var (_, triangles) = MeshStandIn.Fill(loops.Select(l => l.Select(Flat).ToList()).ToList(), extra.Select(Flat), 0, trimback);
                var patch = new Mesh();
                foreach (var p in loops.SelectMany(l => l).Concat(extra))
                {
                    var q = p;
                    if (pullbackSurface != null && pullbackSurface.ClosestPoint(q, out double u, out double v)) q = pullbackSurface.PointAt(u, v);
                    patch.Vertices.Add(q);
                }
                foreach (var t in triangles) patch.Faces.AddFace(t[0], t[1], t[2]);
                patch.Compact();
                patch.RebuildNormals();
                return patch;
            }
        }

        extension(Surface)
        {
            /// <summary>The profile swept straight along the direction.</summary>
            public static Surface CreateExtrusion(Curve profile, Vector3d direction)
            {
                var moved = profile.DuplicateCurve();
                moved.Translate(direction);
                return NurbsSurface.CreateRuledSurface(profile, moved);
            }
        }

        extension(NurbsSurface)
        {
            /// <summary>A planar surface over the intervals with the degrees and an even grid of control points.</summary>
            public static NurbsSurface CreateFromPlane(Plane plane, Interval uInterval, Interval vInterval, int uDegree, int vDegree, int uPointCount, int vPointCount)
            {
                if (uPointCount < 2 || vPointCount < 2) return null;
                var pts = new List<Point3d>();
                for (int i = 0; i < uPointCount; i++)
                    for (int j = 0; j < vPointCount; j++)
                        pts.Add(plane.PointAt(uInterval.ParameterAt((double)i / (uPointCount - 1)), vInterval.ParameterAt((double)j / (vPointCount - 1))));
                return NurbsSurface.CreateFromPoints(pts, uPointCount, vPointCount, uDegree, vDegree);
            }

            /// <summary>A surface with the points as its control grid, u rows of v points.</summary>
            public static NurbsSurface CreateFromPoints(IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree)
            {
                var pts = points.ToList();
                if (pts.Count != uCount * vCount || uCount < 2 || vCount < 2) return null;
                int du = Math.Min(uDegree, uCount - 1), dv = Math.Min(vDegree, vCount - 1);
                var s = NurbsSurface.Create(3, false, du + 1, dv + 1, uCount, vCount);
                for (int i = 0; i < uCount; i++) for (int j = 0; j < vCount; j++) s.Points.SetPoint(i, j, pts[i * vCount + j]);
                s.KnotsU.CreateUniformKnots(1.0 / (uCount - du)); s.KnotsV.CreateUniformKnots(1.0 / (vCount - dv));
                return s;
            }
        }

        /// <summary>The cubic from p0 to p3 whose inner control points lie a third of the span along leave and back along arrive.</summary>
        private static Curve CubicBlend(Point3d p0, Vector3d leave, Point3d p3, Vector3d arrive)
        {
            double d = p0.DistanceTo(p3) / 3;
            return NurbsCurve.Create(false, 3, new[] { p0, p0 + leave * d, p3 - arrive * d, p3 });
        }

        extension(GeometryBase)
        {
            /// <summary>True when both are the same kind of geometry with the same data.</summary>
            public static bool GeometryEquals(GeometryBase first, GeometryBase second) =>
                first != null && second != null && first.GetType() == second.GetType() && DataCrc(first) == DataCrc(second);
        }

        private static uint DataCrc(GeometryBase g) => (uint)g.GetType().GetMethod("DataCRC", new[] { typeof(uint) }).Invoke(g, new object[] { 0u });
    }
}
