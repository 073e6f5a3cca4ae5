using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;

namespace Flexibility
{
    public static class interpolate
    {
        public static Curve intcrv(List<Point3d> pt,int KnotStyle, int Degree,bool close)
        {
            // When closing, the caller's list gains a copy of its first point.
            if(close)pt.Add(pt[0]);

            CurveKnotStyle style = CurveKnotStyle.Uniform;
            // 0 maps to uniform, 1 to chord and any other value to square-root chord, and every
            // choice is a periodic style when closing.
            if (KnotStyle == 0) style = close ? CurveKnotStyle.UniformPeriodic : CurveKnotStyle.Uniform;
            else if (KnotStyle == 1) style = close ? CurveKnotStyle.ChordPeriodic : CurveKnotStyle.Chord;
            else style = close ? CurveKnotStyle.ChordSquareRootPeriodic : CurveKnotStyle.ChordSquareRoot;

            return Curve.CreateInterpolatedCurve(pt, Degree, style);
        }


    }
}
