using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Rhino;
using Rhino.Geometry.Intersect;

namespace Flexibility.curve
{
    /// <summary>
    /// Flexibility GH Component:
    /// Array_along_curve
    /// </summary>
    /// 
    public class Array_along_curve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Array_along_curve class.
        /// </summary>
        public Array_along_curve()
          : base("Curve Array along curve", "Crv Array_along_curve",
              "Flexibility\n\u000c"
              + " Curve Array_along_curve", "Flexibility", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Shape ", "S", "Shape", GH_ParamAccess.item);
            pManager.AddCurveParameter("Path ", "P", "Path", GH_ParamAccess.item);
            pManager.AddIntegerParameter("count", "n?", "count", GH_ParamAccess.item, 12);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve ", "C", "Curve", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve S = null;
            Curve P = null;
            int count = 0;
            da.GetData(0, ref S);
            da.GetData(1, ref P);
            da.GetData(2, ref count);
            List<Curve> shapes = new List<Curve>();
            // Both S and P must be supplied; this code has no null check for them.
            BoundingBox bb = S.GetBoundingBox(false);
            // The first shape is moved so its bounding box center sits on the path start.
            S.Translate(P.PointAtStart - bb.Center);
            shapes.Add(S);
            double del = 0;
            for (int i = 0; i < count; i++)
            {
                BoundingBox c = shapes[i].GetBoundingBox(true);
                // A rectangle twice the shape's box size is centered on the current copy. Where
                // the path crosses it, the next copy is placed, so spacing follows the shape size.
                Rectangle3d r = new Rectangle3d(new Plane(c.Center, Vector3d.ZAxis), new Interval(2*(c.Min.X - c.Center.X), 2*(c.Max.X - c.Center.X)), new Interval(2*(c.Min.Y - c.Center.Y), 2*(c.Max.Y - c.Center.Y)));
                double min = double.MaxValue;
                Point3d ip = new Point3d();
                // Both intersection tolerances are fixed at 0.01, not the document tolerance.
                CurveIntersections intersect = Intersection.CurveCurve(P, r.ToNurbsCurve(), 0.01,0.01);
                  for (int j = 0; j < intersect.Count; j++)
                    {
                        // Only crossings beyond the path parameter reached so far count, and the
                        // nearest one wins. This stops the array from stepping backwards.
                        double d = intersect[j].ParameterA - del;
                        if (d > 0 && d < min)
                        {
                            min = d;
                            ip = intersect[j].PointA;
                        }
                    }
                // When nothing lies ahead, min stays at double.MaxValue, del goes past T1, and the
                // loop stops. Output then holds up to count + 1 curves, counting the first.
                del += min;
                if (del > P.Domain.T1)
                {
                    break;
                }
                Curve transC = shapes[i].DuplicateCurve();
                transC.Translate(ip - c.Center);
                shapes.Add(transC);
            }
            da.SetDataList(0, shapes);
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Array_along_curve;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("631319BE-D1AB-4935-9597-566EC396630C"); }
        }
    }
}
