/*
 * Grasshopper component that trims two curves at a corner with Curve.CreateFilletCurves and passes
 * the trimmed pair through RP.conect and RP.ChamferCrve with distA and distB. Pick points for the
 * corner come from the curves' closest points, their opposite ends, or user points. ChangeSide 2
 * and 3 repeat the fillet and RP steps at a second corner at the opposite ends. Output 0 lists the
 * resulting curves and output 1 joins them.
 */
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class ChamferCurve : GH_Component
    {
        public ChamferCurve()
          : base("ChamferCurve", "ChamferCurve",
            "Flexibility.Gh\n\f ChamferCurve ",
              "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CurveA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CurveB", "CurveB", GH_ParamAccess.item);
            pManager.AddNumberParameter("distA", "distA", "Distance Chamfer Curve A", GH_ParamAccess.item, 0.85);
            pManager.AddNumberParameter("distB", "distB", "Distance Chamfer Curve B", GH_ParamAccess.item, 0.35);
            pManager.AddBooleanParameter("ExtendArc", "exArc?", "ExtendArc", GH_ParamAccess.item, false);
            // ChangeSide 0 and 2 pick the corner at the closest points, 1 and 3 at the opposite
            // ends; 2 and 3 also handle a second corner.
            pManager.AddIntegerParameter("ChangeSide", "side?", "Change side?\nside1=0\nside2=1\nBothSide1=2\nBothSide2=3", GH_ParamAccess.item, 0);
            // Index 5 is ChangeSide and index 9 below is Flip; both casts depend on the
            // registration order.
            var cs = (Grasshopper.Kernel.Parameters.Param_Integer)Params.Input[5];
            cs.AddNamedValue("side1", 0);
            cs.AddNamedValue("side2", 1);
            cs.AddNamedValue("BothSide1 ", 2);
            cs.AddNamedValue("BothSide 2", 3);
            pManager.AddPointParameter("Point.A", "Pt.A", "Point in Curve A\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddPointParameter("Point.B", "Pt.B", "Point in Curve B\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Swap", "Swap", "Swap for connect Curve  maybe help!", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Flip?", "Flip", "FlipCurves?\nNone=0\nFlip CurveA=1\nFlip CurveB=2\nFlip Curve Aand CurveB=3", GH_ParamAccess.item, 0);
            var fl = (Grasshopper.Kernel.Parameters.Param_Integer)Params.Input[9];
            fl.AddNamedValue("None", 0);
            fl.AddNamedValue("Flip CurveA", 1);
            fl.AddNamedValue("Flip CurveB ", 2);
            fl.AddNamedValue("Flip Curve Aand CurveB", 3);
            // The point lists and Flip are optional, so without user points the computed pick
            // points are used.
            Params.Input[6].Optional = true;
            Params.Input[7].Optional = true;
            Params.Input[9].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Chamfer", "Chamfer", "ChamferCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Chamfer(Join)", "ChamferJoin", "ChamferCurve(Join it )", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve CurveA = null;
            Curve CurveB = null;
            double distA = 2;
            double distB = 2;
            bool extendArc = false;
            int changeSide = 0;
            List<Point3d> ptA = new List<Point3d>();
            List<Point3d> ptB = new List<Point3d>();
            bool swap = false;

            int _flip = 2;

            da.GetData(0, ref CurveA);
            da.GetData(1, ref CurveB);
            da.GetData(2, ref distA);
            da.GetData(3, ref distB);
            da.GetData(4, ref extendArc);
            da.GetData(5, ref changeSide);
            da.GetDataList(6, ptA);
            da.GetDataList(7, ptA);
            da.GetData(8, ref swap);
            da.GetData(9, ref _flip);

            // Message is the label drawn under the component; it changes to Bothside for
            // ChangeSide 2 and 3.
            Message = "One side";
            List<Curve> _output_chamfer = new List<Curve>();
            List<Curve> _output_join = new List<Curve>();

            // Flip 1 reverses curve A, 2 curve B, 3 both, 0 neither; this runs before pick points
            // are found, so it changes which ends count as start and end.
            if (_flip == 1) { CurveA.Reverse(); }
            if (_flip == 2) { CurveB.Reverse(); }
            if (_flip == 3) { CurveB.Reverse(); CurveA.Reverse(); }
            Curve curveA = CurveA;
            Curve curveB = CurveB;
            bool extendArc_ = extendArc;
            RP.reparametrizeCurve(ref curveA); RP.reparametrizeCurve(ref curveB);
            Point3d ptcA; ptcA = new Point3d(); Point3d ptcB; ptcB = new Point3d();
            // The closest points between the two curves are the default pick points for
            // CreateFilletCurves.
            bool cps = curveA.ClosestPoints(curveB, out ptcA, out ptcB);
            Point3d cA_ps = curveA.PointAt(0.0); Point3d cA_pe = curveA.PointAt(1.0);
            Point3d cB_ps = curveB.PointAt(0.0); Point3d cB_pe = curveB.PointAt(1.0);
            // For sides 1 and 3 each pick point moves to the curve's other end; the test is exact
            // equality with the start point, so any closest point not exactly at the start maps to
            // the start.
            if (changeSide == 1 || changeSide == 3) { ptcA = cA_ps.Equals(ptcA) ? cA_pe : cA_ps; ptcB = cB_ps.Equals(ptcB) ? cB_pe : cB_ps; }

            // When both point inputs hold data, their first items replace the computed pick
            // points.
            if (da.GetDataList(6, ptA) && da.GetDataList(7, ptB)) { ptcA = ptA[0]; ptcB = ptB[0]; }
            // Radius 0.001 with join off and trim on; extendArc_ is the arc-extension flag. Only
            // items 0 and 1 of the result are used in the single-corner branch.
            Curve[] curves = Curve.CreateFilletCurves(curveA, ptcA, curveB, ptcB, 0.001, false, true, extendArc_, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            if (changeSide >= 2)
            {
                Message = "Bothside";

                // pt0A and pt0B default to the ends opposite the first pick points and mark the
                // second corner.
                Point3d pt0A = cA_ps.Equals(ptcA) ? cA_pe : cA_ps; Point3d pt0B = cB_ps.Equals(ptcB) ? cB_pe : cB_ps;
                // In both-side mode each point list may supply a second item; index 1 is the
                // second corner.
                if (da.GetDataList(6, ptA) && da.GetDataList(7, ptB)) { ptcA = ptA[0]; ptcB = ptB[0]; if (ptA.Count > 1 && ptB.Count > 1) { pt0A = ptA[1]; pt0B = ptB[1]; } }
                // The first corner is filleted, optionally swapped, and run through RP.conect and
                // RP.ChamferCrve; only item 2 of that result goes to the output, while items 0 and
                // 1 become the curves for the second corner.
                Curve[] curves1 = Curve.CreateFilletCurves(curveA, ptcA, curveB, ptcB, 0.001, false, true, extendArc_, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                Curve curvefirst = curves1[0]; Curve curvesecond = curves1[1];
                if (swap) { RP.swap(ref curvefirst, ref curvesecond); }
                List<Curve> Curves_conect_result = RP.conect(curvefirst, curvesecond, 100);
                Curves_conect_result = RP.ChamferCrve(Curves_conect_result[0], Curves_conect_result[1], distA, distB);

                _output_chamfer.Add(Curves_conect_result[2]);
                // The second fillet works on those curves at pt0A and pt0B, and every item of its
                // RP.ChamferCrve result is added.
                Curve[] curves2 = Curve.CreateFilletCurves(Curves_conect_result[0], pt0A, Curves_conect_result[1], pt0B, 0.001, false, true, extendArc_, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

                Curve curveA2 = curves2[0]; Curve curveB2 = curves2[1];
                if (swap) { RP.swap(ref curveA2, ref curveB2); }

                Curves_conect_result = RP.conect(curveA2, curveB2, 100);
                Curves_conect_result = RP.ChamferCrve(Curves_conect_result[0], Curves_conect_result[1], distA, distB);

                _output_chamfer.AddRange(Curves_conect_result);
                da.SetDataList(0, _output_chamfer);
                // This JoinCurves call uses its default tolerance.
                da.SetDataList(1, Curve.JoinCurves(_output_chamfer));
            }
            else if (changeSide < 2)
            {
                // Single corner: the fillet's first two curves go through RP.conect, here with 50
                // where the both-side branch passes 100, then RP.ChamferCrve, and all its items
                // are output.
                List<Curve> Curves_conect_result = RP.conect(curves[0], curves[1], 50);
                Curves_conect_result = RP.ChamferCrve(Curves_conect_result[0], Curves_conect_result[1], distA, distB);

                da.SetDataList(0, Curves_conect_result);
                da.SetDataList(1, Curve.JoinCurves(Curves_conect_result));
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override System.Drawing.Bitmap Icon => Resources.ChamferCurveVarible;
        /// <summary>
        /// Grasshopper matches saved definitions to this component by the GUID, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("28BB001D-5DCE-4D4B-86FE-E22548BD5528");
    }
}
