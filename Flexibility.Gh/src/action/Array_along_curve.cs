/*
 * Lays copies of a shape curve one after another along a path curve. The shape is first centred on
 * the path start. Each later copy is placed where the path crosses a rectangle twice the size of
 * the previous copy's bounding box, using the nearest crossing further along the path. The loop
 * stops after count copies, or earlier once no crossing lies ahead.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Flexibility.Gh.Properties;

namespace Flexibility.Gh.action
{
    public class Array_along_curve : GH_Component
    {
        public Array_along_curve()
          : base("Curve Array along curve", "Crv Array_along_curve",
            "Flexibility.Gh-Curve Array_along_curve",
            "Flexibility.Gh", "Action")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Shape ", "Shape", "Shape", GH_ParamAccess.item);
            pManager.AddCurveParameter("Path ", "Path", "Path", GH_ParamAccess.item);
            pManager.AddIntegerParameter("count", "count", "count", GH_ParamAccess.item, 12);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve ", "Crv", "Curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve shape = null;
            Curve path = null;
            int count = 0;

            da.GetData(0, ref shape);
            da.GetData(1, ref path);
            da.GetData(2, ref count);

            List<Curve> curveArray = new List<Curve>();

            BoundingBox box = shape.GetBoundingBox(false);

            // The input shape itself is moved and becomes the first list item, with its box centre
            // on the path start.
            shape.Translate(path.PointAtStart - box.Center);
            curveArray.Add(shape);

            double previousLength = 0.0;

            // At most count copies follow the placed shape, so the list holds up to count + 1
            // curves.
            for(int i = 0; i < count; i++)
            {
                BoundingBox current = curveArray[i].GetBoundingBox(true);

                // The intervals are offsets from the box centre, doubled. For example, a box from
                // X 0 to 4 has its centre at 2, which gives an interval from -4 to 4. That makes
                // the rectangle 8 wide, so a straight path through the centre leaves it one box
                // width away and copies sit edge to edge.
                Rectangle3d rectangle = new Rectangle3d(new Plane(current.Center, Vector3d.ZAxis), new Interval(2.0 * (current.Min.X - current.Center.X), 2.0 * (current.Max.X - current.Center.X)), new Interval(2.0 * (current.Min.Y - current.Center.Y), 2.0 * (current.Max.Y - current.Center.Y)));

                double nextLength = double.MaxValue;
                Point3d nextPoint = new Point3d();

                CurveIntersections intersections = Intersection.CurveCurve(path, rectangle.ToNurbsCurve(), 0.01, 0.01);

                for (int j = 0; j < intersections.Count; j++)
                {
                    // ray is how far this crossing lies past the last chosen path parameter. Only
                    // crossings strictly ahead count, and the nearest one wins, so placement
                    // always moves forward along the path.
                    double ray = intersections[j].ParameterA - previousLength;

                    if(ray > 0.0 && ray < nextLength)
                    {
                        nextLength = ray;
                        nextPoint = intersections[j].PointA;
                    }
                }

                // Adding the gap sets previousLength to the chosen crossing's parameter. If no
                // crossing was ahead, nextLength is still double.MaxValue, the sum exceeds T1 and
                // the loop ends.
                previousLength += nextLength;

                if(previousLength > path.Domain.T1)
                {
                    break;
                }

                Curve next = curveArray[i].DuplicateCurve();
                // Each copy is made from the previous one and only translated, so its box centre
                // lands on the crossing point.
                next.Translate(nextPoint - current.Center);
                curveArray.Add(next);
            }

            da.SetDataList(0, curveArray);
        }

        protected override System.Drawing.Bitmap Icon => Resources.Array_along_curve;


        public override Guid ComponentGuid
        {
            get { return new Guid("631319BE-D1AB-4935-9597-566EC396630C"); }
        }
    }
}
