/*
 * Fillets two input curves at one chosen corner, or at both corners, and also builds a chamfered
 * version and a joined "connect" version, then writes these to three list outputs. SolveInstance
 * reads the inputs, may reverse either curve, and picks the points that tell Rhino which corner to
 * fillet. Those points come from the closest points between the curves, the opposite parameter-0/1
 * points, or user points. It then calls Curve.CreateFilletCurves several times and assembles the
 * results. Every curve it outputs is also passed to prvc, which appends preview pieces, colours
 * and widths to three parallel lists. BeforeSolveInstance resets those lists, ClippingBox reports
 * their bounds and DrawViewportWires draws them.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Flexibility.curve
{
    public class FilletCurve : GH_Component
    {
        /// <summary>
        /// Union of the bounding boxes of every curve passed to prvc since the last
        /// BeforeSolveInstance; it starts Empty, so the first union gives exactly that curve's box.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// These three lists are parallel: index i in each describes one drawn piece, and prvc
        /// appends to all three together to keep their counts equal.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        public FilletCurve()
            : base("Fillet Curve", "FilletCurve", "Flexibility\n\f Fillet and Chamfer Curve", "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// SolveInstance reads inputs by index and the lines below address pManager[5] and
        /// pManager[10] by position, so inserting or reordering a parameter shifts every one of
        /// those indices.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA", "CrvA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB", "CrvB", "CurveB", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 0.85);
            pManager.AddNumberParameter("RadiusSide", "RSide", "if side or bothSide is trur radius for other side defult RadiusSide=Radius", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ExtendArc", "exArc?", "ExtendArc", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("ChangeSide", "side?", "Change side?\nside1=0\nside2=1\nBothSide1=2\nBothSide2=3", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("join?", "join", "join Curves output?", GH_ParamAccess.item, true);
            pManager.AddPointParameter("Point.A", "Pt.A", "Point in Curve A\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddPointParameter("Point.B", "Pt.B", "Point in Curve B\n if(bothside) musr select2Point in CurveB ", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Swap", "Swap", "Swap for connect Curve  maybe help!", GH_ParamAccess.item, false);
            // The cast holds because index 5 is the integer ChangeSide parameter added just above;
            // the named values label 0–3.
            var CC = (Param_Integer)pManager[5];
            CC.AddNamedValue("side1", 0);
            CC.AddNamedValue("side2", 1);
            CC.AddNamedValue("BothSide1 ", 2);
            CC.AddNamedValue("BothSide 2", 3);
            pManager.AddIntegerParameter("Flip?", "F?", "FlipCurves?\nNone=0\nFlip CurveA=1\nFlip CurveB=2\nFlip Curve Aand CurveB=3", GH_ParamAccess.item, 0);
            // Index 10 is Flip, added after Swap at index 9.
            var FF = (Param_Integer)pManager[10];
            FF.AddNamedValue("None", 0);
            FF.AddNamedValue("Flip CurveA", 1);
            FF.AddNamedValue("Flip CurveB ", 2);
            FF.AddNamedValue("Flip Curve Aand CurveB", 3);

            // The optional inputs are RadiusSide, ChangeSide, both point lists, Swap and Flip;
            // when one is empty, GetData returns false and the local default in SolveInstance
            // stays.
            pManager[3].Optional = true;
            pManager[5].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
            pManager[9].Optional = true;
            pManager[10].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output order (0 Fillet, 1 Chamfer, 2 Connect) matches the indices passed to
            // SetDataList in SolveInstance.
            pManager.AddCurveParameter("Fillet", "Fillet", "FilletCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Chamfer", "Chamfer", "ChamferCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("Connect", "Connect", "ConnectCurve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs once before all iterations of a solution, so preview geometry accumulates across
        /// iterations and is cleared only when the next solution starts.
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
            Curve curveA = null, curveB = null;
            double radius = 0.28, radiusSide = 0.28;
            bool ExtendArc = false;
            int chagneSid = 0;
            bool join = true;
            var plpA = new List<Point3d>();
            var plpB = new List<Point3d>();
            bool swap = false;
            // This local 2 is replaced by the input's registered default 0 whenever Flip is left
            // unconnected.
            int flip = 2;
            //------------------
            da.GetData(0, ref curveA);
            da.GetData(1, ref curveB);
            da.GetData(2, ref radius);
            // test records whether RadiusSide was actually supplied; it decides rr below.
            bool test = da.GetData(3, ref radiusSide);
            da.GetData(4, ref ExtendArc);
            da.GetData(5, ref chagneSid);
            da.GetData(6, ref join);
            da.GetDataList(7, plpA);
            da.GetDataList(8, plpA);
            da.GetData(9, ref swap);
            da.GetData(10, ref flip);
            // --------------------
            Message = "One side";
            List<Curve> fillet = new List<Curve>();
            List<Curve> cham = new List<Curve>();
            List<Curve> crv = new List<Curve>();

            // Curve.Reverse flips direction in place; 1 reverses A, 2 reverses B, 3 reverses both,
            // and any other value leaves both unchanged.
            if (flip == 1) curveA.Reverse();
            if (flip == 2) curveB.Reverse();
            if (flip == 3) { curveB.Reverse(); curveA.Reverse(); }

            // Plain reference assignment, so cA and cB are the same objects as curveA and curveB.
            Curve cA = curveA, cB = curveB;

            var r = radiusSide; var ex = ExtendArc; var r1 = radius;

            RP.reparametrizeCurve(ref cA);
            RP.reparametrizeCurve(ref cB);

            Curve[] TrimCurveArray;
            Point3d PointOnA = new Point3d();
            Point3d PointOnB = new Point3d();
            // The closest points between the two curves are the default pick points that tell
            // CreateFilletCurves which corner to round.
            bool test2 = cA.ClosestPoints(cB, out PointOnA, out PointOnB);
            //  der Fillet radius wird auf allen Seiten genutzt.
            double rr = test ? r : r1;
            if (!test) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Now RadiusSide =Radius");
            // Verändern sie die Anschluss seite der Kreuzveben
            Point3d PA = cA.PointAt(0d);
            Point3d PAF = cA.PointAt(1d);
            Point3d PB = cB.PointAt(0d);
            Point3d PBF = cB.PointAt(1d);
            // For sides 1 and 3 each pick point moves: if it exactly equals the parameter-0 point
            // it becomes the parameter-1 point, otherwise it becomes the parameter-0 point.
            // Point3d.Equals is exact, so a nearly equal point still maps to the parameter-0
            // point.
            if (chagneSid == 1 || chagneSid == 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Now RadiusSide =Radius");
                PointOnA = PA.Equals(PointOnA) ? PAF : PA;
                PointOnB = PB.Equals(PointOnB) ? PBF : PB;
            }
            // Selectieren Sie den Punkt auf der Kurve die sie wollen.
            if (da.GetDataList(7, plpA) && da.GetDataList(8, plpB))
            {
                PointOnA = plpA[0];
                PointOnB = plpB[0];
            }
            //  Create Fillet Curves the start owe the CurveA
            Curve[] crvS = Curve.CreateFilletCurves(cA, PointOnA, cB, PointOnB, r1,
                                                                                join, true, ex,
                                                                                RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);





            // Called on duplicates with join false, RhinoCommon returns the trimmed A, the trimmed
            // B and the fillet arc; fewer than three pieces stops the solve with an error and sets
            // no outputs.
            Curve[] crvSi = Curve.CreateFilletCurves(cA.DuplicateCurve(), PointOnA, cB.DuplicateCurve(), PointOnB, r1, false, true, ex, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            if (crvSi == null || crvSi.Length < 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fillet failed for the given curves and radius.");
                return;
            }
            // Same call with radius 0.001; its first two curves feed the Connect output in
            // single-side mode.
            Curve[] cm = Curve.CreateFilletCurves(cA, PointOnA, cB, PointOnB, 0.001, false, true, ex, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            // The list is assembled as trimmed A, straight segment between the arc ends, then
            // trimmed B, which is the chamfer shape; it goes to output 1.
            fillet.Add(crvSi[0]);
            RP.reparametrizeCurve(ref crvSi[2]);
            // The arc is replaced by its chord: arc ends at (1,0,0) and (0,1,0) give a straight
            // segment about 1.414 long.
            fillet.Add(new Line(crvSi[2].PointAt(0), crvSi[2].PointAt(1)).ToNurbsCurve());
            fillet.Add(crvSi[1]);
            TrimCurveArray = Curve.JoinCurves(fillet);
            // ChangeSide 2 and 3 select both-side mode; 0 and 1 go to the else branch.
            if (1 < chagneSid)
            {
                // Create Fillet Curves the start on the CurveB
                Message = "Bothside";
                // The opposite parameter-0/1 points mark the second corner to fillet.
                Point3d PotA = PA.Equals(PointOnA) ? PAF : PA;
                Point3d PotB = PB.Equals(PointOnB) ? PBF : PB;
                // Selectieren Sie den Punkt auf der Kurve die sie wollen.
                if (da.GetDataList(7, plpA) && da.GetDataList(8, plpB))
                {
                    PointOnA = plpA[0];
                    PointOnB = plpB[0];
                    PotA = plpA[1];
                    PotB = plpB[1];
                }
                // The first fillet uses r1; the second works on the already trimmed curves
                // crvB1[0] and crvB1[1] with rr, so both corners end up rounded.
                Curve[] crvB1 = Curve.CreateFilletCurves(cA, PointOnA, cB, PointOnB, r1, false, true, ex, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                Curve[] crvB2 = Curve.CreateFilletCurves(crvB1[0], PotA, crvB1[1], PotB, rr, false, true, ex, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                // The trimmed curves of this 0.001-radius fillet, optionally swapped, go through
                // RP.conect; its first two results seed crB3c, whose pieces form the Connect
                // output.
                var crvB3 = Curve.CreateFilletCurves(cA, PointOnA, cB, PointOnB, 0.001, false, true, ex, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                var crvb3A = crvB3[0];
                var crvb3B = crvB3[1];


                if (swap) RP.swap(ref crvb3A,ref crvb3B);

                crv.AddRange(RP.conect(crvb3A, crvb3B));

                // Indexing crv[0] and crv[1] requires RP.conect to have produced at least two
                // curves.
                Curve[] crB3c = Curve.CreateFilletCurves(crv[0], PotA, crv[1], PotB, 0.001, false, true, ex, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);

                var crBi3A = crB3c[0];
                var crBi3B = crB3c[1];

                if (swap) RP.swap(ref crBi3A, ref crBi3B);



                cham.AddRange(RP.conect(crBi3A, crBi3B));
                // The Fillet output is the second fillet's three pieces plus the first fillet's
                // arc crvB1[2].
                var cr = crvB2.ToList();
                cr.Add(crvB1[2]);
                // The list is rebuilt for Chamfer: trimmed A of the second fillet, then the chords
                // of both arcs, then trimmed B.
                fillet.Clear();
                fillet.Add(crvB2[0]);
                RP.reparametrizeCurve(ref crvB1[2]);
                RP.reparametrizeCurve(ref crvB2[2]);
                fillet.Add(new Line(crvB1[2].PointAt(0), crvB1[2].PointAt(1)).ToNurbsCurve());
                if (join) TrimCurveArray = Curve.JoinCurves(fillet);
                fillet.Add(new Line(crvB2[2].PointAt(0), crvB2[2].PointAt(1)).ToNurbsCurve());
                fillet.Add(crvB2[1]);
                // With join, each output is joined first; the preview draws Fillet red at width 3,
                // Chamfer gold and Connect white at width 2.
                if (join)
                {
                    var TrimCurveArr = Curve.JoinCurves(cr);
                    TrimCurveArray = Curve.JoinCurves(fillet);
                    da.SetDataList(0, TrimCurveArr);
                    da.SetDataList(1, TrimCurveArray);
                    da.SetDataList(2, Curve.JoinCurves(cham));
                    foreach (var item in TrimCurveArr) prvc(item, 0d, Color.Red, 3);
                    foreach (var item in TrimCurveArray) prvc(item, 0d, Color.Gold, 2);
                    foreach (var item in Curve.JoinCurves(cham)) prvc(item, 0d, Color.White, 2);
                }
                else
                {
                    da.SetDataList(0, cr);
                    da.SetDataList(1, fillet);
                    da.SetDataList(2, cham);
                    foreach (var item in cr) prvc(item, 0d, Color.Red, 3);
                    foreach (var item in fillet) prvc(item, 0d, Color.Gold, 2);
                    foreach (var item in cham) prvc(item, 0d, Color.White, 2);
                }
            }
            else
            {
                // Single-side mode: join false outputs the separate chamfer pieces, and join true
                // outputs their joined form.
                if (join == false && chagneSid < 2)
                {
                    da.SetDataList(0, crvS);
                    da.SetDataList(1, fillet);
                    da.SetDataList(2, RP.conect(cm[0], cm[1]));
                    foreach (var item in crvS) prvc(item, 0d, Color.Red, 3);
                    foreach (var item in fillet) prvc(item, 0d, Color.Gold, 2);
                    foreach (var item in RP.conect(cm[0], cm[1])) prvc(item, 0d, Color.White, 2);
                }
                if (join == true && chagneSid < 2)
                {

                    da.SetDataList(0, crvS);
                    da.SetDataList(1, TrimCurveArray);
                    da.SetDataList(2, Curve.JoinCurves(RP.conect(cm[0].ToNurbsCurve(), cm[1].ToNurbsCurve())));
                    foreach (var item in crvS) prvc(item, 0d, Color.Red, 3);
                    foreach (var item in TrimCurveArray) prvc(item, 0d, Color.Gold, 2);
                    foreach (var item in Curve.JoinCurves(RP.conect(cm[0].ToNurbsCurve(), cm[1].ToNurbsCurve()))) prvc(item, 0d, Color.White, 2);
                }
            }
        }

        /// <summary> prvcUgly </summary>
        private void prvc(Curve curve, double mode, Color Colour, int Width)
        {
            // Convert named modes to pattern strings
            string pattern;
            // Mode 0 yields an empty pattern, so ParseDashPattern returns null and
            // ApplyDashPattern returns the curve whole; all calls in this class pass 0.
            if (mode == 0) // Solid
            {
                pattern = @"";
            }
            else if (mode == 1) // Dot
            {
                pattern = @"0.1 1.0";
            }
            else if (mode == 2) // Dash
                pattern = @"1.0";
            else if (mode == 3) // DashDot
            {
                pattern = @"1.0 1.0 0.1 1.0";
            }
            else pattern = mode.ToString();
            double[] curvePattern = ParseDashPattern(pattern);
            // Apply the per-curve dash pattern, into many curves vis ApplyDashPattern
            IEnumerable<Curve> dashedCurves = ApplyDashPattern(curve, curvePattern);
            // The clip box grows by the whole curve, including parts that dashing leaves out.
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (Curve dashedCurve in dashedCurves)
            {
                _curves.Add(dashedCurve);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        /// <summary>
        /// Expects space-separated, strictly positive numbers. Consecutive spaces create empty
        /// entries that fail TryParse and throw, and parsing follows the current culture.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            string[] dashLengths = pattern.Split(' ');
            if (dashLengths == null || dashLengths.Length == 0)
                return null;

            double[] curvePattern = new double[dashLengths.Length];
            for (int i = 0; i < dashLengths.Length; i++)
            {
                double subPart;
                if (!double.TryParse(dashLengths[i], out subPart))
                    throw new Exception(dashLengths[i] + " is a not a valid number.");

                if (subPart <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                curvePattern[i] = subPart;
            }

            return curvePattern;
        }

        /// <summary>
        /// Walks along arc length, alternating dash and gap values and wrapping the index. With
        /// pattern {1.0} on a curve 2.5 long, it yields dashes over 0–1 and 2–2.5, then start
        /// reaches 3.5 and the loop ends.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new[] { curve };

            double curveLength = curve.GetLength();

            List<Curve> dashedCurves = new List<Curve>();
            double start = 0;
            int i = 0;
            while (true) // Jump out of loop with a break statement in inner body
            {
                // DASH
                double dashLength = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;

                double stop = start + dashLength;
                if (stop > curveLength)
                    stop = curveLength;

                double t0;
                // LengthParameter converts an arc length measured from the start into a curve
                // parameter for Trim.
                curve.LengthParameter(start, out t0);

                double t1;
                curve.LengthParameter(stop, out t1);

                Curve dash = curve.Trim(t0, t1);
                // Trim can return null, for example on a degenerate interval; such pieces are
                // skipped.
                if (dash != null)
                    dashedCurves.Add(dash);

                // GAP
                double gapLength = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;

                start = stop + gapLength;
                if (start >= curveLength)
                    break;
            }

            return dashedCurves;
        }
        /// <summary>
        /// Reporting the union of the drawn curves keeps the viewport from clipping the preview.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get { return _clip; }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Relies on the three lists having equal counts, which prvc maintains.
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        public static class rpp
        {
            /// <summary>
            /// Setting Domain to [0,1] keeps the geometry and only rescales parameters, so
            /// PointAt(0) and PointAt(1) give the ends.
            /// </summary>
            public static void reparametrizeCurve(ref Curve c)
            {
                Interval interval = new Interval(0.0, 1.0);
                c.Domain = interval;
            }

        }
        /// <summary>
        /// Places the component in the seventh exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.filletCurve;
        /// <summary>
        /// Grasshopper identifies saved instances by this GUID, so changing it breaks existing
        /// definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C2C11662-2DE8-4969-A2C9-D3B8EF6D6EDB");
    }
}
