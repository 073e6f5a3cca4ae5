// Stand-in for RhinoCommon intersections that Rhino3dm lacks, found by sampling and refinement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Geometry.Intersect
{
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
        /// <summary>A point event of Rhino3dm's own type, its fields set as Rhino sets them.</summary>
        internal static IntersectionEvent Event(Point3d a, Point3d b, double ta, double tb) => Event(1, a, a, b, b, ta, ta, tb, tb);

        /// <summary>An event of the type (1 point, 2 overlap) from its start and end on either curve.</summary>
        private static IntersectionEvent Event(int type, Point3d a0, Point3d a1, Point3d b0, Point3d b1, double ta0, double ta1, double tb0, double tb1)
        {
            var e = new IntersectionEvent();
            var t = typeof(IntersectionEvent);
            const System.Reflection.BindingFlags F = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            t.GetField("m_type", F).SetValue(e, type);
            t.GetField("m_A0", F).SetValue(e, a0); t.GetField("m_A1", F).SetValue(e, a1);
            t.GetField("m_B0", F).SetValue(e, b0); t.GetField("m_B1", F).SetValue(e, b1);
            t.GetField("m_a0", F).SetValue(e, ta0); t.GetField("m_a1", F).SetValue(e, ta1);
            t.GetField("m_b0", F).SetValue(e, tb0); t.GetField("m_b1", F).SetValue(e, tb1);
            return e;
        }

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
                    // A curve lying in the plane gives a point event for each sample within
                    // tolerance here, apart from samples within tolerance of the last event added,
                    // and never an overlap event, unlike RhinoCommon, which reports such a stretch
                    // as an overlap.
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

            /// <summary>
            /// Where two curves meet: pairs of sample segments that come within the tolerance,
            /// then refined by alternating closest points; one event per crossing.
            /// </summary>
            public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
            {
                var ta = CurveStandIn.Samples(curveA); var tb = CurveStandIn.Samples(curveB);
                var pa = ta.Select(curveA.PointAt).ToArray(); var pb = tb.Select(curveB.PointAt).ToArray();
                var events = new List<IntersectionEvent>();
                double tol = Math.Max(tolerance, 1e-9);
                var boxesB = Enumerable.Range(0, Math.Max(0, pb.Length - 1)).Select(j => new BoundingBox(new[] { pb[j], pb[j + 1] })).ToArray();
                for (int i = 0; i + 1 < pa.Length; i++)
                {
                    var segA = new Line(pa[i], pa[i + 1]);
                    var boxA = new BoundingBox(new[] { pa[i], pa[i + 1] }); boxA.Inflate(tol + segA.Length);
                    for (int j = 0; j + 1 < pb.Length; j++)
                    {
                        if (!BoundingBox.Intersection(boxA, boxesB[j]).IsValid) continue;
                        var segB = new Line(pb[j], pb[j + 1]);
                        if (!Intersection.LineLine(segA, segB, out double a, out double b, tol, true)) continue;
                        if (segA.PointAt(a).DistanceTo(segB.PointAt(b)) > tol + 0.5 * (segA.Length + segB.Length)) continue;
                        double u = ta[i] + a * (ta[i + 1] - ta[i]), v = tb[j] + b * (tb[j + 1] - tb[j]);
                        for (int k = 0; k < 30; k++)
                        {
                            double last = u;
                            curveB.ClosestPoint(curveA.PointAt(u), out v);
                            curveA.ClosestPoint(curveB.PointAt(v), out u);
                            if (Math.Abs(u - last) < 1e-15) break;
                        }
                        Point3d A = curveA.PointAt(u), B = curveB.PointAt(v);
                        if (A.DistanceTo(B) > tol) continue;
                        if (events.Any(e => e.PointA.DistanceTo(A) <= tol)) continue;
                        events.Add(Event(A, B, u, v));
                    }
                }
                // Runs of samples lying on the other curve are overlaps; crossings inside them go.
                double otol = Math.Max(overlapTolerance, tol);
                var boxB = curveB.GetBoundingBox(false); boxB.Inflate(otol);
                Func<double, double, bool> within = (t, d) => { var p = curveA.PointAt(t); if (!boxB.Contains(p)) return false; curveB.ClosestPoint(p, out double w); return p.DistanceTo(curveB.PointAt(w)) <= d; };
                // An overlap ends where the curves part: for curves that meet exactly, where they
                // are more than 1e-9 apart (a shared corner), else where they pass the tolerance.
                Func<double, double, double> edge = (inside, outside) =>
                {
                    double d = within(inside, 1e-9) ? 1e-9 : otol;
                    for (int k = 0; k < 50; k++) { double m = 0.5 * (inside + outside); if (within(m, d)) inside = m; else outside = m; }
                    return inside;
                };
                var inRun = ta.Select(t => within(t, otol)).ToArray();
                for (int i = 0; i < ta.Length; i++)
                {
                    if (!inRun[i]) continue;
                    int j = i; while (j + 1 < ta.Length && inRun[j + 1]) j++;
                    double t0 = i > 0 ? edge(ta[i], ta[i - 1]) : ta[i], t1 = j + 1 < ta.Length ? edge(ta[j], ta[j + 1]) : ta[j];
                    if (j > i && curveA.PointAt(t0).DistanceTo(curveA.PointAt(t1)) > tol)
                    {
                        events.RemoveAll(e => e.ParameterA >= t0 - 1e-9 && e.ParameterA <= t1 + 1e-9);
                        curveB.ClosestPoint(curveA.PointAt(t0), out double v0); curveB.ClosestPoint(curveA.PointAt(t1), out double v1);
                        events.Add(Event(2, curveA.PointAt(t0), curveA.PointAt(t1), curveB.PointAt(v0), curveB.PointAt(v1), t0, t1, v0, v1));
                    }
                    i = j;
                }
                events.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
                return new CurveIntersections(events);
            }
        }

        private static void Add(List<IntersectionEvent> events, Curve c, Plane plane, double t, double tolerance)
        {
            var p = c.PointAt(t);
            if (events.Count > 0 && events[events.Count - 1].PointA.DistanceTo(p) <= Math.Max(tolerance, 1e-9)) return;
            events.Add(Event(p, plane.ClosestPoint(p), t, 0));
        }
    }
}
