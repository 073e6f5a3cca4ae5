/*
 * Turns each input curve into a dash-patterned preview drawn in the Rhino viewport, with a chosen
 * colour, width and optional draw-on-top mode. BeforeSolveInstance empties the shared lists once
 * per solution. SolveInstance then runs once per data item: it picks or parses a dash pattern,
 * cuts the curve into solid pieces with ApplyDashPattern, and appends each piece with its colour
 * and width. DrawViewportWires reads those lists back by matching position, and ClippingBox
 * reports the accumulated bounds so the pieces are not clipped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;


namespace Flexibility.Mat
{
    public class Curve_Preview : GH_Component
    {


        /// <summary>
        /// Overwritten on every iteration, so the last item's TopMost value applies to every curve
        /// drawn.
        /// </summary>
        bool _topMost;//for top draw.
        BoundingBox _clip;
        /// <summary>
        /// These three lists are kept parallel: entry i of each belongs to the same dash piece, and
        /// DrawViewportWires relies on that.
        /// </summary>
        readonly List<Curve> _curves = new List<Curve>();
        readonly List<Color> _colors = new List<Color>();
        readonly List<int> _widths = new List<int>();



        public Curve_Preview()// for component information
          : base("Curve Preview", "CurvePreview", "Flexibility\n\f CurvePreview \n ", "Flexibility", "Mat")
        {




        }



        protected override void RegisterInputParams(GH_InputParamManager pManager)//input param
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Width", "W", "Line Width", GH_ParamAccess.item, 2);
            pManager.AddColourParameter("Color", "Col", "Line Color", GH_ParamAccess.item, Color.Gold);

            pManager.AddTextParameter("(Pattern)", "Pat", "lineType(Pattern) \nFormat Example= 1 0.5 2 \n\u000BNumber1 Space \u000BNamber2(negative distance) space \u000BNumber3, ....", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Mode", "Mode", "Line Type Mode", GH_ParamAccess.item, 0);

            pManager.AddBooleanParameter("TopMost", "Top?", "Render above other geometry", GH_ParamAccess.item, false);
            pManager[3].Optional = true;

            pManager[4].Optional = true;

            // The named values label the dash patterns that SolveInstance substitutes for each
            // mode when no pattern text is given.
            Grasshopper.Kernel.Parameters.Param_Integer l = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[4];
            l.AddNamedValue("¶ »None«", 0);
            l.AddNamedValue("¶ »Dot« 0.1 1.0", 1);// -.---.---.---
            l.AddNamedValue("¶ »Dash« 1.0", 2);// -----------
            l.AddNamedValue("¶ »DashDot« 1.0 1.0 0.1 1.0", 3);// ----.-----.----.-----
            pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)//output param
        {
        }



        /// <summary>
        /// Runs once before the per-item SolveInstance calls, so results from the previous solution
        /// do not pile up in the preview.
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




            Curve curve = null;
            int width = 2;
            Color color = Color.Azure;
            string dashPattern = "";
            int mode = 2; bool top = false;
            da.GetData(0, ref curve);
            da.GetData(1, ref width);
            da.GetData(2, ref color);
            da.GetData(3, ref dashPattern);
            da.GetData(4, ref mode);
            da.GetData(5, ref top);

            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, ("RightClick to set mode input for line type."));
            Message = "Custom Dash";

            // A typed pattern takes precedence over the mode; the mode only chooses a built-in
            // pattern when the pattern text is blank.
            if (String.IsNullOrWhiteSpace(dashPattern))
            {
                // Any mode other than 0, 1 or 2, including negative values, falls through to the
                // DashDot pattern.
                if (mode == 0)
                {
                    dashPattern = "";
                    Message = "None" + "\n" + "RightClick mode ToChange" + "\n ";
                }
                else if (mode == 1)
                {
                    dashPattern = "0.1 1.0";
                    Message = "Dot" + "\n" + "RightClick mode ToChange" + "\n " + dashPattern;
                }
                else if (mode == 2)
                {
                    dashPattern = "1.0";
                    Message = "Dash" + "\n" + "RightClick mode ToChange" + "\n " + dashPattern;
                }
                else
                {
                    dashPattern = "1.0 1.0 0.1 1.0";
                    Message = "DashDot" + "\n" + "RightClick mode ToChange" + "\n " + dashPattern;
                }
            }

            // Without a curve this iteration adds nothing to the preview lists.
            if (!da.GetData(0, ref curve))
            {
                return;
            }

            // A zero or negative width is raised to 1.
            if (width <= 0)
            {
                width = 1;
            }

            double[] pattern = ParseDashPattern(dashPattern);

            var curves = ApplyDashPattern(curve, pattern);


            // The union uses the whole curve rather than its dash pieces, and this box covers
            // every piece.
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (Curve c in curves)
            {
                _curves.Add(c);
                _colors.Add(color);
                _widths.Add(width);
            }
            _topMost = top;
        }





        //parse a set of double values denoting a linepattern
        double[] ParseDashPattern(string pattern)
        {

            if (string.IsNullOrWhiteSpace(pattern)) return null; else

            {
                string[] segments = pattern.Split(' ');
                double[] dashes = new double[segments.Length];

                for (int i = 0; i < segments.Length; i++)
                {
                    double val;
                    if (!double.TryParse(segments[i], NumberStyles.Float, CultureInfo.InvariantCulture, out val) || val <= 0)
                        throw new Exception(String.Format("{0} is not a valid number. Must be positive.", segments[i]));

                    dashes[i] = val;
                }
                return dashes;
            }
        }





        /// <summary>
        /// Pattern values alternate solid and gap lengths and wrap around, so an odd-length pattern
        /// swaps roles on each pass. With [0.1, 1.0] on a curve of length 2.5, the solid pieces run
        /// over 0–0.1, 1.1–1.2 and 2.2–2.3; then start reaches 3.3 and the loop ends. With [1.0] on
        /// length 3, the pieces are 0–1 and 2–3.
        /// </summary>
        internal static IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0) return new[] { curve }; else

            {
                #region setup

                double curveLength = curve.GetLength(); //the length of the whole curve

                List<Curve> res = new List<Curve>(); //the resulting line segments

                double start = 0.0;
                int index = 0;

                #endregion

                // When every pattern value is positive, start grows on every pass, so the loop
                // ends once it passes the curve length.
                while (true)
                {
                    #region solid segment

                    double solid = pattern[index++];
                    if (index >= pattern.Length) index = 0;

                    //if the pattern would run over the end of the curve, cut it off at the end of the curve
                    double solidStop = start + solid;
                    if (solidStop > curveLength) solidStop = curveLength;

                    double dStart;
                    // LengthParameter turns an arc-length distance into a curve parameter, so Trim
                    // can cut at that distance along the curve.
                    curve.LengthParameter(start, out dStart);

                    double dSolidStop;
                    curve.LengthParameter(solidStop, out dSolidStop);

                    Curve c = curve.Trim(dStart, dSolidStop);
                    // A null trim result is skipped and leaves no piece.
                    if (c != null) res.Add(c);

                    #endregion

                    #region blank segment

                    //keep looping until we have run out of curvelength
                    double gap = pattern[index++];
                    if (index >= pattern.Length) index = 0;

                    start = solidStop + gap;
                    #endregion

                    if (start >= curveLength) { break; }

                }

                return res;
            }
        }


        public override Rhino.Geometry.BoundingBox ClippingBox { get { return _clip; } }


        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (_topMost)
            {
                // Turning off depth testing and depth writing draws the curves over other
                // geometry; the pops below undo them in reverse order.
                args.Display.PushDepthTesting(false);
                args.Display.PushDepthWriting(false);
            }
            for (int i = 0; i < _curves.Count; i++)
            {
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
            }
            if (_topMost)
            {
                args.Display.PopDepthWriting();
                args.Display.PopDepthTesting();
            }
        }



        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quarternary;
            }
        }



        /// <summary>
        /// Returns the Icon (24x24 pixels) for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Curve_display;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F2A6C98D-B6E1-42C3-A80F-CF22F423A43F"); }
        }
    }
}
