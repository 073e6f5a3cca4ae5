/*
 * Grasshopper component that cleans a list of curves and previews the result in the viewport. In
 * SolveInstance the curves can first be cut at their mutual intersections by splitAtIntersections.
 * They then go through dup.removedup, are joined again, can go through dup.removeOverlap, and can
 * be simplified. Each output curve goes to prvc, which fills three parallel preview lists and
 * grows _clip. BeforeSolveInstance empties that state before each solution, and DrawViewportWires
 * and ClippingBox read it back.
 */
using Grasshopper.Kernel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using Flexibility.Properties;
using System.Windows.Forms;
using Application = Rhino.RhinoApp;
using Point = Rhino.Geometry.Point;
using Rhino.Geometry.Intersect;
using static Grasshopper.Kernel.GH_DocumentObject;
using GH_IO.Serialization;
using Rhino;

namespace Flexibility.action
{
    public class OverKill : GH_Component
    {
        /// <summary>
        /// Union of the bounding boxes of all previewed curves. It starts as BoundingBox.Empty so
        /// the first union yields the first curve's box.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// _curves, _colors and _widths are parallel lists: entry i of each describes one preview
        /// segment. DrawViewportWires indexes all three with the same index, so they must always
        /// grow together.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        public OverKill()
          : base("OverKill", "OverKill",
            "Flexibility\n" + "\f Cleans up overlapping Curves by removing duplicated and/ or unneeded objects",
            "Flexibility", "Action")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The input order here fixes the indices 0 to 7 read in SolveInstance. Index 2
            // ("intersect") is read into kill and index 3 ("min") into invert.
            pManager.AddCurveParameter("Curves", "Crvs", "Curves", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Overlap", "OverLp?", "Remove overlapping Curves?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("intersect", "interSec?", "Remove intersect Curves?", GH_ParamAccess.item,
                false);
            pManager.AddBooleanParameter("min", "min",
                "If true, remove all curves that overlap the minimum curve, and if false, reverse (maximum)",
                GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Union", "Union?", "Union intersect Curves?", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance", GH_ParamAccess.item, 0.000001);
            pManager.AddBooleanParameter("Simplify", "Simplify?", "Simplify intersect Curves?", GH_ParamAccess.item,
                true);
            pManager.AddNumberParameter("ToleranceS", "TolS", "Tolerance For Simplify?", GH_ParamAccess.item, 0.001);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs once before the component's solve iterations, so the preview builds up across the
        /// iterations of one solution but not from earlier solutions.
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
            var crv = new List<Curve>();
            var Overlap = true;
            var kill = true;
            var invert = true;
            var Union = true;
            // These starting values only remain when GetData finds nothing. Otherwise each input's
            // registered default or supplied value replaces them.
            var tol = 0.00001;
            var Simplify = true;
            var Tol = 0.001;
            da.GetDataList(0, crv);
            da.GetData(1, ref Overlap);
            da.GetData(2, ref kill);
            da.GetData(3, ref invert);
            da.GetData(4, ref Union);
            da.GetData(5, ref tol);
            da.GetData(6, ref Simplify);
            da.GetData(7, ref Tol);

            Curve smplf = null;
            var simp = new List<Curve>();
            // Count of the input curves before splitting, shown as "before" in the message.
            var GO1 = crv.ToList().Count.ToString();
            // Curves that cross or overlap are cut into pieces at each intersection before
            // duplicates are removed. JoinCurves then merges the surviving pieces back into longer
            // curves.
            if (Union == true) crv = splitAtIntersections(crv, tol);
            var RemoveDup = dup.removedup(crv);
            if (Union == true) RemoveDup = Curve.JoinCurves(RemoveDup).ToList();
            

            var GO2 = RemoveDup.Count.ToString();

            // The "\b", "\f" and "\n" characters act as separators in the component's message
            // label.
            Message = "Duplicate" + "\b" +
                  "before=" + GO1 + "\f" +
                  "After=" + GO2;



            var COV = RemoveDup;
            if (Overlap == true)
            {
                var Rmovover = dup.removeOverlap(RemoveDup, invert, kill);
                if (Union == true) Rmovover = Curve.JoinCurves(Rmovover).ToList();
                var GO3 = Rmovover.Count.ToString();

                // The overlap "before" figure repeats GO1, the original input count, not the count
                // after duplicate removal.
                Message = "Duplicate" + "\b" +
                 "before=" + GO1 + "\f" +
                 "After=" + GO2 + "\n"
                 + "Overlap" + "\b" +
                   "before=" + GO1 + "\f" +
                   "After=" + GO3;


                // COV always holds the output of the latest stage that ran, so each optional step
                // works on the previous one's result.
                COV = Rmovover;
            }

            if (Simplify == true)
            {
                foreach (var pierdol in COV)
                {
                    // Uses the TolS input as the distance tolerance and the active document's
                    // angle tolerance. Curve.Simplify returns null when it cannot simplify, so the
                    // next line keeps the original curve in that case.
                    smplf = pierdol.Simplify(CurveSimplifyOptions.All, Tol, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                    smplf = smplf == null ? pierdol : smplf;
                    simp.Add(smplf);
                }
                COV = simp;
            }

            da.SetDataList(0, COV);

            // Mode 0 gives an empty dash pattern, so each curve is previewed whole, in gold at
            // width 2.
            foreach (var z in COV)
                prvc(z, 0.0, Color.Gold, 2);
        }

        /// <summary>
        /// Maps mode to a dash-pattern string: 0 is solid, 1, 2 and 3 are presets, and any other
        /// value becomes a one-number pattern from its own text. For example, mode 1.0 gives "0.1
        /// 1.0", which means dashes of 0.1 with gaps of 1.0 along the curve.
        /// </summary>
        private void prvc(Curve curve, double mode, Color Colour, int Width)
        {
            var VPline = "";
            if (mode == 0.0)
            {
                VPline = "";
            }
            else if (mode == 1.0)
            {
                VPline = "0.1 1.0";
            }
            else if (mode == 2.0)
                VPline = "1.0";

            else if (mode == 3.0)
            {
                VPline = "1.0 1.0 0.1 1.0";
            }
            else VPline = mode.ToString();

            //call the ParseDashPattern function with the value VPline
            var pattern = ParseDashPattern(VPline);
            //call the ApplyDashPattern function with the curve and pattern
            var curves = ApplyDashPattern(curve, pattern);
            //Update _clip by Union function
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            //for each segment in the returned curves we add it to _curves and store the Colour in _colours and the Width in _widths
            foreach (var segments in curves)
            {
                _curves.Add(segments);

                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        
        #region Class

        public static class rpp
        {
            /// <summary>
            /// Sets the curve's domain to the interval 0 to 1 through the ref parameter.
            /// </summary>
            public static void reparametrizeCurve(ref Curve c)
            {
                var interval = new Interval(0, 1);
                c.Domain = interval;
            }
        }

        #endregion Class
        /// <summary>
        /// Returns null for blank text. Otherwise it splits on single spaces, so two spaces in a
        /// row produce an empty token that fails TryParse and throws. For example, "1.0 1.0 0.1
        /// 1.0" gives [1, 1, 0.1, 1]. Rejecting values that are zero or less keeps ApplyDashPattern
        /// moving forward.
        /// </summary>
        private double[] ParseDashPattern(string pattern) {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                return null;
            }

            var tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0)
            {
                return null;
            }

            var result = new double[tokens.Length];
            for (var i = 0; i < tokens.Length; i++)
            {
                if (!double.TryParse(tokens[i], out var segment))
                {
                    throw new Exception($"{tokens[i]} is a not a valid number.");
                }

                if (segment <= 0)
                {
                    throw new Exception($"Dashes or gaps must have a strictly positive length.");
                }

                result[i] = segment;
            }

            return result;
        }

        /// <summary>
        /// Walks along the curve by arc length, taking a dash length and then a gap length from the
        /// pattern in turn. Each dash is cut out with LengthParameter and Trim. For example, a
        /// curve of length 2.5 with pattern [1.0] gives dashes 0 to 1 and 2 to 2.5. The next start,
        /// 3.5, is at or past the end, so the loop stops.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
            {
                return new Curve[] { curve };
            }

            var length = curve.GetLength();
            var points = new List<Curve>();

            var point = 0.0;
            var i = 0;

            while (true)
            {
                // i wraps after every read, so an odd-length pattern swaps the roles of dash and
                // gap on each cycle. With [a, b, c], the sequence is dash a, gap b, dash c, gap a,
                // and so on.
                var a = pattern[i++];
                if (i >= pattern.Length)
                {
                    i = 0;
                }

                var point2 = point + a;
                // Clamps the last dash to the curve end so LengthParameter is never asked past the
                // total length.
                if (point2 > length)
                {
                    point2 = length;
                }

                curve.LengthParameter(point, out var t1);
                curve.LengthParameter(point2, out var t2);
                var curve1 = curve.Trim(t1, t2);
                // Trim can return null, for example when the dash interval collapses to nothing;
                // such dashes are skipped.
                if (curve1 != null)
                {
                    points.Add(curve1);
                }

                var b = pattern[i++];
                if (i >= pattern.Length)
                {
                    i = 0;
                }

                point = point2 + b;
                // This is the loop's only exit, reached once the next dash would start at or
                // beyond the curve end.
                if (point >= length)
                {
                    break;
                }
            }

            return points;
        }
        /// <summary>
        /// Lets the viewport include the previewed curves when it computes its clipping planes.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get { return _clip; }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (var index = 0; index < _curves.Count; index++)
                args.Display.DrawCurve(_curves[index], _colors[index], _widths[index]);
        }

