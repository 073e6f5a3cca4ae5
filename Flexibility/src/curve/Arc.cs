using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;


namespace Flexibility.curve
{
    /// <summary>
    /// Flexibility GH Component:
    /// Arc
    /// </summary>
    /// 
    public class Arc : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Arc class.
        /// </summary>
        public Arc()
          : base("Arc", "Arc",
              "Flexibility\n\u000c"
              + "Arc start center End or Angle", "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("center", "C", "center", GH_ParamAccess.item);
            pManager.AddPointParameter("start", "S", "start", GH_ParamAccess.item);
            pManager.AddPointParameter("end", "E", "end", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle", "Ang", "Angle", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("flip", "f?", "flip", GH_ParamAccess.item, false);
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddArcParameter("Arc", "A", "Arc", GH_ParamAccess.item);
            pManager.AddLineParameter("l", "l", "l", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The da object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {

            Point3d center = new Point3d();
            Point3d start = new Point3d();
            Point3d end = new Point3d();
            double Angle = 0;
            bool flip = false;


            da.GetData(0, ref center);
            da.GetData(1, ref start);
            da.GetData(2, ref end);
            da.GetData(3, ref Angle);
            da.GetData(4, ref flip);
            List<Line> li = new List<Line>();
            Rhino.Geometry.Arc arc = new Rhino.Geometry.Arc();

            // An angle of exactly zero (the default) means the end point defines the sweep; any
            // other angle ignores the end point.
            if (Angle == 0) arc = arc1(center, start, end, flip, out li); else
                arc = arc2(center, start, Angle, out li, flip);


            da.SetData(0, arc);
            da.SetDataList(1, li);
        }

        private Rhino.Geometry.Arc arc1(Point3d center, Point3d start, Point3d end, bool flip, out List<Line> li)
        {
            Vector3d v1 = new Vector3d(start - center);
            Vector3d v2 = new Vector3d(end - center);
            // The plane's X axis points from center to start, so the arc begins at the start
            // point. If the three points are collinear, the plane is invalid.
            Plane p = new Plane(center, start, end);

            // VectorAngle returns a value from 0 to pi, so without flip the arc takes the short
            // way round toward end.
            double a = Vector3d.VectorAngle(v1, v2);
            // With flip the angle becomes negative, from -2pi to -pi. Example: 90 degrees becomes
            // -270 degrees, the long way round.
            if (flip) { a -= (RhinoMath.TwoPI); }
            // The radius comes from the start point only; end sets just the direction and sweep,
            // not whether the arc passes through it.
            double l = v1.Length;

            Rhino.Geometry.Arc arc = new Rhino.Geometry.Arc(p, l, a);

            li = new List<Line>() { new Line(center, start), new Line(center, end) };

            return arc;
        }

        private Rhino.Geometry.Arc arc2(Point3d c, Point3d s, double a, out List<Line> li, bool flip)
        {
            Vector3d v1 = new Vector3d(s - c);
            // The plane is built perpendicular to world Z, so angle mode gives an arc parallel to
            // XY. A start vector parallel to Z gives a zero cross product.
            Vector3d v2 = Vector3d.CrossProduct(v1, Vector3d.ZAxis);
            Plane p = new Plane(c, v1, v2);
            double l = v1.Length;

            // The Angle input is in degrees. Example: 90 gives pi/2, and flip makes it -pi/2,
            // which sweeps the other way.
            double a1 = RhinoMath.ToRadians(a);

            a1 = (flip) ? a1 * -1.0 : a1;

            Rhino.Geometry.Arc arc = new Rhino.Geometry.Arc(p, l, a1);
            li = new List<Line>() { new Line(c, s), new Line(c, arc.EndPoint) };
            return arc;
        }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.arc_se_c;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("862F65C1-ECC1-4F97-81C2-82F8C4BB9D11");
    }
}
