/*
 * Re-seats the seams of a list of closed curves so each curve starts near where the previous one
 * starts. The work is done on duplicates, and every domain is normalised to 0 to 1.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;

namespace Flexibility.surface
{
    /// <summary>
    /// Helper to change the seam of closed curves.
    /// </summary>  
    [Obsolete("Use Curve of Params")]
    public static class seam
    {
        public static void rp(ref Curve a)
        { a.Domain = new Interval(0, 1); }
        public static List<Curve> seams(List<Curve> crv, double Parameter)
        {
            List<Curve> toreturncrv = new List<Curve>();
            Curve crva = crv[0].DuplicateCurve();
            rp(ref crva);
            double para = Parameter;


            crva.ChangeClosedCurveSeam(para);
            toreturncrv.Add(crva);
            for (int i = 1; i < crv.Count; i++)
            {

                Curve crvb = crv[i].DuplicateCurve();
                // Direction is compared against the first curve, not the previous one, before the
                // seam is moved to the point closest to the previous curve's start.
                if (!Curve.DoDirectionsMatch(crvb, crva))
                { crvb.Reverse(); }
                rp(ref crvb);
                double tempPara;
                crvb.ClosestPoint(toreturncrv[i - 1].PointAtStart, out tempPara);
                crvb.ChangeClosedCurveSeam(tempPara);
                toreturncrv.Add(crvb);
            }

            return toreturncrv;
        }
    }
}
