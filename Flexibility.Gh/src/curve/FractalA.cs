/*
 * Grows a Koch-like fractal from a polyline inside a Grasshopper component. Each stage replaces
 * every segment either with four sub-segments carrying a triangular bump or with five carrying a
 * rectangular bump, pushed to one side by an amplified height. With no input curve, a closed
 * triangle is used. SolveInstance builds the result and records both the fractal and its base
 * outline for preview. BeforeSolveInstance first empties the shared preview state, prvc cuts
 * curves into dashes through ParseDashPattern and ApplyDashPattern, and DrawViewportWires and
 * ClippingBox read what was stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class FractalA : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the FractalA class.
        /// </summary>
        public FractalA()
          : base("FractalA", "FractalA",
              "Flexibility.Gh\n\f FractalA", "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "pline", "input Polyine Or Line to Created Fractal", GH_ParamAccess.item);
            pManager.AddIntegerParameter("N", "N", "1<Number Of Repeat growth<12", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("side", "side", "side Of Grows", GH_ParamAccess.item, false);
            pManager.AddNumberParameter(" amplification", "amp", " amplification", GH_ParamAccess.item,
                                                        0.95);
            pManager.AddBooleanParameter("triangular? ", "triangular ", "triangular  OR Quad?", GH_ParamAccess.item, true);
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "pline", "Polyine", GH_ParamAccess.item);
        }

        /// <summary>
        /// Bounding box of everything queued for preview; prvc grows it and ClippingBox returns it
        /// so the viewport does not cut off the drawn curves.
        /// </summary>
        BoundingBox _clip;
        /// <summary>
        /// _curves, _colors and _widths are parallel lists where entry i of each describes one
        /// preview piece, so prvc adds to all three together and DrawViewportWires indexes them in
        /// step.
        /// </summary>
        readonly List<Curve> _curves = new List<Curve>();
        readonly List<Color> _colors = new List<Color>();
        readonly List<int> _widths = new List<int>();
        protected override void BeforeSolveInstance()
        {
            // Cleared before each solution so the preview shows only pieces from the current run
            // instead of piling up across recomputes.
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
            int number_of_Stage = 5;
            bool ChangeSide = true;
            double amp = .55;
            bool Triangular = true;
            // Reading into preset locals keeps these defaults when an input yields no data.
            da.GetData(0, ref pline);
            da.GetData(1, ref number_of_Stage);
            da.GetData(2, ref ChangeSide);
            da.GetData(3, ref amp);
            da.GetData(4, ref Triangular);

            Polyline pl = new Polyline();
            // Message is shown under the component on the canvas and names the active bump shape.
            Message = "triangular";
            if (!Triangular)
                Message = "Quad";

            // Input 0 is optional, so GetData returns false when nothing is connected and the
            // default triangle (0,0,0), (8,8,0), (8,0,0), back to (0,0,0) is used instead.
            if (!da.GetData(0, ref pline))
            pl = new Polyline(new List<Point3d>() { 
                new Point3d(0,0,0), 
                new Point3d(8,8,0), 
                new Point3d(8,0,0),
                new Point3d(0,0,0)
            });
            else
            {
                // Very tight tolerances with no edge-length limits, so a smooth curve becomes many
                // short segments.
                var polylineCurve = pline.ToPolyline(0.00001, 0.00001, 0, 0);
                pl = polylineCurve.ToPolyline();
            }


            List<Point3d> pp = new List<Point3d>();
            for (int i = 0; i < pl.Count; i++)
                pp.Add(pl[i]);

            int N = 0,
                angleSide = 1;
            Point3d mid = new Point3d();


            // side true keeps angleSide at 1 and side false makes it -1, which flips the normal
            // computed below and so the side the bumps grow on.
            if (!ChangeSide)
            {
                angleSide = -1;

            }
            // Each pass rebuilds pp from scratch. With 0 or fewer stages the loop never runs and
            // the output equals the base polyline. A triangular pass turns n points into
            // (n-1)*4+1: the default 4-point triangle has 13 points after one pass and 3*4^5 =
            // 3072 segments after five. A quad pass multiplies segments by 5 instead.
            while (N < number_of_Stage)
            {
                List<Point3d> pt = new List<Point3d>();
                pt.Clear();
                for (int i = 0; i < (pp.Count - 1); i++)
                {
                    mid = (pp[i] + pp[i + 1]) / 2;
                    pt.Add(pp[i]);


                    Vector3d vect = new Vector3d(pp[i + 1] - pp[i]);
                    vect.Unitize();
                    Vector3d vect2 = vect;

                    // Turning the unit direction by ±90° about world Z gives an in-plane normal;
                    // the bump uses -vect, so for a segment along +X it points to -Y when side is
                    // true and to +Y when false.
                    vect.Rotate(angleSide * RhinoMath.ToRadians(90.00), Vector3d.ZAxis);

                    double l = pp[i].DistanceTo(pp[i + 1]);

                    if (Triangular)
                    {
                        pt.Add(pp[i] + vect2 * l / 3);
                        // The apex is the midpoint pushed out by l*sin(20°)*amp, since
                        // ToRadians(60)/3 is 20° in radians; for l = 9 and amp 0.95 that is about
                        // 9*0.342*0.95 ≈ 2.92.
                        pt.Add(mid + (-vect) * l * Math.Sin(RhinoMath.ToRadians(60.00) / 3) * amp);
                        pt.Add(pp[i] + vect2 * l * 2 / 3);

                    }
                    else
                    {
                        pt.Add(pp[i] + vect2 * l / 3);
                        // The two raised corners sit above the third points at height l/3*amp, so
                        // amp 1 puts a square on the middle third.
                        pt.Add(pp[i] + vect2 * l / 3 + (-vect) * l / 3 * amp);
                        pt.Add(pp[i] + vect2 * l * 2 / 3 + (-vect) * l / 3 * amp);
                        pt.Add(pp[i] + vect2 * l * 2 / 3);
                    }

                }
                // The loop adds only segment starts and bump points, so the final end point is
                // appended once here.
                pt.Add(pp[pp.Count - 1]);

                pp = pt;
                N++;

            }


            var polyline = new Polyline(pp);
            da.SetData(0, polyline);
            // Mode 0 draws the fractal solid in pink; mode 2 draws the base polyline in gray with
            // 1-unit dashes and gaps.
            prvc(polyline.ToNurbsCurve(), 0, Color.DeepPink, 2);
            prvc(pl.ToNurbsCurve(), 2, Color.Gray, 2);
        }

        private void prvc(Curve curve, int mode, Color Colour, int Width)
        {
            string Pattern = "";
            // mode picks a string of alternating dash and gap lengths; the empty string for mode 0
            // means a solid curve.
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
        /// Returns null (solid) for a blank pattern, otherwise one number per space-separated
        /// token; a token that does not parse or is not above zero throws and fails the solve.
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

            // Walks along arc length, alternating dash then gap, with the pattern index wrapping
            // so the single-entry "1.0" serves as both dash and gap. On a 5-unit curve this gives
            // dashes 0–1, 2–3 and 4–5, then prev reaches 6 and the loop stops.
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
                // The last dash is clamped to the curve end rather than overrunning it.
                if (next > curveLength)
                    next = curveLength;

                {
                    double t0, t1;
                    curve.LengthParameter(prev, out t0);
                    curve.LengthParameter(next, out t1);

                    Curve trimmed = curve.Trim(t0, t1);
                    // A trim that yields no curve, such as a zero-length piece, is skipped.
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
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.fractala;
        /// <summary>
        /// Places the component in the third group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("DA1A77D4-2AFD-4D58-AC2F-4AC29CCFEFC2"); }
        }
    }
}
