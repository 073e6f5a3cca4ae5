/*
 * Removes duplicate curves and, optionally, overlapping ones, then outputs the result and previews
 * it in the viewport. SolveInstance sends the input through action.dup.removedup. When Overlap is
 * true, it then sends that result through action.dup.removeOverlap with the min and intersect
 * flags, and it puts the counts before and after in the component message. Each output curve goes
 * through prvc, which cuts it by a dash pattern and appends the pieces to three parallel preview
 * lists and to the clipping box. BeforeSolveInstance empties that shared state once per solution,
 * and DrawViewportWires reads it back index by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace Flexibility.Gh.action
{
    public class OverKill : GH_Component
    {
        /// <summary>
        /// Grows to hold every previewed curve so the viewport does not clip them, and is reset to
        /// Empty before each solution.
        /// </summary>
        private BoundingBox _clip = new BoundingBox();
        /// <summary>
        /// _curves, _colors and _widths are parallel lists: entry i of each describes one preview
        /// piece, so they are added to and cleared together.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();
        public OverKill()
            : base("OverKill", "OverKill", "Flexibility.Gh\n\f Cleans up overlapping Curves by removing duplicated and/ or unneeded objects", "Flexibility.Gh", "Action")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Curves", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Overlap", "OverL?", "Remove overlapping Curves?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("intersect", "inteeSec?", "Remove intersect Curves?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("min", "min", "If true, remove all curves that overlap the minimum curve, and if false, reverse (maximum)", GH_ParamAccess.item, true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Curves", GH_ParamAccess.list);   
        }
        protected override void BeforeSolveInstance()
        {
            // Clearing here rather than in SolveInstance lets several SolveInstance runs in one
            // solution add to the same preview.
            _clip = BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> crvs = new List<Curve>();
            bool Overlap = true;
            bool inteeSec=true;
            bool min = true;
            da.GetDataList(0, crvs);
            da.GetData(1, ref Overlap);
            da.GetData(2, ref inteeSec);
            da.GetData(3, ref min);

            // Duplicates are removed first, and lstdp becomes the output when Overlap is false and
            // the input of the overlap pass otherwise.
            List<Curve> lstdp=action.dup.removedup(crvs);
            string before = crvs.Count.ToString();
            string after = lstdp.Count.ToString();
            Message = "Duplicate" + '\b' +
                    "before=" + before
                    + "\f" + "After=" + after;

            List<Curve> drawcrv = lstdp;
            if (Overlap )
            {
                // The min and inteeSec flags go straight to the overlap pass, and both counts in
                // the message are measured against the original input count.
                List < Curve > rrr = action.dup.removeOverlap(lstdp, min, inteeSec);
                string AfterOver = rrr.Count.ToString();
                Message = "Duplicate" + '\b' +
                        "before=" + before
                        + "\f" + "After=" + after + "\n" + 
                        "Overlap"+'\b' +
                        "before=" + before
                        + "\f" + "After=" + AfterOver;
                drawcrv = rrr;

                
            }

                da.SetDataList(0, drawcrv);
            // Mode 0.0 gives an empty dash pattern, so every output curve is previewed whole, in
            // red at width 2.
            foreach (Curve cc in drawcrv)
            { prvc(cc, 0.0, System.Drawing.Color.Red, 2);
                

            }
        }

        /// <summary>
        /// Maps mode to a dash pattern string: 0 gives none, 1, 2 and 3 give fixed patterns, and
        /// any other value is parsed from its own text. The curve's full bounding box is added to
        /// _clip even when the curve is cut into dashes.
        /// </summary>
        private void prvc(Curve curve, double mode, System.Drawing.Color Colour, int Width)
        {
            string pattern = "";
            if (mode == 0.0)
            {
                pattern = "";
            }
            else if (mode == 1.0)
            {
                pattern = "0.1 1.0";
            }
            else if (mode == 2.0)
                pattern = "1.0";
            else if (mode == 3.0)
            {
                pattern = "1.0 1.0 0.1 1.0";
            }
            else
                pattern = mode.ToString();


            double[] user_pattern = ParseDashPattern(pattern);

            var curves = ApplyDashPattern(curve, user_pattern);

            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (var crv in curves)
            {
                _curves.Add(crv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        /// <summary>
        /// Turns a space-separated list into lengths, so "1.0 0.5" gives {1.0, 0.5}, and blank text
        /// returns null, meaning no dashing. Each entry must parse as a number greater than zero,
        /// or an exception stops the solve.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            var parts = pattern.Split(' ');

            if (parts == null || parts.Length == 0)
                return null;

            var user_pattern = new double[parts.Length];

            for (int i = 0; i < parts.Length; i++)
            {
                double x;

                if (!double.TryParse(parts[i], out x))
                    throw new Exception(parts[i] + " is a not a valid number.");

                //Dash lengths have to start at some positive length. 
                if (x <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                user_pattern[i] = x;
            }

            return user_pattern;
        }

        /// <summary>
        /// Walks along the curve by arc length, taking dash and gap lengths from the pattern in
        /// turn and trimming out each dash. For example, pattern {1.0} on a curve of length 3.5
        /// yields pieces over 0–1 and 2–3, then the next start, 4, passes the end and the loop
        /// stops. A null or empty pattern returns the curve whole.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new Curve[] { curve };

            double unit_length = curve.GetLength();
            var curves = new List<Curve>();
            var dash_length = 0d;
            var counter = 0;

            for (; ; )
            {
                var trim_start = dash_length;
                // dash_length holds the next start on entry and is then reused for the dash
                // length, and counter wraps to 0 so the pattern repeats.
                dash_length = pattern[(counter++)];

                if (counter >= pattern.Length)
                    counter = 0;

                var trim_end = trim_start + dash_length;

                // The last dash is cut at the curve end.
                if (trim_end > unit_length)
                    trim_end = unit_length;

                double trim_start_parameter;
                // LengthParameter turns the arc-length distances into the curve parameters that
                // Trim needs.
                curve.LengthParameter(trim_start, out trim_start_parameter);

                double trim_end_parameter;
                curve.LengthParameter(trim_end, out trim_end_parameter);

                var dash_curve = curve.Trim(trim_start_parameter, trim_end_parameter);

                // A trim that fails yields null and is skipped.
                if (dash_curve != null)
                    curves.Add(dash_curve);

                var gap_length = pattern[(counter++)];

                if (counter >= pattern.Length)
                    counter = 0;

                // The next dash starts after the gap, and reaching or passing the curve length
                // ends the walk.
                dash_length = trim_end + gap_length;

                if (dash_length >= unit_length)
                    break;
            }

            return curves;
        }

        /// <summary>
        /// Reports the union of all previewed curves so the viewport frames them.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get { return _clip; }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)   //للمعاينة
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.overkillBXX;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("AA2C55BC-1EAB-4DED-9579-252599F0C0BB"); }
        }
        public static class rpp
        {
            

            /// <summary>
            /// Sets the curve's domain to 0 to 1, which changes its parameter values but not its
            /// shape.
            /// </summary>
            public static void reparametrizeCurve(ref Curve c)
            {
                var domain = new Interval(0.0, 1.0);
                c.Domain = domain;

            }
        }

    }
  
}
