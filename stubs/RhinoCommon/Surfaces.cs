// Stand-in for RhinoCommon surface types and members that Rhino3dm lacks, computed by sampling.
using System;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>A pair of intervals: a rectangle in a surface's parameter space.</summary>
    public struct UVInterval
    {
        public UVInterval(Interval u, Interval v) { U = u; V = v; }
        public Interval U { get; set; }
        public Interval V { get; set; }
    }

    /// <summary>Area and area centroid, integrated over a grid of the surface's parameter space.</summary>
    public class AreaMassProperties
    {
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }

        public static AreaMassProperties Compute(Surface surface)
        {
            const int n = 48;
            Interval u = surface.Domain(0), v = surface.Domain(1);
            double du = u.Length / n, dv = v.Length / n, area = 0;
            var moment = new Vector3d();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    // Midpoint rule: each cell's area is |Su x Sv| du dv at its centre.
                    if (!surface.Evaluate(u.T0 + (i + 0.5) * du, v.T0 + (j + 0.5) * dv, 1, out Point3d p, out Vector3d[] d)) continue;
                    double a = Vector3d.CrossProduct(d[0], d[1]).Length * du * dv;
                    area += a;
                    moment += new Vector3d(p) * a;
                }
            if (area <= 0) return null;
            return new AreaMassProperties { Area = area, Centroid = new Point3d(moment / area) };
        }
    }

    public static class SurfaceStandIn
    {
        extension(Surface surface)
        {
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
