// Stand-in for RhinoCommon surface types and members that Rhino3dm lacks (area properties, planar
// breps, patches, curves pushed up from parameter space, refits and fillets), computed by sampling;
// brep joins go through OpenNURBS's own brep code in Rhino3dm's native library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>What a fillet does to the faces it joins (the plug-in asks for trimming).</summary>
    public enum FilletSurfaceSplitType { Trim }

    /// <summary>Area and area centroid, integrated over a grid of the surface's parameter space.</summary>
    public class AreaMassProperties
    {
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }

        public static AreaMassProperties Compute(Surface surface) => Compute(surface, null);

        /// <summary>The surface's area (midpoint rule on a 48 x 48 grid), only the cells whose middle is in the region when one is given.</summary>
        private static AreaMassProperties Compute(Surface surface, Func<double, double, bool> inside)
        {
            const int n = 48;
            Interval u = surface.Domain(0), v = surface.Domain(1);
            double du = u.Length / n, dv = v.Length / n, area = 0;
            var moment = new Vector3d();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    // Midpoint rule: each cell's area is |Su x Sv| du dv at its centre.
                    if (inside != null && !inside(u.T0 + (i + 0.5) * du, v.T0 + (j + 0.5) * dv)) continue;
                    if (!surface.Evaluate(u.T0 + (i + 0.5) * du, v.T0 + (j + 0.5) * dv, 1, out Point3d p, out Vector3d[] d)) continue;
                    double a = Vector3d.CrossProduct(d[0], d[1]).Length * du * dv;
                    area += a;
                    moment += new Vector3d(p) * a;
                }
            if (area <= 0) return null;
            return new AreaMassProperties { Area = area, Centroid = new Point3d(moment / area) };
        }

        /// <summary>
        /// The area a closed planar curve encloses and its centroid, by Green's theorem: the fan of
        /// slivers from the start point c, each (P - c) x P' dt / 2 with its middle at (c + 2P) / 3,
        /// integrated by Simpson's rule over 64 steps a span, each span evaluated from its own side
        /// (so arcs and every kink are taken as they are).
        /// </summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed) return null;
            var c = closedPlanarCurve.PointAtStart;
            var slivers = new List<(Vector3d cross, Point3d p)>();
            for (int s = 0; s < Math.Max(1, closedPlanarCurve.SpanCount); s++)
            {
                var span = closedPlanarCurve.SpanCount > 0 ? closedPlanarCurve.SpanDomain(s) : closedPlanarCurve.Domain;
                for (int i = 0; i <= 64; i++)
                {
                    var d = closedPlanarCurve.DerivativeAt(span.ParameterAt(i / 64.0), 1, i == 64 ? CurveEvaluationSide.Below : CurveEvaluationSide.Above);
                    double w = (i == 0 || i == 64 ? 1 : i % 2 == 1 ? 4 : 2) * span.Length / 64 / 3;
                    slivers.Add((Vector3d.CrossProduct(new Point3d(d[0]) - c, d[1]) * w / 2, new Point3d(d[0])));
                }
            }
            var unit = slivers.Aggregate(Vector3d.Zero, (n, x) => n + x.cross); unit.Unitize();
            double area = slivers.Sum(x => x.cross * unit);
            if (area <= 0) return null;
            var centroid = slivers.Aggregate(Vector3d.Zero, (m, x) => m + (new Vector3d(c) + 2 * new Vector3d(x.p)) / 3 * (x.cross * unit));
            return new AreaMassProperties { Area = area, Centroid = new Point3d(centroid / area) };
        }

        /// <summary>The sum over the faces, each as trimmed.</summary>
        public static AreaMassProperties Compute(Brep brep) => Sum(brep.Faces.Select(Compute));

        /// <summary>
        /// A face as trimmed: untrimmed, its surface; planar, the area its outer loop bounds less
        /// its holes'; else the surface's cells whose middle lies within the loops.
        /// </summary>
        private static AreaMassProperties Compute(BrepFace face)
        {
            if (face.IsSurface) return Compute(face.UnderlyingSurface());
            if (face.IsPlanar(1e-6))
            {
                var loops = face.Loops.Select(l => (outer: l.LoopType == BrepLoopType.Outer, props: Compute(l.To3dCurve()))).Where(l => l.props != null).ToList();
                double area = loops.Sum(l => l.outer ? l.props.Area : -l.props.Area);
                if (area <= 0) return null;
                var moment = loops.Aggregate(Vector3d.Zero, (m, l) => m + new Vector3d(l.props.Centroid) * (l.outer ? l.props.Area : -l.props.Area));
                return new AreaMassProperties { Area = area, Centroid = new Point3d(moment / area) };
            }
            var flat = face.Loops.Select(l => (outer: l.LoopType == BrepLoopType.Outer, curve: l.To2dCurve())).Where(l => l.curve != null).ToList();
            return Compute(face.UnderlyingSurface(), (u, v) => flat.All(l => (l.curve.Contains(new Point3d(u, v, 0), Plane.WorldXY, 1e-9) == PointContainment.Outside) != l.outer));
        }

        /// <summary>The sum over the triangles.</summary>
        public static AreaMassProperties Compute(Mesh mesh) => Sum(mesh.Faces.SelectMany(f => f.IsQuad ? new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } } : new[] { new[] { f.A, f.B, f.C } })
            .Select(t => { Point3d a = mesh.Vertices[t[0]], b = mesh.Vertices[t[1]], c = mesh.Vertices[t[2]]; return new AreaMassProperties { Area = Vector3d.CrossProduct(b - a, c - a).Length / 2, Centroid = new Point3d((a.X + b.X + c.X) / 3, (a.Y + b.Y + c.Y) / 3, (a.Z + b.Z + c.Z) / 3) }; }));

        public static AreaMassProperties Compute(System.Collections.Generic.IEnumerable<GeometryBase> geometry) =>
            Sum(geometry.Select(g => g is Curve c ? Compute(c) : g is Brep b ? Compute(b) : g is Mesh m ? Compute(m) : g is Surface s ? Compute(s) : null));

        private static AreaMassProperties Sum(System.Collections.Generic.IEnumerable<AreaMassProperties> parts)
        {
            var list = parts.Where(p => p != null).ToList();
            double area = list.Sum(p => p.Area);
            if (area <= 0) return null;
            var m = list.Aggregate(new Vector3d(), (acc, p) => acc + new Vector3d(p.Centroid) * p.Area);
            return new AreaMassProperties { Area = area, Centroid = new Point3d(m / area) };
        }
    }

    public static class BrepStandIn
    {
        [System.Runtime.InteropServices.DllImport("librhino3dm_native", EntryPoint = "_ZN7ON_Brep25CombineCoincidentVerticesER13ON_BrepVertexS1_")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        private static extern bool ON_Brep_CombineCoincidentVertices(IntPtr brep, IntPtr vertex0, IntPtr vertex1);
        [System.Runtime.InteropServices.DllImport("librhino3dm_native", EntryPoint = "_ZN7ON_Brep22CombineCoincidentEdgesER11ON_BrepEdgeS1_")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        private static extern bool ON_Brep_CombineCoincidentEdges(IntPtr brep, IntPtr edge0, IntPtr edge1);
        [System.Runtime.InteropServices.DllImport("librhino3dm_native", EntryPoint = "_ZN11ON_BrepEdge7ReverseEv")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        private static extern bool ON_BrepEdge_Reverse(IntPtr edge);
        [System.Runtime.InteropServices.DllImport("librhino3dm_native")]
        private static extern void ON_BrepEdge_SetTolerance(IntPtr edge, double tolerance);

        /// <summary>The OpenNURBS object under a Rhino3dm one (its internal pointer method).</summary>
        internal static IntPtr NativePointer(object o, string method) =>
            (IntPtr)o.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, Type.EmptyTypes, null).Invoke(o, null);

        extension(Brep)
        {
            /// <summary>
            /// A surface of the spans over the geometry's points (curves divided at the point
            /// spacing, brep and mesh vertices): on the starting surface's plane at its centre, else
            /// the points' best-fit plane, each grid point lifted by the inverse-distance mean of the
            /// points' heights (flexibility the power); untrimmed: the simplified form.
            /// </summary>
            public static Brep CreatePatch(System.Collections.Generic.IEnumerable<GeometryBase> geometry, Surface startingSurface, int uSpans, int vSpans, bool trim, bool tangency, double pointSpacing, double flexibility, double surfacePull, bool[] fixEdges, double tolerance)
            {
                var pts = new System.Collections.Generic.List<Point3d>();
                foreach (var g in geometry)
                {
                    if (g is Point p) pts.Add(p.Location);
                    else if (g is Curve c) pts.AddRange(c.DivideByCount(Math.Max(2, (int)Math.Ceiling(c.GetLength() / Math.Max(pointSpacing, 1e-6))), true).Select(c.PointAt));
                    else if (g is Brep b) pts.AddRange(b.Vertices.Select(v => v.Location));
                    else if (g is Mesh m) pts.AddRange(m.Vertices.ToPoint3dArray());
                }
                if (pts.Count < 3 || uSpans < 1 || vSpans < 1) return null;
                var centre = new Point3d(pts.Average(q => q.X), pts.Average(q => q.Y), pts.Average(q => q.Z));
                Plane plane;
                if (startingSurface != null) startingSurface.FrameAt(startingSurface.Domain(0).Mid, startingSurface.Domain(1).Mid, out plane);
                else
                {
                    // The normal is the least-spread direction: power iteration on (trace - covariance).
                    var cov = new double[3, 3];
                    foreach (var q in pts) { var d = new[] { q.X - centre.X, q.Y - centre.Y, q.Z - centre.Z }; for (int a = 0; a < 3; a++) for (int b2 = 0; b2 < 3; b2++) cov[a, b2] += d[a] * d[b2]; }
                    double trace = cov[0, 0] + cov[1, 1] + cov[2, 2];
                    var n = new Vector3d(0.3, 0.5, 1);
                    for (int k = 0; k < 200; k++)
                    {
                        var v = new[] { n.X, n.Y, n.Z };
                        n = new Vector3d(trace * v[0] - (cov[0, 0] * v[0] + cov[0, 1] * v[1] + cov[0, 2] * v[2]), trace * v[1] - (cov[1, 0] * v[0] + cov[1, 1] * v[1] + cov[1, 2] * v[2]), trace * v[2] - (cov[2, 0] * v[0] + cov[2, 1] * v[1] + cov[2, 2] * v[2]));
                        n.Unitize();
                    }
                    plane = new Plane(centre, n);
                }
                var local = pts.Select(q => { plane.RemapToPlaneSpace(q, out Point3d l); return l; }).ToList();
                Interval x = new Interval(local.Min(q => q.X), local.Max(q => q.X)), y = new Interval(local.Min(q => q.Y), local.Max(q => q.Y));
                var grid = new System.Collections.Generic.List<Point3d>();
                for (int i = 0; i <= uSpans; i++)
                    for (int j = 0; j <= vSpans; j++)
                    {
                        double gx = x.ParameterAt((double)i / uSpans), gy = y.ParameterAt((double)j / vSpans), sw = 0, sz = 0;
                        foreach (var q in local)
                        {
                            double d = Math.Sqrt((q.X - gx) * (q.X - gx) + (q.Y - gy) * (q.Y - gy));
                            if (d < 1e-9) { sw = 1; sz = q.Z; break; }
                            double w = Math.Pow(d, -Math.Max(1, flexibility)); sw += w; sz += w * q.Z;
                        }
                        grid.Add(plane.PointAt(gx, gy, sz / sw));
                    }
                return NurbsSurface.CreateFromPoints(grid, uSpans + 1, vSpans + 1, 3, 3)?.ToBrep();
            }

            /// <summary>A trimmed plane for each closed planar curve inside an even number of others; the curves just inside it become its holes.</summary>
            public static Brep[] CreatePlanarBreps(System.Collections.Generic.IEnumerable<Curve> inputLoops, double tolerance)
            {
                var loops = inputLoops.Where(c => c != null && c.IsClosed && c.IsPlanar(tolerance)).ToList();
                var result = new System.Collections.Generic.List<Brep>();
                Func<Curve, int> depth = c => loops.Count(o => o != c && o.TryGetPlane(out Plane p2, tolerance) && o.Contains(c.PointAtStart, p2, tolerance) == PointContainment.Inside);
                foreach (var outer in loops)
                {
                    if (!outer.TryGetPlane(out Plane plane, tolerance)) continue;
                    int level = depth(outer);
                    if (level % 2 == 1) continue;
                    var holes = loops.Where(h => h != outer && outer.Contains(h.PointAtStart, plane, tolerance) == PointContainment.Inside && depth(h) == level + 1);
                    // Rhino3dm's trimmed plane takes its curves as one loop; each hole is its own inner loop.
                    var brep = Brep.CreateTrimmedPlane(plane, outer);
                    if (brep == null) continue;
                    foreach (var h in holes) brep.Loops.AddPlanarFaceLoop(0, BrepLoopType.Inner, new[] { h });
                    result.Add(brep);
                }
                return result.Count == 0 ? null : result.ToArray();
            }

            public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => Brep.CreatePlanarBreps(new[] { inputLoop }, tolerance);

            /// <summary>The breps sewn together (<see cref="Sew"/>), one brep for each set of pieces that touch.</summary>
            public static Brep[] JoinBreps(System.Collections.Generic.IEnumerable<Brep> brepsToJoin, double tolerance)
            {
                var all = Sew(brepsToJoin, tolerance);
                if (all == null) return null;
                var parts = all.GetConnectedComponents();
                return parts != null && parts.Length > 1 ? parts : new[] { all };
            }
        }

        /// <summary>
        /// The breps put together in one: vertices within the tolerance made one, then edges between
        /// the same vertices through the same middle made one (OpenNURBS's own brep code in Rhino3dm's
        /// native library); null when there are no faces.
        /// </summary>
        internal static Brep Sew(IEnumerable<Brep> breps, double tolerance)
        {
            {
                var all = new Brep();
                foreach (var b in breps) if (b != null) all.Append(b);
                if (all.Faces.Count == 0) return null;
                var brep = NativePointer(all, "NonConstPointer");
                var gone = new HashSet<int>();
                for (int i = 0; i < all.Vertices.Count; i++)
                    for (int j = i + 1; j < all.Vertices.Count; j++)
                        if (!gone.Contains(i) && !gone.Contains(j) && all.Vertices[i].Location.DistanceTo(all.Vertices[j].Location) <= tolerance
                            && ON_Brep_CombineCoincidentVertices(brep, NativePointer(all.Vertices[i], "NonConstPointer"), NativePointer(all.Vertices[j], "NonConstPointer"))) gone.Add(j);
                gone.Clear();
                for (int i = 0; i < all.Edges.Count; i++)
                    for (int j = i + 1; j < all.Edges.Count; j++)
                    {
                        BrepEdge a = all.Edges[i], b = all.Edges[j];
                        if (gone.Contains(i) || gone.Contains(j) || a.StartVertex == null || b.StartVertex == null || a.PointAt(a.Domain.Mid).DistanceTo(b.PointAt(b.Domain.Mid)) > tolerance) continue;
                        bool same = a.StartVertex.VertexIndex == b.StartVertex.VertexIndex && a.EndVertex.VertexIndex == b.EndVertex.VertexIndex;
                        if (!same && !(a.StartVertex.VertexIndex == b.EndVertex.VertexIndex && a.EndVertex.VertexIndex == b.StartVertex.VertexIndex)) continue;
                        if (!same) ON_BrepEdge_Reverse(NativePointer(b, "_InternalGetConstPointer"));
                        if (ON_Brep_CombineCoincidentEdges(brep, NativePointer(a, "_InternalGetConstPointer"), NativePointer(b, "_InternalGetConstPointer"))) gone.Add(j);
                    }
                all.Compact();
                // An edge made one out of two is left without a tolerance: it gets the one it was joined within.
                foreach (var edge in all.Edges) if (!(edge.Tolerance >= 0)) ON_BrepEdge_SetTolerance(NativePointer(edge, "_InternalGetConstPointer"), tolerance);
                return all;
            }
        }
    }

    public static class BrepMergeStandIn
    {
        extension(Brep brep)
        {
            public bool MergeCoplanarFaces(double tolerance) => brep.MergeCoplanarFaces(tolerance, RhinoMath.ToRadians(1));

            /// <summary>
            /// Planar faces in one plane that share an edge become one trimmed plane, bounded by the
            /// edges they don't share; true when any did. The new faces are appended unjoined (the simplified form).
            /// </summary>
            public bool MergeCoplanarFaces(double tolerance, double angleTolerance)
            {
                int n = brep.Faces.Count;
                var planes = new Plane[n]; var planar = new bool[n];
                var edges = new List<Curve>[n];
                for (int i = 0; i < n; i++)
                {
                    var face = brep.Faces[i];
                    planar[i] = face.TryGetPlane(out planes[i], tolerance);
                    if (planar[i] && face.OrientationIsReversed) planes[i].Flip();
                    edges[i] = face.DuplicateFace(false).DuplicateEdgeCurves().ToList();
                }
                bool Same(Curve a, Curve b) =>
                    a.PointAt(a.Domain.Mid).DistanceTo(b.PointAt(b.Domain.Mid)) <= tolerance &&
                    ((a.PointAtStart.DistanceTo(b.PointAtStart) <= tolerance && a.PointAtEnd.DistanceTo(b.PointAtEnd) <= tolerance) ||
                     (a.PointAtStart.DistanceTo(b.PointAtEnd) <= tolerance && a.PointAtEnd.DistanceTo(b.PointAtStart) <= tolerance));
                var group = Enumerable.Range(0, n).ToArray();
                int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
                for (int i = 0; i < n; i++)
                    for (int j = i + 1; j < n; j++)
                        if (planar[i] && planar[j] && planes[i].ZAxis.IsParallelTo(planes[j].ZAxis, angleTolerance) == 1 &&
                            Math.Abs(planes[i].DistanceTo(planes[j].Origin)) <= tolerance && edges[i].Any(a => edges[j].Any(b => Same(a, b))))
                            group[Root(j)] = Root(i);
                var removed = new List<int>();
                foreach (var members in Enumerable.Range(0, n).GroupBy(Root).Where(g => g.Count() > 1))
                {
                    var all = members.SelectMany(i => edges[i].Select(c => (i, c))).ToList();
                    var outline = all.Where(e => !all.Any(o => o.i != e.i && Same(o.c, e.c))).Select(e => e.c);
                    var loops = Curve.JoinCurves(outline, tolerance);
                    var merged = Brep.CreatePlanarBreps(loops, tolerance);
                    if (merged == null) continue;
                    foreach (var m in merged)
                    {
                        if (m.Faces[0].NormalAt(m.Faces[0].Domain(0).Mid, m.Faces[0].Domain(1).Mid) * planes[members.Key].ZAxis < 0) m.Flip();
                        brep.Append(m);
                    }
                    removed.AddRange(members);
                }
                foreach (int i in removed.OrderByDescending(i => i)) brep.Faces.RemoveAt(i);
                brep.Compact();
                return removed.Count > 0;
            }
        }
    }

    public static class BrepTrimStandIn
    {
        /// <summary>The box round the brep's edges (a trimmed face's own extent).</summary>
        private static BoundingBox EdgeBox(Brep brep) => brep.Edges.Aggregate(BoundingBox.Empty, (b, e) => BoundingBox.Union(b, e.GetBoundingBox(true)));

        /// <summary>The planar face's normal, turned as the face is.</summary>
        internal static Vector3d Outward(BrepFace face, double tolerance)
        {
            face.TryGetPlane(out Plane plane, tolerance);
            return face.OrientationIsReversed ? -plane.ZAxis : plane.ZAxis;
        }

        /// <summary>Turns the planar one-face brep to face along the normal.</summary>
        internal static void Facing(Brep piece, Vector3d normal, double tolerance)
        {
            if (Outward(piece.Faces[0], tolerance) * normal < 0) piece.Flip();
        }

        /// <summary>A one-face brep on the surface, bounded by loops of curves in its parameter space.</summary>
        private static Brep Trimmed(Surface surface, IEnumerable<(BrepLoopType type, List<Curve> curves)> loops, double tolerance)
        {
            var brep = new Brep();
            var face = brep.Faces.Add(brep.AddSurface(surface));
            var vertices = new List<BrepVertex>();
            BrepVertex Vertex(Point3d p)
            {
                var v = vertices.FirstOrDefault(x => x.Location.DistanceTo(p) <= tolerance);
                if (v == null) vertices.Add(v = brep.Vertices.Add(p, tolerance));
                return v;
            }
            foreach (var (type, curves) in loops)
            {
                var loop = brep.Loops.Add(type, face);
                foreach (var c2 in curves)
                {
                    var c3 = surface.Pushup(c2, tolerance);
                    if (c3 == null || c3.GetLength() <= tolerance) continue;
                    var edge = brep.Edges.Add(Vertex(c3.PointAtStart), Vertex(c3.PointAtEnd), brep.AddEdgeCurve(c3), tolerance);
                    brep.Trims.Add(edge, false, loop, brep.AddTrimCurve(c2)).SetTolerances(tolerance, tolerance);
                }
            }
            brep.SetTolerancesBoxesAndFlags(false, true, false, true, true, true, true, true);
            foreach (var edge in brep.Edges) edge.Tolerance = tolerance;
            return brep;
        }

        /// <summary>
        /// Each loop of the face as its edges in the trims' direction (changed by the edit, when
        /// given, which sees each with its edge index), mapped to 2D by the given function.
        /// </summary>
        private static IEnumerable<(BrepLoopType, List<Curve>)> Loops(BrepFace face, Func<Point3d, Point3d> toUV, Func<BrepLoop, bool> keep = null, Func<List<(Curve curve, int edge)>, List<Curve>> edit = null) =>
            face.Loops.Where(l => keep == null || keep(l)).Select(l =>
            {
                var edges = l.Trims.Where(t => t.Edge != null).Select(t =>
                {
                    var edge = t.Edge.DuplicateCurve();
                    if (t.IsReversed()) edge.Reverse();
                    return (edge, t.Edge.EdgeIndex);
                }).ToList();
                var curves = edit == null ? edges.Select(x => x.edge).ToList() : edit(edges);
                return (l.LoopType, curves.Select(edge => Mapped(edge, toUV)).ToList());
            });

        /// <summary>The curve mapped point by point: a polyline through its mapped corners, else a cubic through mapped samples.</summary>
        private static Curve Mapped(Curve curve, Func<Point3d, Point3d> map)
        {
            if (curve.TryGetPolyline(out Polyline corners)) return new PolylineCurve(corners.Select(map));
            return Curve.CreateInterpolatedCurve(CurveStandIn.Samples(curve).Where((x, k) => k % 4 == 0).Concat(new[] { curve.Domain.T1 }).Distinct().Select(x => map(curve.PointAt(x))), 3);
        }

        /// <summary>The surface's parameters at its point nearest the given one, as x and y.</summary>
        private static Point3d ParametersAt(Surface surface, Point3d point)
        {
            surface.ClosestPoint(point, out double u, out double v);
            return new Point3d(u, v, 0);
        }

        /// <summary>The face laid again on its surface from its loops (those kept, as the edit leaves them), facing as it did.</summary>
        private static Brep Relaid(BrepFace face, Func<BrepLoop, bool> keep, Func<List<(Curve curve, int edge)>, List<Curve>> edit, double tolerance)
        {
            var piece = Trimmed(face.UnderlyingSurface(), Loops(face, p => ParametersAt(face, p), keep, edit).ToList(), tolerance);
            if (face.OrientationIsReversed) piece.Flip();
            return piece;
        }

        /// <summary>Rebuilds every face of the brep, in place, from its loops as the edit leaves them, the faces sewn together again.</summary>
        private static void Rebuild(Brep brep, Func<List<(Curve curve, int edge)>, List<Curve>> edit, double tolerance)
        {
            var faces = BrepStandIn.Sew(brep.Faces.Select(face => Relaid(face, null, edit, tolerance)).ToList(), tolerance);
            for (int i = brep.Faces.Count - 1; i >= 0; i--) brep.Faces.RemoveAt(i);
            brep.Compact();
            brep.Append(faces);
        }

        /// <summary>The faces that meet at the vertex.</summary>
        private static IEnumerable<int> VertexFaces(Brep brep, int vertex) => brep.Vertices[vertex].EdgeIndices().SelectMany(e => brep.Edges[e].AdjacentFaces()).Distinct();

        /// <summary>The face's corners round its outer loop.</summary>
        private static List<int> Corners(BrepFace face) => face.OuterLoop.Trims.Select(t => t.StartVertex.VertexIndex).ToList();

        /// <summary>A planar face through the corners.</summary>
        private static Brep FlatFace(IEnumerable<Point3d> corners, double tolerance)
        {
            var pts = corners.ToList();
            return Brep.CreatePlanarBreps(new PolylineCurve(pts.Concat(pts.Take(1))), tolerance)?.FirstOrDefault();
        }

        /// <summary>The planar face with the edge's ends moved straight out of it, in its plane, onto the target plane.</summary>
        private static Brep Stretch(BrepFace face, int edgeIndex, Plane target, double tolerance)
        {
            face.TryGetPlane(out Plane plane, tolerance);
            var edge = face.Brep.Edges[edgeIndex];
            var corners = Corners(face);
            var centre = new Point3d(corners.Aggregate(Vector3d.Zero, (a, v) => a + (Vector3d)face.Brep.Vertices[v].Location) / corners.Count);
            var out_ = Vector3d.CrossProduct(plane.ZAxis, edge.PointAtEnd - edge.PointAtStart); out_.Unitize();
            if ((centre - edge.PointAtStart) * out_ > 0) out_ = -out_;
            double reach = out_ * target.ZAxis;
            if (Math.Abs(reach) < 1e-12) return null;
            var ends = new HashSet<int> { edge.StartVertex.VertexIndex, edge.EndVertex.VertexIndex };
            return FlatFace(corners.Select(v =>
            {
                var p = face.Brep.Vertices[v].Location;
                return ends.Contains(v) ? p + out_ * (((target.Origin - p) * target.ZAxis) / reach) : p;
            }), tolerance);
        }

        /// <summary>Where the first three planes that cross in a point meet, or the fallback.</summary>
        private static Point3d Meet(IEnumerable<Plane> planes, Point3d fallback)
        {
            var list = planes.ToList();
            foreach (var a in list) foreach (var b in list) foreach (var c in list)
                if (Math.Abs(a.ZAxis * Vector3d.CrossProduct(b.ZAxis, c.ZAxis)) > 1e-9 && Rhino.Geometry.Intersect.Intersection.PlanePlanePlane(a, b, c, out Point3d p)) return p;
            return fallback;
        }

        /// <summary>
        /// The axis where the tangent planes at the two picked points meet, spanning both faces,
        /// and the unit directions in each plane from the axis towards its pick.
        /// </summary>
        private static bool Corner(BrepFace face0, Point2d uv0, BrepFace face1, Point2d uv1, out Line axis, out Vector3d side0, out Vector3d side1)
        {
            side0 = side1 = Vector3d.Unset;
            Point3d p0 = face0.PointAt(uv0.X, uv0.Y), p1 = face1.PointAt(uv1.X, uv1.Y);
            if (!Rhino.Geometry.Intersect.Intersection.PlanePlane(new Plane(p0, face0.NormalAt(uv0.X, uv0.Y)), new Plane(p1, face1.NormalAt(uv1.X, uv1.Y)), out axis)) return false;
            side0 = p0 - axis.ClosestPoint(p0, false); side1 = p1 - axis.ClosestPoint(p1, false);
            if (!side0.Unitize() || !side1.Unitize()) return false;
            Interval r0 = Reach(face0.DuplicateFace(false), axis), r1 = Reach(face1.DuplicateFace(false), axis);
            axis = new Line(axis.PointAt(Math.Min(r0.T0, r1.T0)), axis.PointAt(Math.Max(r0.T1, r1.T1)));
            return axis.Length > 0;
        }

        /// <summary>The stretch of the line (its parameters) that the ends of the brep's edges lie over.</summary>
        private static Interval Reach(Brep brep, Line line)
        {
            var ts = brep.Edges.SelectMany(c => new[] { c.PointAtStart, c.PointAtEnd }).Select(p => line.ClosestParameter(p)).ToList();
            return new Interval(ts.Min(), ts.Max());
        }

        /// <summary>
        /// The face less the strip between the axis and the line parallel to it at the distance
        /// towards the side. Extended, a face that ends short of the axis's ends is laid again over
        /// its whole surface (its own trims dropped: the simplified form), cut at the axis's ends.
        /// </summary>
        private static Brep TrimBack(BrepFace face, Line axis, Vector3d side, double distance, double tolerance, bool extend)
        {
            var along = axis.Direction; along.Unitize();
            double e = tolerance / Math.Max(axis.Length, 1e-12);
            var cutters = new List<Curve> { new LineCurve(axis.From + side * distance - along * axis.Length, axis.To + side * distance + along * axis.Length) };
            var source = face.DuplicateFace(false);
            var reach = Reach(source, axis);
            if (extend && (reach.T0 > e || reach.T1 < 1 - e))
            {
                source = face.UnderlyingSurface().ToBrep();
                if (face.OrientationIsReversed) source.Flip();
                double across = EdgeBox(source).Diagonal.Length;
                var whole = Reach(source, axis);
                if (whole.T0 < -e) cutters.Add(new LineCurve(axis.From - side * across, axis.From + side * across));
                if (whole.T1 > 1 + e) cutters.Add(new LineCurve(axis.To - side * across, axis.To + side * across));
            }
            var split = source.Faces[0].Split(cutters, tolerance);
            var kept = new Brep();
            foreach (var f in split.Faces)
            {
                var piece = f.DuplicateFace(false);
                var centre = EdgeBox(piece).Center;
                double at = axis.ClosestParameter(centre);
                if ((centre - axis.From) * side > distance && at > -e && at < 1 + e) kept.Append(piece);
            }
            return kept.Faces.Count > 0 ? kept : source;
        }

        extension(Rhino.Geometry.Collections.BrepEdgeList edges)
        {
            /// <summary>Splits the edge at the parameters inside its domain; returns how many splits were made.</summary>
            public int SplitEdgeAtParameters(int edgeIndex, IEnumerable<double> edgeParameters)
            {
                var brep = edges[edgeIndex].Brep;
                var edge = edges[edgeIndex];
                var at = edgeParameters.Where(t => edge.Domain.T0 < t && t < edge.Domain.T1).Select(t => edge.PointAt(t)).ToList();
                if (at.Count == 0) return 0;
                Rebuild(brep, loop => loop.SelectMany(x =>
                {
                    if (x.edge != edgeIndex) return new[] { x.curve };
                    var ts = at.Select(p => { x.curve.ClosestPoint(p, out double t); return t; }).OrderBy(t => t);
                    return x.curve.Split(ts);
                }).ToList(), brep.Edges[edgeIndex].Tolerance > 0 ? brep.Edges[edgeIndex].Tolerance : 1e-6);
                return at.Count;
            }

            /// <summary>Joins each edge with the next one round a loop where they meet tangent within the angle; returns how many were joined.</summary>
            public int MergeAllEdges(double angleTolerance) => Merge(edges, -1, angleTolerance);

            /// <summary>Joins the edge with a neighbour it meets tangent within the angle; returns how many were joined.</summary>
            public int MergeEdge(int edgeIndex, double angleTolerance) => Merge(edges, edgeIndex, angleTolerance);
        }

        private static int Merge(Rhino.Geometry.Collections.BrepEdgeList edges, int only, double angleTolerance)
        {
            if (edges.Count == 0) return 0;
            var brep = edges[0].Brep;
            var joined = new HashSet<(int, int)>();
            Rebuild(brep, loop =>
            {
                var run = loop.Select(x => (curve: x.curve, ids: new List<int> { x.edge })).ToList();
                for (int i = 0; run.Count > 1 && i < run.Count; )
                {
                    int j = (i + 1) % run.Count;
                    var (a, b) = (run[i], run[j]);
                    bool wanted = only < 0 || a.ids.Contains(only) || b.ids.Contains(only);
                    if (wanted && a.curve.TangentAtEnd.IsParallelTo(b.curve.TangentAtStart, angleTolerance) == 1)
                    {
                        var one = Curve.JoinCurves(new[] { a.curve, b.curve }, 1e-6);
                        if (one.Length == 1)
                        {
                            joined.Add((Math.Min(a.ids.Last(), b.ids[0]), Math.Max(a.ids.Last(), b.ids[0])));
                            run[i] = (one[0], a.ids.Concat(b.ids).ToList());
                            run.RemoveAt(j);
                            if (j < i) i--;
                            continue;
                        }
                    }
                    i++;
                }
                return run.Select(r => r.curve).ToList();
            }, 1e-6);
            return joined.Count;
        }

        extension(BrepFace face)
        {
            /// <summary>
            /// The brep with the face cut along the curves: its outer loop and the curves, pulled to
            /// its parameters by closest point, make the regions of the new faces (inner loops not
            /// kept: the simplified form), appended after the other faces; the edges of those that
            /// the cuts end on are split there, and all are sewn together. Nothing cut gives the brep
            /// unchanged.
            /// </summary>
            public Brep Split(IEnumerable<Curve> curves, double tolerance)
            {
                Point3d UV(Point3d p) => ParametersAt(face, p);
                var outer = Loops(face, UV, l => l.LoopType == BrepLoopType.Outer).SelectMany(l => l.Item2).ToList();
                var cutters = curves.Where(c => c != null).Select(c => Mapped(c, UV));
                var regions = Curve.CreateBooleanRegions(Curve.JoinCurves(outer, tolerance).Concat(cutters), Plane.WorldXY, false, tolerance);
                if (regions.RegionCount < 2) return face.Brep.DuplicateBrep();
                var others = Enumerable.Range(0, face.Brep.Faces.Count).Where(i => i != face.FaceIndex).ToList();
                var result = others.Count == 0 ? new Brep() : face.Brep.DuplicateSubBrep(others);
                for (int i = 0; i < regions.RegionCount; i++)
                {
                    // An edge a segment of the region's outline, so each can meet its neighbour's.
                    var outline = regions.RegionCurves(i).SelectMany(c => c.DuplicateSegments() is { Length: > 0 } s ? s : new[] { c }).ToList();
                    var piece = Trimmed(face.UnderlyingSurface(), new[] { (BrepLoopType.Outer, outline) }, tolerance);
                    if (face.OrientationIsReversed) piece.Flip();
                    result.Append(piece);
                }
                var ends = result.Vertices.Select(v => v.Location).Where(p => face.Brep.Vertices.All(v => v.Location.DistanceTo(p) > tolerance)).ToList();
                Rebuild(result, loop => loop.SelectMany(x =>
                {
                    var ts = ends.Select(p => { x.curve.ClosestPoint(p, out double t); return (p, t); })
                        .Where(h => x.curve.PointAt(h.t).DistanceTo(h.p) <= tolerance && x.curve.PointAtStart.DistanceTo(h.p) > tolerance && x.curve.PointAtEnd.DistanceTo(h.p) > tolerance).Select(h => h.t).OrderBy(t => t).ToList();
                    return ts.Count == 0 ? new[] { x.curve } : x.curve.Split(ts);
                }).ToList(), tolerance);
                return result;
            }

            /// <summary>
            /// A rolling-ball fillet from the rail on this face to the other face: at each of the
            /// sections along the rail, the circle touching this face at the rail and touching the other
            /// face (from a start near the given fractions of its domain), its arc lofted into the
            /// fillet; trimmed, each face keeps its side away from the fillet. The arcs are circular
            /// (the arc sliders and degrees are not used: the simplified form). The fit results are
            /// the ball's radii at the sections.
            /// </summary>
            public bool FilletSurfaceToRail(Curve curveOnFace0, BrepFace face1, double u1, double v1, int railDegree, int arcDegree, IEnumerable<double> arcSliders, int numBezierSrfs, bool extend, FilletSurfaceSplitType splitType, double tolerance, List<Brep> outFillets, List<Brep> outBreps0, List<Brep> outBreps1, out double[] fitResults)
            {
                fitResults = new double[0];
                if (curveOnFace0 == null || face1 == null || numBezierSrfs < 1) return false;
                var hint = face1.PointAt(face1.Domain(0).ParameterAt(u1), face1.Domain(1).ParameterAt(v1));
                Point3d OnFace1(Point3d p) { face1.ClosestPoint(p, out double u, out double v); return face1.PointAt(u, v); }
                var arcs = new List<Curve>(); var touches = new List<Point3d>(); var radii = new List<double>();
                for (int i = 0; i <= numBezierSrfs; i++)
                {
                    var p = curveOnFace0.PointAt(curveOnFace0.Domain.ParameterAt(i / (double)numBezierSrfs));
                    face.ClosestPoint(p, out double u0, out double v0);
                    var n = face.NormalAt(u0, v0);
                    if ((hint - p) * n < 0) n = -n;
                    // The radius at which the ball's centre is as far from the other face as from this one, by secants.
                    double Miss(double r) => OnFace1(p + n * r).DistanceTo(p + n * r) - r;
                    double a = 0, b = Math.Max(OnFace1(p).DistanceTo(p), tolerance);
                    for (int k = 0; k < 50 && Math.Abs(Miss(b)) > tolerance * 1e-3; k++)
                    {
                        double fa = Miss(a), fb = Miss(b);
                        if (Math.Abs(fb - fa) < 1e-15) break;
                        (a, b) = (b, b - fb * (b - a) / (fb - fa));
                    }
                    var q = OnFace1(p + n * b);
                    var along = (q - p) - ((q - p) * n) * n;
                    arcs.Add(new ArcCurve(new Arc(p, along, q)));
                    touches.Add(q); radii.Add(b);
                }
                var fillet = Brep.CreateFromLoft(arcs, Point3d.Unset, Point3d.Unset, LoftType.Normal, false).FirstOrDefault();
                if (fillet == null) return false;
                outFillets.Add(fillet);
                var far = new PolylineCurve(touches);
                fitResults = radii.ToArray();
                // Each face keeps the pieces behind the fillet: away from where it leaves this face, and where it arrives on the other.
                var middle = arcs[arcs.Count / 2];
                outBreps0.AddRange(Kept(face, curveOnFace0, c => (c - middle.PointAtStart) * middle.TangentAtStart < 0, splitType, tolerance));
                outBreps1.AddRange(Kept(face1, far, c => (c - middle.PointAtEnd) * middle.TangentAtEnd > 0, splitType, tolerance));
                return true;
            }

            /// <summary>
            /// The face's surface fitted again between the trim edge and the side of its domain that the
            /// face lies on, so the edge becomes an untrimmed edge (split at the knots, given as fractions
            /// along the edge, when sections are asked); the fit quality is how far the new edge strays
            /// from the old one at most.
            /// </summary>
            public Surface[] RefitTrim(BrepEdge edge, IEnumerable<double> knots, double tolerance, bool bSections, ref double fitQuality)
            {
                var uv = Mapped(edge.DuplicateCurve(), p => ParametersAt(face, p));
                var mid = uv.PointAt(uv.Domain.Mid);
                bool acrossV = Across(face, uv);
                var inside = acrossV ? new Point3d((face.Domain(0).T0 + mid.X) / 2, mid.Y, 0) : new Point3d(mid.X, (face.Domain(1).T0 + mid.Y) / 2, 0);
                var refit = Refit(face, uv, face.IsPointOnFace(inside.X, inside.Y) == PointFaceRelation.Interior);
                fitQuality = Fit(refit.edge, edge.DuplicateCurve());
                return Sections(refit.fit, bSections ? knots : new double[0]);
            }

            /// <summary>
            /// The face split by the curve projected onto it along the direction (pulled to it by closest
            /// point when the direction is zero), each side fitted again so the split is an untrimmed
            /// edge of both (they meet the curve either way: the simplified form); with divide, each
            /// side is split at the knots. The split edges are given out, the projected curve added.
            /// </summary>
            public void RefitSplit(Curve curve, Vector3d direction, double tolerance, IEnumerable<double> knots, bool meetCurve, bool divide, List<Surface> surfaces0, List<Surface> surfaces1, List<Curve> curves, out Curve split0, out Curve split1)
            {
                var onFace = curve;
                if (!direction.IsZero)
                {
                    var mesh = new Mesh();
                    foreach (var m in Mesh.CreateFromBrep(face.DuplicateFace(false), MeshingParameters.Default) ?? new Mesh[0]) mesh.Append(m);
                    onFace = Curve.ProjectToMesh(curve, mesh, direction, tolerance).FirstOrDefault() ?? curve;
                }
                var uv = Mapped(onFace, p => ParametersAt(face, p));
                curves.Add(face.Pushup(uv, tolerance));
                var low = Refit(face, uv, true); var high = Refit(face, uv, false);
                surfaces0.AddRange(Sections(low.fit, divide ? knots : new double[0]));
                surfaces1.AddRange(Sections(high.fit, divide ? knots : new double[0]));
                split0 = low.edge; split1 = high.edge;
            }
        }

        /// <summary>The face's pieces either side of the curve that the test keeps (by the middle of their edges), trimmed; else the face whole.</summary>
        private static IEnumerable<Brep> Kept(BrepFace face, Curve cut, Func<Point3d, bool> keep, FilletSurfaceSplitType splitType, double tolerance)
        {
            var whole = new[] { face.DuplicateFace(false) };
            if (splitType != FilletSurfaceSplitType.Trim) return whole;
            var kept = whole[0].Faces[0].Split(new[] { cut }, tolerance).Faces.Select(f => f.DuplicateFace(false)).Where(piece => keep(EdgeBox(piece).Center)).ToList();
            return kept.Count > 0 ? kept : (IEnumerable<Brep>)whole;
        }

        /// <summary>Whether the curve in the parameter space runs more across v than across u.</summary>
        private static bool Across(Surface surface, Curve uv) =>
            Math.Abs(uv.PointAtEnd.Y - uv.PointAtStart.Y) / surface.Domain(1).Length >= Math.Abs(uv.PointAtEnd.X - uv.PointAtStart.X) / surface.Domain(0).Length;

        /// <summary>
        /// A surface laid through the surface's points between a curve across it (in its parameter
        /// space, drawn on straight to the domain's ends) and the domain's low or high side: rows
        /// evenly along the domain, each from the side to the curve (or from the curve to the side),
        /// so the curve is its edge (given too).
        /// </summary>
        private static (Surface fit, Curve edge) Refit(Surface surface, Curve uv, bool low)
        {
            const int n = 16;
            bool acrossV = Across(surface, uv);
            Interval across = surface.Domain(acrossV ? 0 : 1), along = surface.Domain(acrossV ? 1 : 0);
            var curve = CurveStandIn.Samples(uv).Select(t => uv.PointAt(t)).Select(p => acrossV ? (along: p.Y, at: p.X) : (along: p.X, at: p.Y)).OrderBy(p => p.along).ToList();
            double At(double a)
            {
                int k = 1;
                while (k < curve.Count - 1 && curve[k].along < a) k++;
                var (p, q) = (curve[k - 1], curve[k]);
                double at = q.along - p.along < 1e-12 ? p.at : p.at + (q.at - p.at) * (a - p.along) / (q.along - p.along);
                return Math.Max(across.T0, Math.Min(across.T1, at));
            }
            var pts = new List<Point3d>();
            for (int i = 0; i <= n; i++)
            {
                double a = along.ParameterAt(i / (double)n), at = At(a);
                var row = low ? new Interval(across.T0, at) : new Interval(at, across.T1);
                for (int j = 0; j <= n; j++)
                {
                    double t = row.ParameterAt(j / (double)n);
                    pts.Add(acrossV ? surface.PointAt(t, a) : surface.PointAt(a, t));
                }
            }
            var fit = NurbsSurface.CreateFromPoints(pts, n + 1, n + 1, 3, 3);
            return (fit, fit.IsoCurve(0, low ? fit.Domain(1).T1 : fit.Domain(1).T0));
        }

        /// <summary>How far the edge strays from the curve at most (at the curve's samples).</summary>
        private static double Fit(Curve edge, Curve curve) =>
            CurveStandIn.Samples(curve).Max(t => { edge.ClosestPoint(curve.PointAt(t), out double s); return edge.PointAt(s).DistanceTo(curve.PointAt(t)); });

        /// <summary>The surface cut across its rows at the knots (fractions along its first direction).</summary>
        private static Surface[] Sections(Surface surface, IEnumerable<double> knots)
        {
            var cuts = new[] { 0.0 }.Concat(knots.Where(k => k > 0 && k < 1).OrderBy(k => k)).Concat(new[] { 1.0 }).Distinct().ToList();
            return Enumerable.Range(0, cuts.Count - 1).Select(k => surface.Trim(new Interval(surface.Domain(0).ParameterAt(cuts[k]), surface.Domain(0).ParameterAt(cuts[k + 1])), surface.Domain(1))).ToArray();
        }

        extension(Brep brep)
        {
            /// <summary>The face's trims carried onto the surface in parameter space: the face's domain scaled onto the surface's.</summary>
            public static Brep CopyTrimCurves(BrepFace trimSource, Surface surfaceSource, double tolerance)
            {
                if (trimSource == null || surfaceSource == null) return null;
                Interval su = trimSource.Domain(0), sv = trimSource.Domain(1), tu = surfaceSource.Domain(0), tv = surfaceSource.Domain(1);
                return Trimmed(surfaceSource, Loops(trimSource, p =>
                {
                    var uv = ParametersAt(trimSource, p);
                    return new Point3d(tu.ParameterAt(su.NormalizedParameterAt(uv.X)), tv.ParameterAt(sv.NormalizedParameterAt(uv.Y)), 0);
                }), tolerance);
            }

            /// <summary>Each face rebuilt without the given inner loops, the faces sewn together again.</summary>
            public Brep RemoveHoles(IEnumerable<ComponentIndex> loops, double tolerance)
            {
                var gone = new HashSet<int>(loops.Where(c => c.ComponentIndexType == ComponentIndexType.BrepLoop).Select(c => c.Index));
                var result = new Brep();
                foreach (var face in brep.Faces) result.Append(Relaid(face, l => l.LoopType != BrepLoopType.Inner || !gone.Contains(l.LoopIndex), null, tolerance));
                return BrepStandIn.Sew(new[] { result }, tolerance);
            }

            /// <summary>
            /// The pieces the curve cutters cut the faces into, each face cut alone along the curves
            /// pulled onto it by closest point, the faces no curve cuts kept together (brep cutters
            /// and the direction are not used: the simplified form); empty when nothing is cut.
            /// </summary>
            public Brep[] Split(IEnumerable<GeometryBase> cutters, Vector3d normal, bool planView, double tolerance)
            {
                var curves = cutters.OfType<Curve>().ToList();
                var pieces = new List<Brep>();
                var whole = new Brep();
                foreach (var face in brep.Faces)
                {
                    var cut = face.DuplicateFace(false).Faces[0].Split(curves, tolerance);
                    if (cut.Faces.Count > 1) pieces.AddRange(cut.Faces.Select(f => f.DuplicateFace(false)));
                    else whole.Append(face.DuplicateFace(false));
                }
                if (pieces.Count == 0) return new Brep[0];
                if (whole.Faces.Count > 0) pieces.Add(whole);
                return pieces.ToArray();
            }

            /// <summary>Inside the closed mesh of the brep's faces (as its mesher makes them).</summary>
            public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
            {
                var mesh = new Mesh();
                foreach (var m in Mesh.CreateFromBrep(brep, MeshingParameters.Default) ?? new Mesh[0]) mesh.Append(m);
                mesh.Vertices.CombineIdentical(true, true);
                return mesh.IsPointInside(point, tolerance, strictlyIn);
            }

            /// <summary>
            /// The solid of planar faces with one face moved by the transform and the faces round it
            /// carried along: each corner of the moved face goes where its moved plane meets the
            /// planes of the other faces at that corner, and every face is laid again through its
            /// corners and sewn to the others (curved faces give nothing: the simplified form).
            /// </summary>
            public Brep PushPullExtend(int faceIndex, Transform transform, double tolerance)
            {
                var planes = new Plane[brep.Faces.Count];
                for (int f = 0; f < planes.Length; f++) if (!brep.Faces[f].TryGetPlane(out planes[f], tolerance)) return null;
                planes[faceIndex].Transform(transform);
                var moved = new HashSet<int>(Corners(brep.Faces[faceIndex]));
                var at = Enumerable.Range(0, brep.Vertices.Count).Select(v => moved.Contains(v) ? Meet(VertexFaces(brep, v).Select(f => planes[f]), brep.Vertices[v].Location) : brep.Vertices[v].Location).ToArray();
                var result = new Brep();
                foreach (var face in brep.Faces)
                {
                    var piece = FlatFace(Corners(face).Select(v => at[v]), tolerance);
                    if (piece == null) continue;
                    if (piece.Faces[0].NormalAt(piece.Faces[0].Domain(0).Mid, piece.Faces[0].Domain(1).Mid) * (face.OrientationIsReversed ? -planes[face.FaceIndex].ZAxis : planes[face.FaceIndex].ZAxis) < 0) piece.Flip();
                    result.Append(piece);
                }
                return BrepStandIn.Sew(new[] { result }, tolerance);
            }

            /// <summary>
            /// Each chosen planar face replaced by a face inset by the distance (its edges moved in
            /// parallel) and a ring of faces from each old edge to its inset one; the other faces
            /// kept, all sewn together (curved faces stay as they are: the simplified form).
            /// </summary>
            public Brep InsetFaces(IEnumerable<int> faceIndices, double distance, bool loose, bool ignoreSeams, bool creaseCorners, double tolerance, double angleTolerance)
            {
                var chosen = new HashSet<int>(faceIndices);
                var result = new Brep();
                foreach (var face in brep.Faces)
                {
                    if (!chosen.Contains(face.FaceIndex) || !face.TryGetPlane(out Plane plane, tolerance)) { result.Append(face.DuplicateFace(false)); continue; }
                    var c = Corners(face).Select(v => brep.Vertices[v].Location).ToList();
                    var centre = new Point3d(c.Aggregate(Vector3d.Zero, (a, p) => a + (Vector3d)p) / c.Count);
                    var inset = c.Select((p, i) =>
                    {
                        Vector3d e1 = p - c[(i + c.Count - 1) % c.Count], e2 = c[(i + 1) % c.Count] - p; e1.Unitize(); e2.Unitize();
                        var in1 = Vector3d.CrossProduct(plane.ZAxis, e1); var in2 = Vector3d.CrossProduct(plane.ZAxis, e2);
                        if ((centre - p) * (in1 + in2) < 0) { in1 = -in1; in2 = -in2; }
                        return p + (in1 + in2) * (distance / (1 + in1 * in2));
                    }).ToList();
                    var pieces = new[] { FlatFace(inset, tolerance) }.Concat(c.Select((p, i) => FlatFace(new[] { p, c[(i + 1) % c.Count], inset[(i + 1) % c.Count], inset[i] }, tolerance)));
                    foreach (var piece in pieces.Where(x => x != null)) result.Append(piece);
                }
                return BrepStandIn.Sew(new[] { result }, tolerance);
            }

            public Brep RemoveHoles(double tolerance) =>
                brep.RemoveHoles(brep.Loops.Where(l => l.LoopType == BrepLoopType.Inner).Select(l => new ComponentIndex(ComponentIndexType.BrepLoop, l.LoopIndex)), tolerance);
        }

        extension(Brep)
        {
            /// <summary>
            /// The planar-faced brep with each edge rounded (fillet, and blend: a ruled surface between
            /// arcs at its ends that touch both faces) or cut (chamfer: a ruled surface between the
            /// rails); the rails are set back from the edge by the radii, from its start to its end, as
            /// the rail type measures them, and the face at each end of the edge takes the arc or line
            /// in place of its corner. Curved faces at the edges' ends, edges that share an end and ends
            /// where more than three faces meet are not done (the simplified form): the result is then
            /// empty.
            /// </summary>
            public static Brep[] CreateFilletEdges(Brep brep, IEnumerable<int> edgeIndices, IEnumerable<double> startRadii, IEnumerable<double> endRadii, BlendType blendType, RailType railType, double tolerance)
            {
                var edges = edgeIndices.ToList(); var r0 = startRadii.ToList(); var r1 = endRadii.ToList();
                if (brep == null || edges.Count == 0 || r0.Count < edges.Count || r1.Count < edges.Count
                    || edges.Any(e => e < 0 || e >= brep.Edges.Count || brep.Edges[e].Valence != EdgeAdjacency.Interior)) return new Brep[0];
                var ends = edges.SelectMany(e => new[] { brep.Edges[e].StartVertex.VertexIndex, brep.Edges[e].EndVertex.VertexIndex }).ToList();
                // Only the faces that meet at the edges' ends are laid again, so only they need be planar.
                if (ends.Distinct().Count() < ends.Count || ends.Any(v => VertexFaces(brep, v).Count() != 3 || VertexFaces(brep, v).Any(f => !brep.Faces[f].IsPlanar(tolerance)))) return new Brep[0];
                Point3d At(int v) => brep.Vertices[v].Location;
                var rails = new Dictionary<(int vertex, int edge), Point3d>();
                var rounded = new Dictionary<int, int>();
                var pieces = new List<Brep>();
                for (int k = 0; k < edges.Count; k++)
                {
                    var e = brep.Edges[edges[k]];
                    var faces = e.AdjacentFaces().Select(f => brep.Faces[f]).ToList();
                    double half = (Math.PI - Vector3d.VectorAngle(Outward(faces[0], tolerance), Outward(faces[1], tolerance))) / 2;
                    double Setback(double r) => railType == RailType.RollingBall ? r / Math.Tan(half) : railType == RailType.DistanceBetweenRails ? r / (2 * Math.Sin(half)) : r;
                    var d = e.PointAtEnd - e.PointAtStart; d.Unitize();
                    var cuts = new List<Curve>();
                    foreach (var (v, r) in new[] { (e.StartVertex.VertexIndex, r0[k]), (e.EndVertex.VertexIndex, r1[k]) })
                    {
                        rounded[v] = e.EdgeIndex;
                        foreach (int g in brep.Vertices[v].EdgeIndices().Where(g => g != e.EdgeIndex))
                        {
                            var other = brep.Edges[g].StartVertex.VertexIndex == v ? brep.Edges[g].EndVertex.VertexIndex : brep.Edges[g].StartVertex.VertexIndex;
                            var u = At(other) - At(v); u.Unitize();
                            rails[(v, g)] = At(v) + u * (Setback(r) / Vector3d.CrossProduct(u, d).Length);
                        }
                        var sides = faces.Select(f => rails[(v, brep.Vertices[v].EdgeIndices().First(g => g != e.EdgeIndex && brep.Edges[g].AdjacentFaces().Contains(f.FaceIndex)))]).ToList();
                        cuts.Add(Cut(sides[0], At(v) - sides[0], sides[1]));
                    }
                    var blend = NurbsSurface.CreateRuledSurface(cuts[0], cuts[1]).ToBrep();
                    var mid = blend.Faces[0].NormalAt(blend.Faces[0].Domain(0).Mid, blend.Faces[0].Domain(1).Mid);
                    if (mid * (Outward(faces[0], tolerance) + Outward(faces[1], tolerance)) < 0) blend.Flip();
                    pieces.Add(blend);
                }
                Curve Cut(Point3d a, Vector3d towardsCorner, Point3d b) => blendType == BlendType.Chamfer ? new LineCurve(a, b) : (Curve)new ArcCurve(new Arc(a, towardsCorner, b));
                foreach (var face in brep.Faces)
                {
                    var trims = face.OuterLoop.Trims.ToList();
                    if (!trims.Any(t => rounded.ContainsKey(t.StartVertex.VertexIndex))) { pieces.Add(face.DuplicateFace(false)); continue; }
                    var outline = new List<Curve>(); Point3d? last = null;
                    // The way to the point along the trim before it: its own edge where the trim is kept whole, else straight.
                    void To(Point3d p, BrepTrim along)
                    {
                        if (last.HasValue && last.Value.DistanceTo(p) > tolerance)
                        {
                            var whole = At(along.StartVertex.VertexIndex).DistanceTo(last.Value) <= tolerance && At(along.EndVertex.VertexIndex).DistanceTo(p) <= tolerance;
                            var piece = whole ? along.Edge.DuplicateCurve() : new LineCurve(last.Value, p);
                            if (piece.PointAtStart.DistanceTo(last.Value) > piece.PointAtEnd.DistanceTo(last.Value)) piece.Reverse();
                            outline.Add(piece);
                        }
                        last = p;
                    }
                    for (int i = 0; i < trims.Count; i++)
                    {
                        var before = trims[(i + trims.Count - 1) % trims.Count];
                        int v = trims[i].StartVertex.VertexIndex, gin = before.Edge.EdgeIndex, gout = trims[i].Edge.EdgeIndex;
                        if (!rounded.TryGetValue(v, out int e)) To(At(v), before);
                        else if (gout == e) To(rails[(v, gin)], before);
                        else if (gin == e) To(rails[(v, gout)], before);
                        else { To(rails[(v, gin)], before); outline.Add(Cut(rails[(v, gin)], At(v) - rails[(v, gin)], rails[(v, gout)])); last = rails[(v, gout)]; }
                    }
                    To(outline.Count > 0 ? outline[0].PointAtStart : last.Value, trims[trims.Count - 1]);
                    var loops = Curve.JoinCurves(outline, tolerance).Concat(face.Loops.Where(l => l.LoopType == BrepLoopType.Inner).Select(l => l.To3dCurve())).ToList();
                    var piece = Brep.CreatePlanarBreps(loops, tolerance)?.FirstOrDefault();
                    if (piece == null) return new Brep[0];
                    Facing(piece, Outward(face, tolerance), tolerance);
                    pieces.Add(piece);
                }
                return Brep.JoinBreps(pieces, tolerance) ?? new Brep[0];
            }

            public static Brep[] CreateOffsetBrep(Brep brep, double distance, bool solid, bool extend, double tolerance, out Brep[] outBlends, out Brep[] outWalls) =>
                Brep.CreateOffsetBrep(brep, distance, solid, extend, false, tolerance, out outBlends, out outWalls);

            /// <summary>
            /// Each face moved along its normal by the distance: on a polyhedron whose corners each meet
            /// three faces, each corner to where its faces' moved planes meet; otherwise a planar face
            /// as it is, another as a surface through its offset points (untrimmed); for a solid, joined
            /// with the original and a ruled wall along each naked edge (extending and shrinking are not
            /// done: the simplified form).
            /// </summary>
            public static Brep[] CreateOffsetBrep(Brep brep, double distance, bool solid, bool extend, bool shrink, double tolerance, out Brep[] outBlends, out Brep[] outWalls)
            {
                outBlends = new Brep[0]; outWalls = new Brep[0];
                if (brep == null) return new Brep[0];
                Vector3d Normal(BrepFace f, Point3d p)
                {
                    f.ClosestPoint(p, out double u, out double v);
                    var n = f.NormalAt(u, v); return f.OrientationIsReversed ? -n : n;
                }
                var offset = new Brep();
                if (brep.Faces.All(f => f.IsPlanar(tolerance)) && brep.Vertices.All(v => VertexFaces(brep, v.VertexIndex).Count() == 3))
                {
                    // Each corner goes where the moved planes of its three faces meet, so the faces stay joined.
                    var moved = brep.Vertices.Select(v => Meet(VertexFaces(brep, v.VertexIndex).Select(f =>
                    {
                        var n = Normal(brep.Faces[f], v.Location);
                        return new Plane(v.Location + n * distance, n);
                    }), v.Location)).ToList();
                    foreach (var face in brep.Faces)
                    {
                        var piece = FlatFace(Corners(face).Select(i => moved[i]), tolerance);
                        if (piece == null) continue;
                        Facing(piece, Outward(face, tolerance), tolerance);
                        offset.Append(piece);
                    }
                    offset = BrepStandIn.Sew(new[] { offset }, tolerance);
                }
                else foreach (var face in brep.Faces)
                {
                    Brep piece;
                    if (face.IsPlanar(tolerance))
                    {
                        piece = face.DuplicateFace(false);
                        piece.Transform(Transform.Translation(Normal(face, face.PointAt(face.Domain(0).Mid, face.Domain(1).Mid)) * distance));
                    }
                    else
                    {
                        const int n = 12;
                        var pts = Enumerable.Range(0, n + 1).SelectMany(i => Enumerable.Range(0, n + 1).Select(j =>
                        {
                            var p = face.PointAt(face.Domain(0).ParameterAt(i / (double)n), face.Domain(1).ParameterAt(j / (double)n));
                            return p + Normal(face, p) * distance;
                        }));
                        piece = NurbsSurface.CreateFromPoints(pts, n + 1, n + 1, 3, 3)?.ToBrep();
                    }
                    if (piece != null) offset.Append(piece);
                }
                if (!solid) return new[] { offset };
                outWalls = brep.Edges.Where(e => e.Valence == EdgeAdjacency.Naked).Select(e =>
                {
                    var face = brep.Faces[e.AdjacentFaces()[0]];
                    var edge = e.DuplicateCurve();
                    var moved = Curve.CreateInterpolatedCurve(CurveStandIn.Samples(edge).Select(t => edge.PointAt(t) + Normal(face, edge.PointAt(t)) * distance), 3);
                    if (edge.TryGetPolyline(out Polyline pl)) moved = new PolylineCurve(pl.Select(p => p + Normal(face, p) * distance));
                    return NurbsSurface.CreateRuledSurface(edge, moved)?.ToBrep();
                }).Where(w => w != null).ToArray();
                var original = brep.DuplicateBrep(); original.Flip();
                // A closed brep and its offset are one solid with a hollow, its two shells apart.
                return new[] { BrepStandIn.Sew(new[] { original, offset }.Concat(outWalls), tolerance) };
            }

            /// <summary>
            /// A sphere of two faces shaped like a baseball's covers: each a strip over three faces of
            /// the cube round the centre (front, top, back; left, bottom, right), pushed out onto the
            /// sphere, laid through a grid of its points.
            /// </summary>
            public static Brep CreateBaseballSphere(Point3d center, double radius, double tolerance)
            {
                if (radius <= 0) return null;
                const int n = 8;
                // Point on a strip: s runs 0..3 along the three cube faces, w -1..1 across them.
                Point3d Strip(bool first, double s, double w)
                {
                    double a = s < 1 ? -1 : s < 2 ? 2 * (s - 1) - 1 : 1, b = s < 1 ? 2 * s - 1 : s < 2 ? 1 : 1 - 2 * (s - 2);
                    var cube = first ? new Vector3d(w, a, b) : new Vector3d(a, w, -b);
                    cube.Unitize();
                    return center + cube * radius;
                }
                var brep = new Brep();
                foreach (bool first in new[] { true, false })
                {
                    var pts = Enumerable.Range(0, 3 * n + 1).SelectMany(i => Enumerable.Range(0, n + 1).Select(j => Strip(first, i / (double)n, 2.0 * j / n - 1)));
                    brep.Append(NurbsSurface.CreateFromPoints(pts, 3 * n + 1, n + 1, 3, 3).ToBrep());
                }
                return brep;
            }

            /// <summary>
            /// A hollow of a solid of planar faces: the chosen faces taken away, each other face kept
            /// with a copy moved inwards by the thickness (its corners where the moved planes meet,
            /// at an opening the opening's own plane), and a rim round each opening, all sewn together
            /// (a solid with a curved face gives nothing: the simplified form).
            /// </summary>
            public static Brep[] CreateShell(Brep brep, IEnumerable<int> facesToRemove, double distance, double tolerance)
            {
                var gone = new HashSet<int>(facesToRemove);
                int n = brep.Faces.Count;
                var planes = new Plane[n];
                for (int f = 0; f < n; f++)
                {
                    if (!brep.Faces[f].TryGetPlane(out planes[f], tolerance)) return new Brep[0];
                    if (brep.Faces[f].OrientationIsReversed) planes[f].Flip();
                    if (brep.IsSolid && brep.SolidOrientation == BrepSolidOrientation.Inward) planes[f].Flip();
                }
                Plane Inner(int f) => gone.Contains(f) ? planes[f] : new Plane(planes[f].Origin - planes[f].ZAxis * distance, planes[f].ZAxis);
                var inner = Enumerable.Range(0, brep.Vertices.Count).Select(v => Meet(VertexFaces(brep, v).Select(Inner), brep.Vertices[v].Location)).ToArray();
                var shell = new Brep();
                foreach (var face in brep.Faces)
                {
                    var corners = Corners(face);
                    Brep Flat(IEnumerable<Point3d> pts) => FlatFace(pts, tolerance);
                    if (gone.Contains(face.FaceIndex))
                    {
                        for (int k = 0; k < corners.Count; k++)
                        {
                            int a = corners[k], b = corners[(k + 1) % corners.Count];
                            var rim = Flat(new[] { brep.Vertices[a].Location, brep.Vertices[b].Location, inner[b], inner[a] });
                            if (rim != null) shell.Append(rim);
                        }
                        continue;
                    }
                    shell.Append(face.DuplicateFace(false));
                    var back = Flat(corners.Select(v => inner[v]));
                    if (back != null) { back.Flip(); shell.Append(back); }
                }
                return new[] { BrepStandIn.Sew(new[] { shell }, tolerance) };
            }

            /// <summary>
            /// Two planar faces each stretched from the given edge, in its own plane and straight out
            /// of the face, until the edge lies on the other face's plane (curved faces give false).
            /// </summary>
            public static bool ExtendBrepFacesToConnect(BrepFace face0, int edgeIndex0, BrepFace face1, int edgeIndex1, double tolerance, double angleTolerance, out Brep outBrep0, out Brep outBrep1)
            {
                outBrep0 = outBrep1 = null;
                if (!face0.TryGetPlane(out Plane plane0, tolerance) || !face1.TryGetPlane(out Plane plane1, tolerance)) return false;
                outBrep0 = Stretch(face0, edgeIndex0, plane1, tolerance); outBrep1 = Stretch(face1, edgeIndex1, plane0, tolerance);
                return outBrep0 != null && outBrep1 != null;
            }

            /// <summary>As above, from each face's edge nearest the point.</summary>
            public static bool ExtendBrepFacesToConnect(BrepFace face0, Point3d edgeHint0, BrepFace face1, Point3d edgeHint1, double tolerance, double angleTolerance, out Brep outBrep0, out Brep outBrep1)
            {
                int Nearest(BrepFace f, Point3d p) => f.AdjacentEdges().OrderBy(e => { var c = f.Brep.Edges[e]; c.ClosestPoint(p, out double t); return c.PointAt(t).DistanceTo(p); }).First();
                return Brep.ExtendBrepFacesToConnect(face0, Nearest(face0, edgeHint0), face1, Nearest(face1, edgeHint1), tolerance, angleTolerance, out outBrep0, out outBrep1);
            }

            /// <summary>
            /// A round between two faces: the tangent planes at the picked points meet along an axis;
            /// an arc of the radius touching both planes on the picks' sides, run along the axis
            /// over the faces' length; with trimming, each face less the strip between the axis and
            /// where the arc touches it, extended to the fillet's ends when asked (the simplified form:
            /// the faces are taken as their tangent planes).
            /// </summary>
            public static Brep[] CreateFilletSurface(BrepFace face0, Point2d uv0, BrepFace face1, Point2d uv1, double radius, bool trim, bool extend, double tolerance, out Brep[] outBreps0, out Brep[] outBreps1)
            {
                outBreps0 = new Brep[0]; outBreps1 = new Brep[0];
                if (!Corner(face0, uv0, face1, uv1, out Line axis, out Vector3d side0, out Vector3d side1)) return new Brep[0];
                double half = Vector3d.VectorAngle(side0, side1) / 2;
                if (half < 1e-6 || radius <= 0) return new Brep[0];
                double d = radius / Math.Tan(half);
                var bisector = side0 + side1; bisector.Unitize();
                var centre = axis.From + bisector * (radius / Math.Sin(half));
                var arc = new ArcCurve(new Arc(axis.From + side0 * d, centre - bisector * radius, axis.From + side1 * d));
                outBreps0 = new[] { trim ? TrimBack(face0, axis, side0, d, tolerance, extend) : face0.DuplicateFace(false) };
                outBreps1 = new[] { trim ? TrimBack(face1, axis, side1, d, tolerance, extend) : face1.DuplicateFace(false) };
                return new[] { Surface.CreateExtrusion(arc, axis.Direction).ToBrep() };
            }

            /// <summary>A flat cut between two faces, from the distances along each from where their tangent planes meet; trimmed as the round is.</summary>
            public static Brep[] CreateChamferSurface(BrepFace face0, Point2d uv0, double radius0, BrepFace face1, Point2d uv1, double radius1, bool trim, bool extend, double tolerance, out Brep[] outBreps0, out Brep[] outBreps1)
            {
                outBreps0 = new Brep[0]; outBreps1 = new Brep[0];
                if (!Corner(face0, uv0, face1, uv1, out Line axis, out Vector3d side0, out Vector3d side1)) return new Brep[0];
                outBreps0 = new[] { trim ? TrimBack(face0, axis, side0, radius0, tolerance, extend) : face0.DuplicateFace(false) };
                outBreps1 = new[] { trim ? TrimBack(face1, axis, side1, radius1, tolerance, extend) : face1.DuplicateFace(false) };
                var edge0 = new LineCurve(axis.From + side0 * radius0, axis.To + side0 * radius0);
                var edge1 = new LineCurve(axis.From + side1 * radius1, axis.To + side1 * radius1);
                return new[] { NurbsSurface.CreateRuledSurface(edge0, edge1).ToBrep() };
            }

            /// <summary>
            /// A surface between the two edges over their domains: across it a cubic from each edge,
            /// leaving along its face's tangent plane straight out of the face (a straight line for
            /// position continuity), the two edges taken the same way round unless reversed.
            /// </summary>
            public static Brep[] CreateBlendSurface(BrepFace face0, BrepEdge edge0, Interval domain0, bool rev0, BlendContinuity continuity0, BrepFace face1, BrepEdge edge1, Interval domain1, bool rev1, BlendContinuity continuity1)
            {
                Curve Part(BrepEdge e, Interval d, bool rev) { var c = e.DuplicateCurve().Trim(d) ?? e.DuplicateCurve(); if (rev) c.Reverse(); return c; }
                var c0 = Part(edge0, domain0, rev0); var c1 = Part(edge1, domain1, rev1);
                Vector3d Out(BrepFace face, Curve c, double t, BlendContinuity continuity)
                {
                    if (continuity == BlendContinuity.Position) return Vector3d.Zero;
                    var p = c.PointAt(t);
                    face.ClosestPoint(p, out double u, out double v);
                    var away = Vector3d.CrossProduct(c.TangentAt(t), face.NormalAt(u, v)); away.Unitize();
                    var inside = face.PointAt(face.Domain(0).Mid, face.Domain(1).Mid) - p;
                    return away * inside > 0 ? -away : away;
                }
                const int n = 12;
                var pts = new List<Point3d>();
                for (int k = 0; k <= n; k++)
                {
                    double t0 = c0.Domain.ParameterAt(k / (double)n), t1 = c1.Domain.ParameterAt(k / (double)n);
                    Point3d p0 = c0.PointAt(t0), p1 = c1.PointAt(t1);
                    double reach = p0.DistanceTo(p1) / 3;
                    var o0 = Out(face0, c0, t0, continuity0); var o1 = Out(face1, c1, t1, continuity1);
                    pts.AddRange(new[] { p0, o0.IsZero ? p0 + (p1 - p0) / 3 : p0 + o0 * reach, o1.IsZero ? p1 + (p0 - p1) / 3 : p1 + o1 * reach, p1 });
                }
                var blend = NurbsSurface.CreateFromPoints(pts, n + 1, 4, 3, 3);
                return blend == null ? new Brep[0] : new[] { blend.ToBrep() };
            }

            /// <summary>The face's trims pulled from its 3D edges onto the surface by closest point.</summary>
            public static Brep CreateTrimmedSurface(BrepFace trimSource, Surface surfaceSource, double tolerance)
            {
                if (trimSource == null || surfaceSource == null) return null;
                return Trimmed(surfaceSource, Loops(trimSource, p => ParametersAt(surfaceSource, p)), tolerance);
            }
        }
    }

    public static class NurbsSurfaceStandIn
    {
        extension(Surface surface)
        {
            /// <summary>The longest of the iso-curves at the start, middle and end of each direction: the width along u, the height along v.</summary>
            public bool GetSurfaceSize(out double width, out double height)
            {
                Interval du = surface.Domain(0), dv = surface.Domain(1);
                width = new[] { dv.T0, dv.Mid, dv.T1 }.Max(v => surface.IsoCurve(0, v)?.GetLength() ?? 0);
                height = new[] { du.T0, du.Mid, du.T1 }.Max(u => surface.IsoCurve(1, u)?.GetLength() ?? 0);
                return width > 0 && height > 0;
            }
        }

        extension(Surface)
        {
            /// <summary>
            /// The surface refined to degree 3 with a knot every tenth, then its control points moved
            /// by delta, each by a raised cosine of its distance from the point at uv (along u and v,
            /// scaled from the surface's size) over the lengths; scaled so the point at uv moves by delta.
            /// </summary>
            public static Surface CreateSoftEditSurface(Surface surface, Point2d uv, Vector3d delta, double uLength, double vLength, double tolerance, bool fixEnds)
            {
                var ns = surface?.ToNurbsSurface();
                if (ns == null || delta.IsTiny() || uLength <= 0 || vLength <= 0) return null;
                if (ns.Degree(0) < 3) ns.IncreaseDegreeU(3);
                if (ns.Degree(1) < 3) ns.IncreaseDegreeV(3);
                for (int k = 1; k < 10; k++)
                {
                    double x = ns.Domain(0).ParameterAt(k / 10.0), y = ns.Domain(1).ParameterAt(k / 10.0);
                    if (!ns.KnotsU.Any(v => Math.Abs(v - x) < 1e-9)) ns.KnotsU.InsertKnot(x, 1);
                    if (!ns.KnotsV.Any(v => Math.Abs(v - y) < 1e-9)) ns.KnotsV.InsertKnot(y, 1);
                }
                ns.GetSurfaceSize(out double width, out double height);
                Interval du = ns.Domain(0), dv = ns.Domain(1);
                double Fall(double d, double length) => d >= length ? 0 : 0.5 * (1 + Math.Cos(Math.PI * d / length));
                int cu = ns.Points.CountU, cv = ns.Points.CountV;
                var original = new Point3d[cu, cv]; var w = new double[cu, cv];
                for (int i = 0; i < cu; i++)
                    for (int j = 0; j < cv; j++)
                    {
                        ns.Points.GetPoint(i, j, out original[i, j]);
                        bool end = i == 0 || j == 0 || i == cu - 1 || j == cv - 1;
                        ns.ClosestPoint(original[i, j], out double u, out double v);
                        w[i, j] = fixEnds && end ? 0 : Fall(Math.Abs(du.NormalizedParameterAt(u) - du.NormalizedParameterAt(uv.X)) * width, uLength) * Fall(Math.Abs(dv.NormalizedParameterAt(v) - dv.NormalizedParameterAt(uv.Y)) * height, vLength);
                    }
                NurbsSurface Moved(double k)
                {
                    var m = (NurbsSurface)ns.Duplicate();
                    for (int i = 0; i < cu; i++) for (int j = 0; j < cv; j++) m.Points.SetPoint(i, j, original[i, j] + delta * (w[i, j] * k));
                    return m;
                }
                double reached = (Moved(1).PointAt(uv.X, uv.Y) - ns.PointAt(uv.X, uv.Y)) * delta / delta.SquareLength;
                return reached > 1e-12 ? Moved(1 / reached) : null;
            }
        }

        extension(Brep brep)
        {
            /// <summary>The edges, and density + 1 iso-curves each way across every untrimmed face (a trimmed face shows its edges only).</summary>
            public Curve[] GetWireframe(int density)
            {
                var curves = brep.DuplicateEdgeCurves().ToList();
                int n = Math.Max(density, 0) + 1;
                foreach (var face in brep.Faces.Where(f => f.IsSurface))
                    for (int dir = 0; dir < 2; dir++)
                        for (int k = 1; k <= n; k++)
                            curves.Add(face.IsoCurve(dir, face.Domain(1 - dir).ParameterAt(k / (n + 1.0))));
                return curves.Where(c => c != null).ToArray();
            }
        }

        extension(Surface surface)
        {
            /// <summary>
            /// The surface grown past one side by the length: a grid of its points with rows carried
            /// on along the tangent out of that side, laid as a surface's control points (straight
            /// growth either way: the simplified form).
            /// </summary>
            public Surface Extend(IsoStatus edge, double extensionLength, bool smooth)
            {
                if (edge != IsoStatus.West && edge != IsoStatus.East && edge != IsoStatus.South && edge != IsoStatus.North) return null;
                const int n = 12, grow = 3;
                Interval du = surface.Domain(0), dv = surface.Domain(1);
                bool alongU = edge == IsoStatus.West || edge == IsoStatus.East, atStart = edge == IsoStatus.West || edge == IsoStatus.South;
                // rows[i][j]: i across the grown side (from the far side to the grown edge), j along it.
                var rows = Enumerable.Range(0, n + 1).Select(i => Enumerable.Range(0, n + 1).Select(j =>
                {
                    double a = atStart ? 1 - i / (double)n : i / (double)n, b = j / (double)n;
                    return alongU ? surface.PointAt(du.ParameterAt(a), dv.ParameterAt(b)) : surface.PointAt(du.ParameterAt(b), dv.ParameterAt(a));
                }).ToList()).ToList();
                for (int k = 1; k <= grow; k++)
                    rows.Add(Enumerable.Range(0, n + 1).Select(j =>
                    {
                        var out_ = rows[n][j] - rows[n - 1][j]; out_.Unitize();
                        return rows[n][j] + out_ * (extensionLength * k / grow);
                    }).ToList());
                if (atStart) rows.Reverse();
                var pts = alongU ? rows.SelectMany(r => r) : Enumerable.Range(0, n + 1).SelectMany(j => rows.Select(r => r[j]));
                int cu = alongU ? rows.Count : n + 1, cv = alongU ? n + 1 : rows.Count;
                return NurbsSurface.CreateFromPoints(pts, cu, cv, 3, 3);
            }
        }

        extension(NurbsSurface surface)
        {
            /// <summary>A surface of the given degrees whose control points are an even grid of the surface's points (the simplified form of a fit).</summary>
            public NurbsSurface Rebuild(int uDegree, int vDegree, int uPointCount, int vPointCount)
            {
                Interval du = surface.Domain(0), dv = surface.Domain(1);
                var points = Enumerable.Range(0, uPointCount).SelectMany(i => Enumerable.Range(0, vPointCount).Select(j =>
                    surface.PointAt(du.ParameterAt(i / (uPointCount - 1.0)), dv.ParameterAt(j / (vPointCount - 1.0)))));
                return NurbsSurface.CreateFromPoints(points, uPointCount, vPointCount, uDegree, vDegree);
            }
        }
    }

    public static class SurfaceStandIn
    {
        extension(Surface surface)
        {
            /// <summary>The surface curve whose u and v are the 2D curve's x and y: its samples mapped and interpolated.</summary>
            public Curve Pushup(Curve curve2d, double tolerance)
            {
                // A polyline goes up segment by segment, so its corners stay corners.
                if (curve2d.TryGetPolyline(out Polyline corners) && corners.SegmentCount > 1)
                    return Curve.JoinCurves(corners.GetSegments().Select(l => surface.Pushup(new LineCurve(l), tolerance)).ToList(), tolerance).FirstOrDefault();
                var ts = CurveStandIn.Samples(curve2d);
                var pts = ts.Where((t, k) => k % 4 == 0 || k == ts.Length - 1).Select(t => { var p = curve2d.PointAt(t); return surface.PointAt(p.X, p.Y); }).ToList();
                // Points that lie on one line (a straight line on a plane) go up as that line.
                var chord = new Line(pts[0], pts[pts.Count - 1]);
                if (chord.Length > tolerance && pts.All(p => chord.DistanceTo(p, true) <= tolerance)) return new LineCurve(chord);
                return Curve.CreateInterpolatedCurve(pts, 3);
            }

            /// <summary>The parameters of the surface point nearest the given one: the best of a grid, then Newton steps.</summary>
            public bool ClosestPoint(Point3d testPoint, out double u, out double v)
            {
                Interval du = surface.Domain(0), dv = surface.Domain(1);
                const int n = 24;
                double best = double.MaxValue; u = du.Mid; v = dv.Mid;
                for (int i = 0; i <= n; i++)
                    for (int j = 0; j <= n; j++)
                    {
                        double a = du.ParameterAt((double)i / n), b = dv.ParameterAt((double)j / n), d = surface.PointAt(a, b).DistanceTo(testPoint);
                        if (d < best) { best = d; u = a; v = b; }
                    }
                for (int k = 0; k < 20; k++)
                {
                    if (!surface.Evaluate(u, v, 2, out Point3d p, out Vector3d[] d) || d.Length < 5) break;
                    var r = p - testPoint;
                    double fu = r * d[0], fv = r * d[1];
                    double a11 = d[0] * d[0] + r * d[2], a12 = d[0] * d[1] + r * d[3], a22 = d[1] * d[1] + r * d[4];
                    double det = a11 * a22 - a12 * a12;
                    if (Math.Abs(det) < 1e-300) break;
                    double nu = Math.Max(du.Min, Math.Min(du.Max, u - (a22 * fu - a12 * fv) / det));
                    double nv = Math.Max(dv.Min, Math.Min(dv.Max, v - (a11 * fv - a12 * fu) / det));
                    if (surface.PointAt(nu, nv).DistanceTo(testPoint) > p.DistanceTo(testPoint) + 1e-12) break;
                    u = nu; v = nv;
                }
                return true;
            }
        }
    }
}
