/*
 * Grasshopper component that bridges two curves with Curve.CreateBlendCurve at given parameters,
 * then trims or extends each input curve at the end nearest the blend so the pieces meet. Inputs
 * are copied and set to a 0..1 domain so parameters 0 and 1 always mean the two ends. With
 * Bothside on, a second pass reverses the curves, blends their opposite ends and trims the copies
 * already trimmed in the first pass, so each input ends up cut at both ends. Every blend goes to
 * the second output; the first output holds the blends with the final curves, joined when Joint is
 * true.
 */
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class BlendCurve : GH_Component
    {
        
        /// <summary>
        /// Registers the display name, nickname and description, with category Flexibility.Gh and
        /// subcategory Curve.
        /// </summary>
        public BlendCurve()
          : base("BlendCurve", "BlendCrv",
              "Flexibility.Gh\n\f BlendCurve",
              "Flexibility.Gh", "Curve")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CrvA", "CurveA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CrvB", "CurveB", "CurveB", GH_ParamAccess.item);

            pManager.AddBooleanParameter("flipA", "flipA", "flipA", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("flipB", "flipB",  "flipB", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("ReversA", "RevA", "ReverseA", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("ReversB", "RevB", "ReverseB", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("revABothside", "revABothside", "revABothside", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("revBBothside", "revBBothside", "revBBothside", GH_ParamAccess.item, false);

            // Labels are 0 Curvature, 1 Position, 2 Tangency; SolveInstance remaps them to
            // BlendContinuity with a formula, so this order and that formula must change together.
            pManager.AddIntegerParameter("blendContinuityA", "blendCoA", "(Curvature = 0)-(Position = 1)-(Tangency=2)", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("blendContinuityB", "blendCoB", "(Curvature = 0)-(Position = 1)-(Tangency=2)", GH_ParamAccess.item, 2);
            // Input 8 is the integer just registered as blendContinuityA; this index and the
            // GetData indices in SolveInstance hold only while the registration order above stays
            // as it is.
            var ContinuityA = (Grasshopper.Kernel.Parameters.Param_Integer)Params.Input[8];
            ContinuityA.AddNamedValue("*Curvature ", 0);
            ContinuityA.AddNamedValue("*Position ", 1);
            ContinuityA.AddNamedValue("*Tangency", 2);
            var ContinuityB = (Grasshopper.Kernel.Parameters.Param_Integer)Params.Input[9];
            ContinuityB.AddNamedValue("*Curvature ", 0);
            ContinuityB.AddNamedValue("*Position ", 1);
            ContinuityB.AddNamedValue("*Tangency", 2);

            // The sign of tA and tB decides what happens to each input curve: positive trims it,
            // negative extends it, zero leaves it as it is.
            pManager.AddNumberParameter("tA", "tA", "Numbers can be negative or positive", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("tB", "tB", "Numbers can be negative or positive", GH_ParamAccess.item, 0);

            pManager.AddBooleanParameter("Bothside", "Bothside", "Bothside off Curve Blend?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Joint", "Joint", "Joint All curve?", GH_ParamAccess.item, true);

            // Extend modes apply only when tA or tB is negative: 0 extends by a length, 1 to the
            // blend's end point, 2 to the blend curves as geometry.
            pManager.AddIntegerParameter("extendmodeA", "extModeA", "(Double = 0)-(Point = 1)-(geometry=2)", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("extendmodeB", "extModeB", "(Double = 0)-(Point = 1)-(geometry=2)", GH_ParamAccess.item, 2);
            // Index 14 is extendmodeA, counted over all sixteen inputs in registration order.
            var _extendmodeA = (Grasshopper.Kernel.Parameters.Param_Integer)Params.Input[14];
            _extendmodeA.AddNamedValue("#Double ", 0);
            _extendmodeA.AddNamedValue("#Point ", 1);
            _extendmodeA.AddNamedValue("#geometry", 2);
            var _extendmodeB = (Grasshopper.Kernel.Parameters.Param_Integer)Params.Input[15];
            _extendmodeB.AddNamedValue("#Double ", 0);
            _extendmodeB.AddNamedValue("#Point ", 1);
            _extendmodeB.AddNamedValue("#geometry", 2);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 carries the blends with the trimmed or extended curves; output 1 carries
            // only the blend curves.
            pManager.AddGeometryParameter("Curve", "Crv", "Crv", GH_ParamAccess.list);
            pManager.AddGeometryParameter("blend", "blend", "blend", GH_ParamAccess.list);
        }

        /// <summary>
        /// GetData leaves a local at its initial value when its input has no data; indices follow
        /// the registration order.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve CrvA = null;
            Curve CrvB = null;
            bool flipA = false;
            bool flipB = false;
            bool ReversA = false;
            bool ReversB = false;
            int ContinuityA = 0;
            int ContinuityB = 0;

            double blend_tA = 0.0;
            double blend_tB = 0.0;
            bool Bothside = false;

            bool Joint = true;

            int _extendA = 2;
            int _extendB = 2;
            bool _ReversABothside = false;
            bool _ReversBBothside = false;

            da.GetData(0, ref CrvA);
            da.GetData(1, ref CrvB);
            da.GetData(2, ref flipA);
            da.GetData(3, ref flipB);
            da.GetData(4, ref ReversA);
            da.GetData(5, ref ReversB);
            da.GetData(6, ref _ReversABothside);
            da.GetData(7, ref _ReversBBothside);
            da.GetData(8, ref ContinuityA);
            da.GetData(9, ref ContinuityB);
            da.GetData(10, ref blend_tA);
            da.GetData(11, ref blend_tB);
            da.GetData(12, ref Bothside);
            da.GetData(13, ref Joint);
            da.GetData(14, ref _extendA);
            da.GetData(15, ref _extendB);

            List<Curve> allCrvs = new List<Curve>();
            List<Curve> allBlendCrvs = new List<Curve>();

            // a_cmode and b_cmode are cast to CurveEnd, where 1 is Start and 2 is End.
            int a_cmode = 0;
            int b_cmode = 0;
            double btA = 0;
            double btB = 0;

            Curve trimACrv_toCompare, trimBCrv_toCompare;
            double dstA_toCompare = 0, dstB_toCompare = 0;
            // A and B carry the first pass's trimmed copies into the second pass when Bothside is
            // on.
            List<Curve> A = new List<Curve>();
            List<Curve> B = new List<Curve>();

            Interval domain = new Interval(0.0, 1.0);
            // side is the pass count: one blend, or two when Bothside also blends the opposite
            // ends.
            int side = Bothside ? 2 : 1;

            // Copies, so the input curves shared with other components stay as they are.
            CrvA = CrvA.DuplicateCurve();
            CrvB = CrvB.DuplicateCurve();
            // A 0..1 domain makes PointAt(0) and PointAt(1) the start and end, and makes tA and tB
            // parameters on that range.
            CrvA.Domain = domain;
            CrvB.Domain = domain;

            // Reverse changes the curve's domain, so it is set back to 0..1 after each possible
            // flip.
            if (flipA) { CrvA.Reverse(); }
            CrvA.Domain = domain;

            if (flipB) { CrvB.Reverse(); }
            CrvB.Domain = domain;

            for (int i = 0; i < side; i++)
            {
                CrvA.Domain = domain;
                CrvB.Domain = domain;

                // On the second pass the both-side flags replace the reverse flags, with
                // _ReversABothside driving ReversB and _ReversBBothside driving ReversA.
                if (i == 1) { ReversB = _ReversABothside; ReversA = _ReversBBothside; }

                // (Continuity + 2) % 3 maps input 0 to BlendContinuity 2 (Curvature), 1 to 0
                // (Position) and 2 to 1 (Tangency), matching the named values; an input of 4 gives
                // 6 % 3 = 0, Position. On the second pass CrvA and CrvB are the curves reversed at
                // the end of the first pass.
                Curve blend_crv = Curve.CreateBlendCurve(CrvA, blend_tA, ReversA, (BlendContinuity)((ContinuityA + 2) % 3), CrvB, blend_tB, ReversB, (BlendContinuity)((ContinuityB + 2) % 3));
                allBlendCrvs.Add(blend_crv);

                // After the second blend is built, the curves to trim switch to the first pass's
                // trimmed copies, reversed to run the same way as the curves that blend was built
                // on.
                if (i == 1)
                {
                    CrvA = A[0];
                    CrvB = B[0];
                    CrvA.Reverse();
                    CrvB.Reverse();
                    CrvA.Domain = domain;
                    CrvB.Domain = domain;
                }
                blend_crv.Domain = domain;
                // The end of CrvA nearer the blend start picks the CurveEnd value, 1 for start and 2
                // for end. The distance from that end to the blend start is how far to trim or
                // extend.
                if (CrvA.PointAt(0).DistanceTo(blend_crv.PointAt(0)) <= CrvA.PointAt(1).DistanceTo(blend_crv.PointAt(0))) { a_cmode = 1; blend_crv.ClosestPoint(CrvA.PointAt(0), out btA); dstA_toCompare = Math.Abs(CrvA.PointAt(0).DistanceTo(blend_crv.PointAt(0))); }
                else { a_cmode = 2; blend_crv.ClosestPoint(CrvA.PointAt(0), out btA); dstA_toCompare = Math.Abs(CrvA.PointAt(1).DistanceTo(blend_crv.PointAt(0))); }
                // CrvB gets the same end choice, measured to the blend's end point at parameter 1
                // instead of its start.
                if (CrvB.PointAt(0).DistanceTo(blend_crv.PointAt(1)) <= CrvB.PointAt(1).DistanceTo(blend_crv.PointAt(1))) { b_cmode = 1; blend_crv.ClosestPoint(CrvB.PointAt(0), out btB); dstB_toCompare = Math.Abs(CrvB.PointAt(0).DistanceTo(blend_crv.PointAt(1))); }
                else { b_cmode = 2; blend_crv.ClosestPoint(CrvB.PointAt(0), out btB); dstB_toCompare = Math.Abs(CrvB.PointAt(1).DistanceTo(blend_crv.PointAt(1))); }


                // With tA or tB at zero, neither branch below runs and the curve is kept
                // unchanged.
                trimACrv_toCompare = CrvA;
                trimBCrv_toCompare = CrvB;

                // Trim returns a new curve shortened by dstA_toCompare at the chosen end.
                if (blend_tA > 0) { trimACrv_toCompare = CrvA.Trim((CurveEnd)a_cmode, dstA_toCompare); }

                // All three extend modes use the Smooth style; any mode other than 0 or 1 takes
                // the geometry branch, extending to the blends collected so far, which on the
                // second pass holds both blends.
                if (blend_tA < 0)
                {
                    blend_crv.Domain = domain;
                    if (_extendA == 0) { trimACrv_toCompare = CrvA.Extend((CurveEnd)a_cmode, dstA_toCompare, CurveExtensionStyle.Smooth); }
                    else if (_extendA == 1) { trimACrv_toCompare = CrvA.Extend((CurveEnd)a_cmode, CurveExtensionStyle.Smooth, blend_crv.PointAt(0)); }
                    else { trimACrv_toCompare = CrvA.Extend((CurveEnd)a_cmode, CurveExtensionStyle.Smooth, allBlendCrvs); }
                }

                // CrvB follows the same rules with tB and extendmodeB, using the blend's end
                // point.
                if (blend_tB > 0) { trimBCrv_toCompare = CrvB.Trim((CurveEnd)b_cmode, dstB_toCompare); }
                if (blend_tB < 0)
                {
                    blend_crv.Domain = domain;
                    if (_extendB == 0) { trimBCrv_toCompare = CrvB.Extend((CurveEnd)b_cmode, dstB_toCompare, CurveExtensionStyle.Smooth); }
                    else if (_extendB == 1) { trimBCrv_toCompare = CrvB.Extend((CurveEnd)b_cmode, CurveExtensionStyle.Smooth, blend_crv.PointAt(1)); }
                    else { trimBCrv_toCompare = CrvB.Extend((CurveEnd)b_cmode, CurveExtensionStyle.Smooth, allBlendCrvs); }
                }

                blend_crv.Domain = domain;
                // Each pass adds its blend, but the trimmed curves are added only on the last
                // pass, so with Bothside the list holds both blends plus one pair trimmed at both
                // ends.
                allCrvs.Add(blend_crv);

                if ((i == 1 & Bothside) || (Bothside == false && i == 0))
                {
                    allCrvs.Add(trimACrv_toCompare);
                    allCrvs.Add(trimBCrv_toCompare);
                }
                // After the first of two passes, copies of the trimmed curves with a 0..1 domain
                // are kept for pass two, and CrvA and CrvB are reversed so the next blend works
                // from their other ends.
                if (i == 0 & Bothside)
                {
                    trimACrv_toCompare.Domain = domain;
                    trimBCrv_toCompare.Domain = domain;
                    A.Add(trimACrv_toCompare.DuplicateCurve());
                    B.Add(trimBCrv_toCompare.DuplicateCurve());
                    CrvA.Reverse(); CrvB.Reverse();
                }

            }

            List<Curve> blendcurves = allBlendCrvs;
            if (Joint)
            {
                // preserveDirection false lets JoinCurves reverse pieces to join them; without
                // Joint the pieces go out in the order added.
                Curve[] joinCurve = Curve.JoinCurves(allCrvs, GH_Component.DocumentAngleTolerance(), false);
                da.SetDataList(0, joinCurve);
            }
            else da.SetDataList(0, allCrvs);

            da.SetDataList(1, blendcurves);
        }


        protected override System.Drawing.Bitmap Icon => Resources.BlendCrvee;
        /// <summary>
        /// Septenary sets the exposure level that decides where the icon sits in its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        /// <summary>
        /// Grasshopper matches saved definitions to this component by the GUID, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("1C230753-573D-4C2D-ABD3-10BDA3A4749F");


    }
}
