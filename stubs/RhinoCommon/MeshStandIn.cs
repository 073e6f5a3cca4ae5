// Stand-in for RhinoCommon mesh members that Rhino3dm lacks: meshes from surfaces by sampling a
// grid of each face's surface (trims are not followed: the simplified form).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class MeshStandIn
    {
        private static MeshFace Reversed(MeshFace f) => f.IsQuad ? new MeshFace(f.A, f.D, f.C, f.B) : new MeshFace(f.A, f.C, f.B);
        /// <summary>The nearest point of a triangle: inside it, else on the nearest edge.</summary>
        /// <summary>The mesh point nearest the given one, over all its triangles, and its face.</summary>
        private static Point3d Nearest(Mesh mesh, Point3d testPoint, out int face)
        {
            var best = Point3d.Unset; face = -1;
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                var f = mesh.Faces[i];
                var tris = f.IsQuad ? new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } } : new[] { new[] { f.A, f.B, f.C } };
                foreach (var t in tris)
                {
                    var q = TriangleClosest(testPoint, mesh.Vertices[t[0]], mesh.Vertices[t[1]], mesh.Vertices[t[2]]);
                    if (!best.IsValid || q.DistanceTo(testPoint) < best.DistanceTo(testPoint)) { best = q; face = i; }
                }
            }
            return best;
        }

        private static Point3d TriangleClosest(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            var plane = new Plane(a, b, c);
            if (plane.IsValid)
            {
                var q = plane.ClosestPoint(p);
                if (Vector3d.CrossProduct(b - a, q - a) * plane.Normal >= 0 && Vector3d.CrossProduct(c - b, q - b) * plane.Normal >= 0 && Vector3d.CrossProduct(a - c, q - c) * plane.Normal >= 0) return q;
            }
            return new[] { new Line(a, b), new Line(b, c), new Line(c, a) }.Select(l => l.ClosestPoint(p, true)).OrderBy(q => q.DistanceTo(p)).First();
        }

        private static double Cross(Point2d a, Point2d b, Point2d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        private static bool Inside(Point2d p, Point2d a, Point2d b, Point2d c) => Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;

        /// <summary>
        /// Grid cells across a face in one direction: one for a planar face, else enough that the
        /// normal turns by at most the grid angle from cell to cell (unset, 20 degrees at density 0
        /// down to 5 at density 1, the density being the relative tolerance), no cell longer than
        /// the maximum edge length nor (down to a quarter turn a cell) shorter than the minimum.
        /// </summary>
        private static int GridCount(BrepFace face, int dir, MeshingParameters mp)
        {
            if (face.IsPlanar()) return Math.Max(1, mp.GridMinCount);
            double angle = mp.GridAngle > 0 ? mp.GridAngle : Math.PI / 9 / (1 + 3 * Math.Max(0, Math.Min(1, mp.RelativeTolerance))), turn = 0, length = 0;
            Interval d = face.Domain(dir), o = face.Domain(1 - dir);
            Func<double, Point3d> at = t => dir == 0 ? face.PointAt(t, o.Mid) : face.PointAt(o.Mid, t);
            Func<double, Vector3d> normal = t => dir == 0 ? face.NormalAt(t, o.Mid) : face.NormalAt(o.Mid, t);
            for (int i = 0; i < 32; i++)
            {
                double t0 = d.ParameterAt(i / 32.0), t1 = d.ParameterAt((i + 1) / 32.0);
                turn += Vector3d.VectorAngle(normal(t0), normal(t1));
                length += at(t0).DistanceTo(at(t1));
            }
            int n = (int)Math.Ceiling(turn / angle);
            if (mp.MaximumEdgeLength > 0) n = Math.Max(n, (int)Math.Ceiling(length / mp.MaximumEdgeLength));
            // Short cells stop the refinement, but not below a quarter turn a cell.
            if (mp.MinimumEdgeLength > 0) n = Math.Max((int)Math.Ceiling(turn / (Math.PI / 2)), Math.Min(n, (int)Math.Floor(length / mp.MinimumEdgeLength)));
            return Math.Max(Math.Max(1, mp.GridMinCount), Math.Min(n, mp.GridMaxCount > 0 ? mp.GridMaxCount : 256));
        }

        /// <summary>A new mesh of the given faces, with only the vertices they use.</summary>
        internal static Mesh Extract(Mesh mesh, List<int> faces)
        {
            var result = new Mesh(); var map = new Dictionary<int, int>();
            Func<int, int> v = i => { if (!map.TryGetValue(i, out int j)) { j = result.Vertices.Add(mesh.Vertices[i]); map[i] = j; } return j; };
            foreach (var i in faces)
            {
                var f = mesh.Faces[i];
                if (f.IsQuad) result.Faces.AddFace(v(f.A), v(f.B), v(f.C), v(f.D)); else result.Faces.AddFace(v(f.A), v(f.B), v(f.C));
            }
            result.RebuildNormals();
            return result;
        }

        /// <summary>
        /// Gives each corner of each face its vertex again: faces around a point that shared one
        /// vertex share one copy unless a split edge lies between them (nothing is merged).
        /// </summary>
        internal static void ResplitEdges(Mesh mesh, HashSet<int> splitEdges) => Resplit(mesh, splitEdges);

        private static void Resplit(Mesh mesh, HashSet<int> splitEdges)
        {
            var topo = mesh.TopologyEdges; var tv = mesh.TopologyVertices;
            var faces = Enumerable.Range(0, mesh.Faces.Count).Select(i => mesh.Faces[i]).ToList();
            var parent = new Dictionary<(int, int), (int, int)>();
            Func<(int, int), (int, int)> find = null;
            find = k => { if (!parent.TryGetValue(k, out var p)) return parent[k] = k; return p.Equals(k) ? k : (parent[k] = find(p)); };
            // The mesh vertex a face uses at a topology vertex.
            int At(int f, int t) { var x = faces[f]; return new[] { x.A, x.B, x.C, x.D }.First(v => tv.TopologyVertexIndex(v) == t); }
            for (int e = 0; e < topo.Count; e++)
            {
                var con = topo.GetConnectedFaces(e);
                if (con.Length != 2 || splitEdges.Contains(e)) continue;
                var ends = topo.GetTopologyVertices(e);
                foreach (int t in new[] { ends.I, ends.J }) if (At(con[0], t) == At(con[1], t)) parent[find((con[1], t))] = find((con[0], t));
            }
            var ids = new Dictionary<(int, int), int>();
            var points = new List<Point3d>();
            Func<int, int, int> corner = (f, v) =>
            {
                int t = tv.TopologyVertexIndex(v);
                var root = find((f, t));
                if (!ids.TryGetValue(root, out int id)) { id = points.Count; points.Add(new Point3d(tv[t])); ids[root] = id; }
                return id;
            };
            var rebuilt = faces.Select((f, i) => f.IsQuad ? new MeshFace(corner(i, f.A), corner(i, f.B), corner(i, f.C), corner(i, f.D)) : new MeshFace(corner(i, f.A), corner(i, f.B), corner(i, f.C))).ToList();
            Refill(mesh, points, rebuilt);
        }

        /// <summary>Puts the points and faces in place of the mesh's own.</summary>
        private static void Refill(Mesh mesh, IEnumerable<Point3d> points, IEnumerable<MeshFace> faces)
        {
            mesh.Faces.Clear(); mesh.Vertices.Clear(); mesh.Normals.Clear();
            foreach (var p in points) mesh.Vertices.Add(p);
            foreach (var f in faces) mesh.Faces.AddFace(f);
        }

        /// <summary>The index of the middle of two of the points, added to them the first time the pair is asked for.</summary>
        private static Func<int, int, int> Midpoints(List<Point3d> points)
        {
            var mids = new Dictionary<(int, int), int>();
            return (a, b) =>
            {
                var key = (Math.Min(a, b), Math.Max(a, b));
                if (!mids.TryGetValue(key, out int id)) { id = points.Count; points.Add(0.5 * (points[a] + points[b])); mids[key] = id; }
                return id;
            };
        }

        /// <summary>
        /// Triangles filling the loops (a point is inside by the parity of the loops round it, so
        /// the loops after the outer one are holes), in 2D: the loops' points, the given points and
        /// (for a spacing above 0) an even triangular lattice of the spacing kept half a spacing from
        /// the loops, joined by their Delaunay triangles, counter-clockwise; only those inside unless
        /// all are kept.
        /// </summary>
        internal static (List<Point2d> points, List<int[]> triangles) Fill(List<List<Point2d>> loops, IEnumerable<Point2d> extra, double spacing, bool insideOnly)
        {
            var segments = loops.SelectMany(l => l.Select((p, k) => (a: p, b: l[(k + 1) % l.Count]))).ToList();
            bool Inside(Point2d p) => segments.Count(s => (s.a.Y > p.Y) != (s.b.Y > p.Y) && p.X < s.a.X + (p.Y - s.a.Y) * (s.b.X - s.a.X) / (s.b.Y - s.a.Y)) % 2 == 1;
            double Clearance(Point2d p) => segments.Min(s =>
            {
                var d = s.b - s.a; double t = d.Length < 1e-12 ? 0 : Math.Max(0, Math.Min(1, ((p - s.a).X * d.X + (p - s.a).Y * d.Y) / (d.X * d.X + d.Y * d.Y)));
                return p.DistanceTo(s.a + d * t);
            });
            var points = loops.SelectMany(l => l).Concat(extra).ToList();
            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y), row = spacing * Math.Sqrt(3) / 2;
            int given = points.Count;
            for (int k = 0; spacing > 0 && minY + k * row <= maxY; k++)
                for (double x = minX + (k % 2) * spacing / 2; x <= maxX; x += spacing)
                {
                    var p = new Point2d(x, minY + k * row);
                    if (Inside(p) && Clearance(p) > spacing / 2 && points.Take(given).All(q => q.DistanceTo(p) > spacing / 2)) points.Add(p);
                }
            var triangles = Delaunay(points).Where(t => !insideOnly || Inside(new Point2d((points[t[0]].X + points[t[1]].X + points[t[2]].X) / 3, (points[t[0]].Y + points[t[1]].Y + points[t[2]].Y) / 3))).ToList();
            return (points, triangles);
        }

        /// <summary>
        /// The Delaunay triangles of the points, counter-clockwise, one point added at a time (points on
        /// a circumcircle, to rounding, leave its triangle).
        /// </summary>
        private static List<int[]> Delaunay(List<Point2d> pts)
        {
            int n = pts.Count;
            double cx = pts.Average(p => p.X), cy = pts.Average(p => p.Y), r = 10 * (pts.Max(p => Math.Max(Math.Abs(p.X - cx), Math.Abs(p.Y - cy))) + 1);
            double eps = 1e-10 * Math.Pow(r / 10, 4);
            var all = pts.Concat(new[] { new Point2d(cx - 2 * r, cy - r), new Point2d(cx + 2 * r, cy - r), new Point2d(cx, cy + 2 * r) }).ToList();
            bool InCircle(int[] t, Point2d p)
            {
                Point2d a = all[t[0]], b = all[t[1]], c = all[t[2]];
                double ax = a.X - p.X, ay = a.Y - p.Y, bx = b.X - p.X, by = b.Y - p.Y, qx = c.X - p.X, qy = c.Y - p.Y;
                return (ax * ax + ay * ay) * (bx * qy - qx * by) - (bx * bx + by * by) * (ax * qy - qx * ay) + (qx * qx + qy * qy) * (ax * by - bx * ay) > eps;
            }
            var tris = new List<int[]> { new[] { n, n + 1, n + 2 } };
            for (int i = 0; i < n; i++)
            {
                var bad = tris.Where(t => InCircle(t, all[i])).ToList();
                var edges = bad.SelectMany(t => new[] { (t[0], t[1]), (t[1], t[2]), (t[2], t[0]) }).ToList();
                var rim = edges.Where(e => !edges.Contains((e.Item2, e.Item1))).ToList();
                tris.RemoveAll(bad.Contains);
                tris.AddRange(rim.Select(e => new[] { e.Item1, e.Item2, i }));
            }
            return tris.Where(t => t.All(k => k < n)).ToList();
        }

        extension(Mesh mesh)
        {
            public Point3d ClosestPoint(Point3d testPoint) => Nearest(mesh, testPoint, out _);

            /// <summary>The nearest point as Rhino3dm's MeshPoint with its face; null past maximumDistance (when above 0).</summary>
            public MeshPoint ClosestMeshPoint(Point3d testPoint, double maximumDistance)
            {
                var p = Nearest(mesh, testPoint, out int face);
                if (!p.IsValid || (maximumDistance > 0 && p.DistanceTo(testPoint) > maximumDistance)) return null;
                const System.Reflection.BindingFlags F = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
                var data = Activator.CreateInstance(typeof(MeshPoint).Assembly.GetType("Rhino.Runtime.InteropWrappers.MeshPointDataStruct"));
                foreach (var (name, value) in new (string, object)[] { ("m_Px", p.X), ("m_Py", p.Y), ("m_Pz", p.Z), ("m_face_index", face), ("m_edge_index", -1), ("m_ci_index", face) })
                    data.GetType().GetField(name, F).SetValue(data, value);
                return (MeshPoint)typeof(MeshPoint).GetConstructors(F)[0].Invoke(new[] { mesh, data });
            }

            /// <summary>Face and vertex normals computed anew from the faces.</summary>
            public bool RebuildNormals()
            {
                mesh.Normals.Clear();
                mesh.FaceNormals.ComputeFaceNormals();
                return mesh.Normals.ComputeNormals();
            }

            /// <summary>
            /// Turns faces so that neighbours agree (a shared edge runs opposite ways in the two),
            /// spreading from the first face of each piece; returns how many were turned. As in
            /// Rhino, the face normals follow and the vertex normals are left as they were.
            /// </summary>
            public int UnifyNormals()
            {
                var faces = mesh.Faces; var topo = mesh.TopologyEdges;
                // Read before any face turns: each face's corners as topology vertices, in order.
                var corners = Enumerable.Range(0, faces.Count).Select(f => mesh.TopologyVertices.IndicesFromFace(f)).ToArray();
                var edges = Enumerable.Range(0, faces.Count).Select(f => topo.GetEdgesForFace(f)).ToArray();
                var ends = Enumerable.Range(0, topo.Count).Select(e => topo.GetTopologyVertices(e)).ToArray();
                var neighbours = Enumerable.Range(0, topo.Count).Select(e => topo.GetConnectedFaces(e)).ToArray();
                bool Forward(int f, int e)
                {
                    var v = corners[f];
                    return Enumerable.Range(0, v.Length).Any(i => v[i] == ends[e].I && v[(i + 1) % v.Length] == ends[e].J);
                }
                var seen = new bool[faces.Count]; var turn = new bool[faces.Count];
                for (int start = 0; start < faces.Count; start++)
                {
                    if (seen[start]) continue;
                    seen[start] = true;
                    var queue = new Queue<int>(); queue.Enqueue(start);
                    while (queue.Count > 0)
                    {
                        int f = queue.Dequeue();
                        foreach (int e in edges[f])
                        {
                            var con = neighbours[e];
                            if (con.Length != 2) continue;
                            int g = con[0] == f ? con[1] : con[0];
                            if (seen[g]) continue;
                            seen[g] = true;
                            turn[g] = (Forward(f, e) != turn[f]) == Forward(g, e);
                            queue.Enqueue(g);
                        }
                    }
                }
                for (int f = 0; f < faces.Count; f++) if (turn[f]) faces.SetFace(f, Reversed(faces[f]));
                int flipped = turn.Count(t => t);
                if (flipped > 0) mesh.FaceNormals.ComputeFaceNormals();
                return flipped;
            }

            /// <summary>Splits the vertices along every edge whose faces meet at more than the angle.</summary>
            public bool Unweld(double angleToleranceRadians, bool modifyNormals)
            {
                var topo = mesh.TopologyEdges;
                mesh.FaceNormals.ComputeFaceNormals();
                var sharp = new HashSet<int>();
                for (int e = 0; e < topo.Count; e++)
                {
                    var con = topo.GetConnectedFaces(e);
                    if (con.Length == 2 && Vector3d.VectorAngle(mesh.FaceNormals[con[0]], mesh.FaceNormals[con[1]]) > angleToleranceRadians) sharp.Add(e);
                }
                Resplit(mesh, sharp);
                if (modifyNormals) mesh.RebuildNormals();
                return true;
            }

            /// <summary>Joins coincident vertices, then splits again where faces meet at more than the angle.</summary>
            public void Weld(double angleToleranceRadians)
            {
                mesh.Vertices.CombineIdentical(true, true);
                mesh.Unweld(angleToleranceRadians, true);
            }

            /// <summary>The pieces that share no vertex index.</summary>
            public Mesh[] ExplodeAtUnweldedEdges()
            {
                var parent = Enumerable.Range(0, mesh.Vertices.Count).ToArray();
                Func<int, int> find = null; find = i => parent[i] == i ? i : (parent[i] = find(parent[i]));
                foreach (var f in mesh.Faces) { parent[find(f.B)] = find(f.A); parent[find(f.C)] = find(f.A); parent[find(f.D)] = find(f.A); }
                return Enumerable.Range(0, mesh.Faces.Count).GroupBy(i => find(mesh.Faces[i].A))
                    .Select(g => Extract(mesh, g.ToList())).ToArray();
            }

            /// <summary>The naked edges chained into polylines.</summary>
            public Polyline[] GetNakedEdges()
            {
                var topo = mesh.TopologyEdges;
                var segments = Enumerable.Range(0, topo.Count).Where(e => topo.GetConnectedFaces(e).Length == 1).Select(topo.EdgeLine).ToList();
                if (segments.Count == 0) return null;
                var curves = Curve.JoinCurves(segments.Select(l => new LineCurve(l)).ToList(), 1e-9);
                return curves.Select(c => { c.TryGetPolyline(out Polyline pl); return pl; }).Where(pl => pl != null).ToArray();
            }

            /// <summary>Each mesh cut where it passes through the cutters, as Split with meshes cuts it.</summary>
            public static Mesh[] CreateBooleanSplit(IEnumerable<Mesh> meshesToSplit, IEnumerable<Mesh> meshSplitters)
            {
                var cutters = meshSplitters.Where(m => m != null).ToList();
                return meshesToSplit.Where(m => m != null).SelectMany(m => m.Split(cutters)).ToArray();
            }

            /// <summary>A closed polyline filled with triangles, ear by ear, in its best-fit plane.</summary>
            public static Mesh CreateFromClosedPolyline(Polyline polyline)
            {
                if (polyline == null || !polyline.IsClosed || polyline.Count < 4) return null;
                var pts = polyline.Take(polyline.Count - 1).ToList();
                var normal = new Vector3d();
                for (int i = 0; i < pts.Count; i++) { var a = pts[i]; var b = pts[(i + 1) % pts.Count]; normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y)); }
                var plane = new Plane(new Point3d(pts.Aggregate(new Vector3d(), (acc, p) => acc + new Vector3d(p)) / pts.Count), normal);
                var uv = pts.Select(p => { plane.ClosestParameter(p, out double u, out double v); return new Point2d(u, v); }).ToList();
                double area = 0;
                for (int i = 0; i < uv.Count; i++) { var a = uv[i]; var b = uv[(i + 1) % uv.Count]; area += a.X * b.Y - b.X * a.Y; }
                var result = new Mesh();
                foreach (var p in pts) result.Vertices.Add(p);
                var idx = Enumerable.Range(0, pts.Count).ToList();
                if (area < 0) idx.Reverse();
                while (idx.Count > 3)
                {
                    bool cut = false;
                    for (int i = 0; i < idx.Count && !cut; i++)
                    {
                        int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count];
                        if (Cross(uv[a], uv[b], uv[c]) <= 0) continue;
                        if (idx.Any(k => k != a && k != b && k != c && Inside(uv[k], uv[a], uv[b], uv[c]))) continue;
                        result.Faces.AddFace(a, b, c); idx.RemoveAt(i); cut = true;
                    }
                    if (!cut) break;
                }
                if (idx.Count == 3) result.Faces.AddFace(idx[0], idx[1], idx[2]);
                result.RebuildNormals();
                return result;
            }

            /// <summary>
            /// The faces a network of lines bounds: line ends within the tolerance are one vertex; round
            /// each vertex the lines are ordered in the plane of its neighbours, each face is walked
            /// turning the same way at every vertex, and faces of up to maxFaceValence sides are kept
            /// (triangles and quads as they are, larger ones filled), the outer boundary walked the other way left out.
            /// </summary>
            public static Mesh CreateFromLines(Curve[] lines, int maxFaceValence, double tolerance)
            {
                var nodes = new List<Point3d>();
                int Node(Point3d p)
                {
                    int i = nodes.FindIndex(q => q.DistanceTo(p) <= tolerance);
                    if (i < 0) { nodes.Add(p); i = nodes.Count - 1; }
                    return i;
                }
                var links = new List<HashSet<int>>();
                foreach (var c in lines.Where(c => c != null))
                {
                    int a = Node(c.PointAtStart), b = Node(c.PointAtEnd);
                    while (links.Count < nodes.Count) links.Add(new HashSet<int>());
                    if (a != b) { links[a].Add(b); links[b].Add(a); }
                }
                if (nodes.Count < 3) return null;
                Plane.FitPlaneToPoints(nodes, out Plane all);
                var normals = nodes.Select((p, i) =>
                {
                    var n = Vector3d.Zero; var around = links[i].Select(j => nodes[j] - p).ToList();
                    for (int k = 0; k < around.Count; k++) for (int m = k + 1; m < around.Count; m++) { var x = Vector3d.CrossProduct(around[k], around[m]); n += x * all.ZAxis < 0 ? -x : x; }
                    return n.IsTiny() ? all.ZAxis : n / n.Length;
                }).ToArray();
                var order = nodes.Select((p, i) =>
                {
                    var frame = new Plane(p, normals[i]);
                    return links[i].OrderBy(j => { frame.ClosestParameter(nodes[j], out double u, out double v); return Math.Atan2(v, u); }).ToList();
                }).ToArray();
                var used = new HashSet<(int, int)>();
                var result = new Mesh();
                foreach (var p in nodes) result.Vertices.Add(p);
                for (int s = 0; s < nodes.Count; s++)
                    foreach (int t in links[s])
                    {
                        if (used.Contains((s, t))) continue;
                        var face = new List<int> { s };
                        int u = s, v = t;
                        while (used.Add((u, v)) && v != s && face.Count <= maxFaceValence)
                        {
                            face.Add(v);
                            var round = order[v]; int w = round[(round.IndexOf(u) + round.Count - 1) % round.Count];
                            u = v; v = w;
                        }
                        if (v != s || face.Count < 3 || face.Count > maxFaceValence || face.Distinct().Count() != face.Count) continue;
                        var area = Vector3d.Zero; var normal = Vector3d.Zero;
                        for (int k = 0; k < face.Count; k++) { area += Vector3d.CrossProduct((Vector3d)nodes[face[k]], (Vector3d)nodes[face[(k + 1) % face.Count]]); normal += normals[face[k]]; }
                        if (area * normal <= 0) continue;
                        if (face.Count == 3) result.Faces.AddFace(face[0], face[1], face[2]);
                        else if (face.Count == 4) result.Faces.AddFace(face[0], face[1], face[2], face[3]);
                        else
                        {
                            var fill = Mesh.CreateFromClosedPolyline(new Polyline(face.Concat(new[] { face[0] }).Select(k => nodes[k])));
                            if (fill == null) continue;
                            foreach (var f in fill.Faces) result.Faces.AddFace(face[f.A], face[f.B], face[f.C]);
                        }
                    }
                if (result.Faces.Count == 0) return null;
                result.RebuildNormals();
                return result;
            }

            /// <summary>
            /// One mesh per face: a grid of quads over the face's surface, points where it closes on
            /// itself (a seam, a pole) made one, so a closed surface meshes closed: a quad that loses
            /// a corner to a pole becomes a triangle.
            /// </summary>
            public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
            {
                var result = new List<Mesh>();
                foreach (var face in brep.Faces)
                {
                    var mp = meshingParameters ?? MeshingParameters.Default;
                    int nu = GridCount(face, 0, mp), nv = GridCount(face, 1, mp);
                    var m = new Mesh();
                    Interval u = face.Domain(0), v = face.Domain(1);
                    var rim = new List<Point3d>();
                    double weld = 1e-9 * Math.Max(1, face.GetBoundingBox(false).Diagonal.Length);
                    for (int i = 0; i <= nu; i++)
                        for (int j = 0; j <= nv; j++)
                        {
                            var p = face.PointAt(u.ParameterAt((double)i / nu), v.ParameterAt((double)j / nv));
                            if (i == 0 || i == nu || j == 0 || j == nv)
                            {
                                var same = rim.FindIndex(q => q.DistanceTo(p) <= weld);
                                if (same >= 0) p = rim[same]; else rim.Add(p);
                            }
                            m.Vertices.Add(p);
                        }
                    for (int i = 0; i < nu; i++)
                        for (int j = 0; j < nv; j++)
                        {
                            int a = i * (nv + 1) + j;
                            if (face.OrientationIsReversed) m.Faces.AddFace(a, a + 1, a + nv + 2, a + nv + 1);
                            else m.Faces.AddFace(a, a + nv + 1, a + nv + 2, a + 1);
                        }
                    m.Vertices.CombineIdentical(true, true);
                    var corners = m.Faces.Select(f => (f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }).Distinct().ToArray()).Where(c => c.Length >= 3).ToList();
                    m.Faces.Clear();
                    foreach (var c in corners) if (c.Length == 4) m.Faces.AddFace(c[0], c[1], c[2], c[3]); else m.Faces.AddFace(c[0], c[1], c[2]);
                    m.Compact();
                    m.Normals.ComputeNormals();
                    result.Add(m);
                }
                return result.ToArray();
            }
        }
    
        /// <summary>
        /// The mesh cut where the field changes sign: each triangle that straddles it split along the
        /// line between the points where the field turns over on its edges; the parts with the field
        /// above and below zero, each that has faces.
        /// </summary>
        private static Mesh[] CutByField(Mesh mesh, Func<Point3d, double> field)
        {
            var sides = new[] { new Mesh(), new Mesh() };
            void Add(int side, params Point3d[] pts)
            {
                var m = sides[side]; int start = m.Vertices.Count;
                foreach (var p in pts) m.Vertices.Add(p);
                for (int k = 1; k + 1 < pts.Length; k++) m.Faces.AddFace(start, start + k, start + k + 1);
            }
            foreach (var f in mesh.Faces)
            {
                var tris = f.IsQuad ? new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } } : new[] { new[] { f.A, f.B, f.C } };
                foreach (var t in tris)
                {
                    var p = t.Select(i => (Point3d)mesh.Vertices[i]).ToArray();
                    var v = p.Select(field).ToArray();
                    if (v.All(x => x >= 0)) { Add(0, p); continue; }
                    if (v.All(x => x <= 0)) { Add(1, p); continue; }
                    var pos = new List<Point3d>(); var neg = new List<Point3d>();
                    for (int k = 0; k < 3; k++)
                    {
                        int n = (k + 1) % 3;
                        (v[k] >= 0 ? pos : neg).Add(p[k]);
                        if ((v[k] >= 0) != (v[n] >= 0))
                        {
                            // The crossing is found by halving the edge, so a field that is not straight along it is still met.
                            double lo = 0, hi = 1;
                            for (int it = 0; it < 40; it++) { double mid = 0.5 * (lo + hi); if ((field(p[k] + (p[n] - p[k]) * mid) >= 0) == (v[k] >= 0)) lo = mid; else hi = mid; }
                            var z = p[k] + (p[n] - p[k]) * (0.5 * (lo + hi));
                            pos.Add(z); neg.Add(z);
                        }
                    }
                    Add(0, pos.ToArray()); Add(1, neg.ToArray());
                }
            }
            foreach (var m in sides) { m.Vertices.CombineIdentical(true, true); m.Normals.ComputeNormals(); }
            return sides.Where(m => m.Faces.Count > 0).ToArray();
        }

        extension(Mesh mesh)
        {
            /// <summary>
            /// Smooths the mesh the given number of times: each vertex moves by the factor towards the
            /// mean of the vertices it shares an edge with, along the chosen axes of the world or the
            /// given plane; naked vertices stay when boundaries are fixed.
            /// </summary>
            public bool Smooth(double smoothFactor, int numSteps, bool bXSmooth, bool bYSmooth, bool bZSmooth, bool bFixBoundaries, SmoothingCoordinateSystem coordinateSystem, Plane plane)
            {
                var tv = mesh.TopologyVertices; var topo = mesh.TopologyEdges;
                var frame = coordinateSystem == SmoothingCoordinateSystem.World ? Plane.WorldXY : plane;
                var neighbours = Enumerable.Range(0, tv.Count).Select(_ => new List<int>()).ToArray();
                var naked = new bool[tv.Count];
                for (int e = 0; e < topo.Count; e++)
                {
                    var ends = topo.GetTopologyVertices(e);
                    neighbours[ends.I].Add(ends.J); neighbours[ends.J].Add(ends.I);
                    if (topo.GetConnectedFaces(e).Length < 2) naked[ends.I] = naked[ends.J] = true;
                }
                for (int step = 0; step < Math.Max(1, numSteps); step++)
                {
                    var pts = Enumerable.Range(0, tv.Count).Select(t => new Point3d(tv[t])).ToArray();
                    for (int t = 0; t < pts.Length; t++)
                    {
                        if ((bFixBoundaries && naked[t]) || neighbours[t].Count == 0) continue;
                        var mean = new Point3d(neighbours[t].Aggregate(Vector3d.Zero, (a, n) => a + (Vector3d)pts[n]) / neighbours[t].Count);
                        var move = smoothFactor * (mean - pts[t]);
                        var p = pts[t] + (bXSmooth ? (move * frame.XAxis) * frame.XAxis : Vector3d.Zero) + (bYSmooth ? (move * frame.YAxis) * frame.YAxis : Vector3d.Zero) + (bZSmooth ? (move * frame.ZAxis) * frame.ZAxis : Vector3d.Zero);
                        foreach (int v in tv.MeshVertexIndices(t)) mesh.Vertices.SetVertex(v, p);
                    }
                }
                mesh.Normals.ComputeNormals();
                return true;
            }

            /// <summary>
            /// Triangulates the mesh, then collapses its shortest edge until no more than the desired
            /// number of triangles is left: the two ends meet at the middle, or at a naked end, which
            /// stays put; an inner edge between two naked vertices is kept (the simplified form: the
            /// accuracy and the other options are not used).
            /// </summary>
            public bool Reduce(int desiredPolygonCount, bool allowDistortion, int accuracy, bool normalizeSize)
            {
                mesh.Faces.ConvertQuadsToTriangles();
                var tv = mesh.TopologyVertices;
                var pts = Enumerable.Range(0, tv.Count).Select(t => new Point3d(tv[t])).ToList();
                var tris = mesh.Faces.Select(f => new[] { tv.TopologyVertexIndex(f.A), tv.TopologyVertexIndex(f.B), tv.TopologyVertexIndex(f.C) }).Where(t => t.Distinct().Count() == 3).ToList();
                int before = tris.Count;
                while (tris.Count > Math.Max(desiredPolygonCount, 1))
                {
                    var uses = new Dictionary<(int, int), int>();
                    foreach (var t in tris) for (int k = 0; k < 3; k++) { var e = (Math.Min(t[k], t[(k + 1) % 3]), Math.Max(t[k], t[(k + 1) % 3])); uses[e] = uses.TryGetValue(e, out int u) ? u + 1 : 1; }
                    var naked = new HashSet<int>(uses.Where(e => e.Value == 1).SelectMany(e => new[] { e.Key.Item1, e.Key.Item2 }));
                    var candidates = uses.Keys.Where(e => uses[e] == 1 || !(naked.Contains(e.Item1) && naked.Contains(e.Item2)));
                    if (!candidates.Any()) break;
                    var (a, b) = candidates.OrderBy(e => pts[e.Item1].DistanceTo(pts[e.Item2])).First();
                    pts[a] = naked.Contains(a) && !naked.Contains(b) ? pts[a] : naked.Contains(b) && !naked.Contains(a) ? pts[b] : 0.5 * (pts[a] + pts[b]);
                    foreach (var t in tris) for (int k = 0; k < 3; k++) if (t[k] == b) t[k] = a;
                    tris.RemoveAll(t => t.Distinct().Count() < 3);
                }
                Refill(mesh, pts, tris.Select(t => new MeshFace(t[0], t[1], t[2])));
                mesh.Compact();
                mesh.Normals.ComputeNormals();
                return tris.Count < before;
            }

            /// <summary>
            /// The outline of the mesh seen along the plane's normal, on the plane: the rim of the
            /// faces turned towards it (or, with none, of all faces) projected and joined (the
            /// simplified form: a fold hidden behind nearer faces still shows).
            /// </summary>
            public Polyline[] GetOutlines(Plane plane)
            {
                var tv = mesh.TopologyVertices; var te = mesh.TopologyEdges;
                mesh.FaceNormals.ComputeFaceNormals();
                var facing = Enumerable.Range(0, mesh.Faces.Count).Where(f => (Vector3d)mesh.FaceNormals[f] * plane.ZAxis > 1e-9).ToList();
                var set = new HashSet<int>(facing.Count > 0 ? facing : Enumerable.Range(0, mesh.Faces.Count));
                var rim = Enumerable.Range(0, te.Count).Where(e => te.GetConnectedFaces(e).Count(set.Contains) == 1).Select(e =>
                {
                    var ends = te.GetTopologyVertices(e);
                    return (Curve)new LineCurve(plane.ClosestPoint(tv[ends.I]), plane.ClosestPoint(tv[ends.J]));
                }).ToList();
                return Curve.JoinCurves(rim, 1e-9).Select(c => { c.TryGetPolyline(out Polyline pl); return pl; }).Where(pl => pl != null).ToArray();
            }

            /// <summary>The outline seen in the viewport, on the plane through its target facing the camera.</summary>
            public Polyline[] GetOutlines(Rhino.Display.RhinoViewport viewport) => mesh.GetOutlines(new Plane(viewport.CameraTarget, -viewport.CameraDirection));

            /// <summary>
            /// An all-quad mesh of the same shape: each triangle split into three quads at its centre
            /// and edge midpoints, then every quad split in four while that brings the count nearer
            /// the target (no smoothing or re-laying of the quads: the simplified form).
            /// </summary>
            public Mesh QuadRemesh(QuadRemeshParameters parameters)
            {
                var points = mesh.Vertices.Select(v => (Point3d)v).ToList();
                var Mid = Midpoints(points);
                var quads = new List<MeshFace>();
                foreach (var f in mesh.Faces)
                {
                    if (f.IsQuad) { quads.Add(f); continue; }
                    int c = points.Count; points.Add((points[f.A] + points[f.B] + points[f.C]) / 3);
                    int ab = Mid(f.A, f.B), bc = Mid(f.B, f.C), ca = Mid(f.C, f.A);
                    quads.AddRange(new[] { new MeshFace(f.A, ab, c, ca), new MeshFace(f.B, bc, c, ab), new MeshFace(f.C, ca, c, bc) });
                }
                var result = new Mesh();
                Refill(result, points, quads);
                int target = parameters?.TargetQuadCount ?? 0;
                while (target > 0 && Math.Abs(result.Faces.Count * 4 - target) < Math.Abs(result.Faces.Count - target)) result.Subdivide();
                result.Normals.ComputeNormals();
                return result;
            }

            /// <summary>The mesh cut by the plane into the parts on either side.</summary>
            public Mesh[] Split(Plane plane) => CutByField(mesh, p => plane.DistanceTo(p));

            /// <summary>
            /// The mesh cut where it passes through each cutter, the side of a cutter told by the
            /// normal at its nearest point (cut lines run straight across each triangle: the simplified form).
            /// </summary>
            public Mesh[] Split(IEnumerable<Mesh> meshes)
            {
                var parts = new List<Mesh> { mesh };
                foreach (var cutter in meshes.Where(m => m != null))
                {
                    cutter.FaceNormals.ComputeFaceNormals();
                    parts = parts.SelectMany(m => CutByField(m, p =>
                    {
                        var hit = cutter.ClosestMeshPoint(p, 0);
                        return hit == null ? 1 : (p - hit.Point) * (Vector3d)cutter.FaceNormals[hit.FaceIndex];
                    })).ToList();
                }
                return parts.ToArray();
            }

            /// <summary>
            /// The mesh cut along polylines lying on it: inside and outside a closed one, either side of
            /// an open one, both told in the polyline's own plane (cut lines run straight across
            /// each triangle: the simplified form).
            /// </summary>
            public Mesh[] SplitWithProjectedPolylines(IEnumerable<PolylineCurve> curves, double tolerance)
            {
                // Triangles are split in four until they are small beside the curves, so a cut can follow them.
                var list = curves.Where(c => c != null).ToList();
                var fine = mesh.DuplicateMesh();
                double size = list.Count == 0 ? 0 : list.Min(c => c.GetBoundingBox(true).Diagonal.Length) / 8;
                for (int k = 0; k < 6 && size > 0 && fine.TopologyEdges.Count > 0 && Enumerable.Range(0, fine.TopologyEdges.Count).Max(e => fine.TopologyEdges.EdgeLine(e).Length) > size; k++) fine.Subdivide();
                var parts = new List<Mesh> { fine };
                foreach (var curve in list)
                {
                    var pl = curve.ToPolyline();
                    if (!curve.TryGetPlane(out Plane plane, Math.Max(tolerance, 1e-6))) plane = new Plane(pl[0], Vector3d.CrossProduct(pl[pl.Count - 1] - pl[0], Vector3d.ZAxis).IsTiny() ? Vector3d.XAxis : Vector3d.CrossProduct(pl[pl.Count - 1] - pl[0], Vector3d.ZAxis));
                    var uv = pl.Select(q => { plane.ClosestParameter(q, out double a, out double b); return (a, b); }).ToArray();
                    var known = new Dictionary<Point3d, double>();
                    double Field(Point3d p)
                    {
                        if (known.TryGetValue(p, out double f)) return f;
                        var q = plane.ClosestPoint(p);
                        double t = pl.ClosestParameter(q), d = pl.PointAt(t).DistanceTo(q);
                        if (curve.IsClosed)
                        {
                            plane.ClosestParameter(q, out double x, out double y);
                            bool inside = false;
                            for (int i = 0, j = uv.Length - 1; i < uv.Length; j = i++)
                                if ((uv[i].b > y) != (uv[j].b > y) && x < (uv[j].a - uv[i].a) * (y - uv[i].b) / (uv[j].b - uv[i].b) + uv[i].a) inside = !inside;
                            return known[p] = inside ? d : -d;
                        }
                        int seg = (int)Math.Min(Math.Floor(t), pl.SegmentCount - 1);
                        return known[p] = Vector3d.CrossProduct(pl[seg + 1] - pl[seg], q - pl[seg]) * plane.ZAxis > 0 ? d : -d;
                    }
                    parts = parts.SelectMany(m => CutByField(m, Field)).ToList();
                }
                return parts.ToArray();
            }

            /// <summary>Splits each face into four: at the edge midpoints, and at the centre of a quad.</summary>
            public void Subdivide()
            {
                var faces = Enumerable.Range(0, mesh.Faces.Count).Select(i => mesh.Faces[i]).ToList();
                var points = Enumerable.Range(0, mesh.Vertices.Count).Select(i => (Point3d)mesh.Vertices[i]).ToList();
                var Mid = Midpoints(points);
                var rebuilt = new List<MeshFace>();
                foreach (var f in faces)
                {
                    if (f.IsQuad)
                    {
                        int c = points.Count; points.Add(0.25 * (points[f.A] + points[f.B] + points[f.C] + points[f.D]));
                        int ab = Mid(f.A, f.B), bc = Mid(f.B, f.C), cd = Mid(f.C, f.D), da = Mid(f.D, f.A);
                        rebuilt.AddRange(new[] { new MeshFace(f.A, ab, c, da), new MeshFace(ab, f.B, bc, c), new MeshFace(c, bc, f.C, cd), new MeshFace(da, c, cd, f.D) });
                    }
                    else
                    {
                        int ab = Mid(f.A, f.B), bc = Mid(f.B, f.C), ca = Mid(f.C, f.A);
                        rebuilt.AddRange(new[] { new MeshFace(f.A, ab, ca), new MeshFace(ab, f.B, bc), new MeshFace(ca, bc, f.C), new MeshFace(ab, bc, ca) });
                    }
                }
                Refill(mesh, points, rebuilt);
                mesh.Normals.ComputeNormals();
            }
        }
    }
}
