/*
 * Grasshopper component that links two curves with fillets at one or two pick locations and
 * outputs the pieces both separately and joined. SolveInstance may reverse the input curves and
 * passes each to RP.reparametrizeCurve. It then chooses pick points: by default the closest points
 * between the curves, the far ends when the side option asks for them, or the first entries of
 * both point lists when both lists are supplied. The one-side modes fillet once. The both-side
 * modes fillet once, pass the pair through RP.conect, then fillet that output again at a second
 * pair of points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Rhino;
using System.Linq;
using Flexibility.Properties;

namespace Flexibility.curve
{
    public class ConnectCurve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ConnectCurve class.
        /// </summary>
        public ConnectCurve() : base("Connect Curve", "ConnectCrv", "Flexibility\n\f Connect Curves ","Flexibility","Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CrvA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CrvB", "CurveB", GH_ParamAccess.item);
            // Passed as the arcExtension flag of every CreateFilletCurves call.
            pManager.AddBooleanParameter("ExtendArc", "exArc?", "ExtendArc", GH_ParamAccess.item, false);
            // Modes 0 and 1 fillet once and modes 2 and 3 fillet twice; modes 1 and 3 move the
            // first pick points to the curve ends away from the closest points.
            pManager.AddIntegerParameter("ChangeSide", "side?", "Change side?", GH_ParamAccess.item, 0);
            Param_Integer SideOptins = (Param_Integer)pManager[3];
            SideOptins.AddNamedValue("side1", 0);
            SideOptins.AddNamedValue("side2", 1);
            SideOptins.AddNamedValue("BothSide1 ", 2);
            SideOptins.AddNamedValue("BothSide 2", 3);


            // The computed pick points are overridden only when both point lists are present; in
            // the both-side modes each list needs at least two points, because indexes 0 and 1 are
            // read.
            pManager.AddPointParameter("Point.A", "Pt.A", "Point in Curve A\n" +
                " if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddPointParameter("Point.B", "Pt.B", "Point in Curve B\n" +
                " if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);


            pManager.AddBooleanParameter("Swap", "Swap", "Swap for connect Curve  maybe help!", GH_ParamAccess.item,false);

            // 1 reverses CurveA, 2 reverses CurveB and 3 reverses both; any other value leaves the
            // curves as given.
            pManager.AddIntegerParameter("Flip?", "F?", "FlipCurves?", GH_ParamAccess.item, 0);
            Param_Integer Fllip = (Param_Integer)pManager[7];
            Fllip.AddNamedValue("None", 0);
            Fllip.AddNamedValue("Flip CurveA", 1);
            Fllip.AddNamedValue("Flip CurveB ", 2);
            Fllip.AddNamedValue("Flip Curve Aand CurveB", 3);


            pManager[7].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Connect", "C", "ConnectCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Connect(Join)", "C.J", "ConnectCurve(Join it )", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crvA = null;
            Curve crvB = null;
            bool extend = false;
            int sideINT = 0;
            List<Point3d> pt1 = new List<Point3d>();
            List<Point3d> pt4 = new List<Point3d>();
            bool swap = false;
            int flipINT = 2;

            da.GetData(0, ref crvA);
            da.GetData(1, ref crvB);
            da.GetData(2, ref extend);//extend-both
            da.GetData(3, ref sideINT);
            da.GetDataList(4, pt1); //pt1,
            da.GetDataList(5, pt1);
            da.GetData(6, ref swap);
            da.GetData(7, ref flipINT);

            Message = "One side";
            List<Curve> Fille = new List<Curve>();
            List<Curve> Connect = new List<Curve>();
            
            // Reverse works in place on the retrieved curves, which curveA and curveB below also
            // refer to, so any flip happens before end points or closest points are measured.
            if (flipINT == 1) crvA.Reverse();
            if (flipINT == 2) crvB.Reverse();
            if (flipINT == 3)
            {
                crvB.Reverse();
                crvA.Reverse();
            }

            // Use RhinoCommon
            var curveA = crvA;
            var curveB = crvB;
            var extendArc = extend;
            // end use




            RP.reparametrizeCurve(ref curveA);
            RP.reparametrizeCurve(ref curveB);

            Point3d pointStartA;
            Point3d pointEndA;
            // pointStartA lies on curveA and pointEndA lies on curveB; these closest points are
            // the default pick points.
            bool parameterValueA = curveA.ClosestPoints(curveB, out pointStartA, out pointEndA);

            // The ends are read at parameters 0 and 1, and the end comparisons below rely on these
            // as the start and end of each curve.
            Point3d pointStratCurveA = curveA.PointAt(0);
            Point3d pointEndCurveA = curveA.PointAt(1);
            Point3d pointStartCurveB = curveB.PointAt(0);
            Point3d pointEndCurveB = curveB.PointAt(1);
            // The comparison is exact. Only when the closest point is exactly the curve's start
            // does the pick move to the end; any other closest point, interior or at the end,
            // moves the pick to the start. For example, two curves that are nearest exactly at
            // their starts get picks at both ends.
            if (sideINT == 1 || sideINT == 3)
            {
                if (pointStratCurveA.Equals(pointStartA)) pointStartA =  pointEndCurveA; else pointStartA = pointStratCurveA;
                if (pointStartCurveB.Equals(pointEndA)) pointEndA =  pointEndCurveB; else pointEndA = pointStartCurveB;


            }
           // User points win only when both lists yield data; the lists are read again here, so a
           // missing list leaves the computed picks untouched.
           if(da.GetDataList(4, pt1) && da.GetDataList(5, pt4))
            {
                pointStartA = pt1[0];
                pointEndA = pt4[0];
            }

            // Radius 0.001 with join off and trim on; the model absolute tolerance is passed for
            // both tolerance arguments.
            Curve[] fillet = Curve.CreateFilletCurves(curveA, pointStartA, curveB, pointEndA, 0.001, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

            /////////////////////////////////////////// Both/////////////////////////////////////////////////////

            if (sideINT >= 2)
            {
                Message = "Bothside";

                  //second side
                Point3d pointStartAB = pointStratCurveA.Equals(pointStartA) ? pointEndCurveA : pointStratCurveA;
                Point3d pointEndAB = pointStartCurveB.Equals(pointEndA) ? pointEndCurveB : pointStartCurveB;


              // When both lists are present, entry 0 of each list sets the first fillet and entry
              // 1 sets the second, replacing the ends chosen just above.
              if (da.GetDataList(4, pt1) && da.GetDataList(5, pt4))
                {
                    pointStartA = pt1[0];
                    pointEndA = pt4[0];
                    pointStartAB = pt1[1];
                    pointEndAB=pt4[1];
                }

                Curve[] FilletEnd = Curve.CreateFilletCurves(curveA, pointStartA, curveB, pointEndA, 0.001, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                if (FilletEnd == null || FilletEnd.Length < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet could not be created."); return; }
                Curve crv1 = FilletEnd[0];
                Curve crv2 = FilletEnd[1];
                // Swap only changes which curve RP.conect receives first; the result of RP.conect
                // then supplies the two curves filleted at the second picks, read as Fille[0] and
                // Fille[1].
                if (swap) RP.swap(ref crv1, ref crv2);

                Fille.AddRange(RP.conect(crv1, crv2, 100));
                // Second side
                Curve[] FilletEndTow = Curve.CreateFilletCurves(Fille[0], pointStartAB, Fille[1], pointEndAB, 0.001, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                Curve crv3 = FilletEndTow[0];
                Curve crv4 = FilletEndTow[1];
                if (swap) RP.swap(ref crv3, ref crv4);
                Connect.AddRange(RP.conect(crv3, crv4, 100));
              
               
                // Connect holds the pieces from the second step, and output 1 is those pieces run
                // through JoinCurves.
                da.SetDataList(0, Connect);
                da.SetDataList(1, Curve.JoinCurves(Connect));
            }
            /////////////////////////////////////////// ONeside/////////////////////////////////////////////////////

            else if (sideINT<2)
            {
                // For one side, output 0 gets RP.conect with 50, and output 1 joins the result of
                // the two-argument overload called on NURBS copies of the fillet pieces.
                if (fillet == null || fillet.Length < 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet could not be created."); return; }
                da.SetDataList(0, RP.conect(fillet[0], fillet[1], 50));
                Curve[] JC = Curve.JoinCurves(RP.conect(fillet[0].ToNurbsCurve(), fillet[1].ToNurbsCurve()));
                da.SetDataList(1, JC);
            }


        }
        
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override Bitmap Icon => Resources.Connect;
        public override Guid ComponentGuid => new Guid("78BB001D-5DCE-4D4B-86FE-E62548BD5524");
    }
}
