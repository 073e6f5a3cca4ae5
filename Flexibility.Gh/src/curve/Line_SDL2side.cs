using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    /// <summary>
    /// Grasshopper component that builds one straight line through a point, extending a given
    /// length each way along a direction.
    /// </summary>
    public class Line_SDL2side : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Line_SDL2side class.
        /// </summary>
        public Line_SDL2side()
          : base("Line SDL2side", "LineS2sid",
              "Flexibility.Gh\n\f LineSDL2sid", "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("StartPt", "start", "StartPoint", GH_ParamAccess.item, new Point3d(0, 0, 0));
            // Direction only sets orientation; the Line constructor uses the lengths supplied
            // separately.
            pManager.AddVectorParameter("Direction", "D", "Direction Vector", GH_ParamAccess.item, new Vector3d(2, 8, 0));
            pManager.AddNumberParameter("Side1Lenght", "Side1", "Side1Lenght", GH_ParamAccess.item, 2.500);
            pManager.AddNumberParameter("Side2Lenght", "Side2", "Side2tLenght", GH_ParamAccess.item, 2.500);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Line", "Line", "Line", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d Point = new Point3d(0, 0, 0);
            // Left as the zero vector when no direction arrives, so no valid line can be built.
            Vector3d Direction = new Vector3d();
            double Line1 = 2.5;
            double Line2 = 2.5;

            da.GetData(0, ref Point);
            da.GetData(1, ref Direction);
            da.GetData(2, ref Line1);
            da.GetData(3, ref Line2);


            Curve[] crvs;
            List<Curve> data = new List<Curve>();

            // Side 1 runs Line1 along Direction from the point.
            NurbsCurve Line_1 = NurbsCurve.CreateFromLine(new Line(Point, Direction, Line1));
            // A negative length runs the second segment the opposite way from the same start
            // point.
            NurbsCurve Line_2 = NurbsCurve.CreateFromLine(new Line(Point, Direction, -Line2));
            data.Add(Line_1);
            data.Add(Line_2);
            // Both segments share the start point, so the join is expected to give a single curve;
            // an empty result would fail on crvs[0].
            crvs = Curve.JoinCurves(data);
            var Lines = crvs[0].ToNurbsCurve();
            // Rebuilding to degree 1 with 2 control points asks for a simple straight curve; total
            // length is Line1 + Line2, 5.0 by default.
            var rebuildCurve = Lines.Rebuild(2, 1, false);
            da.SetData(0, rebuildCurve);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Sdl2side;
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0F8AF609-CE3E-486B-A9FA-91EF99899F18"); }
        }
    }
}
