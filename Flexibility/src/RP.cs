/*
 * Joins or chamfers pairs of Rhino curves. The conect overloads extend curveB by a growing length,
 * then extend curveA in a straight line until it reaches that extension, and finally extend curveB
 * until it meets curveA's result. ChamferCrve trims the ends of two curves that face each other
 * and bridges the cut ends with a straight segment. Each routine first sets its curves' domain to
 * 0..1 through reparametrizeCurve, which changes the caller's curve objects, so that the
 * parameters 0.0 and 1.0 name the ends.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace Flexibility
{
    public static class RP
    {
        /// <summary>
        /// Setting Domain rescales the parameter range of the existing object, so every holder of
        /// that curve sees the change; c itself is never reassigned here.
        /// </summary>
        public static void reparametrizeCurve(ref Curve c)
        {
            Interval newDomain = new Interval(0.0, 1.0);
            c.Domain = newDomain;
        }

        public static List<Curve> conect(Curve curveA, Curve curveB)
        {
            List<Curve> crvs = new List<Curve>();
            // closest points
            Point3d ptCA = new Point3d();
            Point3d ptCB = new Point3d();
            curveA.ClosestPoints(curveB, out ptCA, out ptCB);
            double tol = 0.15;
            Curve EBa = null;
            Curve cbExt = null;

            reparametrizeCurve(ref curveB);
            reparametrizeCurve(ref curveA);
            // Each pass extends curveB at both ends by tol, then tries to extend curveA's end,
            // then its start, up to that extension. Extend returns null when it cannot reach the
            // target. With a step of 32, at most 313 passes run.
            for (int i = 0; i < 10000; i += 32)
            {
                EBa = curveB.Extend(CurveEnd.Both, tol, CurveExtensionStyle.Line);
                cbExt = curveA.Extend(CurveEnd.End, CurveExtensionStyle.Line, new List<GeometryBase> { EBa });
                if (cbExt == null)
                {
                    cbExt = curveA.Extend(CurveEnd.Start, CurveExtensionStyle.Line, new List<GeometryBase> { EBa });
                    if (cbExt != null) break;
                }
                // tol grows by the loop counter: with a step of 32 it is 0.15, then 32.15, then
                // 96.15, then 192.15.
                tol += i;
            }

            // cbExt now holds the extended curveA. The unextended curveB is extended from its
            // start, or failing that from its end, until it meets cbExt.
            var cagrup = new List<GeometryBase> { cbExt };
            EBa = curveB.Extend(CurveEnd.Start, CurveExtensionStyle.Line, cagrup);
            if (EBa == null)
                EBa = curveB.Extend(CurveEnd.End, CurveExtensionStyle.Line, cagrup);

            // The result holds the extended curveB first and the extended curveA second; either
            // may be null.
            crvs.Add(EBa);
            crvs.Add(cbExt);

            return crvs;
        }

        /// <summary>
        /// Works like the two-argument overload, but step sets how fast tol grows and how many
        /// passes run; for example, a step of 100 gives 100 passes. The step must be positive for
        /// the loop to end.
        /// </summary>
        public static List<Curve> conect(Curve curveA, Curve curveB, int step)
        {
            List<Curve> crvs = new List<Curve>();
            // closest points
            Point3d ptCA = new Point3d();
            Point3d ptCB = new Point3d();
            curveA.ClosestPoints(curveB, out ptCA, out ptCB);
            double tol = 0.15;
            Curve EBa = null;
            Curve cbExt = null;

            reparametrizeCurve(ref curveB);
            reparametrizeCurve(ref curveA);
            for (int i = 0; i < 10000; i += step)
            {
                EBa = curveB.Extend(CurveEnd.Both, tol, CurveExtensionStyle.Line);
                cbExt = curveA.Extend(CurveEnd.End, CurveExtensionStyle.Line, new List<GeometryBase> { EBa });
                if (cbExt == null)
                {
                    cbExt = curveA.Extend(CurveEnd.Start, CurveExtensionStyle.Line, new List<GeometryBase> { EBa });
                    if (cbExt != null) break;
                }
                tol += i;
            }

            var cagrup = new List<GeometryBase> { cbExt };
            EBa = curveB.Extend(CurveEnd.Start, CurveExtensionStyle.Line, cagrup);
            if (EBa == null)
                EBa = curveB.Extend(CurveEnd.End, CurveExtensionStyle.Line, cagrup);

            crvs.Add(EBa);
            crvs.Add(cbExt);

            return crvs;
        }

        public static List<Curve> ChamferCrve(Curve c1, Curve c2, double distA, double distB)
        {
            List<Curve> crvs = new List<Curve>();
            // closest points
            Point3d ptCA = new Point3d();
            Point3d ptCB = new Point3d();
            reparametrizeCurve(ref c1);
            reparametrizeCurve(ref c2);
            c1.ClosestPoints(c2, out ptCA, out ptCB);
            CurveEnd c1s = CurveEnd.Start;
            CurveEnd c2s = CurveEnd.Start;
            // The distance comparison decides which end of each curve lies nearest the other
            // curve. The end is selected only when it is nearer the closest point than the start.
            if (ptCA.DistanceTo(c1.PointAtStart) > ptCA.DistanceTo(c1.PointAtEnd)) c1s = CurveEnd.End;
            if (ptCB.DistanceTo(c2.PointAtStart) > ptCB.DistanceTo(c2.PointAtEnd)) c2s = CurveEnd.End;

            // Removes distA (or distB) of curve length from the chosen end.
            Curve c1sh = c1.Trim(c1s, distA);
            Curve c2sh = c2.Trim(c2s, distB);
            reparametrizeCurve(ref c1sh);
            reparametrizeCurve(ref c2sh);
            // After reparametrizing, the cut end sits at parameter 0 for a start trim and at 1 for
            // an end trim.
            ptCA = c1sh.PointAt(0.0);
            ptCB = c2sh.PointAt(0.0);
            if (c1s != CurveEnd.Start) ptCA = c1sh.PointAt((1.0));
            if (c2s != CurveEnd.Start) ptCB = c2sh.PointAt((1.0));

            // The result holds the two trimmed curves followed by the bridging line.
            NurbsCurve nc = new Line(ptCA, ptCB).ToNurbsCurve();

            crvs.Add(c1sh);
            crvs.Add(c2sh);
            crvs.Add(nc);

            return crvs;
        }

        /// <summary>
        /// Exchanges the two caller variables; the object overload does the same for untyped
        /// references.
        /// </summary>
        public static void swap(ref Curve a, ref Curve b)
        {
            Curve temp = a;
            a = b;
            b = temp;
        }
        public static void swap(ref object a, ref object b)
        {
            object temp = a;
            a = b;
            b = temp;
        }
    }
}
