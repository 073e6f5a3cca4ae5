/*
 * Grasshopper component that closes one open curve by bridging its two ends, with the shape of the
 * bridge picked by the style input. SolveInstance reads the inputs and writes a status Message
 * naming the chosen style. It then builds the closing geometry from the points at parameters 0 and
 * 1, which the code treats as the start and the end. The line and blend styles append a new
 * segment to a NURBS copy of the curve and join the two, while the arc and smooth styles extend
 * one end of the curve onto the other end point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Flexibility.Properties;

namespace Flexibility.curve
{
    public class Close_Curve : GH_Component
    {
        public Close_Curve() : base("Close Curve", "Close Curve", "Flexibility\n\f Close Curve", "Flexibility", "Curve") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            // In SolveInstance, true extends the curve's end toward its start and false extends
            // its start toward its end; the side is only read by styles 1 and 2.
            pManager.AddBooleanParameter("side","side","side true=start false=End",GH_ParamAccess.item, false);

            // Values 0 to 3 each get their own branch in SolveInstance; any other integer falls
            // through to the blend-curve branch.
            pManager.AddIntegerParameter("style", "st", "style To extend\n0=Line\n1=Arc\n2=Smooth\n3=blend Arc\n4=blend Curve", GH_ParamAccess.item,2);
            Param_Integer EtironConditions = (Param_Integer)pManager[2];
            EtironConditions.AddNamedValue("*Line?", 0);
            EtironConditions.AddNamedValue("*Arc?", 1);
            EtironConditions.AddNamedValue("*Smooth?", 2);
            EtironConditions.AddNamedValue("*BlendArc?", 3);
            EtironConditions.AddNamedValue("*BlendCurve?", 4);



            // Used as the arc radius for style 3 and as both bulge factors of the blend for style
            // 4.
            pManager.AddNumberParameter("R", "R", "input Radius if style=(blendArc or blendCurve)",GH_ParamAccess.item, 1.285);
            pManager[3].Optional = true;


            // Cast straight to BlendContinuity, so 0, 1 and 2 match Position, Tangency and
            // Curvature in that enum's order; only the blend-curve branch reads it.
            pManager.AddIntegerParameter("blendType", "blendType", "input ¶ blendType if style=(blendArc or blendCurve)\n0=Position\n1=Tangency\n2=Curvature", GH_ParamAccess.item, 2);
            Param_Integer BLendType = (Param_Integer)pManager[4];
            BLendType.AddNamedValue("¶ Position?", 0);
            BLendType.AddNamedValue("¶ Tangency?", 1);
            BLendType.AddNamedValue("¶ Curvature?", 2);





        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;
            bool sidebool = false;
            int etironcon = 2;
            dynamic crv2;
            var R = 0.18;
            var blendType = 2;



            da.GetData(0, ref crv);
            da.GetData(1, ref sidebool);
            da.GetData(2, ref etironcon);
            da.GetData(3, ref R);
            da.GetData(4, ref blendType);

            // These checks mirror the geometry branches below, so a style outside 0 to 3 is
            // labelled as a blend curve together with its continuity.
            if (etironcon == 0)
            {
                Message = "Line";
            }
            else if (etironcon == 1)
            {
                Message = "Arc\n Strat";
                if (sidebool) Message = "Arc\n End";
            }
            else if (etironcon == 2)
            {
                Message = "Smooth\n Start";
                if (sidebool) Message = "Smooth\n End";
            }
            else if (etironcon == 3) { Message = "blend Arc"; }
            else
            {
                if (blendType == 0) Message = "Blend Curve\nPosition";
                else if (blendType == 1) Message = "Blend Curve\nTangency";
                else Message = "Blend Curve\nCurvature";
            }
            rp.ReparametrizeCurve(crv);

            // NC starts with the whole curve as NURBS so that each appended bridge segment can be
            // joined to it; the extend branch does not use it.
            List<NurbsCurve> NC = new List<NurbsCurve>();
            NC.Add(crv.ToNurbsCurve());
            if (etironcon == 0)
            { 
                // The straight chord from the curve's start to its end closes the loop once
                // joined, and index 0 of the JoinCurves result is taken as the closed curve.
                NC.Add(new Line(crv.PointAt(0), crv.PointAt(1)).ToNurbsCurve());
                crv2 = Curve.JoinCurves(NC)[0];
            }
            else if (etironcon == 1 || etironcon == 2)
            {
                // Styles 1 and 2 are cast directly to CurveExtensionStyle, whose Arc and Smooth
                // members have those values, and the chosen end is extended until it reaches the
                // opposite end point.
                if (sidebool) crv2 = crv.Extend(CurveEnd.End, (CurveExtensionStyle)etironcon, crv.PointAt(0));
                else crv2 = crv.Extend(CurveEnd.Start, (CurveExtensionStyle)etironcon, crv.PointAt(1));
            }
            else if(etironcon==3)
            {
                // Both end tangents are reversed so that the bridge, drawn from start to end, runs
                // against the curve's own direction at each end.
                var D1 = crv.TangentAt(0);
                var D2 = crv.TangentAt(1);
                D1.Reverse();
                D2.Reverse();
                var Blend = Curve.CreateArcLineArcBlend(crv.PointAt(0), D1, crv.PointAt(1), D2, R);
                NC.Add(Blend.ToNurbsCurve());
                crv2 = Curve.JoinCurves(NC)[0];
            }
            else
            {
                // Passing the same curve twice makes CreateBlendCurve bridge from that curve's end
                // back to its start; R sets both bulge factors.
                NC.Add(Curve.CreateBlendCurve(crv, crv, (BlendContinuity)blendType, R, R).ToNurbsCurve());
                crv2 = Curve.JoinCurves(NC)[0];
            }
            // Only one curve is written, even though the output is registered as a list.
            da.SetData(0, crv2);


        }
        protected override Bitmap Icon { get { return Resources.closeCurveeee; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        public override Guid ComponentGuid { get { return new Guid("CA52CD62-D251-46AA-87AF-E53D0291C4EB"); } }
    }
}
