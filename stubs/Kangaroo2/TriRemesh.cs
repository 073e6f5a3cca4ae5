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
            var (points, triangles) = MeshStandIn.Fill(loops, new Point2d[0], length, true);
            int border = loops.Sum(l => l.Count);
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
    }
}
