// Stand-in for RhinoCommon surface types and members that Rhino3dm lacks, computed by sampling.
using System;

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
}
