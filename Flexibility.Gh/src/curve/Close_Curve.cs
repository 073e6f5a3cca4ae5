/*
 * Closes an open curve in one of five ways chosen by the style input and outputs the result.
 * SolveInstance reads the inputs and sets the component Message label from style, side and
 * blendType. It then builds the closing geometry: a straight segment joined to the curve, an
 * extension of one end to the other end's point, an arc-line-arc blend, or a blend curve from the
 * curve's end back to its start. R is used only by the two blend styles, and blendType only by the
 * last one.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;


namespace Flexibility.Gh.curve
{
    public class Close_Curve : GH_Component
    {
        public Close_Curve() : base("Close Curve", "Close Curve", "Flexibility.Gh\n\f Close Curve", "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("side", "side", "side true=start false=End", GH_ParamAccess.item, false);
            // These values map onto the branches in SolveInstance. Any value other than 0 to 3,
            // negative ones included, falls into the blend-curve branch.
            pManager.AddIntegerParameter("style", "style", "style To extend\n0=Line\n1=Arc\n2=Smooth\n3=blend Arc\n4=blend Curve", GH_ParamAccess.item, 2);
            ((Param_Integer)pManager[2]).AddNamedValue("*Line?", 0);
            ((Param_Integer)pManager[2]).AddNamedValue("*Arc?", 1);
            ((Param_Integer)pManager[2]).AddNamedValue("*Smooth?", 2);
            ((Param_Integer)pManager[2]).AddNamedValue("*BlendArc?", 3);
            ((Param_Integer)pManager[2]).AddNamedValue("*BlendCurve?", 4);


            // R is the radius for CreateArcLineArcBlend and both bulge values for
            // CreateBlendCurve.
            pManager.AddNumberParameter("R", "R", "input Radius if style=(blendArc or blendCurve)", GH_ParamAccess.item,0.29999999999999982);
            pManager[3].Optional = true;
            // Values 0 to 2 are cast straight to BlendContinuity, whose members Position, Tangency
            // and Curvature carry those numbers.
            pManager.AddIntegerParameter("blendType", "blendType", "input ¶ blendType if style=(blendArc or blendCurve)\n0=Position\n1=Tangency\n2=Curvature", GH_ParamAccess.item, 2);
            ((Param_Integer)pManager[4]).AddNamedValue("¶ Position?", 0);
            ((Param_Integer)pManager[4]).AddNamedValue("¶ Tangency?", 1);
            ((Param_Integer)pManager[4]).AddNamedValue("¶ Curvature?", 2);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            bool side = false;
            int style = 2;
            double R = 0.18;
            int blendType = 2;


            DA.GetData(0, ref crv);
            DA.GetData(1, ref side);
            DA.GetData(2, ref style);

            DA.GetData(3, ref R);
            DA.GetData(4, ref blendType);
            // This chain only sets the label. The geometry is chosen by the second chain below,
            // which repeats the same style tests.
            if (style == 0)
                Message = "Line";
            else if (style == 1)
            {
                Message = "Arc\n Strat";
                if (side)
                    Message = "Arc\n End";
            }
            else if (style == 2)
            {
                Message = "Smooth\n Start";
                if (side)
                    Message = "Smooth\n End";
            }
            else if (style == 3)
                Message = "blend Arc";
            else
            {
                if (blendType == 0)
                    Message = "Blend Curve\nPosition";
                else if (blendType == 1)
                    Message = "Blend Curve\nTangency";
                else
                    Message = "Blend Curve\nCurvature";
            }
            // From here on the curve is sampled at parameters 0 and 1, and those points are
            // treated as its start and end.
            rp.ReparametrizeCurve(crv);
            var crvs = new List<NurbsCurve>();
            // The curve goes first in the list so that JoinCurves receives it together with the
            // closing piece the chosen branch adds. The extend branch does not use this list.
            crvs.Add(crv.ToNurbsCurve());

            object closedCrv;
            if (style == 0)
            {
                // Style 0 bridges the two ends with a straight line, joins it to the curve and
                // keeps the first joined result.
                crvs.Add(new Line(crv.PointAt(0), crv.PointAt(1)).ToNurbsCurve());
                closedCrv = Curve.JoinCurves(crvs)[0];
            }
            else if (style == 1 || style == 2)
            {
                // CurveExtensionStyle numbers Line, Arc and Smooth as 0, 1 and 2, so the cast
                // makes style 1 extend with an arc and style 2 smoothly. With side true the end is
                // extended to the start point; otherwise the start is extended to the end point.
                if (side == true)
                {
                    closedCrv = crv.Extend(CurveEnd.End, (CurveExtensionStyle)style, crv.PointAt(0));
                }
                else
                {
                    closedCrv = crv.Extend(CurveEnd.Start, (CurveExtensionStyle)style, crv.PointAt(1));
                }
            }
            else if (style == 3)
            {
                // Both end tangents are reversed before they go to CreateArcLineArcBlend as the
                // directions at the start point and the end point.
                Vector3d tanA = crv.TangentAt(0);
                Vector3d tanB = crv.TangentAt(1);
                tanA.Reverse();
                tanB.Reverse();
                crvs.Add((Curve.CreateArcLineArcBlend(crv.PointAt(0), tanA, crv.PointAt(1), tanB, R).ToNurbsCurve()));
                closedCrv = Curve.JoinCurves(crvs)[0];
            }
            else
            {
                // Passing the same curve twice makes CreateBlendCurve run from the curve's end to
                // its own start, with blendType cast to the continuity.
                crvs.Add(Curve.CreateBlendCurve(crv, crv, (BlendContinuity)blendType, R, R).ToNurbsCurve());
                closedCrv = Curve.JoinCurves(crvs)[0];
            }
            // A single curve goes to the output in every branch.
            DA.SetData(0, closedCrv);

        }
        protected override System.Drawing.Bitmap Icon => Flexibility.Gh.Properties.Resources.closeCurveeee;
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        public override Guid ComponentGuid
        {
            get { return new Guid("CA52CD62-D251-46AA-87AF-E53D0291C4EB"); }
        }
    }
}
