/*
 * Connects two curves with tiny fillets at one or both places and outputs the separate pieces plus
 * a joined version. SolveInstance may first reverse either curve and passes both through
 * RP.reparametrizeCurve. It then picks the connection points: the closest points between the
 * curves, the far endpoints when ChangeSide is 1 or 3, or the first user points when both point
 * inputs yield data. One fillet of radius 0.001 is made there. For ChangeSide 2 or 3, a second
 * fillet is made on the curves returned from the first, at a second pair of points.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;


namespace Flexibility.Gh.curve
{
    public class ConnectCurve : GH_Component
    {
        public ConnectCurve() : base("ConnectCurve", "ConnectCrv", "Flexibility.Gh\n\f Connect Curves ", "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CurveA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CurveB", "CurveB", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ExtendArc", "exArc?", "ExtendArc", GH_ParamAccess.item, false);
            // 0 and 1 connect at one place, 2 and 3 at two. 1 and 3 start from endpoints instead
            // of the closest points.
            pManager.AddIntegerParameter("ChangeSide", "side?", "Change side?", GH_ParamAccess.item, 0);
            // In the both-sides mode each point list must supply two points: the first for the
            // first fillet and the second for the second.
            pManager.AddPointParameter("Point.A", "Pt.A", "Point in Curve A\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list); //4
            pManager.AddPointParameter("Point.B", "Pt.B", "Point in Curve B\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);//5
            pManager.AddBooleanParameter("Swap", "Swap", "Swap for connect Curve  maybe help!", GH_ParamAccess.item,false); //6

            ((Param_Integer)pManager[3]).AddNamedValue("side1", 0);
            ((Param_Integer)pManager[3]).AddNamedValue("side2", 1);
            ((Param_Integer)pManager[3]).AddNamedValue("BothSide1 ", 2);
            ((Param_Integer)pManager[3]).AddNamedValue("BothSide 2", 3);

            pManager.AddIntegerParameter("Flip?", "Flip", "FlipCurves?", GH_ParamAccess.item, 0); //7
            ((Param_Integer)pManager[7]).AddNamedValue("None", 0);
            ((Param_Integer)pManager[7]).AddNamedValue("Flip CurveA", 1);
            ((Param_Integer)pManager[7]).AddNamedValue("Flip CurveB ", 2);
            ((Param_Integer)pManager[7]).AddNamedValue("Flip Curve Aand CurveB", 3);
            pManager[7].Optional = true;


            pManager[4].Optional = true;
            pManager[5].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Connect", "Connect", "ConnectCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Connect(Join)", "ConnectJoin", "ConnectCurve(Join it )", GH_ParamAccess.list);
        }
        protected override void BeforeSolveInstance()
        {
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crvA = null;
            Curve crvB = null;
            bool exArc = false;
            int ChangeSide = 0;
            List<Point3d> putPtA = new List<Point3d>();
            List<Point3d> putPtB = new List<Point3d>();
            bool Swap = false ;
            int flip = 2;


            DA.GetData(0, ref crvA);
            DA.GetData(1, ref crvB);
            DA.GetData(2, ref exArc);
            DA.GetData(3, ref ChangeSide);
            DA.GetDataList(4, putPtA);
            DA.GetDataList(5, putPtA);
            DA.GetData(6, ref Swap);
            DA.GetData(7, ref flip);
            Message = "One side";

            var closedCrv = new List<Curve>();
            var conect = new List<Curve>();
            // Reversing changes which end is PointAt(0) and which is PointAt(1), and so changes
            // which endpoints the comparisons below pick.
            if (flip == 1)
                crvA.Reverse();
            if (flip == 2)
                crvB.Reverse();
            if (flip == 3)
            {
                crvB.Reverse();
                crvA.Reverse();
            }


            Curve RepaimitCrvA = crvA;
            Curve repCrvB = crvB;
            bool exttendarc = exArc;
            RP.reparametrizeCurve(ref RepaimitCrvA);
            RP.reparametrizeCurve(ref repCrvB);

            Point3d p0A, p0B;
            p0A = new Point3d();
            p0B = new Point3d();
            // ClosestPoints writes the nearest pair of points between the two curves into p0A and
            // p0B.
            var Con = RepaimitCrvA.ClosestPoints(repCrvB, out p0A, out p0B);

            Point3d crvA0 = RepaimitCrvA.PointAt(0);
            Point3d crvA1 = RepaimitCrvA.PointAt(1);
            Point3d crvB0 = repCrvB.PointAt(0);
            Point3d crvB1 = repCrvB.PointAt(1);
            if (ChangeSide == 1 || ChangeSide == 3)
            {
                // Equals compares coordinates exactly. Only a closest point lying exactly on crvA0
                // moves to crvA1; every other closest point, interior ones included, becomes
                // crvA0. The same rule applies to curve B.
                p0A = crvA0.Equals(p0A) ? crvA1 : crvA0;
                p0B = crvB0.Equals(p0B) ? crvB1 : crvB0;
            }

            // User points take over only when both lists yield data. GetDataList returns false for
            // an empty input.
            if (DA.GetDataList(4, putPtA) && DA.GetDataList(5, putPtB))
            {
                p0A = putPtA[0];
                p0B = putPtB[0];
            }

            // Radius 0.001, join off and trim on, so separate pieces come back. Only the one-side
            // branch uses this result.
            Curve[] fill = Curve.CreateFilletCurves(
            RepaimitCrvA, p0A, repCrvB, p0B, 0.001,
            false, true, exttendarc,
            RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);


            // ChangeSide 2 and above take this branch. Every other value, negatives included,
            // takes the one-side branch.
            if (ChangeSide >= 2)
            {
                Message = "Bothside";
                // The second pair is the endpoint of each curve opposite p0A and p0B, found with
                // the same exact comparison as above.
                Point3d p1A = crvA0.Equals(p0A) ? crvA1 : crvA0;
                Point3d p1B = crvB0.Equals(p0B) ? crvB1 : crvB0;


                if (DA.GetDataList(4, putPtA) && DA.GetDataList(5, putPtB))
                {
                    p0A = putPtA[0];
                    p0B = putPtB[0];
                    p1A = putPtA[1];
                    p1B = putPtB[1];
                }

                Curve[] flip1 =Curve.CreateFilletCurves(
                    RepaimitCrvA, p0A, repCrvB, p0B, 0.001,
                false, true, exttendarc,
                RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                // The code expects at least two fillet pieces; with fewer the solve stops here.
                if (flip1 == null || flip1.Length < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet could not be created."); return; }
                Curve f1 = flip1[0];
                Curve f2 = flip1[1];
                if (Swap)
                    RP.swap(ref f1, ref f2);

                // The first two curves of this RP.conect result become the inputs of the second
                // fillet, so it must hold at least two.
                conect.AddRange(RP.conect(f1, f2, 100));

                // The second fillet uses the same radius and flags, applied to the connected
                // curves at p1A and p1B.
                Curve[] flip2 = Curve.CreateFilletCurves(
                    conect[0], p1A, conect[1], p1B, 0.001,
                false, true, exttendarc,
                RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    Curve f3 = flip2[0];
                Curve f4 = flip2[1];
                if (Swap)
                    RP.swap(ref f3, ref f4);

                closedCrv.AddRange(RP.conect(f3, f4, 100));

                // Output 0 receives the separate curves, and output 1 receives whatever JoinCurves
                // makes of them.
                DA.SetDataList(0, closedCrv);
                DA.SetDataList(1, Curve.JoinCurves(closedCrv));

            }
            else if (ChangeSide < 2)
            {
                if (fill == null || fill.Length < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet could not be created."); return; }
                // The unjoined output passes 50 as the third argument. The joined output calls
                // RP.conect on NURBS copies without that argument.
                DA.SetDataList(0, RP.conect(fill[0], fill[1], 50));
                var crvJoin = Curve.JoinCurves(RP.conect(fill[0].ToNurbsCurve(), fill[1].ToNurbsCurve()));
                DA.SetDataList(1, crvJoin);
            }

        }



        protected override Bitmap Icon => Properties.Resources.Connect;
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        public override Guid ComponentGuid => new Guid("78BB001D-5DCE-4D4B-86FE-E62548BD5524");
    }
}
