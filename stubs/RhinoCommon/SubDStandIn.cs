// Stand-in for RhinoCommon SubD members that Rhino3dm's managed side lacks. SubD from a mesh is
// made by the OpenNURBS code that ships in Rhino3dm's native library (its ON_SubD_CreateFromMesh
// export); interpolation moves control points until the limit surface meets the mesh vertices.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rhino.Geometry
{
    public static class SubDStandIn
    {
        [DllImport("librhino3dm_native", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr ON_SubD_CreateFromMesh(IntPtr meshConstPtr, IntPtr toSubDParameters);
        [DllImport("librhino3dm_native", EntryPoint = "_ZN7ON_SubDaSERKS_", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr ON_SubD_Assign(IntPtr subd, IntPtr source);

        private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic;
        private static readonly ConditionalWeakTable<SubDCreationOptions, StrongBox<bool>> Interpolate = new ConditionalWeakTable<SubDCreationOptions, StrongBox<bool>>();

        private static IntPtr Pointer(object o) => BrepStandIn.NativePointer(o, "ConstPointer");

        extension(SubDCreationOptions options)
        {
            /// <summary>Whether the SubD's limit surface is to pass through the mesh vertices.</summary>
            public bool InterpolateMeshVertices
            {
                get => Interpolate.TryGetValue(options, out var b) && b.Value;
                set => Interpolate.GetOrCreateValue(options).Value = value;
            }
        }

        extension(SubD)
        {
            public static SubD CreateFromMesh(Mesh mesh) => SubD.CreateFromMesh(mesh, null);

            /// <summary>A SubD whose control net is the mesh, creases and corners as the options say.</summary>
            public static SubD CreateFromMesh(Mesh mesh, SubDCreationOptions options)
            {
                if (mesh == null || mesh.Faces.Count == 0) return null;
                var ptr = ON_SubD_CreateFromMesh(Pointer(mesh), options == null ? IntPtr.Zero : Pointer(options));
                if (ptr == IntPtr.Zero) return null;
                var subd = (SubD)typeof(SubD).GetConstructor(Internal, null, new[] { typeof(IntPtr), typeof(object) }, null).Invoke(new object[] { ptr, null });
                if (options != null && options.InterpolateMeshVertices) InterpolateVertices(subd);
                return subd;
            }
        }

        extension(SubD subd)
        {
            /// <summary>
            /// Adjacent faces in one plane become one face each: the control net with them merged is
            /// made a SubD again, its creases kept, and copied over this one (OpenNURBS's own SubD assignment);
            /// true when any did.
            /// </summary>
            public bool MergeAllCoplanarFaces(double tolerance, double angleTolerance)
            {
                var net = Mesh.CreateFromSubDControlNet(subd);
                if (net == null || !net.MergeAllCoplanarFaces(tolerance, angleTolerance)) return false;
                var merged = SubD.CreateFromMesh(net, SubDCreationOptions.ConvexCornersAndInteriorCreases);
                if (merged == null) return false;
                var creases = subd.Edges.Where(e => e.Tag == SubDEdgeTag.Crease).Select(e => e.ControlNetLine.PointAt(0.5)).ToList();
                foreach (var e in merged.Edges)
                    if (creases.Any(c => c.DistanceTo(e.ControlNetLine.PointAt(0.5)) <= tolerance)) e.Tag = SubDEdgeTag.Crease;
                merged.UpdateAllTagsAndSectorCoefficients();
                ON_SubD_Assign(BrepStandIn.NativePointer(subd, "NonConstPointer"), Pointer(merged));
                GC.KeepAlive(merged);
                return true;
            }

            /// <summary>Moves the control points of the components' vertices (faces' corners, edges' ends, vertices) by the transform; returns how many moved.</summary>
            public uint TransformComponents(IEnumerable<ComponentIndex> components, Transform xform, SubDComponentLocation componentLocation)
            {
                var moved = new List<SubDVertex>();
                void Take(SubDVertex v) { if (v != null && !moved.Any(m => m.Id == v.Id)) moved.Add(v); }
                foreach (var ci in components)
                    switch (subd.ComponentFromComponentIndex(ci))
                    {
                        case SubDFace f: for (int i = 0; i < f.VertexCount; i++) Take(f.VertexAt(i)); break;
                        case SubDEdge e: Take(e.VertexFrom); Take(e.VertexTo); break;
                        case SubDVertex v: Take(v); break;
                    }
                foreach (var v in moved) { var p = v.ControlNetPoint; p.Transform(xform); v.SetControlNetPoint(p, false); }
                subd.ClearEvaluationCache();
                return (uint)moved.Count;
            }

            /// <summary>Moves the vertex's control point by what its limit point misses the point by, until it meets it.</summary>
            public bool SetVertexSurfacePoint(uint vertexIndex, Point3d surfacePoint)
            {
                var v = subd.Vertices.Find((int)vertexIndex);
                if (v == null) return false;
                for (int k = 0; k < 20; k++)
                {
                    subd.ClearEvaluationCache();
                    var miss = surfacePoint - v.SurfacePoint();
                    if (miss.Length < 1e-9) break;
                    v.SetControlNetPoint(v.ControlNetPoint + miss, false);
                }
                subd.ClearEvaluationCache();
                return true;
            }

            public Brep ToBrep() => subd.ToBrep(null);

            /// <summary>
            /// How many face packs the SubD's faces make: quads joined across edges that are not
            /// creases make one pack, each other face its own (the packs are counted, not stored on
            /// the faces: Rhino3dm's SubD holds no pack ids; nor are they cut into rectangles).
            /// </summary>
            public uint PackFaces() => (uint)Packs(subd, out _).Distinct().Count();
        }

        /// <summary>The pack of each face of the SubD's control net (quads joined across edges that are not creases).</summary>
        private static int[] Packs(SubD subd, out Mesh net)
        {
            net = Mesh.CreateFromSubDControlNet(subd);
            if (net == null) return new int[0];
            var creases = subd.Edges.Where(e => e.Tag == SubDEdgeTag.Crease).Select(e => e.ControlNetLine.PointAt(0.5)).ToList();
            var te = net.TopologyEdges;
            var root = Enumerable.Range(0, net.Faces.Count).ToArray();
            int Find(int f) => root[f] == f ? f : root[f] = Find(root[f]);
            for (int e = 0; e < te.Count; e++)
            {
                var faces = te.GetConnectedFaces(e);
                var mid = te.EdgeLine(e).PointAt(0.5);
                if (faces.Length == 2 && net.Faces[faces[0]].IsQuad && net.Faces[faces[1]].IsQuad && !creases.Any(c => c.DistanceTo(mid) < 1e-6)) root[Find(faces[0])] = Find(faces[1]);
            }
            return Enumerable.Range(0, net.Faces.Count).Select(Find).ToArray();
        }

        extension(SubD subd)
        {
            /// <summary>
            /// A faceted brep of the SubD: its control net with each vertex moved to its limit
            /// point (control points matched within float precision, as the net holds them); packed,
            /// the facets of a pack that lie in one plane are one face (the extraordinary-vertex
            /// processing has nothing to do on facets: the simplified form of Rhino's exact conversion).
            /// </summary>
            public Brep ToBrep(SubDToBrepOptions options)
            {
                var net = Mesh.CreateFromSubDControlNet(subd);
                if (net == null) return null;
                double near = 1e-5 * Math.Max(1, net.GetBoundingBox(false).Diagonal.Length);
                for (var v = subd.Vertices.First; v != null; v = v.Next)
                {
                    var cp = v.ControlNetPoint;
                    for (int k = 0; k < net.Vertices.Count; k++) if (new Point3d(net.Vertices[k]).DistanceTo(cp) < near) net.Vertices.SetVertex(k, v.SurfacePoint());
                }
                var brep = Brep.CreateFromMesh(net, false);
                if (brep != null && options != null && options.PackFaces && brep.MergeCoplanarFaces(near)) brep = BrepStandIn.Sew(new[] { brep }, near);
                return brep;
            }
        }

        extension(SubD)
        {
            /// <summary>
            /// A SubD whose control net runs through the curves' control points (a periodic curve's
            /// own points, without the wrapped ones): the curves are rebuilt SubD-friendly with one
            /// point count, joined row by row into quads, the divisions' rows between adjacent
            /// curves; corners and creases as asked.
            /// </summary>
            public static SubD CreateFromLoft(IEnumerable<NurbsCurve> curves, bool closed, bool addCorners, bool addCreases, int divisions)
            {
                var list = curves.Where(c => c != null).ToList();
                if (list.Count < 2) return null;
                int count = Math.Max(4, list.Max(Own));
                var sections = list.Select(c => Own(c) == count ? c : NurbsCurve.CreateSubDFriendly(c, count, c.IsClosed)).Select(Points).ToList();
                int n = Math.Max(1, divisions);
                var rows = new List<List<Point3d>>();
                for (int k = 0; k < sections.Count; k++)
                {
                    if (k > 0 || !closed) rows.Add(sections[k]);
                    if (k + 1 < sections.Count || closed)
                    {
                        var next = sections[(k + 1) % sections.Count];
                        for (int j = 1; j < n; j++) rows.Add(sections[k].Zip(next, (a, b) => a + (b - a) * ((double)j / n)).ToList());
                    }
                }
                if (closed) rows.Add(sections[0]);
                return Grid(rows, list[0].IsPeriodic || list[0].IsClosed, closed, Options(addCorners, addCreases));
            }
        }

        extension(SubD)
        {
            /// <summary>
            /// A SubD swept along a rail: each shape's control points, in the rail's frame where the
            /// shape lies, carried to the frame at each of the rail's SubD-friendly points (and at
            /// each shape), the shapes blended between where they lie; a closed rail closes round.
            /// </summary>
            public static SubD CreateFromSweep(NurbsCurve rail1, IEnumerable<NurbsCurve> shapes, bool closed, bool addCorners, bool roadlikeFrame, Vector3d roadlikeNormal)
            {
                var list = shapes?.Where(s => s != null).ToList();
                if (rail1 == null || list == null || list.Count == 0) return null;
                var sections = list.Select(s =>
                {
                    double t = Sweeps.Station(rail1, s);
                    var f = Frame(rail1, t, roadlikeFrame, roadlikeNormal);
                    return (t, Points(s).Select(p => { f.RemapToPlaneSpace(p, out Point3d local); return local; }).ToList());
                }).OrderBy(s => s.t).ToList();
                var rows = RailParameters(rail1, sections.Select(s => s.t)).Select(t =>
                {
                    var f = Frame(rail1, t, roadlikeFrame, roadlikeNormal);
                    return Sweeps.Blend(sections, t).Select(l => f.PointAt(l.X, l.Y, l.Z)).ToList();
                }).ToList();
                return Grid(rows, list[0].IsClosed, closed || rail1.IsClosed, Options(addCorners, false));
            }

            /// <summary>
            /// A SubD swept between two rails: each shape's control points brought back to where the
            /// rails start (turned and scaled with the span between them), blended between where the
            /// shapes lie, then carried so the first and last points follow the rails.
            /// </summary>
            public static SubD CreateFromSweep(NurbsCurve rail1, NurbsCurve rail2, IEnumerable<NurbsCurve> shapes, bool closed, bool addCorners)
            {
                var list = shapes?.Where(s => s != null).ToList();
                if (rail1 == null || rail2 == null || list == null || list.Count == 0) return null;
                Transform Span(Point3d a, Point3d b) => Sweeps.Span(rail1.PointAtStart, rail2.PointAtStart, a, b);
                Point3d OnRail2(double t) => rail2.PointAt(rail2.Domain.ParameterAt(rail1.Domain.NormalizedParameterAt(t)));
                var sections = list.Select(s =>
                {
                    double t = Sweeps.Station(rail1, s);
                    Span(rail1.PointAt(t), OnRail2(t)).TryGetInverse(out Transform back);
                    return (t, Points(s).Select(p => { p.Transform(back); return p; }).ToList());
                }).OrderBy(s => s.t).ToList();
                var rows = RailParameters(rail1, sections.Select(s => s.t)).Select(t =>
                {
                    var xf = Span(rail1.PointAt(t), OnRail2(t));
                    return Sweeps.Blend(sections, t).Select(p => { var q = p; q.Transform(xf); return q; }).ToList();
                }).ToList();
                return Grid(rows, list[0].IsClosed, closed || rail1.IsClosed, Options(addCorners, false));
            }
        }

        /// <summary>A curve's own control points (a periodic one's without the points it wraps round).</summary>
        private static int Own(NurbsCurve c) => c.IsPeriodic ? c.Points.Count - c.Degree : c.Points.Count;
        private static List<Point3d> Points(NurbsCurve c) => Enumerable.Range(0, Own(c)).Select(i => c.Points[i].Location).ToList();

        private static SubDCreationOptions Options(bool corners, bool creases) =>
            corners ? SubDCreationOptions.ConvexCornersAndInteriorCreases : creases ? SubDCreationOptions.InteriorCreases : SubDCreationOptions.Smooth;

        /// <summary>
        /// The rail's SubD-friendly points' parameters (its own count, at least four; round a
        /// closed rail without the end), with the given stations among them.
        /// </summary>
        private static List<double> RailParameters(NurbsCurve rail, IEnumerable<double> stations)
        {
            int n = Math.Max(4, Own(rail));
            return Sweeps.Among(rail, rail.DivideByCount(rail.IsClosed ? n : n - 1, true), n, stations);
        }


        private static Plane Frame(NurbsCurve rail, double t, bool roadlike, Vector3d up)
        {
            if (roadlike && up.IsValid && !up.IsZero)
            {
                var tangent = rail.TangentAt(t);
                var x = Vector3d.CrossProduct(up, tangent);
                return new Plane(rail.PointAt(t), x, up);
            }
            rail.PerpendicularFrameAt(t, out Plane plane);
            return plane;
        }

        /// <summary>A SubD on a grid of rows of points, each row's ends joined when closedRows, the last row to the first when closed.</summary>
        private static SubD Grid(List<List<Point3d>> rows, bool closedRows, bool closed, SubDCreationOptions options)
        {
            if (closed && rows.Count > 2 && rows[0].Zip(rows[rows.Count - 1], (a, b) => a.DistanceTo(b)).All(d => d < 1e-9)) rows = rows.Take(rows.Count - 1).ToList();
            int cols = rows[0].Count;
            if (closedRows && cols > 2 && rows[0][0].DistanceTo(rows[0][cols - 1]) < 1e-9) { rows = rows.Select(r => r.Take(cols - 1).ToList()).ToList(); cols--; }
            var mesh = new Mesh();
            foreach (var row in rows) foreach (var p in row) mesh.Vertices.Add(p);
            for (int r = 0; r < (closed ? rows.Count : rows.Count - 1); r++)
                for (int i = 0; i < (closedRows ? cols : cols - 1); i++)
                {
                    int r2 = (r + 1) % rows.Count, i2 = (i + 1) % cols;
                    mesh.Faces.AddFace(r * cols + i, r * cols + i2, r2 * cols + i2, r2 * cols + i);
                }
            return SubD.CreateFromMesh(mesh, options);
        }

        extension(NurbsCurve)
        {
            /// <summary>
            /// A degree-3 curve with uniform knots, the kind a SubD edge can take: its control
            /// points at equal lengths along the curve, periodic when asked and the curve is closed.
            /// </summary>
            public static NurbsCurve CreateSubDFriendly(Curve curve, int pointCount, bool periodicClosedCurve)
            {
                if (curve == null || pointCount < 4) return null;
                bool periodic = periodicClosedCurve && curve.IsClosed;
                var ts = curve.DivideByCount(periodic ? pointCount : pointCount - 1, true);
                return NurbsCurve.Create(periodic, 3, ts.Select(curve.PointAt));
            }

            /// <summary>
            /// As above from points: they are the control points, or, interpolating, the curve's
            /// control points are solved so that it passes through them.
            /// </summary>
            public static NurbsCurve CreateSubDFriendly(System.Collections.Generic.IEnumerable<Point3d> points, bool interpolatePoints, bool periodicClosedCurve)
            {
                var pts = points.ToList();
                if (pts.Count < 2) return null;
                if (periodicClosedCurve && pts.Count > 3 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-12) pts.RemoveAt(pts.Count - 1);
                return interpolatePoints ? CurveStandIn.InterpolateUniform(pts, 3, periodicClosedCurve) : NurbsCurve.Create(periodicClosedCurve, 3, pts);
            }
        }

        /// <summary>Moves each control point by what its limit point misses, until they all meet.</summary>
        private static void InterpolateVertices(SubD subd)
        {
            var vertices = Enumerable.Range(0, int.MaxValue).Select(i => subd.Vertices.Find(i + 1)).TakeWhile(v => v != null).ToList();
            var targets = vertices.Select(v => v.ControlNetPoint).ToList();
            for (int k = 0; k < 50; k++)
            {
                double worst = 0;
                var limits = vertices.Select(v => v.SurfacePoint()).ToList();
                for (int i = 0; i < vertices.Count; i++)
                {
                    var miss = targets[i] - limits[i];
                    worst = Math.Max(worst, miss.Length);
                    vertices[i].SetControlNetPoint(vertices[i].ControlNetPoint + miss, true);
                }
                subd.ClearEvaluationCache();
                if (worst < 1e-9) break;
            }
        }
    }

    public static class SubDEdgeStandIn
    {
        extension(SubDEdge edge)
        {
            /// <summary>The edge as the line between its ends' limit points (the simplified form of its limit curve).</summary>
            public NurbsCurve ToNurbsCurve(bool clampEnds) => new LineCurve(edge.VertexFrom.SurfacePoint(), edge.VertexTo.SurfacePoint()).ToNurbsCurve();
        }
    }
}
