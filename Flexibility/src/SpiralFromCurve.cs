/*
 * Builds a spiral-like open polyline from a curve's points. It uses the polyline vertices, or
 * otherwise the NURBS control points, and repeats them nTurns times. Each copy is scaled about a
 * center, with the scale easing from 1 to factor in a way shaped by power. It returns null when
 * fewer than two points are found.
 */
using System;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Flexibility
{

    public static class SpiralFromCurve
    {
        public static Curve Spc(Curve curve, Point3d center, double nTurns, double factor, double power)
        {
            Polyline pline = null;
            List<Point3d> points = null;

            if (!curve.IsPolyline())
            {
                var nurbsCurve = curve.ToNurbsCurve();
                points = new List<Point3d>();
                foreach (var cp in nurbsCurve.Points)
                {
                    points.Add(cp.Location);
                }
            }
            else
                if (curve.TryGetPolyline(out pline))
                points = new List<Point3d>(pline);
            if (points == null || points.Count < 2) return null;
            //fix the polypiline point duplication
            points.RemoveAt(points.Count - 1);

            // Point3d.Unset means no center was supplied, so the average of the remaining points
            // is used.
            if (center == Point3d.Unset)
            {
                center = Point3d.Origin;
                foreach (var pt in points)
                {
                    center += pt;
                }

                center /= points.Count;
            }

            // Fractional turns are allowed; e.g. 4 points and nTurns 2.5 give 10 samples, so the
            // last lap stops partway.
            double nSegments = points.Count * nTurns;

            List<Point3d> pts = new List<Point3d>();

            for (double i = 0; i < nSegments; i++)
            {

                // With 8 samples, t runs as (i/7)^power from 0 to 1, so the first point keeps its
                // size and the last is scaled by factor.
                double t = Math.Pow(i / (nSegments - 1), power);
                double factorUsed = 1 + (factor - 1) * t;

                Point3d currentPt = points[(int)i % points.Count];
                currentPt.Transform(Transform.Scale(center, factorUsed));

                pts.Add(currentPt);
            }

            return new PolylineCurve(pts);
        }

    }
}
