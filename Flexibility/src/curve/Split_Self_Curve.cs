using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Flexibility.Properties;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.Display;
using System.Linq;
using Rhino.Geometry.Intersect;
using Rhino;
using Rhino.Collections;

namespace Flexibility.curve
{
    /// <summary>
    /// Splits one curve at the points where it crosses itself and also outputs the crossing
    /// parameters and points.
    /// </summary>
    public class Split_Self_Curve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Split_Self_Curve class.
        /// </summary>
        public Split_Self_Curve()
          : base("Split Self Curve", "Split Self Crv",
              "  Flexibility\n\f Split Self Curve intersection",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tolerance", "t?", "Tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
                 pManager[1].Optional=true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("SplitCurves", "Crvs", "Split Curves", GH_ParamAccess.list);
            pManager.AddNumberParameter("Params", "Pa", "Param", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve curve = null;
            // 0.001 is only kept if input 1 supplies nothing; the registered default is the
            // document tolerance.
            double tol = 0.001;
            da.GetData(0, ref curve);
            da.GetData(1, ref tol);
            Curve crv = curve;


            Rhino.Geometry.Intersect.CurveIntersections intersect = Intersection.CurveSelf(crv, tol);

            List<Point3d> pointsOfInt = new List<Point3d>();
            List<double> paramOfInt = new List<double>();

            // Each self-intersection event has two parameters on the same curve, one for each pass
            // through the crossing, so both are used. The Params and Pts outputs therefore hold
            // two entries per event, in A then B order.
            foreach (var pt in intersect)
            {
                pointsOfInt.Add(pt.PointA);
                pointsOfInt.Add(pt.PointB);
                paramOfInt.Add(pt.ParameterA);
                paramOfInt.Add(pt.ParameterB);
            }

            // With no self-intersections the parameter list is empty, and Split would return no
            // pieces, so the whole curve is passed through instead.
            Curve[] Curves = paramOfInt.Count == 0 ? new Curve[] { crv } : crv.Split(paramOfInt);
            List<double> param = paramOfInt;
            List<Point3d> pts = pointsOfInt;

            da.SetDataList(0, Curves);
            da.SetDataList(1, param);
            da.SetDataList(2, pts);

            


        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.Split_Self_Curve;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1BF11499-06A6-43D9-9466-AC1B62AE9C02"); }
        }
    }
}
