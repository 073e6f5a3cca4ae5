/*
 * Rounds the corners of a single curve, or in chamfer mode replaces each rounded corner with a
 * straight chord. SolveInstance fillets the corners with Curve.CreateFilletCornersCurve using
 * document tolerances, or with Fillet.FilletCorner when force is true. The result must be a
 * PolyCurve; it is exploded into segments, and a polyline is built through each segment's start
 * plus a closing or end point. Output and preview use either the filleted curve or that polyline.
 * prvc, BeforeSolveInstance, ClippingBox and DrawViewportWires share the same parallel preview
 * lists as in FilletCurve.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Flexibility.curve
{
    public class FilletPolyCurve : GH_Component
    {
        /// <summary>
        /// Preview bounds and parallel curve, colour and width lists, filled by prvc and reset in
        /// BeforeSolveInstance.
        /// </summary>
        private BoundingBox _clip;
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        public FilletPolyCurve() : base("FilletPolyCurve", "FilletPoly", "Flexibility\n\f Fillet and Chamfer PolyCurve", "Flexibility", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 2.28);
            pManager.AddBooleanParameter("Chamfer", "cha?", "Chamfer? or fillet ? if true Chamfer else Fillet", GH_ParamAccess.item, false);
            // True, the default, selects Fillet.FilletCorner; false uses RhinoCommon's
            // CreateFilletCornersCurve.
            pManager.AddBooleanParameter("force", "frc?", "Force Chamfer or fillet for all Radius! ", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("crv", "C", "FilletCurve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Clears preview state once per solution so that iterations add to it.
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
            Curve crv = null;
            // Overwritten by the registered default 2.28 when the Radius input is empty.
            double r = 0.85;
            bool chamfer = false;
            bool force = true;
            //------------------
            da.GetData(0, ref crv);
            da.GetData(1, ref r);
            da.GetData(2, ref chamfer);
            da.GetData(3, ref force);
            // --------------------
            Curve crvF = null;
            if (!force)
                crvF = Curve.CreateFilletCornersCurve(crv, r,
                    DocumentTolerance(), DocumentAngleTolerance());
            else
                crvF = Fillet.FilletCorner(crv, r);


            // The result must be a PolyCurve, otherwise an error is reported and nothing is output;
            // RemoveNesting flattens sub-polycurves so Explode returns single segments.
            var crvFc = crvF as PolyCurve;
            if (crvFc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fillet failed, try a smaller radius.");
                return;
            }
            crvFc.RemoveNesting();
            var crvSegments = crvFc.Explode();

            var SegmentStart = crvSegments.ToList();

            var ptStart = new List<Point3d>();

            // Each segment is duplicated so rp.ReparametrizeCurve acts on a copy, and the segments
            // of crvFc stay unchanged.
            foreach (var item in SegmentStart)
            {
                var itemE = item.DuplicateCurve();
                rp.ReparametrizeCurve(itemE);
                ptStart.Add(itemE.PointAt(0));
            }
            // A closed curve gets its first start point again, closing the polyline; an open one
            // gets the end of the last segment. For a rectangle whose four corners were filleted,
            // there are 8 alternating line and arc segments, giving 9 points. Joining consecutive
            // starts keeps each line and turns each arc into its chord.
            if (crv.IsClosed)
                ptStart.Add(SegmentStart[0].PointAtStart);
            else
            {
                var Segmentend = SegmentStart[SegmentStart.Count - 1].DuplicateCurve();
                rp.ReparametrizeCurve(Segmentend);
                ptStart.Add(Segmentend.PointAt(1));

            }
            var L = new Polyline(ptStart);

            // Fillet mode outputs and previews crvF in dark red at width 3; chamfer mode outputs
            // the polyline and previews it in white at width 2.
            if(!chamfer) 
            { 
            da.SetData(0, crvF);
            prvc(crvF, 0d, Color.DarkRed, 3);
            }
            else
            {
            da.SetData(0, L);
                // The Polyline is converted to a NURBS curve because prvc takes a Curve.
                prvc(L.ToNurbsCurve(), 0d, Color.White, 2);
            }
        }

        /// <summary> prvcUgly </summary>
        private void prvc(Curve curve, double mode, Color Colour, int Width)
        {
            // Convert named modes to pattern strings
            string pattern;
            // Every caller passes mode 0, so the curve is stored whole without dashing.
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
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (Curve dashedCurve in dashedCurves)
            {
                _curves.Add(dashedCurve);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        /// <summary>
        /// Same parsing as in FilletCurve: space-separated positive numbers, throwing on anything
        /// else.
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
        /// Splits the curve by arc length into dashes, skipping gaps and cycling the pattern until
        /// the start passes the curve's length.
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
                curve.LengthParameter(start, out t0);

                double t1;
                curve.LengthParameter(stop, out t1);

                Curve dash = curve.Trim(t0, t1);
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
        /// Returns the union of preview curves so the viewport does not clip them.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get { return _clip; }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        /// <summary>
        /// Places the component in the eighth exposure group.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.octonary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.filletPolyCurve;

        /// <summary>
        /// Must stay constant; saved definitions find the component by it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("DBBDAC66-D1B1-476C-A682-F79A73F5D7C9"); }
        }
    }
}
