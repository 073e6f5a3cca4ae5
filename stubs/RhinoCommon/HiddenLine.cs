// Stand-in for RhinoCommon's hidden-line drawing (Rhino.Geometry.HiddenLineDrawing), which
// Rhino3dm lacks. The curves, brep edges and mesh creases and rims are taken in the camera's frame
// (x right, y up, z towards the camera); each is split where its visibility changes, found by
// casting rays from samples along it towards the camera against the meshed geometry. Points on the
// far side of a clipping plane are clipped, and geometry there hides nothing; each brep's section
// with each clipping plane is drawn as a section cut. Silhouettes of smooth surfaces are not made
// (the simplified form).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum SilhouetteType { None, Projecting, TangentProjects, Tangent, Crease, Boundary, SectionCut }

    public class HiddenLineDrawingParameters
    {
        internal readonly List<GeometryBase> Geometry = new List<GeometryBase>();
        internal readonly List<Plane> ClippingPlanes = new List<Plane>();
        internal Point3d Camera; internal Vector3d Direction = -Vector3d.ZAxis, Up = Vector3d.YAxis; internal bool Parallel = true;
        public double AbsoluteTolerance { get; set; } = 0.001;
        /// <summary>
        /// IncludeTangentEdges and IncludeTangentSeams are stored but never read by Compute in this
        /// stub, so every brep edge is drawn whatever these are set to, unlike RhinoCommon, where
        /// they decide whether tangent edges and seams are included.
        /// </summary>
        public bool IncludeTangentEdges { get; set; }
        public bool IncludeHiddenCurves { get; set; }
        public bool IncludeTangentSeams { get; set; }

        public bool SetViewport(Rhino.Display.RhinoViewport viewport)
        {
            Camera = viewport.CameraLocation; Direction = viewport.CameraDirection; Up = viewport.CameraUp; Parallel = viewport.IsParallelProjection;
            return Direction.Unitize();
        }
        public bool SetViewport(Rhino.DocObjects.ViewportInfo viewport)
        {
            Camera = viewport.CameraLocation; Direction = viewport.CameraDirection; Up = viewport.CameraUp; Parallel = viewport.IsParallelProjection;
            return Direction.Unitize();
        }
        public void AddClippingPlane(Plane plane) => ClippingPlanes.Add(plane);
        /// <summary>
        /// The tag is ignored in this stub and nothing in the output leads back to the added
        /// object, unlike RhinoCommon, which keeps the tag with the object so that the drawing's
        /// curves can be traced to it.
        /// </summary>
        public bool AddGeometry(GeometryBase geometry, object tag) { if (geometry == null) return false; Geometry.Add(geometry); return true; }
    }

    public class HiddenLineDrawingObjectCurve
    {
        internal HiddenLineDrawingObjectCurve(SilhouetteType type) { SilhouetteType = type; }
        public SilhouetteType SilhouetteType { get; }
    }

    public class HiddenLineDrawingSegment
    {
        public enum Visibility { Unset, Visible, Hidden, Duplicate, Projecting, Clipped }
        internal HiddenLineDrawingSegment(Curve curve, Visibility visibility, HiddenLineDrawingObjectCurve parent) { CurveGeometry = curve; SegmentVisibility = visibility; ParentCurve = parent; }
        public Curve CurveGeometry { get; }
        public Visibility SegmentVisibility { get; }
        public HiddenLineDrawingObjectCurve ParentCurve { get; }
    }

    public class HiddenLineDrawing
    {
        private HiddenLineDrawing(List<HiddenLineDrawingSegment> segments) { Segments = segments; }
        public IEnumerable<HiddenLineDrawingSegment> Segments { get; }

        /// <summary>
        /// The multipleThreads flag is ignored and all work runs on the calling thread, whereas
        /// RhinoCommon may spread the computation over several threads when it is true.
        /// </summary>
        public static HiddenLineDrawing Compute(HiddenLineDrawingParameters parameters, bool multipleThreads)
        {
            double tol = Math.Max(parameters.AbsoluteTolerance, 1e-6);
            var curves = new List<(Curve, SilhouetteType)>();
            var blockers = new List<Mesh>();
            foreach (var g in parameters.Geometry)
                switch (g)
                {
                    case Curve c: curves.Add((c, SilhouetteType.None)); break;
                    case Brep b:
                        foreach (var e in b.Edges) curves.Add((e.DuplicateCurve(), e.Valence == EdgeAdjacency.Naked ? SilhouetteType.Boundary : SilhouetteType.Crease));
                        blockers.AddRange(Mesh.CreateFromBrep(b, MeshingParameters.Default) ?? new Mesh[0]);
                        foreach (var plane in parameters.ClippingPlanes)
                            if (Intersect.Intersection.BrepPlane(b, plane, parameters.AbsoluteTolerance, out var cuts, out _))
                                curves.AddRange(cuts.Select(k => (k, SilhouetteType.SectionCut)));
                        break;
                    case Mesh m:
                        var te = m.TopologyEdges; m.FaceNormals.ComputeFaceNormals();
                        for (int e = 0; e < te.Count; e++)
                        {
                            var faces = te.GetConnectedFaces(e);
                            bool crease = faces.Length == 2 && ((Vector3d)m.FaceNormals[faces[0]]).IsParallelTo(m.FaceNormals[faces[1]], RhinoMath.ToRadians(1)) != 1;
                            if (faces.Length == 1 || crease) curves.Add((new LineCurve(te.EdgeLine(e)), faces.Length == 1 ? SilhouetteType.Boundary : SilhouetteType.Crease));
                        }
                        blockers.Add(m);
                        break;
                }
            var triangles = blockers.SelectMany(m => MoreStandIns.Triangles(m)).ToList();
            var scene = triangles.Aggregate(BoundingBox.Empty, (b, t) => BoundingBox.Union(b, new BoundingBox(t)));
            var dir = parameters.Direction;
            var right = Vector3d.CrossProduct(dir, parameters.Up); right.Unitize();
            var view = new Plane(parameters.Camera, right, Vector3d.CrossProduct(right, dir));
            var toView = Transform.ChangeBasis(Plane.WorldXY, view);

            bool Clipped(Point3d p) => parameters.ClippingPlanes.Any(c => c.DistanceTo(p) < -tol);
            HiddenLineDrawingSegment.Visibility Seen(Point3d p)
            {
                if (Clipped(p)) return HiddenLineDrawingSegment.Visibility.Clipped;
                var ray = parameters.Parallel ? -dir : parameters.Camera - p;
                double far = parameters.Parallel ? scene.Diagonal.Length + p.DistanceTo(scene.Center) : ray.Length;
                ray.Unitize();
                Point3d from = p + ray * (10 * tol), to = p + ray * far;
                return triangles.Any(t => MoreStandIns.SegmentTriangle(from, to, t, out var hit) && !Clipped(hit)) ? HiddenLineDrawingSegment.Visibility.Hidden : HiddenLineDrawingSegment.Visibility.Visible;
            }

            var segments = new List<HiddenLineDrawingSegment>();
            foreach (var (curve, type) in curves)
            {
                var parent = new HiddenLineDrawingObjectCurve(type);
                const int n = 48;
                var ts = Enumerable.Range(0, n + 1).Select(k => curve.Domain.ParameterAt((double)k / n)).ToArray();
                var states = Enumerable.Range(0, n).Select(k => Seen(curve.PointAt(0.5 * (ts[k] + ts[k + 1])))).ToArray();
                for (int k = 0; k < n;)
                {
                    int j = k; while (j + 1 < n && states[j + 1] == states[k]) j++;
                    var piece = curve.Trim(ts[k], ts[j + 1]) ?? curve.DuplicateCurve();
                    piece.Transform(toView);
                    if (states[k] != HiddenLineDrawingSegment.Visibility.Hidden || parameters.IncludeHiddenCurves) segments.Add(new HiddenLineDrawingSegment(piece, states[k], parent));
                    k = j + 1;
                }
            }
            return new HiddenLineDrawing(segments);
        }
    }
}
