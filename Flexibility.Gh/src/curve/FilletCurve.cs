/*
 * Builds a fillet, a chamfer and a near-sharp "connect" corner between two curves, either at one
 * corner or at both ends, and keeps coloured copies of the results for the viewport preview.
 * SolveInstance reads the inputs, optionally reverses the curves and picks corner points from
 * their closest points or from user points. It then calls Curve.CreateFilletCurves several times:
 * with the given radius for the fillet, with chamfer lines built from the arc end points, and with
 * radius 0.001 for the connect result. Each output curve goes through prvc, which fills three
 * parallel preview lists. BeforeSolveInstance clears those lists, and DrawViewportWires and
 * ClippingBox read them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace Flexibility.Gh.curve
{
    public class FilletCurve : GH_Component
    {
        /// <summary>
        /// Preview state for the whole solution: the union of the bounds of every previewed curve,
        /// which ClippingBox returns.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// Parallel preview lists that prvc fills together, so index i in _curves, _colors and
        /// _widths describes one drawn curve; DrawViewportWires depends on the three lists staying
        /// the same length.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();
        public FilletCurve()
            : base("FilletCurve", "FilletCurve",
                "Flexibility.Gh\n\f Fillet and Chamfer Curve",
                "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CurveA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CurveB", "CurveB", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 0.85);
            pManager.AddNumberParameter("RadiusSide", "RSide", "if side or bothSide is trur radius for other side defult RadiusSide=Radius", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ExtendArc", "exArc?", "ExtendArc", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("ChangeSide", "side?", "Change side?\nside1=0\nside2=1\nBothSide1=2\nBothSide2=3", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("join?", "join", "join Curves output?", GH_ParamAccess.item, true);
            pManager.AddPointParameter("Point.A", "Pt.A", "Point in Curve A\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddPointParameter("Point.B", "Pt.B", "Point in Curve B\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Swap", "Swap", "Swap for connect Curve  maybe help!", GH_ParamAccess.item, false);

            // Input[5] is ChangeSide only because of the registration order above, so the named
            // values must be added after that parameter exists and before more inputs shift
            // nothing in front of it.
            var ca = this.Params.Input[5] as Grasshopper.Kernel.Parameters.Param_Integer;
            ca.AddNamedValue("side1", 0);
            ca.AddNamedValue("side2", 1);
            ca.AddNamedValue("BothSide1 ", 2);
            ca.AddNamedValue("BothSide 2", 3);
            pManager.AddIntegerParameter("Flip?", "Flip", "FlipCurves?\nNone=0\nFlip CurveA=1\nFlip CurveB=2\nFlip Curve Aand CurveB=3", GH_ParamAccess.item, 0);
            // Flip is registered after ChangeSide's named values, so it sits at index 10;
            // inserting an input earlier would break both of these casts.
            var fn = this.Params.Input[10] as Grasshopper.Kernel.Parameters.Param_Integer;
            fn.AddNamedValue("None", 0);
            fn.AddNamedValue("Flip CurveA", 1);
            fn.AddNamedValue("Flip CurveB ", 2);
            fn.AddNamedValue("Flip Curve Aand CurveB", 3);

            // Optional inputs: RadiusSide, ChangeSide, both point lists, Swap and Flip;
            // SolveInstance keeps its local defaults when they are empty.
            pManager[3].Optional = true;
            pManager[5].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
            pManager[9].Optional = true;
            pManager[10].Optional = true;


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Fillet", "Fillet", "FilletCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Chamfer", "Chamfer", "ChamferCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Connect", "Connect", "ConnectCurve", GH_ParamAccess.list);
        }
        /// <summary>
        /// Runs once before all iterations of a solution, so the preview collects the curves of
        /// every data item and is not reset per item.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve curve0 = null;
            Curve curve1 = null;
            double r = 0.28;
            double rside = 0.28;
            bool exArc = false;
            int side = 0;
            bool join = true;
            List<Point3d> ptA = new List<Point3d>();
            List<Point3d> ptB = new List<Point3d>();
            bool swap = false;
            int Flip = 2;
            da.GetData(0, ref curve0);
            da.GetData(1, ref curve1);
            da.GetData(2, ref r);
            // rs records whether RadiusSide was supplied; without it, the second corner uses the
            // main radius.
            bool rs = da.GetData(3, ref rside);
            da.GetData(4, ref exArc);
            da.GetData(5, ref side);
            da.GetData(6, ref join);
            da.GetDataList(7, ptA);
            da.GetDataList(8, ptA);
            da.GetData(9, ref swap);
            da.GetData(10, ref Flip);
            Message = "One side";
            List<Curve> curvs = new List<Curve>();
            List<Curve> conects = new List<Curve>();
            List<Curve> conects2 = new List<Curve>();


            // Flip 1 reverses curve A, 2 reverses B and 3 reverses both; any other value leaves
            // the directions unchanged, which changes which ends the fillet trims.
            if (Flip == 1) curve0.Reverse();
            if (Flip == 2) curve1.Reverse();
            if (Flip == 3)
            {
                curve1.Reverse();
                curve0.Reverse();
            }
            Curve c0 = curve0;
            Curve c1 = curve1;
            double RSide = rside;
            bool extendArc = exArc;
            double radius = r;

            RP.reparametrizeCurve(ref c0);
            RP.reparametrizeCurve(ref c1);
            Curve[] extendedCurves;
            Point3d ptAA = new Point3d();
            Point3d ptBB = new Point3d();
            // The closest points between the two curves are the default pick points, so by default
            // the fillet forms at the place where the curves meet or come nearest.
            bool indc = c0.ClosestPoints(c1, out ptAA, out ptBB);
            double newrside = rs ? RSide : radius;if (!rs)AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Now RadiusSide =Radius");
            var c0sp = c0.PointAt(0);
            var c0ep = c0.PointAt(1.0);
            var c1sp = c1.PointAt(0);
            var c1ep = c1.PointAt(1.0);
            // For side 1 or 3 each pick point moves to the opposite end of its curve: if the
            // closest point on A equals A's point at 0, the end at 1.0 is used, otherwise the
            // point at 0.
            if (side == 1 || side == 3) { AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Now RadiusSide =Radius"); ptAA = c0sp.Equals(ptAA) ? c0ep : c0sp; ptBB = c1sp.Equals(ptBB) ? c1ep : c1sp; }
            // When both point lists are supplied, their first points override the computed pick
            // points for the first corner.
            if (da.GetDataList(7, ptA) && da.GetDataList(8, ptB)) { ptAA = ptA[0]; ptBB = ptB[0];}
            // Three fillets at the same corner. extendedArcs uses the join flag and feeds the
            // Fillet output. extend runs on duplicates, never joins and supplies the pieces for
            // the chamfer. extendconect uses radius 0.001 for an almost sharp corner that feeds
            // Connect.
            var extendedArcs = Curve.CreateFilletCurves(c0, ptAA, c1, ptBB, radius, join, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
              var extend = Curve.CreateFilletCurves(c0.DuplicateCurve(), ptAA, c1.DuplicateCurve(), ptBB, radius, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
             var extendconect = Curve.CreateFilletCurves(c0, ptAA, c1, ptBB, 0.001, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            // Only the unjoined fillet is checked: the code below needs its two trimmed curves and
            // the arc at index 2, so fewer than three results stop the solve with no outputs.
            if (extend == null || extend.Length < 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fillet failed for the given curves and radius.");
                return;
            }
            curvs.Add(extend[0]);
            // The chamfer replaces the arc at index 2 with a straight line between its points at
            // parameters 0 and 1.0, placed between the two trimmed curves so the three pieces can
            // join in order.
            RP.reparametrizeCurve(ref extend[2]);curvs.Add(new Line(extend[2].PointAt(0),extend[2].PointAt(1.0)).ToNurbsCurve());curvs.Add(extend[1]);
            extendedCurves = Curve.JoinCurves(curvs);
            // Side values 2 and 3 fillet both ends. The first corner is made with Radius at
            // ptAA/ptBB, then the trimmed results are filleted again at the opposite ends with
            // newrside.
            if (side >= 2)
            {
                Message = "Bothside";
                var ptAB = c0sp.Equals(ptAA) ? c0ep : c0sp;
                var ptBBB = c1sp.Equals(ptBB) ? c1ep : c1sp;
                // Supplied points replace the defaults only when both lists are present, and then
                // each list must hold at least two points, because index 1 is read for the second
                // corner.
                if (da.GetDataList(7, ptA) && da.GetDataList(8, ptB)) { ptAA = ptA[0]; ptBB = ptB[0]; ptAB = ptA[1]; ptBBB = ptB[1]; }

                var extend0 = Curve.CreateFilletCurves(c0, ptAA, c1, ptBB, radius, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                var extend1 = Curve.CreateFilletCurves(extend0[0], ptAB, extend0[1], ptBBB, newrside, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);


                // The connect result for both sides is built in two near-zero-radius passes. The
                // first corner is made on the original curves and the second on the first pass's
                // conects[0] and conects[1], so conects must receive at least two curves.
                var extendconect0 = Curve.CreateFilletCurves(c0, ptAA, c1, ptBB, 0.001, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                var extendconect00 = extendconect0[0];
                var extendconect01 = extendconect0[1];
                // Swap exchanges the two trimmed pieces before they are combined, which gives
                // another option when the default order does not connect.
                if (swap) RP.swap(ref extendconect00, ref extendconect01);
                conects.AddRange(RP.conect(extendconect00, extendconect01));

                var extendconect1 = Curve.CreateFilletCurves(conects[0], ptAB, conects[1], ptBBB, 0.001, false, true, extendArc, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                var extendconect10 = extendconect1[0];
                var extendconect11 = extendconect1[1];
                if (swap) RP.swap(ref extendconect10, ref extendconect11);

                conects2.AddRange(RP.conect(extendconect10, extendconect11));

                // The both-sides fillet output is the second fillet's pieces plus the first
                // fillet's arc extend0[2], so both arcs appear.
                var extAdd = extend1.ToList();

                extAdd.Add(extend0[2]);
                // curvs is rebuilt for the chamfer in path order: trimmed A, the line across the
                // first arc, the line across the second arc, then trimmed B.
                curvs.Clear();
                curvs.Add(extend1[0]);
                RP.reparametrizeCurve(ref extend0[2]);RP.reparametrizeCurve(ref extend1[2]);
                curvs.Add(new Line(extend0[2].PointAt(0), extend0[2].PointAt(1.0)).ToNurbsCurve());
                if (join) extendedCurves = Curve.JoinCurves(curvs);
                curvs.Add(new Line(extend1[2].PointAt(0), extend1[2].PointAt(1.0)).ToNurbsCurve());
                curvs.Add(extend1[1]);
                // With join the three outputs are joined before they are set; the preview shows
                // fillets in red at width 3, and chamfer and connect in gold and white at width 2.
                if (join)
                {
                    var v1 = Curve.JoinCurves(extAdd);
                    extendedCurves = Curve.JoinCurves(curvs);
                    da.SetDataList(0, v1);
                    da.SetDataList(1, extendedCurves);
                    da.SetDataList(2, Curve.JoinCurves(conects2));
                    foreach (Curve cu in v1) prvc(cu, 0, Color.Red, 3);
                    foreach (Curve cu in extendedCurves) prvc(cu, 0, Color.Gold, 2);
                    foreach (Curve cu in Curve.JoinCurves(conects2)) prvc(cu, 0, Color.White, 2);
                }
                else
                {
                    da.SetDataList(0, extAdd);
                    da.SetDataList(1, curvs);
                    da.SetDataList(2, conects2);
                    foreach (Curve cu in extAdd) prvc(cu, 0, Color.Red, 3);
                    foreach (Curve cu in curvs) prvc(cu, 0, Color.Gold, 2);
                    foreach (Curve cu in conects2) prvc(cu, 0, Color.White, 2);
                }
            }
            else
            {
                // One-side output without join: extendedArcs was computed unjoined, so Fillet
                // returns separate pieces, and Chamfer returns the trimmed curves and line as
                // listed.
                if (!join && side < 2)
                {
                    da.SetDataList(0, extendedArcs);
                    da.SetDataList(1, curvs);
                    da.SetDataList(2, RP.conect(extendconect[0], extendconect[1]));
                    foreach (Curve cu in extendedArcs) prvc(cu, 0, Color.Red, 3);
                    foreach (Curve cu in curvs) prvc(cu, 0, Color.Gold, 2);
                    foreach (Curve cu in RP.conect(extendconect[0], extendconect[1])) prvc(cu, 0, Color.White, 2);
                }
                // One-side output with join: extendedCurves is the joined chamfer made above, and
                // the connect pieces are converted to NURBS before joining.
                if (join && side < 2)
                {
                    da.SetDataList(0, extendedArcs);
                    da.SetDataList(1, extendedCurves);
                    da.SetDataList(2, Curve.JoinCurves(RP.conect(extendconect[0].ToNurbsCurve(), extendconect[1].ToNurbsCurve())));
                    foreach (Curve cu in extendedArcs) prvc(cu, 0, Color.Red, 3);
                    foreach (Curve cu in extendedCurves) prvc(cu, 0, Color.Gold, 2);
                    foreach (Curve cu in Curve.JoinCurves(RP.conect(extendconect[0].ToNurbsCurve(), extendconect[1].ToNurbsCurve()))) prvc(cu, 0, Color.White, 2);
                }
            }



        }

        /// <summary>
        /// Records a curve for preview. Mode 0 gives an empty pattern and keeps the whole curve.
        /// Modes 1 to 3 choose preset dash patterns, and any other mode is used as a one-number
        /// pattern. The clip box grows by the whole curve's bounds even when only dashes are drawn.
        /// </summary>
        private void prvc(Curve curve, double mode, Color Colour, int Width)
        {
            string s = "";

            if (mode == 0)
            {
                s = "";
            }
            else if (mode == 1)
            {
                s = "0.1 1.0";
            }
            else if (mode == 2)
                s = "1.0";
            else if (mode == 3)
            {
                s = "1.0 1.0 0.1 1.0";

            }
            else
                s = mode.ToString();
            var pattern = this.ParseDashPattern(s);
            var curves = this.ApplyDashPattern(curve, pattern);
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (var c in curves)
            {
                _curves.Add(c);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        /// <summary>
        /// Turns a space-separated string into dash and gap lengths. For example "1.0 1.0 0.1 1.0"
        /// gives [1, 1, 0.1, 1]. An empty or blank string gives null, which means no dashing.
        /// Splitting on single spaces makes a double space produce an empty token, which then
        /// throws as not a number; zero or negative lengths also throw.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            var tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0)
                return null;

            var result = new double[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                double d;
                if (!double.TryParse(tokens[i], out d))
                    throw new Exception(tokens[i] + " is a not a valid number.");
                if (d <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                result[i] = d;
            }
            return result;
        }

        /// <summary>
        /// Walks along the curve by arc length, taking dash and gap lengths in turn from the
        /// pattern and wrapping the index. With one value both come from it: for a curve of length
        /// 3.5 and pattern [1.0], dashes cover 0–1 and 2–3, then t reaches 4 and the loop ends. The
        /// last dash is clamped to the curve length, and pieces for which Trim returns null are
        /// skipped.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new[] { curve };

            var crvLength = curve.GetLength();
            var curves = new List<Curve>();

            var t = 0.0;
            var i = 0;
            while (true)
            {
                var dash = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;
                var dashEnd = t + dash;
                if (dashEnd > crvLength)
                    dashEnd = crvLength;
                double l;
                curve.LengthParameter(t, out l);
                double p;
                curve.LengthParameter(dashEnd, out p);
                var c = curve.Trim(l, p);
                if (c != null)
                    curves.Add(c);

                var space = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;
                t = dashEnd + space;

                if (t >= crvLength)
                {
                    break;
                }
            }

            return curves;
        }

        /// <summary>
        /// Grasshopper uses this box to keep the preview curves inside the viewport clipping
        /// planes.
        /// </summary>
        public override BoundingBox ClippingBox { get { return _clip; } }

        /// <summary>
        /// Draws each stored preview curve with the colour and width stored at the same index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override Bitmap Icon => Properties.Resources.filletCurve;
        /// <summary>
        /// Grasshopper uses this ID to match the component in saved definitions, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C2C11662-2DE8-4969-A2C9-D3B8EF6D6EDB");

        /// <summary>
        /// Sets a curve's domain to 0–1, so parameter 0 is its start and 1.0 its end.
        /// </summary>
        public static class rpp
        { public static void reparametrizeCurve(ref Curve c)
            {
                var domian = new Interval(0.0, 1.0);
                c.Domain = domian;
            }
        }
    }
}
