/*
 * Draws each input curve in the Rhino viewports as a solid, dotted, dashed or dash-dot line in a
 * chosen colour and pixel width, and has no outputs. BeforeSolveInstance empties the shared state
 * once per solution, and then SolveInstance runs once per curve. Each run picks a pattern string,
 * ParseDashPattern turns it into lengths, and ApplyDashPattern cuts the curve into its visible
 * pieces. The pieces go into three parallel lists with their colour and width, which
 * DrawViewportWires later reads by a shared index.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.action
{
    public class Curve_Preview : GH_Component
    {
        /// <summary>
        /// Union of the input curves' bounding boxes, returned as ClippingBox so the viewports
        /// don't clip the preview.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// Entry i of _curves is drawn with _colors[i] and _widths[i]; SolveInstance adds to all
        /// three lists together, so they stay the same length.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<System.Drawing.Color> _colors = new List<System.Drawing.Color>();
        private readonly List<int> _widths = new List<int>();
        public Curve_Preview() : base("Curve Preview",
                "CurvePreview",
                "Flexibility.Gh\n\u000C CurvePreview \n Thanks for @ForumUser for share this code in  https://discourse.mcneel.com/",
                "Flexibility.Gh",
                "Action"
          )
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter(" Width", " Width", " Width", GH_ParamAccess.item, 2);
            pManager.AddColourParameter("color", "color", "color", GH_ParamAccess.item, System.Drawing.Color.Gold);
            pManager.AddTextParameter("lineType", "lineType", "lineType", GH_ParamAccess.item);
            pManager.AddIntegerParameter("mode", "mode", "mode", GH_ParamAccess.item,0);
            // The named values appear in the mode input's right-click menu, and SolveInstance maps
            // 0 to 3 to the pattern shown after each name.
            var p = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[4];
            p.AddNamedValue("¶ »None« ", 0);
            p.AddNamedValue("¶ »Dot« 0.1 1.0", 1);
            p.AddNamedValue("¶ »Dash« 1.0", 2);
            p.AddNamedValue("¶ »DashDot« 1.0 1.0 0.1 1.0", 3);
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        /// <summary>
        /// Runs before the per-item SolveInstance calls, so pieces from an earlier solution are
        /// dropped instead of piling up.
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
            int width = 2;
            System.Drawing.Color color = System.Drawing.Color.Azure;
            string linetype = "";
            int mode = 2;
            da.GetData(0, ref crv);
            da.GetData(1, ref width);
            da.GetData(2, ref color);
            da.GetData(3, ref linetype);
            da.GetData(4, ref mode);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "RightClick to  mode input\n ToChange lineType\n and you can created custom lintype in »(lintype input)component« ");
            // This text stays when lineType is supplied; the preset branch below replaces it.
            Message = "custom- Dash";            
            // A supplied lineType wins over mode; any mode outside 0 to 2, such as 7 or -1, falls
            // through to DashDot.
            if (!da.GetData(3, ref linetype))
            {
                if(mode == 0)
                {
                    // Empty text makes ParseDashPattern return null, so the curve is drawn whole.
                    linetype = "";
                    Message = "None\nRightClick mode ToChange\n ";
                }
                else if(mode== 1)
                {
                    linetype = "0.1 1.0";
                    Message = "Dot\nRightClick mode ToChange\n 0.1 1.0";
                }
                else if (mode == 2)
                {
                    linetype = "1.0";
                    Message = "Dash\nRightClick mode ToChange\n 1.0";
                }
                else
                {
                    linetype = "1.0 1.0 0.1 1.0";
                    Message = "DashDot\nRightClick mode ToChange\n 1.0 1.0 0.1 1.0";
                }
            }
            if (!da.GetData(0, ref crv)) { return; }
            // Widths of zero or below become 1, and so does a width that can't be read; -3 is
            // drawn 1 pixel wide while 4 stays 4.
            if (!(width > 0 || !da.GetData(1, ref width)) || !da.GetData(1, ref width)) { width = 1; }
            double[] dashArray = ParseDashPattern(linetype);
            var newCrvs = ApplyDashPattern(crv, dashArray);
            _clip = BoundingBox.Union(_clip, crv.GetBoundingBox(false));
            foreach (var newCrv in newCrvs)
            {
                _curves.Add(newCrv);
                _colors.Add(color);
                _widths.Add(width);
            }
        }
        /// <summary>
        /// Null or blank text returns null, meaning solid. Otherwise the text is split on single
        /// spaces, and every token must parse as a number above zero. "0.1 1.0" gives {0.1, 1.0},
        /// while "1 x" or "1 0" throws and stops this item's solve.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern)) return null;
            var strs = pattern.Split(' ');
            if (strs == null || strs.Length == 0) return null;
            var res = new double[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                double a;
                if (!double.TryParse(strs[i], out a))
                  throw new System.Exception(strs[i] + " is a not a valid number.");
                if (a <= 0) throw new System.Exception("Dashes or gaps must have a strictly positive length.");
                res[i] = a;
            }
            return res;
        }
        /// <summary>
        /// Walks along the curve by arc length, taking dash and gap lengths from the pattern in
        /// turn and wrapping back to its start, and keeps only the dash pieces. With {1.0} on a
        /// curve of length 3.5, it takes a dash from 0 to 1, a gap to 2, a dash from 2 to 3, and a
        /// gap to 4, which ends the walk with two pieces.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0) return new Curve[] { curve };
            var len = curve.GetLength();
            var crv_array = new List<Curve>();
            var d = 0.0;
            var patIndex = 0;
            while (true)
            {
                var interval = pattern[patIndex++];
                // The index wraps after each read, so an odd-length pattern swaps its dash and gap
                // roles on the next cycle, and a one-value pattern uses that value for both.
                if (patIndex >= pattern.Length) patIndex = 0;
                var d2 = d + interval;
                // Clamped so the last dash stops at the curve's end.
                if (d2 > len) d2 = len;
                double t0, t1;
                curve.LengthParameter(d, out t0);
                curve.LengthParameter(d2, out t1);
                var c = curve.Trim(t0, t1);
                // A trim that gives null is skipped.
                if (c != null) crv_array.Add(c);
                interval = pattern[patIndex++];
                if (patIndex >= pattern.Length) patIndex = 0;
                d = d2 + interval;
                // Every pattern value is positive, so d grows on each pass and the loop ends once
                // the next dash would start at or past the end.
                if (d >= len) { break; }
            }
            return crv_array;
        }
        public override BoundingBox ClippingBox => _clip;
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.CurvePreviewN;
        public override Guid ComponentGuid => new Guid("F2A6C98D-B6E1-42C3-A80F-CF22F423A43F");
    }
}
