// Stand-in for further RhinoCommon members that Rhino3dm lacks: curve segments, rebuilding, fitting and soft edits,
// spirals and periodic curves, self and line intersections, point-in-mesh tests, brep closest
// points, normals and planar caps, mesh offsets, and SubD joins, offsets and SubD from surfaces (through
// control nets and SubD from a mesh).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public static class FurtherStandIns
    {
        extension(Curve curve)
        {
            /// <summary>The segments of a polycurve or polyline; the curve itself otherwise.</summary>
            public Curve[] DuplicateSegments()
            {
                if (curve is PolyCurve pc) return pc.Explode();
                if (curve is PolylineCurve pl) return Enumerable.Range(0, pl.PointCount - 1).Select(i => (Curve)new LineCurve(pl.Point(i), pl.Point(i + 1))).ToArray();
                if (curve.TryGetPolyline(out Polyline p)) return p.GetSegments().Select(l => (Curve)new LineCurve(l)).ToArray();
                return new[] { curve.DuplicateCurve() };
            }

            public bool IsShort(double tolerance) => curve.GetLength() < tolerance;

            /// <summary>The curve's point nearest any of the geometry, the geometry's point, and which one it is.</summary>
            public bool ClosestPoints(IEnumerable<GeometryBase> geometry, out Point3d pointOnCurve, out Point3d pointOnObject, out int whichGeometry)
            {
                pointOnCurve = pointOnObject = Point3d.Unset; whichGeometry = -1;
                double best = double.MaxValue; int i = 0;
                foreach (var g in geometry)
                {
                    Point3d a, b;
                    if (g is Curve c) curve.ClosestPoints(c, out a, out b);
                    else if (g is Point pt) { curve.ClosestPoint(pt.Location, out double t); a = curve.PointAt(t); b = pt.Location; }
                    else if (g is Brep br) { a = curve.PointAtStart; b = br.ClosestPoint(a); for (int k = 0; k < 5; k++) { curve.ClosestPoint(b, out double t); a = curve.PointAt(t); b = br.ClosestPoint(a); } }
                    else if (g is Mesh m) { a = curve.PointAtStart; b = m.ClosestPoint(a); for (int k = 0; k < 5; k++) { curve.ClosestPoint(b, out double t); a = curve.PointAt(t); b = m.ClosestPoint(a); } }
                    else { i++; continue; }
                    if (a.DistanceTo(b) < best) { best = a.DistanceTo(b); pointOnCurve = a; pointOnObject = b; whichGeometry = i; }
                    i++;
                }
                return whichGeometry >= 0;
            }

            /// <summary>Closes the curve: its end moved to its start when the gap is within the tolerance.</summary>
            public bool MakeClosed(double tolerance)
            {
                if (curve.IsClosed) return true;
                if (curve.PointAtStart.DistanceTo(curve.PointAtEnd) > tolerance) return false;
                return curve.SetEndPoint(curve.PointAtStart);
            }

            /// <summary>
            /// A curve of the degree with the point count (at least one more than the degree):
            /// control points at equal lengths along this one.
            /// </summary>
            public NurbsCurve Rebuild(int pointCount, int degree, bool preserveTangents)
            {
                if (degree < 1) return null;
                pointCount = Math.Max(pointCount, degree + 1);
                var ts = curve.DivideByCount(pointCount - 1, true);
                if (curve.IsClosed) ts = ts.Concat(new[] { curve.Domain.T1 }).ToArray();
                return NurbsCurve.Create(false, Math.Min(degree, pointCount - 1), ts.Select(curve.PointAt));
            }

            /// <summary>The curve made longer straight on, until it meets the geometry.</summary>
            public Curve ExtendByLine(CurveEnd side, IEnumerable<GeometryBase> geometry) => curve.Extend(side, CurveExtensionStyle.Line, geometry);

            /// <summary>A closed curve made periodic: its control points (without the repeat) on a periodic curve of its degree.</summary>
            public static Curve CreatePeriodicCurve(Curve curve0, bool smooth)
            {
                if (curve0 == null || !curve0.IsClosed) return null;
                var nc = curve0.ToNurbsCurve();
                var pts = Enumerable.Range(0, nc.Points.Count).Select(i => nc.Points[i].Location).ToList();
                if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-9) pts.RemoveAt(pts.Count - 1);
                return NurbsCurve.Create(true, Math.Max(smooth ? 3 : nc.Degree, 1), pts);
            }
        }

        extension(Curve curve)
        {
            /// <summary>A polycurve's sub-curves; the segments of any other curve.</summary>
            public Curve[] GetSubCurves() => curve is PolyCurve polycurve ? polycurve.Explode() : curve.DuplicateSegments();

            /// <summary>
            /// A curve of the degree through points at equal lengths along this one (periodic when
            /// it is closed), with the fewest points, counted up by a tenth at a time, whose curve
            /// has every sample of this one within the tolerance; null past 1000 points.
            /// </summary>
            public Curve Fit(int degree, double fitTolerance, double angleTolerance)
            {
                var samples = CurveStandIn.Samples(curve).Select(curve.PointAt).ToList();
                for (int count = degree + 1; count <= 1000; count = Math.Max(count + 1, count * 11 / 10))
                {
                    var ts = curve.DivideByCount(curve.IsClosed ? count : count - 1, true);
                    if (ts == null) return null;
                    var pts = ts.Select(curve.PointAt).ToList();
                    var fit = curve.IsClosed ? CurveStandIn.InterpolatePeriodic(pts, degree) : Curve.CreateInterpolatedCurve(pts, degree);
                    if (fit != null && samples.All(p => { fit.ClosestPoint(p, out double t); return fit.PointAt(t).DistanceTo(p) <= fitTolerance; })) return fit;
                }
                return null;
            }

            /// <summary>
            /// The curve with the point at t moved by delta: control points within the arc length
            /// of it follow with a cosine falloff, scaled so the point at t moves the whole delta.
            /// </summary>
            public static Curve CreateSoftEditCurve(Curve curveToEdit, double t, Vector3d delta, double length, bool fixEnds)
            {
                var nc = curveToEdit.ToNurbsCurve();
                // Enough control points to bend: degree 3 and a knot every twentieth of the domain.
                if (nc.Degree < 3) nc.IncreaseDegree(3);
                for (int k = 1; k < 20; k++) { double x = nc.Domain.ParameterAt(k / 20.0); if (!nc.Knots.Any(v => Math.Abs(v - x) < 1e-9)) nc.Knots.InsertKnot(x, 1); }
                Func<double, double> at = x => x <= nc.Domain.T0 ? 0 : nc.Trim(nc.Domain.T0, x).GetLength();
                double s = at(t);
                var w = Enumerable.Range(0, nc.Points.Count).Select(i =>
                {
                    if (fixEnds && !nc.IsClosed && (i == 0 || i == nc.Points.Count - 1)) return 0.0;
                    nc.ClosestPoint(nc.Points[i].Location, out double g);
                    double d = Math.Abs(at(g) - s);
                    return d >= length ? 0.0 : 0.5 * (1 + Math.Cos(Math.PI * d / length));
                }).ToList();
                Func<double, NurbsCurve> moved = k =>
                {
                    var c = (NurbsCurve)nc.Duplicate();
                    for (int i = 0; i < w.Count; i++) c.Points.SetPoint(i, nc.Points[i].Location + delta * (w[i] * k), nc.Points[i].Weight);
                    return c;
                };
                double reached = (moved(1).PointAt(t) - nc.PointAt(t)) * delta / delta.SquareLength;
                return reached > 1e-12 ? moved(1 / reached) : null;
            }
        }

        extension(NurbsCurve)
        {
            /// <summary>
            /// A spiral round the axis: the given turns at the pitch, the radius going from the first
            /// to the second, starting toward the radius point; interpolated through 16 points a turn.
            /// </summary>
            public static NurbsCurve CreateSpiral(Point3d axisStart, Vector3d axisDir, Point3d radiusPoint, double pitch, double turnCount, double radius0, double radius1)
            {
                var z = axisDir; z.Unitize();
                var x = radiusPoint - axisStart; x -= z * (x * z); if (!x.Unitize()) return null;
                var y = Vector3d.CrossProduct(z, x);
                int n = Math.Max(8, (int)Math.Ceiling(16 * Math.Abs(turnCount)));
                var pts = Enumerable.Range(0, n + 1).Select(i =>
                {
                    double s = (double)i / n, a = 2 * Math.PI * turnCount * s, r = radius0 + (radius1 - radius0) * s;
                    return axisStart + r * (Math.Cos(a) * x + Math.Sin(a) * y) + z * pitch * turnCount * s;
                });
                return (NurbsCurve)Curve.CreateInterpolatedCurve(pts, 3);
            }
        }

        extension(Intersection)
        {
            public static CurveIntersections CurveLine(Curve curve, Line line, double tolerance, double overlapTolerance) =>
                Intersection.CurveCurve(curve, new LineCurve(line), tolerance, overlapTolerance);

            /// <summary>Where the curve crosses itself: its pieces between kinks and samples, each against the others.</summary>
            public static CurveIntersections CurveSelf(Curve curve, double tolerance)
            {
                var ts = CurveStandIn.Samples(curve);
                var pieces = Enumerable.Range(0, ts.Length / 16).Select(i => (t0: ts[i * 16], t1: ts[Math.Min(ts.Length - 1, i * 16 + 16)])).Where(p => p.t1 > p.t0).ToList();
                var events = new List<IntersectionEvent>();
                for (int i = 0; i < pieces.Count; i++)
                    for (int j = i + 2; j < pieces.Count; j++)
                    {
                        if (curve.IsClosed && i == 0 && j == pieces.Count - 1) continue;
                        var a = curve.Trim(pieces[i].t0, pieces[i].t1); var b = curve.Trim(pieces[j].t0, pieces[j].t1);
                        if (a == null || b == null) continue;
                        foreach (var e in Intersection.CurveCurve(a, b, tolerance, tolerance))
                            if (!events.Any(x => x.PointA.DistanceTo(e.PointA) <= Math.Max(tolerance, 1e-9)))
                            {
                                curve.ClosestPoint(e.PointA, out double ta); curve.ClosestPoint(e.PointB, out double tb);
                                events.Add(IntersectStandIn.Event(e.PointA, e.PointB, pieces[i].t0 + (e.ParameterA - a.Domain.T0), pieces[j].t0 + (e.ParameterB - b.Domain.T0)));
                            }
                    }
                return new CurveIntersections(events);
            }
        }

        extension(Mesh mesh)
        {
            /// <summary>Inside a closed mesh when a ray from the point crosses it an odd number of times.</summary>
            public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
            {
                if (!mesh.IsClosed) return false;
                if (mesh.ClosestPoint(point).DistanceTo(point) <= tolerance) return !strictlyIn;
                var box = mesh.GetBoundingBox(true);
                var dir = new Vector3d(0.5773, 0.5774, 0.5775);
                var hits = Intersection.MeshLine(mesh, new Line(point, point + dir * (box.Diagonal.Length + point.DistanceTo(box.Center) + 1)));
                return hits.Count(h => h.DistanceTo(point) > 1e-12) % 2 == 1;
            }

            public Mesh Offset(double distance) => mesh.Offset(distance, false);

            /// <summary>As the offset along the normals, but every vertex moved along the one direction.</summary>
            public Mesh Offset(double distance, bool solidify, Vector3d direction)
            {
                var d = direction; if (!d.Unitize()) return mesh.Offset(distance, solidify);
                var copy = mesh.DuplicateMesh();
                for (int i = 0; i < copy.Vertices.Count; i++) copy.Vertices.SetVertex(i, new Point3d(copy.Vertices[i]) + d * distance);
                copy.RebuildNormals();
                return solidify ? Solid(mesh, copy, p => d * distance) : copy;
            }

            /// <summary>
            /// Each vertex moved so that the planes of its faces move the distance along their normals
            /// (least squares; one plane: along its normal); a solid joins the copy to the original,
            /// reversed, with walls at the open edges.
            /// </summary>
            public Mesh Offset(double distance, bool solidify)
            {
                var copy = mesh.DuplicateMesh();
                copy.FaceNormals.ComputeFaceNormals();
                var tv = copy.TopologyVertices;
                for (int t = 0; t < tv.Count; t++)
                {
                    var m = new Transform(0); m[3, 3] = 1; var sum = Vector3d.Zero;
                    for (int r = 0; r < 3; r++) m[r, r] = 1e-9;
                    foreach (var n in tv.ConnectedFaces(t).Select(f => (Vector3d)copy.FaceNormals[f]))
                    {
                        sum += n;
                        for (int r = 0; r < 3; r++) for (int c = 0; c < 3; c++) m[r, c] += n[r] * n[c];
                    }
                    var shift = m.TryGetInverse(out var inverse) ? inverse * (sum * distance) : Vector3d.Zero;
                    foreach (int i in tv.MeshVertexIndices(t)) copy.Vertices.SetVertex(i, new Point3d(mesh.Vertices[i]) + shift);
                }
                if (!solidify) { copy.RebuildNormals(); return copy; }
                return Solid(mesh, copy, p => new Point3d(copy.Vertices[Nearest(mesh, p)]) - p);
            }
        }

        /// <summary>The offset copy joined to the original, reversed, with a wall along each open edge out to where shift moves its ends.</summary>
        private static Mesh Solid(Mesh mesh, Mesh copy, Func<Point3d, Vector3d> shift)
        {
            var back = mesh.DuplicateMesh(); back.Flip(true, true, true);
            var result = new Mesh(); result.Append(copy); result.Append(back);
            var naked = mesh.GetNakedEdges();
            if (naked != null)
                foreach (var pl in naked)
                    for (int i = 0; i + 1 < pl.Count; i++)
                    {
                        var a = pl[i]; var b = pl[i + 1];
                        int k = result.Vertices.Count;
                        result.Vertices.Add(a); result.Vertices.Add(b); result.Vertices.Add(b + shift(b)); result.Vertices.Add(a + shift(a));
                        result.Faces.AddFace(k, k + 1, k + 2, k + 3);
                    }
            result.Vertices.CombineIdentical(true, true);
            result.UnifyNormals();
            result.RebuildNormals();
            return result;
        }

        private static int Nearest(Mesh m, Point3d p)
        {
            int best = 0; double d = double.MaxValue;
            for (int i = 0; i < m.Vertices.Count; i++) { double e = new Point3d(m.Vertices[i]).DistanceTo(p); if (e < d) { d = e; best = i; } }
            return best;
        }

        extension(Brep brep)
        {
            /// <summary>The brep point nearest the given one, over its faces.</summary>
            public Point3d ClosestPoint(Point3d testPoint)
            {
                brep.ClosestPoint(testPoint, out Point3d closest, out _, out _, out _, 0, out _);
                return closest;
            }

            /// <summary>As above, with the face, its surface parameters and normal; false past maximumDistance (when above 0).</summary>
            public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
            {
                closestPoint = Point3d.Unset; ci = ComponentIndex.Unset; s = t = 0; normal = Vector3d.Unset;
                for (int i = 0; i < brep.Faces.Count; i++)
                {
                    var face = brep.Faces[i];
                    face.ClosestPoint(testPoint, out double u, out double v);
                    var q = face.PointAt(u, v);
                    if (closestPoint.IsValid && q.DistanceTo(testPoint) >= closestPoint.DistanceTo(testPoint)) continue;
                    closestPoint = q; ci = new ComponentIndex(ComponentIndexType.BrepFace, i); s = u; t = v; normal = face.NormalAt(u, v);
                }
                return closestPoint.IsValid && (maximumDistance <= 0 || closestPoint.DistanceTo(testPoint) <= maximumDistance);
            }

            /// <summary>
            /// The brep with a planar face over each planar loop of its naked edges, sewn to it; the
            /// first caps are faced (of the ways each can face) so the whole is a closed solid, where
            /// one way does.
            /// </summary>
            public Brep CapPlanarHoles(double tolerance)
            {
                var loops = Curve.JoinCurves(brep.DuplicateNakedEdgeCurves(true, true), Math.Max(tolerance, 1e-6)).Where(c => c.IsClosed && c.IsPlanar(tolerance)).ToList();
                if (loops.Count == 0) return null;
                var caps = Brep.CreatePlanarBreps(loops, tolerance);
                if (caps == null) return null;
                Brep asMade = null;
                for (int ways = 0; ways < 1 << Math.Min(caps.Length, 4); ways++)
                {
                    var faced = caps.Select((c, i) => { var d = c.DuplicateBrep(); if ((ways >> i & 1) == 1) d.Flip(); return d; });
                    var solid = BrepStandIn.Sew(new[] { brep }.Concat(faced), tolerance);
                    if (solid.IsSolid) return solid;
                    asMade = asMade ?? solid;
                }
                return asMade;
            }
        }

        extension(Brep)
        {
            /// <summary>
            /// A surface spanning two to four edge curves (a Coons patch on a sampled grid): two give
            /// a ruled surface, three close the fourth side to a point.
            /// </summary>
            public static Brep CreateEdgeSurface(IEnumerable<Curve> curves)
            {
                var c = curves.Where(x => x != null).ToList();
                if (c.Count < 2 || c.Count > 4) return null;
                if (c.Count == 2) return NurbsSurface.CreateRuledSurface(c[0], c[1])?.ToBrep();
                // Chain the edges head to tail: bottom, right, top (reversed), left (reversed).
                var chain = new List<Curve> { c[0].DuplicateCurve() };
                var rest = c.Skip(1).Select(x => x.DuplicateCurve()).ToList();
                while (rest.Count > 0)
                {
                    var end = chain[chain.Count - 1].PointAtEnd;
                    var next = rest.OrderBy(x => Math.Min(x.PointAtStart.DistanceTo(end), x.PointAtEnd.DistanceTo(end))).First();
                    if (next.PointAtEnd.DistanceTo(end) < next.PointAtStart.DistanceTo(end)) next.Reverse();
                    chain.Add(next); rest.Remove(next);
                }
                if (chain.Count == 3) chain.Add(new LineCurve(chain[2].PointAtEnd, chain[0].PointAtStart));
                Curve bottom = chain[0], right = chain[1], top = chain[2].DuplicateCurve(), left = chain[3].DuplicateCurve();
                top.Reverse(); left.Reverse();
                const int n = 12;
                Func<Curve, double, Point3d> at = (k, s) => k.PointAt(k.Domain.ParameterAt(s));
                var pts = new List<Point3d>();
                for (int i = 0; i <= n; i++)
                    for (int j = 0; j <= n; j++)
                    {
                        double u = (double)i / n, v = (double)j / n;
                        var p = (1 - v) * new Vector3d(at(bottom, u)) + v * new Vector3d(at(top, u)) + (1 - u) * new Vector3d(at(left, v)) + u * new Vector3d(at(right, v))
                            - ((1 - u) * (1 - v) * new Vector3d(bottom.PointAtStart) + u * (1 - v) * new Vector3d(bottom.PointAtEnd) + (1 - u) * v * new Vector3d(top.PointAtStart) + u * v * new Vector3d(top.PointAtEnd));
                        pts.Add(new Point3d(p));
                    }
                return NurbsSurface.CreateFromPoints(pts, n + 1, n + 1, 3, 3)?.ToBrep();
            }
        }

        extension(Surface)
        {
            /// <summary>The profile drawn straight to the apex point (a cone-like ruled surface).</summary>
            public static Surface CreateExtrusionToPoint(Curve profile, Point3d apexPoint)
            {
                var apex = NurbsCurve.Create(false, 1, new[] { apexPoint, apexPoint });
                return NurbsSurface.CreateRuledSurface(profile, apex);
            }
        }

        extension(SubD)
        {
            /// <summary>
            /// The SubDs' control nets put together along their open edges: vertices on them of
            /// different SubDs within the tolerance made one, each set of SubDs that so touch made one
            /// SubD (those apart, or closed, stay apart), their own creases kept and, when asked, the
            /// edges they were joined along made creases.
            /// </summary>
            public static SubD[] JoinSubDs(IEnumerable<SubD> subdsToJoin, double tolerance, bool joinedEdgesAreCreases)
            {
                var list = subdsToJoin.Where(s => s != null).ToList();
                var nets = list.Select(s => Mesh.CreateFromSubDControlNet(s)).ToList();
                var seen = new List<(Point3d point, int owner)>();
                var shared = new List<Point3d>();
                var group = Enumerable.Range(0, list.Count).ToArray();
                int Find(int i) => group[i] == i ? i : group[i] = Find(group[i]);
                for (int s = 0; s < nets.Count; s++)
                    for (int k = 0; nets[s] != null && k < nets[s].Vertices.Count; k++)
                    {
                        int t = nets[s].TopologyVertices.TopologyVertexIndex(k);
                        if (!nets[s].TopologyVertices.ConnectedEdges(t).Any(e => nets[s].TopologyEdges.GetConnectedFaces(e).Length == 1)) continue;
                        Point3d p = nets[s].Vertices[k];
                        int hit = seen.FindIndex(x => x.owner != s && x.point.DistanceTo(p) <= tolerance);
                        if (hit < 0) { seen.Add((p, s)); continue; }
                        nets[s].Vertices.SetVertex(k, seen[hit].point);
                        group[Find(s)] = Find(seen[hit].owner);
                        shared.Add(seen[hit].point);
                    }
                // Their own creases inside them (an open edge is creased anyway).
                var creases = list.SelectMany(s => s.Edges.Where(e => e.Tag == SubDEdgeTag.Crease && e.FaceCount > 1).Select(e => e.ControlNetLine.PointAt(0.5))).ToList();
                bool Near(IEnumerable<Point3d> points, Point3d p) => points.Any(q => q.DistanceTo(p) <= Math.Max(tolerance, 1e-6));
                var joined = new List<SubD>();
                foreach (var members in Enumerable.Range(0, list.Count).Where(i => nets[i] != null).GroupBy(Find))
                {
                    bool seam = joinedEdgesAreCreases && members.Count() > 1;
                    var net = new Mesh();
                    foreach (int i in members) net.Append(nets[i]);
                    net.Vertices.CombineIdentical(true, true);
                    var subd = SubD.CreateFromMesh(net, SubDCreationOptions.Smooth);
                    if (subd == null) continue;
                    foreach (var e in subd.Edges)
                    {
                        var line = e.ControlNetLine;
                        if (Near(creases, line.PointAt(0.5)) || (seam && Near(shared, line.From) && Near(shared, line.To))) e.Tag = SubDEdgeTag.Crease;
                    }
                    subd.UpdateAllTagsAndSectorCoefficients();
                    joined.Add(subd);
                }
                return joined.ToArray();
            }

            /// <summary>A SubD whose control net is the surface's NURBS control points.</summary>
            public static SubD CreateFromSurface(Surface surface, SubDFromSurfaceMethods method, bool corners)
            {
                var net = Mesh.CreateFromSurfaceControlNet(surface.ToNurbsSurface());
                return net == null ? null : SubD.CreateFromMesh(net, corners ? SubDCreationOptions.ConvexCornersAndInteriorCreases : SubDCreationOptions.Smooth);
            }

            public static SubD CreateFromSurface(Surface surface) => SubD.CreateFromSurface(surface, SubDFromSurfaceMethods.FromNurbsControlNet, false);
        }

        extension(SubD subd)
        {
            /// <summary>The SubD with its control net offset along the normals (a solid when asked).</summary>
            public SubD Offset(double distance, bool solidify)
            {
                var net = Mesh.CreateFromSubDControlNet(subd);
                return net == null ? null : SubD.CreateFromMesh(net.Offset(distance, solidify));
            }
        }
    }
}
