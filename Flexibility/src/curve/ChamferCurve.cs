/*
 * Replaces the corner between two curves with a chamfer, on one side or on both sides. The curves
 * are optionally reversed and passed through RP. A near-zero fillet then trims them at a pick
 * point on each curve. The trimmed pieces go through the RP helpers conect and ChamferCrve with
 * the two distances. For both sides, the first chamfered pieces are filleted and chamfered again
 * at the opposite pick points. Output 0 gives the pieces and output 1 the joined result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using RH = Rhino.Geometry;
using V = System.Windows;
using GH = Grasshopper;

namespace Flexibility.curve
{
    public class ChamferCurve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ChamferCurve class.
        /// </summary>
        public ChamferCurve() : base("Chamfer Curve", "ChamferCurve", "Flexibility\n\f ChamferCurve ", "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CrvA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CrvB", "CurveB", GH_ParamAccess.item);
            pManager.AddNumberParameter("distA", "d-A", "Distance Chamfer Curve A", GH_ParamAccess.item, 0.85);
            pManager.AddNumberParameter("distB", "d-B", "Distance Chamfer Curve B", GH_ParamAccess.item, 0.35);
            pManager.AddBooleanParameter("ExtendArc", "exArc?", "ExtendArc", GH_ParamAccess.item, false);
            // Values 1 and 3 use the opposite pick points; values 2 and 3 build a chamfer at both
            // corners.
            pManager.AddIntegerParameter("ChangeSide", "side?", "Change side?\nside1=0\nside2=1\nBothSide1=2\nBothSide2=3", GH_ParamAccess.item, 0);
            var hdg = pManager[5] as Grasshopper.Kernel.Parameters.Param_Integer;
            hdg.AddNamedValue("side1", 0);
            hdg.AddNamedValue("side2", 1);
            hdg.AddNamedValue("BothSide1 ", 2);
            hdg.AddNamedValue("BothSide 2", 3);
            // When both point lists are supplied, their first entries replace the computed pick
            // points.
            pManager.AddPointParameter("Point.A", "Pt.A", "Point in Curve A\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddPointParameter("Point.B", "Pt.B", "Point in Curve B\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Swap", "Swap", "Swap for connect Curve  maybe help!", GH_ParamAccess.item, false);
            // Flip is read as Dir and decides which input curves are reversed before any pick
            // point is found.
            pManager.AddIntegerParameter("Flip?", "Flip", "FlipCurves?\nNone=0\nFlip CurveA=1\nFlip CurveB=2\nFlip Curve Aand CurveB=3", GH_ParamAccess.item, 0);

            var fd = pManager[9] as Grasshopper.Kernel.Parameters.Param_Integer;
            fd.AddNamedValue("None", 0);
            fd.AddNamedValue("Flip CurveA", 1);
            fd.AddNamedValue("Flip CurveB ", 2);
            fd.AddNamedValue("Flip Curve Aand CurveB", 3);


            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[9].Optional = true;



        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("curve", "C", "ChamferCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("curve.J", "C.J", "ChamferCurve(Join it )", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve a = null;
            Curve b = null;
            double distA = 2;
            double distB = 2;
            bool ExtendArc = false;
            int side = 0;
            List<Point3d> PointA = new List<Point3d>();
            List<Point3d> PointB = new List<Point3d>();
            bool Swap = false;
            int Dir = 2;



            da.GetData<Curve>(0, ref a);
            da.GetData<Curve>(1, ref b);
            da.GetData<double>(2, ref distA);
            da.GetData<double>(3, ref distB);
            da.GetData<bool>(4, ref ExtendArc);
            da.GetData<int>(5, ref side);
            da.GetDataList<Point3d>(6, PointA);
            da.GetDataList<Point3d>(7, PointA);
            da.GetData(8, ref Swap);
            da.GetData<int>(9, ref Dir);



            // Message sets the text shown under the component on the canvas.
            Message = "One side";

            List<Curve> curves = new List<Curve>();
            List<Curve> curves2 = new List<Curve>();




            if (Dir == 1)
                a.Reverse();
            if (Dir == 2)
                b.Reverse();
            if (Dir == 3)
            {
                b.Reverse();
                a.Reverse();
            }

            Curve A_New = a;
            Curve B_New = b;

            bool ExtendArc2 = ExtendArc;
            RP.reparametrizeCurve( ref A_New);
            RP.reparametrizeCurve( ref B_New);



            Point3d pointA;
            Point3d pointB;
            // The closest points between the two curves are the default pick points, near where
            // the curves meet.
            bool bool1 = A_New.ClosestPoints(B_New, out pointA, out pointB);
            Point3d points1 = A_New.PointAt(0);
            Point3d points2 = A_New.PointAt(1);
            Point3d point3 = B_New.PointAt(0);
            Point3d point4 = B_New.PointAt(1);
            // Example: if pointA equals A_New.PointAt(0), pointA becomes A_New.PointAt(1);
            // otherwise it becomes PointAt(0). B is handled the same way.
            if (side == 1 || side == 3)
            {
                pointA = points1.Equals(pointA) ? points2 : points1;
                pointB = point3.Equals(pointB) ? point4 : point3;
            }
            if (da.GetDataList<Point3d>(6, PointA) && da.GetDataList(7, PointB))
            {
                pointA = PointA[0];
                pointB = PointB[0];
            }
            // A radius of 0.001 with trimming on and joining off makes an almost sharp fillet, so
            // indices 0 and 1 of the result are the two trimmed curves used later.
            Curve[] curvesa = Curve.CreateFilletCurves(A_New, pointA, B_New, pointB, 0.001, false, true, ExtendArc2, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

            // BothSide or one side
            if (side >= 2)
            {
                Message = "Bothside";
                // These points are the counterparts of the current pick points and become the
                // picks for the second corner.
                Point3d tw = points1.Equals(pointA) ? points2 : points1;
                Point3d outt = point3.Equals(pointB) ? point4 : point3;
                // Supplied points give the second corners only when both lists hold two entries.
                if (da.GetDataList<Point3d>(6, PointA) && da.GetDataList(7, PointB))
                {
                    pointA = PointA[0];
                    pointB = PointB[0];
                    if (PointA.Count > 1 && PointB.Count > 1) { tw = PointA[1]; outt = PointB[1]; }
                }
                // This repeats the fillet with the current picks and supplies the pieces for the
                // first corner.
                Curve[] curvesb = Curve.CreateFilletCurves(A_New, pointA, B_New, pointB, 0.001, false, true, ExtendArc2, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);


                Curve p0 = curvesb[0];
                Curve p1 = curvesb[1];
                // Swap exchanges the two pieces before they are passed to conect.
                if (Swap) RP.swap(ref p0, ref p1);

                List<Curve> test2 = RP.conect(p0, p1, 100);
                test2 = RP.ChamferCrve(test2[1], test2[0], distA, distB); // conect gives [B, A]
                // Only item 2 of the first chamfer result is kept; items 0 and 1 feed the second
                // corner.
                curves.Add(test2[2]);

                // The second corner is made on the pieces left by the first chamfer, at the
                // opposite pick points.
                Curve[] curvesc = Curve.CreateFilletCurves(test2[0], tw, test2[1], outt, 0.001, false, true, ExtendArc2, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

                Curve p31 = curvesc[0];
                Curve p30 = curvesc[1];
                if (Swap) RP.swap(ref p31, ref p30);

                test2 = RP.conect(p31, p30, 100);
                test2 = RP.ChamferCrve(test2[1], test2[0], distA, distB); // conect gives [B, A]

                // Every piece from the second chamfer is added after the one kept from the first.
                curves.AddRange(test2);

                da.SetDataList(0, curves);
                // Output 1 joins the pieces with JoinCurves' default tolerance.
                da.SetDataList(1, Curve.JoinCurves(curves));

            }

            else if (side < 2)
            {
                // On one side, the fillet pieces pass through conect and ChamferCrve once, and
                // both outputs are set from that one result.
                List<Curve> test2 = RP.conect(curvesa[0], curvesa[1], 50);

                test2 = RP.ChamferCrve(test2[1], test2[0], distA, distB); // conect gives [B, A]

                da.SetDataList(0, test2);
                da.SetDataList(1, Curve.JoinCurves(test2));
            }

        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }

        }

        protected override System.Drawing.Bitmap Icon
        {

            get { return Properties.Resources.ChamferCurveVarible; }
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("28BB001D-5DCE-4D4B-86FE-E22548BD5528"); }
        }
    }
}
