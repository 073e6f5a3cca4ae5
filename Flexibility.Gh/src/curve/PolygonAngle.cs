/*
 * Reads a curve as a polyline and returns the angle at each corner in degrees, plus 360 minus that
 * angle. Closed polylines get one angle per segment, with the first corner joining the last
 * segment to the first. Open ones skip the start, so only interior vertices are measured.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class PolygonAngle : GH_Component
    {
        public PolygonAngle() : base("PolygonAngle", "PolygonAngle", "Flexibility.Gh\n\f PolygonAngle", "Flexibility.Gh", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("polyline", "pLine", "PolyLine", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("angle", "angle", "angle", GH_ParamAccess.list);
            pManager.AddNumberParameter("completedAngle", "completedAngle", "completedAngle", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve polygonAngle = null;

            da.GetData(0, ref polygonAngle);
            var polygon = new Polyline();
            var fce = polygonAngle.ToPolyline(0.000001, 0.000001, 0, 0);

            polygon = fce.ToPolyline();
            var angles = new List<double>();
            var anglesComp = new List<double>();
            var j = 1;
            var i = 0;

            var Count = polygon.SegmentCount;
            // A closed planar polygon measures each corner on its plane, turned to run
            // counter-clockwise, so reflex corners read above 180 degrees.
            var plane = Plane.WorldXY;
            var inPlane = polygon.IsClosed && fce.TryGetPlane(out plane);
            if (inPlane && fce.ClosedCurveOrientation(plane) == CurveOrientation.Clockwise)
                plane.Flip();
            if (polygon.IsClosed)
            {
                j = 0;
            }

            for (var index = j; index < Count; index++)
            {
                // i is the segment before the corner, wrapping to the last segment when index is 0
                // on a closed polygon.
                i = index == 0 ? Count - 1 : index - 1;
                // Both vectors point into the corner vertex, one along the previous segment and
                // one back along the next, so their angle is the corner angle. Measuring in the
                // plane gives 0 to 360; otherwise the result is the unsigned angle up to 180.
                angles.Add(inPlane
                    ? Rhino.RhinoMath.ToDegrees(Vector3d.VectorAngle(polygon.GetSegments()[index].PointAt(0) - polygon.GetSegments()[index].PointAt(1), new Vector3d(polygon.GetSegments()[i].PointAt(1) - polygon.GetSegments()[i].PointAt(0)), plane))
                    : (Rhino.RhinoMath.ToDegrees(Vector3d.VectorAngle(new Vector3d(polygon.GetSegments()[i].PointAt(1) - polygon.GetSegments()[i].PointAt(0)), polygon.GetSegments()[index].PointAt(0) - polygon.GetSegments()[index].PointAt(1)))));
            }

            // Example: a square gives angles of 90 and completed angles of 270.
            foreach (var angle in angles)
                anglesComp.Add(360 - angle);

            da.SetDataList(0, angles);
            da.SetDataList(1, anglesComp);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ang_plllll;

        public override Guid ComponentGuid
        {
            get { return new Guid("7D83FC02-2954-4A76-8EA1-E7CEBAB21ACA"); }
        }
    }
}
