/*
 * Grasshopper component that blends two curves with the bulge-controlled Curve.CreateBlendCurve
 * overload, trims each curve by a fixed length, and rebuilds the blend on the trimmed curves. With
 * Bothside on, the trimmed curves are reversed and fed through a second pass, so their other ends
 * are blended and trimmed too. The output is the blends with the final curves, joined when Joint
 * is true.
 */
using System;
using System.Collections.Generic;
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class BlendCurve2 : GH_Component
    {
        public BlendCurve2()
          : base("BlendCurve2", "BlendCrv+",
            "Flexibility.Gh\n\f BlendCurve+ Simple",
            "Flexibility.Gh", "Curve")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CrvA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CrvB", "CurveB", GH_ParamAccess.item);
            pManager.AddBooleanParameter("flipA", "flipA", "flipA", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("flipB", "flipB", "flipB", GH_ParamAccess.item, false);
            // Unlike BlendCurve, the value is cast straight to BlendContinuity, so 0, 1 and 2 are
            // Position, Tangency and Curvature as listed.
            pManager.AddIntegerParameter("blendContinuity", "blendC", "(Position = 0)-(Tangency = 1)-(Curvature=2)", GH_ParamAccess.item, 2);
            // Index 4 is the continuity integer; it depends on the registration order above, as do
            // the GetData indices.
            var Continuity = (Grasshopper.Kernel.Parameters.Param_Integer)Params.Input[4];
            Continuity.AddNamedValue("*Position ", 0);
            Continuity.AddNamedValue("*Tangency ", 1);
            Continuity.AddNamedValue("*Curvature", 2);
            pManager.AddNumberParameter("blugeA", "blugeA", "Numbers can be negative or positive", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("blugeB", "blugeB", "Numbers can be negative or positive", GH_ParamAccess.item, 0.5);
            // trimA and trimB are lengths removed from the chosen end of each curve; 0 skips
            // trimming.
            pManager.AddNumberParameter("trimA", "trimA", "trimA", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("trimB", "trimB", "trimB", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Bothside", "Bothside", "Bothside off Curve Blend?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Joint", "Joint", "Joint All curve?", GH_ParamAccess.item, true);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Curve", "Curve", "Crv", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crvA = null;
            Curve crvB = null;
            bool flipA = false;
            bool flipB = false;
            int blendContinue = 2;
            double bulgeA = 0.5;
            double bulgeB = 0.5;
            double trimA = 0.0;
            double trimB = 0.0;
            bool Bothside = false;
            bool Joint = true;


            da.GetData(0, ref crvA);
            da.GetData(1, ref crvB);
            da.GetData(2, ref flipA);
            da.GetData(3, ref flipB);
            da.GetData(4, ref blendContinue);
            da.GetData(5, ref bulgeA);
            da.GetData(6, ref bulgeB);
            da.GetData(7, ref trimA);
            da.GetData(8, ref trimB);
            da.GetData(9, ref Bothside);
            da.GetData(10, ref Joint);

            // Copies, so the input curves shared with other components stay as they are.
            crvA = crvA.DuplicateCurve();
            crvB = crvB.DuplicateCurve();
            if (flipA) { crvA.Reverse(); }
            if (flipB) { crvB.Reverse(); }
            int side = Bothside ? 2 : 1;
            List<Curve> allCrvs = new List<Curve>();

            int c_modeA = 0;
            int c_modeB = 0;
            double tA;
            Curve trimCrvA = crvA;
            Curve trimCrvB = crvB;
            Interval domain = new Interval(0.0, 1.0);
            // Set after the flips, since Reverse changes the domain, so PointAt(0) is the start.
            crvA.Domain = domain;
            crvB.Domain = domain;



            Curve blend_crv = null;

            for (int i = 0; i < side; i++)
            {
                crvA.Domain = domain;
                crvB.Domain = domain;

                // This first blend only serves to pick the trim ends below; it is replaced once
                // the curves are trimmed.
                blend_crv = Curve.CreateBlendCurve(crvA, crvB, (BlendContinuity)blendContinue, bulgeA, bulgeB);

                // The end choice follows only whether ClosestPoint succeeds, not a distance: on
                // success CurveA is trimmed at its end (2) and CurveB at its start (1), otherwise
                // the other way round.
                if (blend_crv.ClosestPoint(crvA.PointAt(0), out tA)) { c_modeA = 2; } else { c_modeA = 1; }

                if (blend_crv.ClosestPoint(crvB.PointAt(0), out tA)) { c_modeB = 1; } else { c_modeB = 2; }

                // Trim returns a new curve; with a zero length the untrimmed curve is reused, so a
                // later Reverse acts on crvA itself.
                if (trimA != 0) { trimCrvA = crvA.Trim((CurveEnd)c_modeA, trimA); } else { trimCrvA = crvA; }
                if (trimB != 0) { trimCrvB = crvB.Trim((CurveEnd)c_modeB, trimB); } else { trimCrvB = crvB; }

                // The blend is rebuilt between the trimmed curves so that it meets their new ends.
                blend_crv = Curve.CreateBlendCurve(trimCrvA, trimCrvB, (BlendContinuity)blendContinue, bulgeA, bulgeB);

                // After the first of two passes the trimmed curves are reversed and become the
                // inputs, so pass two blends and trims their other ends.
                if (i == 0 & Bothside)
                {
                    trimCrvA.Reverse();
                    trimCrvB.Reverse();
                    crvA = trimCrvA;
                    crvB = trimCrvB;
                    crvA.Domain = domain;
                    crvB.Domain = domain;

                }
                // Trimmed curves are added only on the last pass while every pass adds its blend,
                // so Bothside yields two blends and one pair trimmed at both ends.
                if (i == 1 || (Bothside == false && i == 0))
                {
                    allCrvs.Add(trimCrvA);
                    allCrvs.Add(trimCrvB);
                }
                allCrvs.Add(blend_crv);

            }
            if (Joint)
            {
                Curve[] joinCurve = Curve.JoinCurves(allCrvs, GH_Component.DocumentAngleTolerance(), false);
                da.SetDataList(0, joinCurve);
            }
            else
            {
                // Without Joint the pieces are copied to a new list in the order they were added.
                List<Curve> joinCurve = new List<Curve>(allCrvs);
                da.SetDataList(0, joinCurve);
            }

        }

        protected override System.Drawing.Bitmap Icon => Resources.BlendCurve2;

        public override GH_Exposure Exposure => GH_Exposure.septenary;

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by the GUID, so it must stay
            // fixed.
            get { return new Guid("5FBA0635-FC26-487F-BE00-20FE7C437B1D"); }
        }

    }
}