        /// <summary>
        /// Each unordered pair of curves is tested once (j &gt; i). Every intersection event adds
        /// its parameter to both curves' split lists. For an overlap event, the end of the overlap
        /// interval is added as well, so both ends of the shared stretch become cuts. s[i] stays
        /// null when curve i meets nothing, and such curves are passed through unsplit.
        /// </summary>
        private static List<Curve> splitAtIntersections(List<Curve> crv, double tol)
        {
            var s = new List<double>[crv.Count];
            for (var i = 0; i < crv.Count - 1; i++)
            for (var j = i + 1; j < crv.Count; j++)
            {
                var events = Intersection.CurveCurve(crv[i], crv[j], tol, tol);
                if (events != null && events.Count > 0)
                {
                    if (s[i] == null) s[i] = new List<double>();
                    if (s[j] == null) s[j] = new List<double>();

                    for (var k = 0; k < events.Count; k++)
                    {
                        s[i].Add(events[k].ParameterA);
                        s[j].Add(events[k].ParameterB);
                        if (events[k].IsOverlap)
                        {
                            s[i].Add(events[k].OverlapA[1]);
                            s[j].Add(events[k].OverlapB[1]);
                        }
                    }
                }
            }

            var rc = new List<Curve>();
            for (var i = 0; i < crv.Count; i++)
                if (s[i] == null)
                    rc.Add(crv[i]);
                else
                    rc.AddRange(crv[i].Split(s[i]));

            return rc;
        }

        #region Properties

        protected override System.Drawing.Bitmap Icon => Resources.overkillBXX;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("AA2C55BC-1EAB-4DED-9579-252599F0C0BB");

        #endregion
    }
}
