/*
 * Grows a fractal from a polyline by repeatedly replacing each straight piece with a new polyline
 * built around a middle part from pg.PolylineEdge2. amp sets where along each piece that middle
 * part starts and ends. With no input curve, a regular pentagon is used. The base is first broken
 * into two-point polylines, each stage maps every piece to the segments of its replacement, and
 * the final pieces are output and previewed. Preview state is emptied in BeforeSolveInstance,
 * filled by prvc through ParseDashPattern and ApplyDashPattern, and read by DrawViewportWires and
 * ClippingBox.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class FractalB : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the FractalB class.
        /// </summary>
        public FractalB()
          : base("FractalB", "FractalB",
              "Flexibility.Gh\n\f FractalB", "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "plline", "Polyline Or Curve Only input", GH_ParamAccess.item);
            pManager.AddIntegerParameter("n", "n", "1<Numbser Of grow Fractal<12", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("segment", "seg", "3<=SegmentCount for base Fractal<15", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("amp", "amp", "0 <=amplification<=1.00", GH_ParamAccess.item, .438);
            pManager.AddBooleanParameter("side", "side", "side of Grow", GH_ParamAccess.item, false);
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "plline", "Polyline Or Curve Only input", GH_ParamAccess.item);
        }

        /// <summary>
        /// Union of the bounding boxes of all previewed curves, returned by ClippingBox so the
        /// viewport does not clip them.
        /// </summary>
        BoundingBox _clip;
        /// <summary>
        /// Parallel lists: index i of _curves, _colors and _widths together describe one preview
        /// piece.
        /// </summary>
        readonly List<Curve> _curves = new List<Curve>();
        readonly List<Color> _colors = new List<Color>();
        readonly List<int> _widths = new List<int>();

        protected override void BeforeSolveInstance()
        {
            // Reset per solution so the preview reflects only the latest run.
            _clip = BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve pline = null;
            int number = 5;
            int segment_count = 5;
            double amp = .28;
            bool side = false;

            da.GetData(0, ref pline);
            da.GetData(1, ref number);
            da.GetData(2, ref segment_count);
            da.GetData(3, ref amp);
            da.GetData(4, ref side);

            Polyline pl = new Polyline();


            // Input 0 is optional; without it the base is a 5-sided polygon inscribed in a circle
            // of radius 12 centered at the world origin in the XY plane.
            if (!da.GetData(0, ref pline))
            {
                Polyline pline_ = Polyline.CreateInscribedPolygon(new Circle(12), 5);
                pl = pline_;
            }
            else
            {
                // Very tight tolerances with no edge-length limits, so a smooth curve is
                // approximated by many short segments.
                var polylineCurve = pline.ToPolyline(0.00001, 0.00001, 0, 0);
                pl = polylineCurve.ToPolyline();
            }


            var _pl_ = new List<Polyline>();

            // Splits the base into one two-point polyline per segment, so the default pentagon
            // starts as 5 pieces.
            for (int i = 0; i < pl.SegmentCount; i++)
            {
                var nurbCurve = pl.SegmentAt(i).ToNurbsCurve();
                var inputCrv_ = nurbCurve;
                var polylineCurve_ = inputCrv_.ToPolyline(0.00001, 0.00001, 0, 0);
                var polyline = polylineCurve_.ToPolyline();
                _pl_.Add(polyline);
            }

            // The counter starts at 1, so n gives n-1 growth passes, and n of 1 or less outputs
            // the base segments unchanged.
            for (int i = 1; i < number; i++)
            {
                List<Polyline> temppl = new List<Polyline>();
                for (int ii = 0; ii < _pl_.Count; ii++)
                {
                    List<Point3d> _pl = new List<Point3d>();
                    // 0.48 / (ii + 1) is used only when amp is exactly 0.5; otherwise amp is used.
                    double par = 0.48 / (double)(ii + 1);
                    // With amp 0.5, the pieces at indices 0, 1 and 3 get par 0.48, 0.24 and 0.12;
                    // any other amp, such as the default 0.438, is used for every piece.
                    par = amp == 0.5 ? par : amp;

                    var nc = _pl_[ii].ToNurbsCurve();
                    pg.ReparametrizeCurve(nc);



                    // The piece is sampled at parameters 0, par, |1-par| and 1. With par 0.438 the
                    // inner points sit at 0.438 and 0.562; with par 1.2 the absolute value gives
                    // 0.2.
                    Point3d s = nc.PointAt(0.0);
                    Point3d Pstart = nc.PointAt(par);
                    Point3d Pend = nc.PointAt(Math.Abs(1 - par));
                    Point3d e = nc.PointAt(1.0);
                    var centerpl = pg.PolylineEdge2(Pstart, Pend, segment_count, side);
                    centerpl.ToPolylineCurve();
                    // The first point of the middle polyline is dropped before it is joined
                    // between the two end points.
                    centerpl.RemoveAt(0);

                    // s and e go to pg.swap only when par is below 0.5: for 0.438 the test 0.562 >
                    // 0.438 holds, while for 0.7 the test 0.3 > 0.7 fails.
                    if (Math.Abs(1 - par) > par)
                        pg.swap(ref s, ref e);


                    // When side is false the middle points are reversed, so their order in the new
                    // polyline depends on side.
                    if (!side)
                        centerpl.Reverse();

                    // The new polyline runs e, then the middle points, then s.
                    _pl.Add(e);
                    for (int t = 0; t < centerpl.Count; t++)
                        _pl.Add(centerpl[t]);
                    _pl.Add(s);

                    var opl = new Polyline(_pl);

                    // Each segment of the new polyline becomes its own two-point polyline, so the
                    // next pass treats every segment as a separate piece.
                    for (int t = 0; t < opl.SegmentCount; t++)
                    {
                        var nurbCurve = opl.SegmentAt(t).ToNurbsCurve();
                        var inputCrv_ = nurbCurve;
                        var polylineCurve_ = inputCrv_.ToPolyline(0.00001, 0.00001, 0, 0);
                        var polyline = polylineCurve_.ToPolyline();
                        temppl.Add(polyline);
                    }
                    _pl.Clear();

                }
                // ToList makes a new list, so clearing temppl afterwards does not empty the pieces
                // kept for the next pass.
                _pl_ = temppl.ToList();

                temppl.Clear();
            }

            // Pieces are output as separate polylines rather than one joined curve.
            da.SetDataList(0, _pl_);
            foreach (var ppl in _pl_)
            {
                prvc(ppl.ToNurbsCurve(), 0, Color.DeepPink, 2);
            }

            // The base outline is drawn with 1-unit dashes in AliceBlue, added after the pink
            // fractal pieces.
            prvc(pl.ToNurbsCurve(), 2, Color.AliceBlue, 2);
        }
        private void prvc(Curve curve, int mode, Color Colour, int Width)
        {
            string Pattern = "";
            // mode selects a dash and gap string; mode 0's empty string leaves the curve solid.
            if (mode == 0)
            {
                Pattern = "";

            }
            else if (mode == 1)
            {
                Pattern = "0.1 1.0";
            }
            else if (mode == 2)
            {
                Pattern = "1.0";

            }
            else
            {
                Pattern = "1.0 1.0 0.1 1.0";
            }

            double[] dashPattern = ParseDashPattern(Pattern);
            var curveSegments = ApplyDashPattern(curve, dashPattern);
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (var crv in curveSegments)
            {
                _curves.Add(crv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        /// <summary>
        /// A blank pattern yields null, meaning solid. Otherwise each space-separated token must
        /// parse to a number above zero, or an exception stops the solve.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            string[] tokens = pattern.Split(new[] { ' ' });
            if (tokens == null || tokens.Length == 0)
                return null;

            double[] result = new double[tokens.Length];
            for (int i = 0; i < tokens.Length; ++i)
            {
                double _val;
                if (!double.TryParse(tokens[i], out _val))
                    throw new Exception(tokens[i] + " is a not a valid number.");

                if (_val <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                result[i] = _val;
            }

            return result;
        }
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            // no pattern, then we're done.
            if (pattern == null || pattern.Length == 0)
                return new[] { curve };

            // Alternates dash and gap along arc length, wrapping the pattern index. Mode 3's "1.0
            // 1.0 0.1 1.0" on a 4-unit curve gives dashes 0–1, 2–2.1 and 3.1–4; prev then reaches
            // 5 and the loop ends.
            double curveLength = curve.GetLength();
            var result = new List<Curve>();

            double prev = 0.0;
            int i = 0;
            while (true)
            {
                double L = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;

                double next = prev + L;
                // The final dash is clamped to the curve's end.
                if (next > curveLength)
                    next = curveLength;

                {
                    double t0, t1;
                    curve.LengthParameter(prev, out t0);
                    curve.LengthParameter(next, out t1);

                    Curve trimmed = curve.Trim(t0, t1);
                    // Trims that return no curve are left out of the result.
                    if (trimmed != null)
                        result.Add(trimmed);
                }

                double L2 = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;

                prev = next + L2;
                if (prev >= curveLength)
                    break;
            }

            return result;
        }
        public override BoundingBox ClippingBox => _clip;
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Each stored piece is drawn with the color and width at the same index.
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.fractalB;
        /// <summary>
        /// Puts the component in the third group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("AB231973-F36E-413A-AD7A-CF373DB445BA"); }
        }
    }
}
