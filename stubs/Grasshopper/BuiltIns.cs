// Plain stand-ins of the Grasshopper built-in components that the plug-in calls through
// Rhino.NodeInCode, each with the inputs and outputs its callers use, doing the plain thing its
// name says.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Components
{
    public abstract class GH_BuiltIn : GH_Component
    {
        private readonly Guid _id;
        protected GH_BuiltIn(string name, string nick, string id) : base(name, nick, name, "Grasshopper", "Built-in") { _id = new Guid(id); }
        public override Guid ComponentGuid => _id;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }

    /// <summary>Points in the order of their closest parameters on the curve.</summary>
    public class SortAlongCurve : GH_BuiltIn
    {
        public SortAlongCurve() : base("Sort Along Curve", "AlongCrv", "6d7b6a3e-1b63-4c55-9a52-0d8b4a7f3c21") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddPointParameter("Points", "P", "", GH_ParamAccess.list); p.AddCurveParameter("Curve", "C", "", GH_ParamAccess.item); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddPointParameter("Points", "P", "", GH_ParamAccess.list); p.AddIntegerParameter("Indices", "I", "", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var pts = new List<Point3d>(); Curve c = null;
            if (!DA.GetDataList(0, pts) || !DA.GetData(1, ref c)) return;
            var order = Enumerable.Range(0, pts.Count).OrderBy(i => { c.ClosestPoint(pts[i], out double t); return t; }).ToList();
            DA.SetDataList(0, order.Select(i => pts[i]));
            DA.SetDataList(1, order);
        }
    }

    /// <summary>The curve split where region boundaries cross it, pieces sorted inside and outside.</summary>
    public class TrimwithRegions : GH_BuiltIn
    {
        public TrimwithRegions() : base("Trim with Regions", "Trim", "8a0f2d6c-4e3b-4f0e-b1c7-2f6a9d3e5b14") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddCurveParameter("Curve", "C", "", GH_ParamAccess.item); p.AddCurveParameter("Regions", "R", "", GH_ParamAccess.list); p.AddPlaneParameter("Plane", "P", "", GH_ParamAccess.item, Plane.WorldXY); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddCurveParameter("Inside", "Ci", "", GH_ParamAccess.list); p.AddCurveParameter("Outside", "Co", "", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve c = null; var regions = new List<Curve>(); var plane = Plane.WorldXY;
            if (!DA.GetData(0, ref c) || !DA.GetDataList(1, regions)) return;
            DA.GetData(2, ref plane);
            double tol = DocumentTolerance();
            var pieces = CurveMore.SplitAtCrossings(c, regions, tol);
            var inside = new List<Curve>(); var outside = new List<Curve>();
            foreach (var piece in pieces)
            {
                var mid = piece.PointAt(piece.Domain.Mid);
                (regions.Any(r => r.Contains(mid, plane, tol) == PointContainment.Inside) ? inside : outside).Add(piece);
            }
            DA.SetDataList(0, inside);
            DA.SetDataList(1, outside);
        }
    }

    /// <summary>
    /// A model object's parts, each with the object's attributes: a curve's segments, a brep's
    /// faces, a mesh's pieces that share no vertex; anything else is its own one part.
    /// </summary>
    public class ExplodeObject : GH_BuiltIn
    {
        public ExplodeObject() : base("Explode Object", "Explode", "4b8d2f6e-1a3c-4e5b-9d7f-0c2e4a6b8d13") { }
        protected override void RegisterInputParams(GH_InputParamManager p) => p.AddParameter(new Grasshopper.Rhinoceros.Model.Params.Param_ModelObject(), "Object", "O", "", GH_ParamAccess.item);
        protected override void RegisterOutputParams(GH_OutputParamManager p) => p.AddParameter(new Grasshopper.Rhinoceros.Model.Params.Param_ModelObject(), "Objects", "O", "", GH_ParamAccess.list);
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Rhinoceros.Model.ModelObject o = null;
            if (!DA.GetData(0, ref o)) return;
            IEnumerable<GeometryBase> parts;
            switch (o.Geometry)
            {
                case Curve c: parts = Explode.Segments(c, true); break;
                case Brep b: parts = b.Faces.Select(f => f.DuplicateFace(false)); break;
                case Mesh m: parts = m.ExplodeAtUnweldedEdges(); break;
                default: parts = new[] { o.Geometry }; break;
            }
            DA.SetDataList(0, parts.Select(g => new Grasshopper.Rhinoceros.Model.ModelObject(g, o.Attributes.Duplicate())));
        }
    }

    /// <summary>A curve's segments (split at its kinks, polycurves into their parts) and their vertices.</summary>
    public class Explode : GH_BuiltIn
    {
        public Explode() : base("Explode", "Explode", "3c9e7b1d-5a2f-4d86-8e0b-7f1c2a4d6e93") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddCurveParameter("Curve", "C", "", GH_ParamAccess.item); p.AddBooleanParameter("Recursive", "R", "", GH_ParamAccess.item, true); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddCurveParameter("Segments", "S", "", GH_ParamAccess.list); p.AddPointParameter("Vertices", "V", "", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve c = null; bool recursive = true;
            if (!DA.GetData(0, ref c)) return;
            DA.GetData(1, ref recursive);
            var segments = Segments(c, recursive);
            DA.SetDataList(0, segments);
            var vertices = segments.Select(s => s.PointAtStart).ToList();
            if (!c.IsClosed && segments.Count > 0) vertices.Add(segments.Last().PointAtEnd);
            DA.SetDataList(1, vertices);
        }

        internal static List<Curve> Segments(Curve c, bool recursive)
        {
            if (c is PolyCurve pc) return pc.Explode().SelectMany(s => recursive ? Segments(s, true) : new List<Curve> { s }).ToList();
            if (c is PolylineCurve pl) return Enumerable.Range(0, pl.PointCount - 1).Select(i => (Curve)new LineCurve(pl.Point(i), pl.Point(i + 1))).ToList();
            var kinks = new List<double>();
            double t0 = c.Domain.T0;
            while (c.GetNextDiscontinuity(Continuity.C1_locus_continuous, t0, c.Domain.T1, out double t)) { kinks.Add(t); t0 = t; }
            return kinks.Count == 0 ? new List<Curve> { c } : c.Split(kinks).ToList();
        }
    }

    /// <summary>The point of the geometry nearest the given point, and how far it is.</summary>
    public class PullPoint : GH_BuiltIn
    {
        public PullPoint() : base("Pull Point", "Pull", "b4e2c8f1-7d3a-4b5e-9c6f-1a8d2e7b3c45") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddPointParameter("Point", "P", "", GH_ParamAccess.item); p.AddGeometryParameter("Geometry", "G", "", GH_ParamAccess.list); p.AddBooleanParameter("Closest", "C", "", GH_ParamAccess.item, true); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddPointParameter("Point", "P", "", GH_ParamAccess.item); p.AddNumberParameter("Distance", "D", "", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var pt = Point3d.Unset; var geometry = new List<GeometryBase>();
            if (!DA.GetData(0, ref pt) || !DA.GetDataList(1, geometry)) return;
            // The Closest input is never read here, so only the nearest point comes out;
            // Grasshopper's Pull Point gives a point for every geometry when Closest is false.
            var best = geometry.Select(g => Closest(g, pt)).Where(q => q.IsValid).OrderBy(q => q.DistanceTo(pt)).ToList();
            if (best.Count == 0) return;
            DA.SetData(0, best[0]);
            DA.SetData(1, best[0].DistanceTo(pt));
        }

        internal static Point3d Closest(GeometryBase g, Point3d pt)
        {
            switch (g)
            {
                case Point p: return p.Location;
                case Curve c: c.ClosestPoint(pt, out double t); return c.PointAt(t);
                case Brep b: return b.Faces.Select(f => f.UnderlyingSurface()).Select(s => { s.ClosestPoint(pt, out double u, out double v); return s.PointAt(u, v); }).OrderBy(q => q.DistanceTo(pt)).First();
                case Surface s: s.ClosestPoint(pt, out double su, out double sv); return s.PointAt(su, sv);
                case Mesh m: return m.ClosestPoint(pt);
                default: return Point3d.Unset;
            }
        }
    }

    /// <summary>Planar Voronoi cells of the points: the boundary clipped by each bisector, then by the radius.</summary>
    public class Voronoi : GH_BuiltIn
    {
        public Voronoi() : base("Voronoi", "Voronoi", "e1f3a5c7-9b2d-4e6f-8a1c-3d5e7f9b1a26") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddPointParameter("Points", "P", "", GH_ParamAccess.list); p.AddNumberParameter("Radius", "R", "", GH_ParamAccess.item, 0); p.AddRectangleParameter("Boundary", "B", "", GH_ParamAccess.item); p.AddPlaneParameter("Plane", "Pl", "", GH_ParamAccess.item, Plane.WorldXY); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddCurveParameter("Cells", "C", "", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var pts = new List<Point3d>(); double radius = 0; var boundary = Rectangle3d.Unset; var plane = Plane.WorldXY;
            if (!DA.GetDataList(0, pts)) return;
            DA.GetData(1, ref radius); DA.GetData(3, ref plane);
            var uv = pts.Select(p => { plane.ClosestParameter(p, out double x, out double y); return new Point2d(x, y); }).ToList();
            List<Point2d> frame;
            if (DA.GetData(2, ref boundary) && boundary.IsValid)
                frame = Enumerable.Range(0, 4).Select(i => { plane.ClosestParameter(boundary.Corner(i), out double x, out double y); return new Point2d(x, y); }).ToList();
            else
            {
                double minX = uv.Min(p => p.X), maxX = uv.Max(p => p.X), minY = uv.Min(p => p.Y), maxY = uv.Max(p => p.Y), pad = Math.Max(maxX - minX, maxY - minY) * 0.1 + 1;
                frame = new List<Point2d> { new Point2d(minX - pad, minY - pad), new Point2d(maxX + pad, minY - pad), new Point2d(maxX + pad, maxY + pad), new Point2d(minX - pad, maxY + pad) };
            }
            if (Cross(frame[0], frame[1], frame[2]) < 0) frame.Reverse();
            var cells = new List<Curve>();
            for (int i = 0; i < uv.Count; i++)
            {
                var cell = frame.ToList();
                for (int j = 0; j < uv.Count && cell.Count > 2; j++)
                {
                    if (i == j || uv[i].DistanceTo(uv[j]) < 1e-12) continue;
                    var n = uv[j] - uv[i]; var mid = new Point2d((uv[i].X + uv[j].X) / 2, (uv[i].Y + uv[j].Y) / 2);
                    cell = Clip(cell, q => (q.X - mid.X) * n.X + (q.Y - mid.Y) * n.Y);
                }
                if (radius > 0)
                    for (int k = 0; k < 64 && cell.Count > 2; k++)
                    {
                        double a = 2 * Math.PI * k / 64; var dir = new Vector2d(Math.Cos(a), Math.Sin(a));
                        var c = uv[i]; cell = Clip(cell, q => (q.X - c.X) * dir.X + (q.Y - c.Y) * dir.Y - radius);
                    }
                if (cell.Count < 3) { cells.Add(null); continue; }
                var poly = new Polyline(cell.Select(q => plane.PointAt(q.X, q.Y))); poly.Add(poly[0]);
                cells.Add(new PolylineCurve(poly));
            }
            DA.SetDataList(0, cells);
        }

        private static double Cross(Point2d a, Point2d b, Point2d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

        /// <summary>Keeps the part of the convex polygon where f is at most zero.</summary>
        private static List<Point2d> Clip(List<Point2d> poly, Func<Point2d, double> f)
        {
            var result = new List<Point2d>();
            for (int i = 0; i < poly.Count; i++)
            {
                Point2d a = poly[i], b = poly[(i + 1) % poly.Count];
                double fa = f(a), fb = f(b);
                if (fa <= 0) result.Add(a);
                if ((fa < 0 && fb > 0) || (fa > 0 && fb < 0)) { double s = fa / (fa - fb); result.Add(new Point2d(a.X + s * (b.X - a.X), a.Y + s * (b.Y - a.Y))); }
            }
            return result;
        }
    }

    /// <summary>
    /// A curve between two: control points blended by the factor where both curves have the same
    /// structure, else points at equal shares of their lengths, blended and interpolated.
    /// </summary>
    public class TweenCurve : GH_BuiltIn
    {
        public TweenCurve() : base("Tween Curve", "TweenCrv", "5f8a2c4e-6b1d-4a3f-9e7c-2d4b6f8a1c37") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddCurveParameter("Curve A", "A", "", GH_ParamAccess.item); p.AddCurveParameter("Curve B", "B", "", GH_ParamAccess.item); p.AddNumberParameter("Factor", "F", "", GH_ParamAccess.item, 0.5); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddCurveParameter("Tween", "T", "", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve a = null, b = null; double f = 0.5;
            if (!DA.GetData(0, ref a) || !DA.GetData(1, ref b)) return;
            DA.GetData(2, ref f);
            NurbsCurve na = a.ToNurbsCurve(), nb = b.ToNurbsCurve();
            if (na.Points.Count == nb.Points.Count && na.Degree == nb.Degree && !na.IsRational && !nb.IsRational)
            {
                var t = na.Duplicate() as NurbsCurve;
                for (int i = 0; i < t.Points.Count; i++) t.Points.SetPoint(i, na.Points[i].Location + (nb.Points[i].Location - na.Points[i].Location) * f);
                DA.SetData(0, t);
                return;
            }
            var pa = a.DivideByCount(32, true).Select(a.PointAt).ToList(); var pb = b.DivideByCount(32, true).Select(b.PointAt).ToList();
            DA.SetData(0, Curve.CreateInterpolatedCurve(pa.Zip(pb, (x, y) => x + (y - x) * f), 3));
        }
    }

    /// <summary>
    /// Pairs each item with the one at the relative offset "{paths}(items)": A holds the items
    /// that have a partner, B the partners; paths and items wrap round when asked.
    /// </summary>
    public class RelativeItem : GH_BuiltIn
    {
        public RelativeItem() : base("Relative Item", "RelItem", "2c6e8a4f-0b1d-4e3a-9f5c-7d2b4e6a8c19") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddGenericParameter("Tree", "T", "", GH_ParamAccess.tree); p.AddTextParameter("Offset", "O", "", GH_ParamAccess.item, "{0}(1)"); p.AddBooleanParameter("Wrap Paths", "Wp", "", GH_ParamAccess.item, false); p.AddBooleanParameter("Wrap Items", "Wi", "", GH_ParamAccess.item, false); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddGenericParameter("Item A", "A", "", GH_ParamAccess.tree); p.AddGenericParameter("Item B", "B", "", GH_ParamAccess.tree); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DA.GetDataTree(0, out Data.GH_Structure<Types.IGH_Goo> tree);
            string offset = "{0}(1)"; bool wrapPaths = false, wrapItems = false;
            DA.GetData(1, ref offset); DA.GetData(2, ref wrapPaths); DA.GetData(3, ref wrapItems);
            var m = System.Text.RegularExpressions.Regex.Match(offset.Replace(" ", ""), @"^\{([-0-9;]*)\}\((-?\d+)\)$");
            if (!m.Success) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Offset must look like {0}(1)"); return; }
            var pathOffset = m.Groups[1].Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            int itemOffset = int.Parse(m.Groups[2].Value);
            var paths = tree.Paths.ToList();
            var a = new DataTree<object>(); var b = new DataTree<object>();
            for (int pi = 0; pi < paths.Count; pi++)
            {
                var path = paths[pi];
                var idx = path.Indices;
                for (int k = 0; k < pathOffset.Length && k < idx.Length; k++) idx[idx.Length - pathOffset.Length + k] += pathOffset[k];
                var target = new Data.GH_Path(idx);
                if (!tree.PathExists(target))
                {
                    if (!wrapPaths || paths.Count == 0) continue;
                    int shift = pathOffset.Length == 0 ? 0 : pathOffset[pathOffset.Length - 1];
                    target = paths[((pi + shift) % paths.Count + paths.Count) % paths.Count];
                }
                var from = tree.get_Branch(path); var to = tree.get_Branch(target);
                for (int i = 0; i < from.Count; i++)
                {
                    int j = i + itemOffset;
                    if (j < 0 || j >= to.Count) { if (!wrapItems || to.Count == 0) continue; j = (j % to.Count + to.Count) % to.Count; }
                    a.Add(from[i]?.ScriptVariable(), path);
                    b.Add(to[j]?.ScriptVariable(), path);
                }
            }
            DA.SetDataTree(0, a);
            DA.SetDataTree(1, b);
        }
    }

    /// <summary>For each object, whether it touches any other: curves by their crossings, other shapes by their meshes.</summary>
    public class CollisionManyMany : GH_BuiltIn
    {
        public CollisionManyMany() : base("Collision Many|Many", "ColMM", "4b7d9e1f-3a5c-4f2e-8d6b-0c1e3a5f7d92") { }
        protected override void RegisterInputParams(GH_InputParamManager p) { p.AddGeometryParameter("Colliders", "C", "", GH_ParamAccess.list); }
        protected override void RegisterOutputParams(GH_OutputParamManager p) { p.AddBooleanParameter("Collision", "C", "", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var g = new List<GeometryBase>();
            if (!DA.GetDataList(0, g)) return;
            DA.SetDataList(0, g.Select((a, i) => g.Where((b, j) => j != i).Any(b => Touch(a, b))).ToList());
        }

        private static bool Touch(GeometryBase a, GeometryBase b)
        {
            if (!BoundingBox.Intersection(a.GetBoundingBox(true), b.GetBoundingBox(true)).IsValid) return false;
            double tol = DocumentTolerance();
            if (a is Curve ca && b is Curve cb) return Rhino.Geometry.Intersect.Intersection.CurveCurve(ca, cb, tol, tol).Count > 0;
            var ma = GH_Convert.ToMesh(a); var mb = GH_Convert.ToMesh(b);
            if (ma != null && mb != null) return Rhino.Geometry.Intersect.Intersection.MeshMeshFast(ma, mb).Length > 0;
            var c = a as Curve ?? b as Curve; var m = ma ?? mb;
            return c != null && m != null && CurveStandInHits(c, m);
        }

        private static bool CurveStandInHits(Curve c, Mesh m)
        {
            var pts = c.DivideByCount(64, true).Select(c.PointAt).ToList();
            for (int i = 0; i + 1 < pts.Count; i++) if (Rhino.Geometry.Intersect.Intersection.MeshLine(m, new Line(pts[i], pts[i + 1])).Length > 0) return true;
            return false;
        }
    }
}
