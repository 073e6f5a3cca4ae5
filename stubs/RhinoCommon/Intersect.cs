// Stand-in for RhinoCommon intersections that Rhino3dm lacks, found by sampling and refinement.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        public bool IsPoint { get; internal set; } = true;
        public bool IsOverlap => !IsPoint;
        public Point3d PointA { get; internal set; }
        public Point3d PointB { get; internal set; }
        public double ParameterA { get; internal set; }
        public double ParameterB { get; internal set; }
    }

    public class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        private readonly List<IntersectionEvent> _events;
        internal CurveIntersections(List<IntersectionEvent> events) { _events = events; }
        public int Count => _events.Count;
        public IntersectionEvent this[int index] => _events[index];
        public IEnumerator<IntersectionEvent> GetEnumerator() => _events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.Geometry
{
    using Rhino.Geometry.Intersect;

    public static class IntersectStandIn
    {
        extension(Intersection)
        {
            /// <summary>Where the curve crosses the plane: sign changes of the distance, bisected.</summary>
            public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
            {
                var t = CurveStandIn.Samples(curve);
                var events = new List<IntersectionEvent>();
                Func<double, double> dist = s => plane.DistanceTo(curve.PointAt(s));
                for (int i = 0; i < t.Length; i++)
                {
                    double d0 = dist(t[i]);
                    if (Math.Abs(d0) <= tolerance) { Add(events, curve, plane, t[i], tolerance); continue; }
                    if (i + 1 >= t.Length) break;
                    double d1 = dist(t[i + 1]);
                    if (Math.Abs(d1) <= tolerance || Math.Sign(d0) == Math.Sign(d1)) continue;
                    double a = t[i], b = t[i + 1];
                    for (int k = 0; k < 100 && b - a > 1e-14; k++)
                    {
                        double m = 0.5 * (a + b), dm = dist(m);
                        if (Math.Sign(dm) == Math.Sign(d0)) a = m; else b = m;
                    }
                    Add(events, curve, plane, 0.5 * (a + b), tolerance);
                }
                return new CurveIntersections(events);
            }
        }

        private static void Add(List<IntersectionEvent> events, Curve c, Plane plane, double t, double tolerance)
        {
            var p = c.PointAt(t);
            if (events.Count > 0 && events[events.Count - 1].PointA.DistanceTo(p) <= Math.Max(tolerance, 1e-9)) return;
            events.Add(new IntersectionEvent { PointA = p, PointB = plane.ClosestPoint(p), ParameterA = t });
        }
    }
}
