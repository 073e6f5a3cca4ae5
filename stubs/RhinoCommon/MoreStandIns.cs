// Stand-in for more RhinoCommon members that Rhino3dm lacks: corner surfaces, point-on-face tests
// in the face's trims, face extraction, coplanar merging through Rhino3dm's own planar ngons, SubD
// meshing, mesh/mesh, brep/brep and curve/brep intersections on meshes of the shapes.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public static class MoreStandIns
    {
        extension(NurbsSurface)
        {
            /// <summary>The bilinear surface through four corners (the fourth may repeat the third).</summary>
            public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
            {
                var s = NurbsSurface.Create(3, false, 2, 2, 2, 2);
                s.Points.SetPoint(0, 0, corner1); s.Points.SetPoint(1, 0, corner2);
                s.Points.SetPoint(1, 1, corner3); s.Points.SetPoint(0, 1, corner4);
                s.KnotsU[0] = 0; s.KnotsU[1] = 1; s.KnotsV[0] = 0; s.KnotsV[1] = 1;
                return s;
            }
            public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3) => NurbsSurface.CreateFromCorners(corner1, corner2, corner3, corner3);
        }

        extension(BrepFace face)
        {
            /// <summary>Where (u, v) lies against the face's trims: inside the outer loop and outside every hole.</summary>
            public PointFaceRelation IsPointOnFace(double u, double v)
            {
                var p = new Point3d(u, v, 0);
                var rel = PointFaceRelation.Interior;
                foreach (var loop in face.Loops)
                {
                    var c = loop.To2dCurve();
                    if (c == null) continue;
                    var where = c.Contains(p, Plane.WorldXY, 1e-9);
                    if (where == PointContainment.Coincident) return PointFaceRelation.Boundary;
                    bool outer = loop.LoopType == BrepLoopType.Outer;
                    if (outer && where == PointContainment.Outside) return PointFaceRelation.Exterior;
                    if (!outer && where == PointContainment.Inside) return PointFaceRelation.Exterior;
                }
                return rel;
            }
        }

        extension(BrepFaceList faces)
        {
            public bool SplitKinkyFaces() => faces.SplitKinkyFaces(Math.PI / 180, true);
            public bool SplitKinkyFaces(double kinkTolerance) => faces.SplitKinkyFaces(kinkTolerance, true);

            /// <summary>
            /// Splits each untrimmed face at the full-multiplicity knots where its surface turns by
            /// more than the angle, so every piece is smooth; trimmed faces stay whole.
            /// </summary>
            public bool SplitKinkyFaces(double kinkTolerance, bool compact)
            {
                // The compact argument is ignored in this stub, unlike RhinoCommon, where passing
                // true compacts the brep after the split faces are added.
                for (int f = faces.Count - 1; f >= 0; f--)
                {
                    var face = faces[f];
                    if (!face.IsSurface) continue;
                    var ns = face.UnderlyingSurface().ToNurbsSurface();
                    var ku = Kinks(ns, 0, kinkTolerance); var kv = Kinks(ns, 1, kinkTolerance);
                    if (ku.Count == 0 && kv.Count == 0) continue;
                    var us = new[] { ns.Domain(0).T0 }.Concat(ku).Concat(new[] { ns.Domain(0).T1 }).ToList();
                    var vs = new[] { ns.Domain(1).T0 }.Concat(kv).Concat(new[] { ns.Domain(1).T1 }).ToList();
                    faces.RemoveAt(f);
                    for (int i = 0; i + 1 < us.Count; i++)
                        for (int j = 0; j + 1 < vs.Count; j++)
                            faces.Add(ns.Trim(new Interval(us[i], us[i + 1]), new Interval(vs[j], vs[j + 1])));
                }
                return true;
            }
        }

        /// <summary>Interior knots of full multiplicity where the surface's normal jumps by more than the angle.</summary>
        private static List<double> Kinks(NurbsSurface s, int dir, double angle)
        {
            var knots = dir == 0 ? s.KnotsU : s.KnotsV; int degree = dir == 0 ? s.Degree(0) : s.Degree(1);
            var other = s.Domain(1 - dir); var result = new List<double>();
            foreach (var k in Enumerable.Range(0, knots.Count).Select(i => knots[i]).Distinct())
            {
                if (k <= s.Domain(dir).T0 || k >= s.Domain(dir).T1) continue;
                if (Enumerable.Range(0, knots.Count).Count(i => knots[i] == k) < degree) continue;
                double e = 1e-7 * s.Domain(dir).Length;
                bool kink = Enumerable.Range(0, 5).Any(i =>
                {
                    double o = other.ParameterAt((i + 0.5) / 5);
                    var a = dir == 0 ? s.NormalAt(k - e, o) : s.NormalAt(o, k - e);
                    var b = dir == 0 ? s.NormalAt(k + e, o) : s.NormalAt(o, k + e);
                    return Vector3d.VectorAngle(a, b) > angle;
                });
                if (kink) result.Add(k);
            }
            return result;
        }

        extension(MeshFaceList faces)
        {
            /// <summary>Takes the faces out of the mesh and returns them as a mesh of their own.</summary>
            public Mesh ExtractFaces(IEnumerable<int> faceIndices)
            {
                var which = faceIndices.Where(i => i >= 0 && i < faces.Count).Distinct().ToList();
                if (which.Count == 0) return null;
                var mesh = (Mesh)typeof(MeshFaceList).GetField("m_mesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(faces);
                var extracted = MeshStandIn.Extract(mesh, which);
                faces.DeleteFaces(which, true);
                return extracted;
            }
        }

        extension(Mesh mesh)
        {
            /// <summary>Adjacent faces in one plane become one ngon each; true when any did.</summary>
            public bool MergeAllCoplanarFaces(double tolerance) => mesh.Ngons.AddPlanarNgons(tolerance) > 0;
            // The angle tolerance is ignored in this stub; only the distance tolerance reaches the
            // ngon grouping, while RhinoCommon also uses the angle to compare neighbouring faces.
            public bool MergeAllCoplanarFaces(double tolerance, double angleTolerance) => mesh.MergeAllCoplanarFaces(tolerance);

            /// <summary>The SubD's control net after subdividing it density times (it nears the limit surface).</summary>
            public static Mesh CreateFromSubD(SubD subd, int displayDensity)
            {
                if (subd == null) return null;
                var copy = (SubD)subd.Duplicate();
                if (displayDensity > 0) copy.Subdivide(displayDensity);
                var m = Mesh.CreateFromSubDControlNet(copy);
                m?.RebuildNormals();
                return m;
            }
        }

        /// <summary>The face's triangles (a quad split along its first diagonal).</summary>
        internal static IEnumerable<Point3d[]> Triangles(Mesh m, int face)
        {
            var f = m.Faces[face];
            yield return new Point3d[] { m.Vertices[f.A], m.Vertices[f.B], m.Vertices[f.C] };
            if (f.IsQuad) yield return new Point3d[] { m.Vertices[f.A], m.Vertices[f.C], m.Vertices[f.D] };
        }
        internal static IEnumerable<Point3d[]> Triangles(Mesh m) => Enumerable.Range(0, m.Faces.Count).SelectMany(f => Triangles(m, f));

        /// <summary>Where a segment crosses a triangle, if it does.</summary>
        internal static bool SegmentTriangle(Point3d a, Point3d b, Point3d[] t, out Point3d hit)
        {
            hit = Point3d.Unset;
            var e1 = t[1] - t[0]; var e2 = t[2] - t[0]; var d = b - a;
            var pv = Vector3d.CrossProduct(d, e2); double det = e1 * pv;
            if (Math.Abs(det) < 1e-14) return false;
            var tv = a - t[0]; double u = tv * pv / det; if (u < -1e-12 || u > 1 + 1e-12) return false;
            var qv = Vector3d.CrossProduct(tv, e1); double v = d * qv / det; if (v < -1e-12 || u + v > 1 + 1e-12) return false;
            double s = e2 * qv / det; if (s < -1e-12 || s > 1 + 1e-12) return false;
            hit = a + d * s; return true;
        }

        /// <summary>The segment two triangles share, from the edges of each that cross the other.</summary>
        internal static bool TriangleTriangle(Point3d[] p, Point3d[] q, out Line line)
        {
            line = Line.Unset;
            var hits = new List<Point3d>();
            for (int i = 0; i < 3; i++)
            {
                if (SegmentTriangle(p[i], p[(i + 1) % 3], q, out var h)) hits.Add(h);
                if (SegmentTriangle(q[i], q[(i + 1) % 3], p, out var k)) hits.Add(k);
            }
            hits = hits.Aggregate(new List<Point3d>(), (acc, h) => { if (!acc.Any(x => x.DistanceTo(h) < 1e-9)) acc.Add(h); return acc; });
            if (hits.Count < 2) return false;
            var far = hits.SelectMany(x => hits.Select(y => new Line(x, y))).OrderByDescending(l => l.Length).First();
            if (far.Length < 1e-12) return false;
            line = far; return true;
        }

        extension(Intersection)
        {
            /// <summary>Where the polyline's segments cross the mesh's faces, in the polyline's order, with the faces crossed.</summary>
            public static Point3d[] MeshPolylineSorted(Mesh mesh, PolylineCurve curve, out int[] faceIds)
            {
                var hits = new List<(Point3d point, int face, double along)>();
                var pl = curve.ToPolyline();
                for (int i = 0; i + 1 < pl.Count; i++)
                    for (int f = 0; f < mesh.Faces.Count; f++)
                        foreach (var t in Triangles(mesh, f))
                            if (SegmentTriangle(pl[i], pl[i + 1], t, out var hit) && !hits.Any(h => h.point.DistanceTo(hit) < 1e-9))
                                hits.Add((hit, f, i + pl[i].DistanceTo(hit) / Math.Max(pl[i].DistanceTo(pl[i + 1]), 1e-300)));
                hits = hits.OrderBy(h => h.along).ToList();
                faceIds = hits.Select(h => h.face).ToArray();
                return hits.Select(h => h.point).ToArray();
            }

            // This stub returns the sorted result here as well, so the points come in polyline
            // order; RhinoCommon's unsorted call makes no promise about their order.
            public static Point3d[] MeshPolyline(Mesh mesh, PolylineCurve curve, out int[] faceIds) => Intersection.MeshPolylineSorted(mesh, curve, out faceIds);
        }

        extension(Intersection)
        {
            /// <summary>The segments where the two meshes' triangles cross.</summary>
            public static Line[] MeshMeshFast(Mesh meshA, Mesh meshB)
            {
                var ta = Triangles(meshA).ToList(); var tb = Triangles(meshB).ToList();
                var boxesB = tb.Select(t => new BoundingBox(t)).ToList();
                var result = new List<Line>();
                foreach (var a in ta)
                {
                    var box = new BoundingBox(a); box.Inflate(1e-9);
                    for (int j = 0; j < tb.Count; j++)
                        if (BoundingBox.Intersection(box, boxesB[j]).IsValid && TriangleTriangle(a, tb[j], out Line l)) result.Add(l);
                }
                return result.ToArray();
            }

            /// <summary>The curves where two breps meet, found on meshes of them and joined.</summary>
            public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
            {
                // Isolated intersection points always come back empty, and the result is always
                // true in this stub. The tolerance only sets the gap for joining segments, and the
                // accuracy depends on the default brep meshes. RhinoCommon instead intersects the
                // surfaces themselves to within the tolerance.
                intersectionPoints = new Point3d[0];
                var lines = Intersection.MeshMeshFast(Grasshopper_Mesh(brepA), Grasshopper_Mesh(brepB));
                intersectionCurves = lines.Length == 0 ? new Curve[0] : Curve.JoinCurves(lines.Select(l => new LineCurve(l)).ToList(), Math.Max(tolerance, 1e-6));
                return true;
            }

            /// <summary>Where the curve passes through the brep's faces (on a mesh of them); no overlaps are found.</summary>
            public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
            {
                overlapCurves = new Curve[0];
                var tris = Triangles(Grasshopper_Mesh(brep)).ToList();
                var ts = CurveStandIn.Samples(curve);
                var pts = new List<Point3d>();
                for (int i = 0; i + 1 < ts.Length; i++)
                    foreach (var t in tris)
                        if (SegmentTriangle(curve.PointAt(ts[i]), curve.PointAt(ts[i + 1]), t, out var hit) && !pts.Any(p => p.DistanceTo(hit) <= Math.Max(tolerance, 1e-9))) pts.Add(hit);
                intersectionPoints = pts.Select(p => Refine(curve, brep, p)).ToArray();
                return true;
            }

            public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints, out double[] curveParameters)
            {
                bool ok = Intersection.CurveBrep(curve, brep, tolerance, out overlapCurves, out intersectionPoints);
                curveParameters = intersectionPoints.Select(p => { curve.ClosestPoint(p, out double t); return t; }).ToArray();
                return ok;
            }
        }

        /// <summary>A crossing found on the mesh moved onto the brep's own surface: secant steps on the signed distance.</summary>
        private static Point3d Refine(Curve curve, Brep brep, Point3d hit)
        {
            var surfaces = brep.Faces.Select(f => f.UnderlyingSurface()).ToList();
            Func<double, double> signed = t =>
            {
                var p = curve.PointAt(t);
                var best = surfaces.Select(sf => { sf.ClosestPoint(p, out double u, out double v); return (q: sf.PointAt(u, v), n: sf.NormalAt(u, v)); }).OrderBy(x => x.q.DistanceTo(p)).First();
                return (p - best.q) * best.n;
            };
            curve.ClosestPoint(hit, out double t0);
            double step = curve.Domain.Length * 1e-3, t1 = Math.Min(curve.Domain.T1, t0 + step);
            if (t1 == t0) t1 = t0 - step;
            double f0 = signed(t0), f1 = signed(t1);
            for (int k = 0; k < 30 && Math.Abs(f1) > 1e-12 && f1 != f0; k++)
            {
                double t2 = t1 - f1 * (t1 - t0) / (f1 - f0);
                if (!curve.Domain.IncludesParameter(t2)) break;
                t0 = t1; f0 = f1; t1 = t2; f1 = signed(t1);
            }
            return Math.Abs(f1) < 1e-6 ? curve.PointAt(t1) : hit;
        }

        private static Mesh Grasshopper_Mesh(Brep b)
        {
            var m = new Mesh();
            foreach (var part in Mesh.CreateFromBrep(b, MeshingParameters.Default)) m.Append(part);
            return m;
        }
    }
}

