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
            /// How many face packs the SubD's faces make: quads joined edge to edge make one pack,
            /// each other face its own (the packs are counted, not stored on the faces: Rhino3dm's
            /// SubD holds no pack ids).
            /// </summary>
            public uint PackFaces()
            {
                var net = Mesh.CreateFromSubDControlNet(subd);
                if (net == null) return 0;
                var te = net.TopologyEdges;
                var root = Enumerable.Range(0, net.Faces.Count).ToArray();
                int Find(int f) => root[f] == f ? f : root[f] = Find(root[f]);
                for (int e = 0; e < te.Count; e++)
                {
                    var faces = te.GetConnectedFaces(e);
                    if (faces.Length == 2 && net.Faces[faces[0]].IsQuad && net.Faces[faces[1]].IsQuad) root[Find(faces[0])] = Find(faces[1]);
                }
                return (uint)Enumerable.Range(0, net.Faces.Count).Select(Find).Distinct().Count();
            }
        }

        extension(SubD subd)
        {
            /// <summary>
            /// A faceted brep of the SubD: its control net with each vertex moved to its limit
            /// point (the simplified form of Rhino's exact conversion).
            /// </summary>
            public Brep ToBrep(SubDToBrepOptions options)
            {
                var net = Mesh.CreateFromSubDControlNet(subd);
                if (net == null) return null;
                for (int i = 1; ; i++)
                {
                    var v = subd.Vertices.Find(i);
                    if (v == null) break;
                    var cp = v.ControlNetPoint;
                    for (int k = 0; k < net.Vertices.Count; k++) if (new Point3d(net.Vertices[k]).DistanceTo(cp) < 1e-9) net.Vertices.SetVertex(k, v.SurfacePoint());
                }
                return Brep.CreateFromMesh(net, false);
            }
        }

        extension(SubD)
        {
            /// <summary>
            /// A SubD whose control net runs through the curves' control points: the curves are
            /// rebuilt SubD-friendly with one point count, then joined row by row into quads.
            /// </summary>
            public static SubD CreateFromLoft(IEnumerable<NurbsCurve> curves, bool closed, bool addCorners, bool addCreases, int divisions)
            {
                var list = curves.Where(c => c != null).ToList();
                if (list.Count < 2) return null;
                int count = Math.Max(4, list.Max(c => c.Points.Count));
                var rows = list.Select(c => c.Points.Count == count ? c : NurbsCurve.CreateSubDFriendly(c, count, c.IsClosed)).Select(c => Enumerable.Range(0, c.Points.Count).Select(i => c.Points[i].Location).ToList()).ToList();
                bool periodic = list[0].IsPeriodic;
                int cols = rows[0].Count;
                var mesh = new Mesh();
                foreach (var row in rows) foreach (var p in row) mesh.Vertices.Add(p);
                int rowCount = closed ? rows.Count : rows.Count - 1;
                for (int r = 0; r < rowCount; r++)
                    for (int i = 0; i < (periodic ? cols : cols - 1); i++)
                    {
                        int r2 = (r + 1) % rows.Count, i2 = (i + 1) % cols;
                        mesh.Faces.AddFace(r * cols + i, r * cols + i2, r2 * cols + i2, r2 * cols + i);
                    }
                return SubD.CreateFromMesh(mesh, addCreases ? SubDCreationOptions.ConvexCornersAndInteriorCreases : SubDCreationOptions.Smooth);
            }
        }

        extension(SubD)
        {
            /// <summary>
            /// A SubD swept along a rail: the first shape's control points carried, in the rail's
            /// frame at its start, to the frame at each of the rail's SubD-friendly control points.
            /// </summary>
            public static SubD CreateFromSweep(NurbsCurve rail1, IEnumerable<NurbsCurve> shapes, bool closed, bool addCorners, bool roadlikeFrame, Vector3d roadlikeNormal)
            {
                var shape = shapes?.FirstOrDefault();
                if (rail1 == null || shape == null) return null;
                var rows = RailParameters(rail1).Select(t => Frame(rail1, t, roadlikeFrame, roadlikeNormal)).ToList();
                var first = rows[0];
                var section = Enumerable.Range(0, shape.Points.Count).Select(i => shape.Points[i].Location).ToList();
                return Grid(rows.Select(f => section.Select(p => { first.RemapToPlaneSpace(p, out Point3d local); return f.PointAt(local.X, local.Y, local.Z); }).ToList()).ToList(), shape.IsClosed, closed);
            }

            /// <summary>
            /// A SubD swept between two rails: the shape's control points carried so that its
            /// first and last points follow the rails, turning and scaling with the span between them.
            /// </summary>
            public static SubD CreateFromSweep(NurbsCurve rail1, NurbsCurve rail2, IEnumerable<NurbsCurve> shapes, bool closed, bool addCorners)
            {
                var shape = shapes?.FirstOrDefault();
                if (rail1 == null || rail2 == null || shape == null) return null;
                var section = Enumerable.Range(0, shape.Points.Count).Select(i => shape.Points[i].Location).ToList();
                var ts1 = RailParameters(rail1);
                Point3d a0 = rail1.PointAtStart, b0 = rail2.PointAtStart;
                var rows = ts1.Select((t, i) =>
                {
                    double share = ts1.Count == 1 ? 0 : (double)i / (ts1.Count - 1);
                    Point3d a = rail1.PointAt(t), b = rail2.PointAt(rail2.Domain.ParameterAt(share));
                    var xf = Transform.Translation(a - a0) * Transform.Identity;
                    var rot = Transform.Rotation(b0 - a0, b - a, a0);
                    double scale = (b - a).Length / Math.Max(1e-12, (b0 - a0).Length);
                    return section.Select(p => { var q = p; q.Transform(rot); q.Transform(Transform.Scale(a0, scale)); q.Transform(xf); return q; }).ToList();
                }).ToList();
                return Grid(rows, shape.IsClosed, closed);
            }
        }

        private static List<double> RailParameters(NurbsCurve rail)
        {
            int n = Math.Max(4, rail.Points.Count);
            return rail.DivideByCount(n - 1, true).ToList();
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
        private static SubD Grid(List<List<Point3d>> rows, bool closedRows, bool closed)
        {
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
            return SubD.CreateFromMesh(mesh, SubDCreationOptions.Smooth);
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

            /// <summary>As above through points; interpolating first when asked.</summary>
            public static NurbsCurve CreateSubDFriendly(System.Collections.Generic.IEnumerable<Point3d> points, bool interpolatePoints, bool periodicClosedCurve)
            {
                var pts = points.ToList();
                if (pts.Count < 2) return null;
                if (!interpolatePoints) return NurbsCurve.Create(periodicClosedCurve, 3, pts);
                var through = Curve.CreateInterpolatedCurve(pts, 3);
                return NurbsCurve.CreateSubDFriendly(through, Math.Max(4, pts.Count), periodicClosedCurve);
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
