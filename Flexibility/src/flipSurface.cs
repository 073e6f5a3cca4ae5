using System;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Flexibility
{
    public static class flipSurface
    {
        /// <summary>
        /// This method will determine whether or not two surfaces are oriented the same, or if one is facing the opposite direction of the other.
        /// </summary>
        /// <param name="target">Surface to be oriented. The orientation of this surface will be tested against the other.</param>
        /// <param name="guide">Fixed surface. This is the surface that "target" will be compared against.</param>
        /// <returns>True if the two surfaces are oriented in opposing directions, False if they face the same way.</returns>
        public static Boolean DetermineFlipTarget(BrepFace target, BrepFace guide)
        {
            Interval udom = target.Domain(0);
            Interval vdom = target.Domain(1);
            int ucnt = target.SpanCount(0);
            int vcnt = target.SpanCount(1);

            // Samples three points per span in each direction; for a domain of 0..1 with 2 spans,
            // the step is 1/6.
            double uspan = udom.Length / (3 * ucnt);
            double vspan = vdom.Length / (3 * vcnt);
            double mindist = double.MaxValue;
            double closest_u = double.NaN;
            double closest_v = double.NaN;
            double closest_s = double.NaN;
            double closest_t = double.NaN;

            // The direction test keeps the loop running over a reversed domain. A zero step, from
            // a zero-length domain, would never advance.
            for (double u = udom.Min; uspan >= 0 ? u <= udom.Max : u >= udom.Max; u += uspan)
                for (double v = vdom.Min; vspan >= 0 ? v <= vdom.Max : v >= vdom.Max; v += vspan)
                {
                    Point3d testPt = target.PointAt(u, v);
                    double s, t;
                    if (guide.ClosestPoint(testPt, out s, out t))
                    {
                        double testdist = testPt.DistanceTo(guide.PointAt(s, t));
                        if (testdist < mindist)
                        {
                            mindist = testdist;
                            closest_u = u;
                            closest_v = v;
                            closest_s = s;
                            closest_t = t;
                        }
                    }
                }

            // NaN means no closest point was found on the guide, and that case is reported as not
            // flipped.
            if (Double.IsNaN(closest_s))
                return false;
            else
            {
                Vector3d tangent0 = target.NormalAt(closest_u, closest_v);
                Vector3d tangent1 = guide.NormalAt(closest_s, closest_t);
                // Normals at the closest pair more than 90 degrees apart count as opposite.
                return tangent0.IsParallelTo(tangent1, Math.PI / 2.0) == -1;
            }
        }


        public static void RunScript(Surface Surface, Surface Guide, out Object a, out Object b)
        {
            a = null;
            b = false;

            if (Surface != null)
            {
                GH_Surface srfOut = new GH_Surface();

                GH_Surface srfT = new GH_Surface(Surface);
                if (Guide == null)
                {
                    // Wraps a copy before flipping so the caller's surface is not flipped; the new
                    // empty Guid clears the reference to the document object.
                    srfT = new GH_Surface(srfT);
                    srfT.Value.Flip();
                    srfT.ReferenceID = new System.Guid();
                    a = srfT;
                    b = true;
                }
                else
                {
                    // With a guide present the surface is flipped only when it faces opposite to
                    // the guide, and b reports whether it was flipped.
                    b = false;
                    if (DetermineFlipTarget(srfT.Value.Faces[0], Guide.ToBrep().Faces[0]))
                    {
                        srfT = new GH_Surface(srfT);
                        srfT.Value.Flip();
                        srfT.ReferenceID = new System.Guid();
                        b = true;
                    }
                    a = srfT;
                }

            }
        }

    }
}
