/*
 * Takes two curves, optionally reverses them, trims a set length off the ends that face each
 * other, and joins the trimmed ends with a blend curve of the chosen continuity. With Bothside
 * set, a second pass reverses the trimmed curves and blends their other ends too. The result is
 * the trimmed curves plus one or two blends. These are output as loose pieces or joined.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using GH = Grasshopper;

namespace Flexibility.curve
{
    public class BlendCurve2 : GH_Component
    {
        public BlendCurve2() : base("Blend Curve2", "BlendCrv+", "Flexibility\n\f BlendCurve+ Simple", "Flexibility", "Curve")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CrvA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CrvB", "CurveB", GH_ParamAccess.item);
            pManager.AddBooleanParameter("flipA", "flipA", "flipA", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("flipB", "flipB", "flipB", GH_ParamAccess.item, false);
            // The integer is cast straight to BlendContinuity when each blend is made, so only 0,
            // 1 and 2 are meaningful.
            pManager.AddIntegerParameter("blendContinuity", "blendC", "(Position = 0)-(Tangency = 1)-(Curvature=2)", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("blugeA", "blugeA", "Numbers can be negative or positive", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("blugeB", "blugeB", "Numbers can be negative or positive", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("trimA", "trimA", "trimA", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("trimB", "trimB", "trimB", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Bothside", "Bothside", "Bothside off Curve Blend?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Joint", "Joint", "Joint All curve?", GH_ParamAccess.item, true);


            // Index 4 is the blendContinuity input registered just above, so the named values
            // label that integer's choices.
            var hdg = pManager[4] as Grasshopper.Kernel.Parameters.Param_Integer;
            hdg.AddNamedValue("*Position ", 0);
            hdg.AddNamedValue("*Tangency ", 1);
            hdg.AddNamedValue("*Curvature", 2);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Curve", "Crv", "Crv", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve CurveA = null;
            Curve CurveB = null;
            bool flipA = false;
            bool flipB = false;
            int blendContinuity = 2;
            double blugeA = 0.5;
            double blugeB = 0.5;
            double trimA = 0;
            double trimB = 0;
            bool Bothside = false;
            bool Join = false;


            da.GetData(0, ref CurveA);
            da.GetData(1, ref CurveB);
            da.GetData(2, ref flipA);
            da.GetData(3, ref flipB);
            da.GetData(4, ref blendContinuity);
            da.GetData(5, ref blugeA);
            da.GetData(6, ref blugeB);
            da.GetData(7, ref trimA);
            da.GetData(8, ref trimB);
            da.GetData(9, ref Bothside);
            da.GetData(10, ref Join);


            // Working on duplicates means the Reverse, Domain and Trim calls below change only
            // local copies, never the incoming geometry.
            CurveA = CurveA.DuplicateCurve();
            CurveB = CurveB.DuplicateCurve();
            // Reverse acts on a local copy of each input curve, so the flip decides which ends face
            // each other in the blend.
            if (flipA) CurveA.Reverse();
            if (flipB) CurveB.Reverse();
            // One pass blends the facing ends; Bothside adds a second pass for the opposite ends.
            var jkol = Bothside ? 2 : 1;

            List<Curve> cow = new List<Curve>();
            int max = 0;
            int min = 0;
            double p;

            Curve A_New = CurveA;
            Curve B_New = CurveB;
            Interval l = new Interval(0, 1);
            // Setting the domain to [0,1] makes PointAt(0) the start of each curve for the end
            // test inside the loop.
            CurveA.Domain = l; CurveB.Domain = l;
            Curve blend = null;
            for (int i = 0; i < jkol; i++)
            {
                // The domain is set again each pass because the second pass works on the reversed,
                // trimmed curves assigned at the end of the first pass.
                CurveA.Domain = l; CurveB.Domain = l;
                // This blend is built only to choose which ends to trim; it is replaced by the
                // blend of the trimmed curves further down.
                blend = Curve.CreateBlendCurve(CurveA, CurveB, (BlendContinuity)blendContinuity, blugeA, blugeB);
                // The numbers are cast to CurveEnd, where 1 is Start and 2 is End. A successful
                // closest-point query gives max 2 and min 1, so A is trimmed at its end and B at
                // its start.
                if (blend.ClosestPoint(CurveA.PointAt(0), out p)) max = 2; else max = 1;
                if (blend.ClosestPoint(CurveB.PointAt(0), out p)) min = 1; else min = 2;

                // A trim length of zero leaves the curve whole.
                if (trimA != 0)
                    A_New = CurveA.Trim((CurveEnd)max, trimA);
                else
                    A_New = CurveA;
                if (trimB != 0)
                    B_New = CurveB.Trim((CurveEnd)min, trimB);
                else
                    B_New = CurveB;
                // Trim gives null when it cannot remove that length. The solve then stops with no
                // output at all.
                if (A_New == null || B_New == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Trim length must be shorter than the curve.");
                    return;
                }

                blend = Curve.CreateBlendCurve(A_New, B_New, (BlendContinuity)blendContinuity, blugeA, blugeB);
                // After the first of two passes, the trimmed curves are reversed so the next pass
                // blends their other ends.
                if (i == 0 & Bothside)
                {
                    A_New.Reverse(); B_New.Reverse();
                    CurveA = A_New; CurveB = B_New;
                    CurveA.Domain = l;
                    CurveB.Domain = l;
                }
                // Trimmed curves are added only on the last pass, so each appears once. With
                // Bothside the list is blend1, A, B, blend2; without it, it is A, B, blend.
                if (i == 1 || (!Bothside && i == 0))
                {
                    cow.Add(A_New);
                    cow.Add(B_New);
                }
                cow.Add(blend);
            }
            if (Join == true)
            {
                // Orientation is not preserved, and the document angle tolerance is passed as the
                // join tolerance.
                Curve[] joined = Curve.JoinCurves(cow, Grasshopper.Kernel.GH_Component.DocumentAngleTolerance(), false);
                da.SetDataList(0, joined);
            }
            else
            {
                var joined = new List<Curve>(cow);
                da.SetDataList(0, joined);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return Properties.Resources.BlendCurve2;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5FBA0635-FC26-487F-BE00-20FE7C437B1D"); }
        }


    }


}
