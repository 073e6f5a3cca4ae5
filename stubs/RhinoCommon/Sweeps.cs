// Stand-in for RhinoCommon's lofts, sweeps, network surfaces, rail revolves, periodic surfaces and brep joins,
// which Rhino3dm lacks: surfaces through sections carried along the rails (freeform or roadlike frames; sampled, then a
// degree-3 surface on the grid of points: the simplified form), and joins that append.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public static class Sweeps
    {
        private const int Across = 24, Along = 24;

        /// <summary>A degree-3 surface whose control grid is the rows of points.</summary>
        private static Brep Surface(List<List<Point3d>> rows) =>
            NurbsSurface.CreateFromPoints(rows.SelectMany(r => r), rows.Count, rows[0].Count, 3, 3)?.ToBrep();

        private static List<Point3d> Section(Curve c) => c.DivideByCount(Across - 1, true).Concat(c.IsClosed ? new[] { c.Domain.T1 } : new double[0]).Select(c.PointAt).ToList();

        /// <summary>The section, placed in the rail's frame at its start, carried to the frame at each step.</summary>
        private static List<List<Point3d>> AlongRail(Curve rail, Curve shape) => AlongRail(rail, shape, Vector3d.Unset);

        /// <summary>As above; with an up direction the frames are roadlike, keeping their y axis nearest it.</summary>
        internal static List<List<Point3d>> AlongRail(Curve rail, Curve shape, Vector3d up)
        {
            var ts = rail.DivideByCount(Along - 1, true);
            Func<double, Plane> frame = t =>
            {
                rail.PerpendicularFrameAt(t, out Plane f);
                if (!up.IsValid) return f;
                var y = up - (up * f.ZAxis) * f.ZAxis;
                return new Plane(f.Origin, Vector3d.CrossProduct(y, f.ZAxis), y);
            };
            var first = frame(ts[0]);
            var pts = Section(shape);
            return ts.Select(t =>
            {
                var f = frame(t);
                return pts.Select(p => { first.RemapToPlaneSpace(p, out Point3d local); return f.PointAt(local.X, local.Y, local.Z); }).ToList();
            }).ToList();
        }

        /// <summary>The section's ends kept on the two rails: turned and scaled with the span between them.</summary>
        private static List<List<Point3d>> BetweenRails(Curve rail1, Curve rail2, Curve shape)
        {
            var t1 = rail1.DivideByCount(Along - 1, true); var t2 = rail2.DivideByCount(Along - 1, true);
            Point3d a0 = rail1.PointAtStart, b0 = rail2.PointAtStart;
            var pts = Section(shape);
            return t1.Select((t, i) =>
            {
                Point3d a = rail1.PointAt(t), b = rail2.PointAt(t2[i]);
                var rot = Transform.Rotation(b0 - a0, b - a, a0);
                double scale = (b - a).Length / Math.Max(1e-12, (b0 - a0).Length);
                var xf = Transform.Translation(a - a0) * Transform.Scale(a0, scale) * rot;
                return pts.Select(p => { var q = p; q.Transform(xf); return q; }).ToList();
            }).ToList();
        }

        extension(Brep)
        {
            /// <summary>A surface through the section curves, each sampled at the same shares of its length.</summary>
            public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
            {
                var rows = curves.Where(c => c != null).Select(Section).ToList();
                if (rows.Count < 2) return new Brep[0];
                if (closed) rows.Add(rows[0]);
                var b = Surface(rows);
                return b == null ? new Brep[0] : new[] { b };
            }

            public static Brep[] CreateFromSweep(Curve rail, Curve shape, bool closed, double tolerance)
            {
                var b = Surface(AlongRail(rail, shape));
                return b == null ? new Brep[0] : new[] { b };
            }

            public static Brep[] CreateFromSweep(Curve rail, IEnumerable<Curve> shapes, bool closed, double tolerance) => Brep.CreateFromSweep(rail, shapes.First(), closed, tolerance);

            public static Brep[] CreateFromSweep(Curve rail, IEnumerable<Curve> shapes, Point3d startPoint, Point3d endPoint, SweepFrame frameType, Vector3d roadlikeNormal, bool closed, SweepBlend blendType, SweepMiter miterType, double tolerance, SweepRebuild rebuildType, int rebuildPointCount, double refitTolerance)
            {
                var b = Surface(AlongRail(rail, shapes.First(), frameType == SweepFrame.Roadlike ? roadlikeNormal : Vector3d.Unset));
                return b == null ? new Brep[0] : new[] { b };
            }

            public static Brep[] CreateFromSweepSegmented(Curve rail, IEnumerable<Curve> shapes, bool closed, double tolerance) => Brep.CreateFromSweep(rail, shapes, closed, tolerance);

            public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, Curve shape, bool closed, double tolerance)
            {
                var b = Surface(BetweenRails(rail1, rail2, shape));
                return b == null ? new Brep[0] : new[] { b };
            }

            public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool closed, double tolerance) => Brep.CreateFromSweep(rail1, rail2, shapes.First(), closed, tolerance);

            public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, Point3d start, Point3d end, bool closed, double tolerance, SweepRebuild rebuild, int rebuildPointCount, double refitTolerance, bool preserveHeight, bool autoAdjust) =>
                Brep.CreateFromSweep(rail1, rail2, shapes.First(), closed, tolerance);

            public static Brep MergeSurfaces(Surface surface0, Surface surface1, double tolerance, double angleToleranceRadians) => Brep.MergeSurfaces(surface0?.ToBrep(), surface1?.ToBrep(), tolerance, angleToleranceRadians);
            public static Brep MergeSurfaces(Brep brep0, Brep brep1, double tolerance, double angleToleranceRadians) => Brep.JoinBreps(new[] { brep0, brep1 }, tolerance)?.FirstOrDefault();

            public static Brep MergeSurfaces(Brep brep0, Brep brep1, double tolerance, double angleToleranceRadians, Point2d point0, Point2d point1, double roundness, bool smooth) =>
                Brep.MergeSurfaces(brep0, brep1, tolerance, angleToleranceRadians);
        }

        /// <summary>The piecewise-linear value at x through the points (xs, ys), held level past the ends.</summary>
        private static double Piecewise(double x, IList<double> xs, IList<double> ys)
        {
            if (x <= xs[0]) return ys[0];
            for (int k = 1; k < xs.Count; k++)
                if (x <= xs[k]) return ys[k - 1] + (ys[k] - ys[k - 1]) * (x - xs[k - 1]) / Math.Max(1e-12, xs[k] - xs[k - 1]);
            return ys[xs.Count - 1];
        }

        extension(NurbsSurface)
        {
            /// <summary>
            /// A Gordon surface on the network: the curves crossing the first one are the v family,
            /// the rest the u family; each family ordered along the other and turned to run one way.
            /// The lofts of either family (linear between curves, each curve reparameterised so its
            /// crossings line up), less the bilinear patch of the crossings, are sampled; error 1
            /// when a family has fewer than two curves or two curves do not cross.
            /// </summary>
            public static NurbsSurface CreateNetworkSurface(IEnumerable<Curve> curves, int continuity, double edgeTolerance, double interiorTolerance, double angleTolerance, out int error)
            {
                error = 1;
                var all = curves.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
                if (all.Count < 4) return null;
                double tol = Math.Max(edgeTolerance, 1e-6);
                Func<Curve, Curve, double[]> meet = (a, b) => { var x = Intersect.Intersection.CurveCurve(a, b, tol, tol); return x.Count == 0 ? null : new[] { x[0].ParameterA, x[0].ParameterB }; };
                var us = all.Where(c => c == all[0] || meet(all[0], c) == null).ToList();
                var vs = all.Except(us).ToList();
                if (us.Count < 2 || vs.Count < 2 || us.Any(u => vs.Any(v => meet(u, v) == null))) return null;
                vs = vs.OrderBy(v => meet(us[0], v)[0]).ToList();
                us = us.OrderBy(u => meet(vs[0], u)[0]).ToList();
                foreach (var u in us) if (meet(u, vs[0])[0] > meet(u, vs[vs.Count - 1])[0]) u.Reverse();
                foreach (var v in vs) if (meet(v, us[0])[0] > meet(v, us[us.Count - 1])[0]) v.Reverse();
                int nu = us.Count, nv = vs.Count;
                var sn = new double[nu][]; var tn = new double[nv][]; var P = new Point3d[nu, nv];
                for (int i = 0; i < nu; i++) sn[i] = new double[nv];
                for (int j = 0; j < nv; j++) tn[j] = new double[nu];
                for (int i = 0; i < nu; i++)
                    for (int j = 0; j < nv; j++)
                    {
                        var m = meet(us[i], vs[j]);
                        sn[i][j] = us[i].Domain.NormalizedParameterAt(m[0]); tn[j][i] = vs[j].Domain.NormalizedParameterAt(m[1]);
                        P[i, j] = us[i].PointAt(m[0]);
                    }
                var ubar = Enumerable.Range(0, nv).Select(j => sn.Average(r => r[j])).ToList();
                var vbar = Enumerable.Range(0, nu).Select(i => tn.Average(r => r[i])).ToList();
                // Each curve's map from the shared parameter to its own, through its crossings, with the ends held.
                Func<IEnumerable<double>, List<double>> ends = xs => new[] { 0.0 }.Concat(xs).Concat(new[] { 1.0 }).ToList();
                List<double> uKnots = ends(ubar), vKnots = ends(vbar);
                var uMaps = sn.Select(ends).ToList(); var vMaps = tn.Select(ends).ToList();
                var idx = Enumerable.Range(0, nu).Select(i => (double)i).ToList(); var jdx = Enumerable.Range(0, nv).Select(j => (double)j).ToList();
                Func<double, double, Point3d> at = (u, v) =>
                {
                    var lu = us.Select((c, i) => new Vector3d(c.PointAt(c.Domain.ParameterAt(Piecewise(u, uKnots, uMaps[i]))))).ToList();
                    var lv = vs.Select((c, j) => new Vector3d(c.PointAt(c.Domain.ParameterAt(Piecewise(v, vKnots, vMaps[j]))))).ToList();
                    double fi = Piecewise(v, vbar, idx), fj = Piecewise(u, ubar, jdx);
                    int i0 = Math.Min((int)fi, nu - 2), j0 = Math.Min((int)fj, nv - 2); double a = fi - i0, b = fj - j0;
                    Func<List<Vector3d>, int, double, Vector3d> mix = (l, k, w) => l[k] * (1 - w) + l[k + 1] * w;
                    var t = (1 - a) * ((1 - b) * new Vector3d(P[i0, j0]) + b * new Vector3d(P[i0, j0 + 1])) + a * ((1 - b) * new Vector3d(P[i0 + 1, j0]) + b * new Vector3d(P[i0 + 1, j0 + 1]));
                    return new Point3d(mix(lu, i0, a) + mix(lv, j0, b) - t);
                };
                int cu = (nv - 1) * 4 + 1, cv = (nu - 1) * 4 + 1;
                var pts = new List<Point3d>();
                for (int x = 0; x < cu; x++) for (int y = 0; y < cv; y++) pts.Add(at(x / (cu - 1.0), y / (cv - 1.0)));
                error = 0;
                return NurbsSurface.CreateFromPoints(pts, cu, cv, 3, 3);
            }

            /// <summary>
            /// The profile turned round the axis to each point of the rail, scaled by the rail's
            /// distance from the axis against the profile's (and in height too when asked).
            /// </summary>
            public static NurbsSurface CreateRailRevolvedSurface(Curve profile, Curve rail, Line axis, bool scaleHeight)
            {
                var pts = Section(profile);
                Func<Point3d, double> radius = p => axis.ClosestPoint(p, false).DistanceTo(p);
                var start = rail.PointAtStart; double r0 = Math.Max(1e-12, radius(start));
                var dir = axis.Direction; dir.Unitize();
                Func<Point3d, Vector3d> radial = p => { var v = p - axis.ClosestPoint(p, false); v.Unitize(); return v; };
                var rows = rail.DivideByCount(Along - 1, true).Select(t =>
                {
                    var q = rail.PointAt(t);
                    double angle = Vector3d.VectorAngle(radial(start), radial(q), new Plane(axis.From, dir));
                    double s = radius(q) / r0;
                    return pts.Select(p =>
                    {
                        var foot = axis.ClosestPoint(p, false);
                        var moved = foot + (p - foot) * s;
                        if (scaleHeight) moved = axis.From + (moved - axis.From) * s;
                        moved.Transform(Transform.Rotation(angle, dir, axis.From));
                        return moved;
                    }).ToList();
                }).ToList();
                return NurbsSurface.CreateFromPoints(rows.SelectMany(r => r), rows.Count, rows[0].Count, 3, 3);
            }
        }

        extension(Surface)
        {
            /// <summary>The surface made periodic in the direction: its control rows without the repeat, wrapped.</summary>
            public static Surface CreatePeriodicSurface(Surface surface, int direction, bool bSmooth)
            {
                var ns = surface.ToNurbsSurface();
                int cu = ns.Points.CountU, cv = ns.Points.CountV;
                var grid = Enumerable.Range(0, cu).Select(i => Enumerable.Range(0, cv).Select(j => ns.Points.GetControlPoint(i, j).Location).ToList()).ToList();
                if (direction == 0) grid = grid.Take(cu - 1).ToList(); else grid = grid.Select(r => r.Take(cv - 1).ToList()).ToList();
                if (direction == 0) grid.AddRange(grid.Take(3).ToList()); else grid = grid.Select(r => r.Concat(r.Take(3)).ToList()).ToList();
                return NurbsSurface.CreateFromPoints(grid.SelectMany(r => r), grid.Count, grid[0].Count, 3, 3);
            }
        }
    }

    /// <summary>A one-rail sweep with its settings; roadlike settings keep the sections upright to a view's up direction.</summary>
    public class SweepOneRail
    {
        private Vector3d _up = Vector3d.Unset;
        public int MiterType { get; set; }
        public double AngleToleranceRadians { get; set; }
        public bool GlobalShapeBlending { get; set; }
        public void SetToRoadlikeTop() => _up = Vector3d.ZAxis;
        public void SetToRoadlikeFront() => _up = Vector3d.YAxis;
        public void SetRoadlikeUpDirection(Vector3d up) => _up = up;
        public Brep[] PerformSweepRebuild(Curve rail, IEnumerable<Curve> crossSections, int rebuildCount) => PerformSweep(rail, crossSections);
        public Brep[] PerformSweepRefit(Curve rail, IEnumerable<Curve> crossSections, double refitTolerance) => PerformSweep(rail, crossSections);
        public Brep[] PerformSweep(Curve rail, IEnumerable<Curve> crossSections) =>
            Brep.CreateFromSweep(rail, crossSections, rail.PointAtStart, rail.PointAtEnd, _up.IsValid ? SweepFrame.Roadlike : SweepFrame.Freeform, _up, false, SweepBlend.Global, (SweepMiter)MiterType, 0.01, SweepRebuild.None, 0, 0);
    }
}