namespace Rhino.Geometry
{
    public static class PlaneStandIn
    {
        extension(Plane)
        {
            /// <summary>
            /// The least-squares plane of the points: through their centroid, its normal the
            /// direction they spread least along (by Jacobi rotations of their covariance).
            /// Inconclusive when the points lie along a line or on one point.
            /// </summary>
            public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
            {
                var pts = points.ToList();
                plane = Plane.Unset;
                if (pts.Count < 3) return PlaneFitResult.Failure;
                var c = new Point3d(pts.Aggregate(Vector3d.Zero, (a, p) => a + (Vector3d)p) / pts.Count);
                var m = new double[3, 3];
                foreach (var p in pts) { var d = new[] { p.X - c.X, p.Y - c.Y, p.Z - c.Z }; for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] += d[i] * d[j]; }
                var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
                for (int sweep = 0; sweep < 50; sweep++)
                    for (int i = 0; i < 2; i++)
                        for (int j = i + 1; j < 3; j++)
                        {
                            if (Math.Abs(m[i, j]) < 1e-15) continue;
                            double theta = 0.5 * Math.Atan2(2 * m[i, j], m[j, j] - m[i, i]), cs = Math.Cos(theta), sn = Math.Sin(theta);
                            for (int k = 0; k < 3; k++) { double a = m[k, i], b = m[k, j]; m[k, i] = cs * a - sn * b; m[k, j] = sn * a + cs * b; }
                            for (int k = 0; k < 3; k++) { double a = m[i, k], b = m[j, k]; m[i, k] = cs * a - sn * b; m[j, k] = sn * a + cs * b; }
                            for (int k = 0; k < 3; k++) { double a = v[k, i], b = v[k, j]; v[k, i] = cs * a - sn * b; v[k, j] = sn * a + cs * b; }
                        }
                var order = Enumerable.Range(0, 3).OrderBy(i => m[i, i]).ToArray();
                var normal = new Vector3d(v[0, order[0]], v[1, order[0]], v[2, order[0]]);
                var x = new Vector3d(v[0, order[2]], v[1, order[2]], v[2, order[2]]);
                plane = new Plane(c, x, Vector3d.CrossProduct(normal, x));
                return m[order[1], order[1]] <= 1e-12 * Math.Max(1, m[order[2], order[2]]) ? PlaneFitResult.Inconclusive : PlaneFitResult.Success;
            }
        }
    }
}

