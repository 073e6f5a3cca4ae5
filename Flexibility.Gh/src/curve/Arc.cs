/*
 * Builds a circular arc from a center and a start point, and also outputs the two radius lines.
 * The arc ends either in the direction of an end point or after a given sweep in degrees. A zero
 * Angle selects the three-point mode in arc1 and any other value selects the angle mode in arc2;
 * both return the arc and fill the line list through an out parameter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Flexibility.Gh;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Flexibility.Gh.curve
{
    public class Arc : GH_Component
    {
        public Arc()
          : base("Arc", "Arc",
            "Flexibility.Gh" + "\n\f" + "Arc start center End or Angle",
            "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("center", "C", "center", GH_ParamAccess.item);
            pManager.AddPointParameter("start", "S", "start", GH_ParamAccess.item);
            pManager.AddPointParameter("end", "E", "end", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle", "Angle", "Angle", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("flip", "flip", "flip", GH_ParamAccess.item, false);
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddArcParameter("Arc", "Arc", "Arc", GH_ParamAccess.item);
            pManager.AddLineParameter("l", "l", "l", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d center = new Point3d();
            Point3d start = new Point3d();
            Point3d end = new Point3d();
            double an = 0;
            bool flip = false;

            da.GetData(0, ref center);
            da.GetData(1, ref start);
            da.GetData(2, ref end);
            da.GetData(3, ref an);
            da.GetData(4, ref flip);

            List<Line> LineOut;
            Rhino.Geometry.Arc arc = new Rhino.Geometry.Arc();
            // An Angle of exactly zero, which is its default, means the end point is used; a
            // nonzero Angle ignores the end point entirely.
            if (an == 0)
                arc = arc1(center, start, end, flip, out LineOut);
            else
                arc = arc2(center, start, an, out LineOut, flip);
            da.SetData(0, arc);
            da.SetDataList(1, LineOut);
        }

        /// <summary>
        /// The plane through center, start and end has its origin at center and its X axis toward
        /// start, so the arc begins at start and sweeps toward end. The radius comes from start
        /// alone: end only sets the direction, and its own distance from center is ignored.
        /// </summary>
        private Rhino.Geometry.Arc arc1(Point3d center, Point3d start, Point3d end, bool flip, out List<Line> li)
        {
            Vector3d vs = new Vector3d(start - center);
            Vector3d ve = new Vector3d(end - center);
            Plane base1 = new Plane(center, start, end);
            double an = Vector3d.VectorAngle(vs, ve);
            // VectorAngle gives the smaller angle, between 0 and pi. Taking the rest of the full turn
            // on a plane with reversed Y axis sweeps the other way round; for example, 90 degrees
            // becomes 270 degrees in the opposite direction.
            if (flip)
            {
                an = (2 * Math.PI) - an;
                base1 = new Plane(center, base1.XAxis, -base1.YAxis);
            }
            double radias = vs.Length;
            Rhino.Geometry.Arc arc = new Rhino.Geometry.Arc(base1, radias, an);

            li = new List<Line>() { new Line(center, start), new Line(center, end) };
            return arc;
        }
        /// <summary>
        /// The plane's Y axis is the start direction crossed with world Z. So when start lies due
        /// +X of center, Y points along -Y, and a positive angle sweeps clockwise seen from above.
        /// </summary>
        private Rhino.Geometry.Arc arc2(Point3d center, Point3d start, double degrees, out List<Line> li, bool flip)
        {

            Vector3d normal = new Vector3d(start - center);
            Vector3d v = Vector3d.CrossProduct(normal, Vector3d.ZAxis);
            Plane base1 = new Plane(center, normal, v);

            double radias = normal.Length;

            double angle = RhinoMath.ToRadians(degrees);
            angle = flip ? angle * -1 : angle;
            // Arc needs a positive sweep, so a negative angle is made positive and the plane's Y
            // axis is reversed instead. For example, 90 degrees with flip becomes -pi/2, then pi/2
            // on the reversed plane, which mirrors the unflipped arc.
            if (angle < 0)
            {
                angle = -angle;
                base1 = new Plane(center, base1.XAxis, -base1.YAxis);
            }
            Rhino.Geometry.Arc arc = new Rhino.Geometry.Arc(base1, radias, angle);

            // The second line ends at the computed arc end, because this mode has no end point
            // input.
            li = new List<Line>() { new Line(center, start), new Line(center, arc.EndPoint) };
            return arc;


        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.arc_se_c;

        public override Guid ComponentGuid => new Guid("862F65C1-ECC1-4F97-81C2-82F8C4BB9D11");


    }
}
