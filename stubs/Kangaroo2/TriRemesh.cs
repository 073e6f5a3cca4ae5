// Stand-in for the Kangaroo2 plug-in's TriRemesh component, which the plug-in runs by name: a
// planar face meshed in triangles of about the target length. Its loops are divided into pieces no
// longer than the length, an even triangular lattice fills the inside, the points are joined by
// their Delaunay triangles (those inside the face kept), and each iteration moves every inner
// vertex to the mean of its neighbours. Faces that are not planar are not remeshed (the simplified
// form: the plug-in's own remeshing is not rebuilt).
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Kangaroo2Component
{
    public class TriRemesh : GH_Component
    {
        public TriRemesh() : base("TriRemesh", "TriRemesh", "Triangle remeshing", "Kangaroo2", "Mesh") { }
        public override Guid ComponentGuid => new Guid("5c1e9a3d-7b2f-4d68-a0e4-2f8b6c1d9e37");

        protected override void RegisterInputParams(GH_InputParamManager p)
        {
            p.AddGeometryParameter("Geometry", "G", "Face to mesh", GH_ParamAccess.item);
            p.AddMeshParameter("Mesh", "M", "Start mesh", GH_ParamAccess.item);
            p.AddBooleanParameter("Sharp", "S", "Keep sharp edges", GH_ParamAccess.item, true);
            p.AddGenericParameter("Fixed", "F", "Fixed points or curves", GH_ParamAccess.list);
            p.AddNumberParameter("Length", "L", "Target edge length", GH_ParamAccess.item, 1);
            p.AddIntegerParameter("Iterations", "I", "Iterations", GH_ParamAccess.item, 10);
            for (int i = 1; i < 4; i++) p[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager p)
        {
            p.AddMeshParameter("Mesh", "M", "Remeshed", GH_ParamAccess.item);
            p.AddPointParameter("Vertices", "V", "Its vertices", GH_ParamAccess.list);
            p.AddLineParameter("Boundary", "B", "Its naked edges", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GeometryBase geometry = null; double length = 1; int iterations = 10;
            if (!DA.GetData(0, ref geometry)) return;
            DA.GetData(4, ref length); DA.GetData(5, ref iterations);
            var brep = Brep.TryConvertBrep(geometry);
            if (brep == null || brep.Faces.Count == 0 || !brep.Faces[0].TryGetPlane(out Plane plane, 1e-6) || length <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Only a planar face is remeshed, with a length above zero.");
                return;
            }
            Point2d Flat(Point3d p) { plane.ClosestParameter(p, out double x, out double y); return new Point2d(x, y); }
            var loops = brep.Faces[0].Loops.Select(l =>
            {
                var c = l.To3dCurve();
                return c.DivideByCount(Math.Max(3, (int)Math.Ceiling(c.GetLength() / length)), true).Select(t => Flat(c.PointAt(t))).ToList();
            }).ToList();
            var segments = loops.SelectMany(l => l.Select((p, k) => (a: p, b: l[(k + 1) % l.Count]))).ToList();
            bool Inside(Point2d p) => segments.Count(s => (s.a.Y > p.Y) != (s.b.Y > p.Y) && p.X < s.a.X + (p.Y - s.a.Y) * (s.b.X - s.a.X) / (s.b.Y - s.a.Y)) % 2 == 1;
            double Clearance(Point2d p) => segments.Min(s =>
            {
                var d = s.b - s.a; double t = d.Length < 1e-12 ? 0 : Math.Max(0, Math.Min(1, ((p - s.a).X * d.X + (p - s.a).Y * d.Y) / (d.X * d.X + d.Y * d.Y)));
                return p.DistanceTo(s.a + d * t);
            });
            var points = loops.SelectMany(l => l).ToList();
            int border = points.Count;
            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y), row = length * Math.Sqrt(3) / 2;
            for (int k = 0; minY + k * row <= maxY; k++)
                for (double x = minX + (k % 2) * length / 2; x <= maxX; x += length)
                {
                    var p = new Point2d(x, minY + k * row);
                    if (Inside(p) && Clearance(p) > length / 2) points.Add(p);
                }
            var triangles = Delaunay(points).Where(t => Inside(new Point2d((points[t[0]].X + points[t[1]].X + points[t[2]].X) / 3, (points[t[0]].Y + points[t[1]].Y + points[t[2]].Y) / 3))).ToList();
            var around = points.Select(p => new HashSet<int>()).ToList();
            foreach (var t in triangles) foreach (int a in t) foreach (int b in t) if (a != b) around[a].Add(b);
            for (int step = 0; step < iterations; step++)
                for (int i = border; i < points.Count; i++)
                    if (around[i].Count > 0) points[i] = new Point2d(around[i].Average(k => points[k].X), around[i].Average(k => points[k].Y));
            var mesh = new Mesh();
            var used = triangles.SelectMany(t => t).Distinct().OrderBy(k => k).ToList();
            var index = used.Select((k, n) => (k, n)).ToDictionary(x => x.k, x => x.n);
            foreach (int k in used) mesh.Vertices.Add(plane.PointAt(points[k].X, points[k].Y));
            foreach (var t in triangles) mesh.Faces.AddFace(index[t[0]], index[t[1]], index[t[2]]);
            mesh.RebuildNormals();
            DA.SetData(0, mesh);
            DA.SetDataList(1, mesh.Vertices.ToPoint3dArray());
            DA.SetDataList(2, (mesh.GetNakedEdges() ?? new Polyline[0]).SelectMany(pl => pl.GetSegments()));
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
    }
}