namespace Rhino.Geometry.Intersect
{
    /// <summary>Where two meshes come within a distance of each other.</summary>
    public class MeshClash
    {
        public Mesh MeshA { get; private set; }
        public Mesh MeshB { get; private set; }
        public Point3d ClashPoint { get; private set; }
        public double ClashRadius { get; private set; }

        /// <summary>
        /// Up to the count of places where the meshes' triangles cross, or a vertex of one lies
        /// within the distance of the other.
        /// </summary>
        public static MeshClash[] Search(Mesh meshA, Mesh meshB, double distance, int maxEventCount)
        {
            var result = new List<MeshClash>();
            void Add(Point3d p) { if (result.Count < maxEventCount) result.Add(new MeshClash { MeshA = meshA, MeshB = meshB, ClashPoint = p, ClashRadius = distance }); }
            var boxB = meshB.GetBoundingBox(true); boxB.Inflate(distance);
            for (int f = 0; f < meshA.Faces.Count && result.Count < maxEventCount; f++)
                foreach (var p in MoreStandIns.Triangles(meshA, f))
                {
                    if (!BoundingBox.Intersection(new BoundingBox(p), boxB).IsValid) continue;
                    for (int g = 0; g < meshB.Faces.Count && result.Count < maxEventCount; g++)
                        foreach (var q in MoreStandIns.Triangles(meshB, g))
                            if (MoreStandIns.TriangleTriangle(p, q, out Line line)) Add(line.PointAt(0.5));
                }
            if (distance > 0)
                foreach (var v in meshA.Vertices.Select(v => (Point3d)v).Concat(meshB.Vertices.Select(v => (Point3d)v)))
                {
                    var other = meshA.Vertices.Any(w => ((Point3d)w).DistanceTo(v) < 1e-12) ? meshB : meshA;
                    if (other.ClosestPoint(v).DistanceTo(v) <= distance) Add(v);
                }
            return result.ToArray();
        }
    }
}
