/*
 * Finds the points of a curve that lie furthest and least far along a direction, and draws a
 * curve's bounding rectangle. Extremes takes candidate parameters from ExtremeParameters and keeps
 * every candidate whose coordinate equals the largest (max) or smallest (min). Directions along
 * the +X, +Y or +Z axis compare that coordinate directly. Any other direction is handled by
 * rotating a copy of the curve so the direction lines up with X, then mapping the results back.
 * bbx reparameterizes the curve, builds a plane from three of its points, and returns one face of
 * the plane-aligned box.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;



namespace Flexibility
{
    public static class maxmin
    {
        public static void Extremes(Curve curve, out List<Point3d> max, out List<Point3d> min, Vector3d vec)
        {

            // These candidate parameters are the only places tested. max and min contain only
            // points evaluated at them.
            double[] arr = curve.ExtremeParameters(vec);
            max = new List<Point3d>();
            min = new List<Point3d>();

            //extrema in direction of vector

            List<Point3d> tempmax = new List<Point3d>();
            List<Point3d> tempmin = new List<Point3d>();
            List<Point3d> tempextreme = new List<Point3d>();
            List<double> doubleList = new List<double>();
            Vector3d direction = Vector3d.Unset;

            // A result of 1 means same direction only. An antiparallel axis such as -Y falls
            // through to the custom branch.
            if (vec.IsParallelTo(Vector3d.YAxis) == 1)
            {
                foreach (double d in arr)
                    doubleList.Add(curve.PointAt(d).Y);

                // IndexOf finds the first candidate holding the largest or smallest coordinate,
                // and its point sets the reference value.
                Point3d p1 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Max())]);
                Point3d p2 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Min())]);

                foreach (double d in arr)
                {
                    // Exact equality collects every candidate tied with the extreme. For example,
                    // both ends of a horizontal top segment go into max.
                    if (curve.PointAt(d).Y.Equals(p1.Y)) max.Add(curve.PointAt(d));
                    if (curve.PointAt(d).Y.Equals(p2.Y)) min.Add(curve.PointAt(d));
                }
                
            }

            else if (vec.IsParallelTo(Vector3d.XAxis) == 1)
            {
                foreach (double d in arr)
                    doubleList.Add(curve.PointAt(d).X);

                Point3d p1 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Max())]);
                Point3d p2 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Min())]);

                foreach (double d in arr)
                {
                    if (curve.PointAt(d).X.Equals(p1.X)) max.Add(curve.PointAt(d));
                    if (curve.PointAt(d).X.Equals(p2.X)) min.Add(curve.PointAt(d));
                }
               
                
            }

            else if (vec.IsParallelTo(Vector3d.ZAxis) == 1)
            {
                foreach (double d in arr)
                    doubleList.Add(curve.PointAt(d).Z);

                Point3d p1 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Max())]);
                Point3d p2 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Min())]);

                foreach (double d in arr)
                {
                    if (curve.PointAt(d).Z.Equals(p1.Z)) max.Add(curve.PointAt(d));
                    if (curve.PointAt(d).Z.Equals(p2.Z)) min.Add(curve.PointAt(d));
                }
            }

            else //custom direction
            {

                // vec is unitized so the angle checks work on a unit vector.
                vec.Unitize();
                Curve c1 = curve.DuplicateCurve();
                // For vec (0.707,0.707,0), the angle to -vec is 3π/4, plus π gives 7π/4, which
                // turns vec onto +X. For (0.707,-0.707,0), Y<0 selects π/4, which also turns it
                // onto +X.
                double angle = Vector3d.VectorAngle(Vector3d.XAxis, -vec) + Math.PI;

                if (vec.Y < 0 || vec.Z < 0)
                    angle = Vector3d.VectorAngle(Vector3d.XAxis, vec);

                // Both rotations pivot on the start of the copy, so the inverse returns the found
                // points to the caller's frame.
                Transform rotTrans = Transform.Rotation(angle, c1.PointAt(0));
                Transform rotTransInv = Transform.Rotation(-angle, c1.PointAt(0));
                // This rotates the copy c1, not the caller's curve; the result points are
                // mapped back through the inverse rotation.
                curve = c1;
                curve.Transform(rotTrans);
                // After rotation, the extremes are taken along X, which now stands in for vec.
                arr = curve.ExtremeParameters((Vector3d.XAxis));




                foreach (double d in arr)
                    doubleList.Add(curve.PointAt(d).X);

                Point3d p1 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Max())]);
                Point3d p2 = curve.PointAt(arr[doubleList.IndexOf(doubleList.Min())]);

                foreach (double d in arr)
                {
                    if (curve.PointAt(d).X.Equals(p1.X)) max.Add(curve.PointAt(d));
                    if (curve.PointAt(d).X.Equals(p2.X)) min.Add(curve.PointAt(d));
                }


                // The extreme points are mapped back through the inverse rotation before replacing
                // max and min.
                foreach (Point3d pt in max)
                {
                    Point3d newpt = pt;
                    newpt.Transform(rotTransInv);
                    tempmax.Add(newpt);
                }

                foreach (Point3d pt in min)
                {
                    Point3d newpt = pt;
                    newpt.Transform(rotTransInv);
                    tempmin.Add(newpt);
                }

                max = tempmax;
                min = tempmin;

            }
        }


        /// <summary>
        /// Finds the Bounding Box of a curve
        /// </summary>
        /// <param name="curve"></param>
        /// <returns>Polyline Curve representing the bounding box</returns>
        public static Curve bbx(Curve curve)
        {
            // The caller's curve is reparameterized in place to [0,1], so 0.5 and 0.98 below are
            // fractions of its parameter range.
            Interval crv_dom = new Interval(0.0, 1.0);
            curve.Domain = crv_dom;

            // The plane passes through the start, the mid-parameter point and the point at 0.98,
            // which sets the rectangle's orientation.
            Plane plane = new Plane(curve.PointAt(0), curve.PointAt(0.5), curve.PointAt(0 + 0.98));
            BoundingBox b = curve.GetBoundingBox(plane);
            List<Point3d> bneta = b.GetCorners().ToList();
            // Only the first four of the eight corners are kept, which gives one face of the box
            // as the rectangle.
            bneta.RemoveRange(4, 4);        //remove unwanted coordinates
            bneta.Add(bneta[0]);        //repeat the first corner to draw a closed curve
            NurbsCurve rectangle = new Polyline(bneta).ToNurbsCurve();
            // The corners are expressed in the plane's coordinates, so mapping from world XY to
            // the plane places the rectangle around the curve.
            rectangle.Transform(Transform.PlaneToPlane(Plane.WorldXY, plane));

            return rectangle;
        }
    }
}
