/*
 * Repeats a shape curve along a rail curve, spacing consecutive copies by their own bounding
 * boxes. The shape is first centred on the rail's start. Each pass then measures the last copy,
 * finds where the rail next leaves a box around it, and centres the next copy there. The output
 * holds the centred shape plus up to count copies.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Flexibility.Gh;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Flexibility.Gh.curve
{
    public class Array_along_curve : GH_Component
    {
        public Array_along_curve()
          : base("Curve Array along curve", "Crv Array_along_curve",
            "Flexibility.Gh" + "\n\f" + " Curve Array_along_curve",
            "Flexibility.Gh", "Curve")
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
            Curve rail = null;
            int count = 0;
            da.GetData(0, ref shape);
            da.GetData(1, ref rail);
            da.GetData(2, ref count);

            List<Curve> shapes = new List<Curve>();

            BoundingBox srfbb = shape.GetBoundingBox(false);
            shape.Translate(rail.PointAtStart - srfbb.Center);

            shapes.Add(shape);

            double param = 0;

            List<Curve> look;
            // param holds the rail parameter of the latest placed copy; each pass advances it to
            // the nearest qualifying intersection.
            for (int i = 0; i < count; i++)
            {
                BoundingBox bb = shapes[i].GetBoundingBox(true);
                // The rectangle lies parallel to world XY through the box centre and spans twice
                // the box in X and Y. On a straight rail through the centres, the next copy's box
                // therefore just touches the previous one: a shape 2 wide gives a rectangle from
                // -2 to 2, and the next centre lands 2 further along.
                Rectangle3d origincrv = new Rectangle3d(new Plane(bb.Center, Vector3d.ZAxis)
                    , new Interval(2 * (bb.Min.X - bb.Center.X), 2 * (bb.Max.X - bb.Center.X))
                    , new Interval(2 * (bb.Min.Y - bb.Center.Y), 2 * (bb.Max.Y - bb.Center.Y)));

                double paramitem = double.MaxValue;
                Point3d oripoint = new Point3d();
                var int_crv = Rhino.Geometry.Intersect.Intersection.CurveCurve(rail
                    , origincrv.ToNurbsCurve(), 0.01, 0.01);
                for (int j = 0; j < int_crv.Count; j++)
                {
                    double itemlength = int_crv[j].ParameterA - param;
                    // Only crossings strictly further along the rail than param count, so copies
                    // never step back to earlier crossings.
                    if (itemlength > 0 && itemlength < paramitem)
                    {
                        paramitem = itemlength;
                        oripoint = int_crv[j].PointA;
                    }
                }
                param += paramitem;

                // If no crossing qualified, paramitem is still double.MaxValue, so param jumps
                // past the rail's end and the loop stops, just as it does when the crossing lies
                // beyond the domain.
                if (param > rail.Domain.T1)
                {
                    break;
                }

                Curve curveitem = shapes[i].DuplicateCurve();
                curveitem.Translate(oripoint - bb.Center);
                shapes.Add(curveitem);
            }
            look = shapes;

            da.SetDataList(0, look);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Array_along_curve;

        public override Guid ComponentGuid
        {
            get { return new Guid("631319BE-D1AB-4935-9597-566EC396630C"); }
        }
    }
}
