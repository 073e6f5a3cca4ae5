/*
 * Splits one edge of a copied Brep at a list of edge parameters. It outputs the edge's domain, the
 * split Brep and the count the split returns. SolveInstance reads the inputs, queues the edge
 * curve for preview through prvc, then splits and tidies the copy. The preview state is cleared in
 * BeforeSolveInstance before each solution, filled by each SolveInstance call, and read by
 * ClippingBox and DrawViewportWires. prvc can cut a curve into dashes through ParseDashPattern and
 * ApplyDashPattern; with mode 0, as called here, the pattern is empty and the whole curve is kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class BrepSplitEdge : GH_Component
    {
        #region Fields

        /// <summary>
        /// Union of the bounding boxes of every curve queued for preview in the current solution,
        /// returned as ClippingBox so the viewport does not clip them.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// _curves, _colors and _widths are parallel lists: entry i of each describes one drawn
        /// segment, so all three must be appended together, as prvc does.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        #endregion
        public BrepSplitEdge() : base("Brep Split Edge", "BrepSplitEdge", "Flexibility\n \u000CBrepSplitEdgeAt Parameter", "Flexibility", "Surface") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Brep", GH_ParamAccess.item);
            // With nothing wired, the edge at index 2 is used.
            pManager.AddIntegerParameter("index", "indx", "Index of Brep to Split Edge", GH_ParamAccess.item, 2);
            // Optional: with no values the empty list reaches SplitEdgeAtParameters.
            pManager.AddNumberParameter("parameter", "p", "parameter on Edge Domain ", GH_ParamAccess.list);
            pManager[2].Optional = true;
            // Pixel thickness used when the edge is drawn in the viewport.
            pManager.AddIntegerParameter("T", "T", "Edge thickness ِDisplay", GH_ParamAccess.item, 5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output order here must match the SetData indices 0, 1 and 2 in SolveInstance.
            pManager.AddIntervalParameter("EdgeD", "d", " Edge Domain ", GH_ParamAccess.item);
            pManager.AddBrepParameter("Brep", "Br", "Brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("N", "n", "The number of successful divisions of this edge", GH_ParamAccess.item);
        }
        #region Solve

        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            int Ethikness = 5;
            int index = 2;
            List<double> parameter = new List<double>();
            da.GetData(0, ref brep);
            // The split then changes this copy, not the Brep held by the input parameter.
            brep = brep?.DuplicateBrep();
            da.GetData(1, ref index);
            da.GetDataList(2, parameter);
            da.GetData(3, ref Ethikness);

            // Read before splitting, so output 0 reports the domain of the unsplit edge.
            Interval EdgeDomain = brep.Edges[index].Domain;
            da.SetData(0, EdgeDomain);
            // The preview shows the whole edge before the split, solid and dim gray.
            prvc(brep.Edges[index].DuplicateCurve(), 0, Color.DimGray, Ethikness);
            // The returned count goes to output N. Only when it is positive is the Brep's data
            // refreshed and compacted.
            int intVall = brep.Edges.SplitEdgeAtParameters(index, parameter);
            if (intVall > 0)
            {
                // Only the first two of the flags are true.
                brep.SetTolerancesBoxesAndFlags(true, true, false, false, false, false, false, false);
                brep.Compact();
            }
            Brep out_Brep = brep;
            int out_integer = intVall;
            da.SetData(1, out_Brep);
            da.SetData(2, out_integer);
        }
        /// <summary>
        /// Maps mode to a dash pattern of alternating dash and gap lengths: 0 gives no pattern
        /// (solid), 1 gives 0.1 on and 1.0 off, 2 gives 1.0, and any other value gives 1.0 1.0 0.1
        /// 1.0. The pieces are then queued with one colour and width each.
        /// </summary>
        private void prvc(Curve curve, int mode, Color Colour, int Width)
        {

            string fillPattern = "";
            if (mode == 0)
                fillPattern = "";
            else if (mode == 1)
                fillPattern = "0.1 1.0";
            else if (mode == 2)
                fillPattern = "1.0";
            else
                fillPattern = "1.0 1.0 0.1 1.0";



            double[] pattern = ParseDashPattern(fillPattern);
            IEnumerable<Curve> dashBrepParts = ApplyDashPattern(curve, pattern);

            // The box grows by the whole curve, so it also covers the gaps between dashes.
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (Curve dashCrv in dashBrepParts)
            {
                _curves.Add(dashCrv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }

        }
        /// <summary>
        /// Splits on single spaces, so two spaces in a row make an empty token that fails to parse
        /// and throws. Each token must be a number above zero. For example, "0.1 1.0" gives [0.1,
        /// 1.0]. A blank string returns null, which means solid.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern)) return null;

            string[] tokens = pattern.Split(new char[] { ' ' });

            if (tokens == null || tokens.Length == 0) return null;

            double[] lengths = new double[tokens.Length];

            for (int i = 0; i < tokens.Length; i++)
            {
                double token = 0;
                if (!double.TryParse(tokens[i], out token))
                {
                    throw new Exception(tokens[i] + " is a not a valid number.");
                }
                if (token <= 0) throw new Exception("Dashes or gaps must have a strictly positive length.");
                lengths[i] = token;
            }

            return lengths;
        }
        /// <summary>
        /// Walks along the curve by arc length, taking pattern entries in turn as dash, gap, dash
        /// and so on, and wrapping the index at the end. With length 2.5 and [0.1, 1.0], dashes
        /// cover 0 to 0.1, 1.1 to 1.2 and 2.2 to 2.3; the next start is 3.3, so the walk stops with
        /// 3 segments.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0) return new Curve[] { curve };

            double curveLength = curve.GetLength();
            List<Curve> segments = new List<Curve>();

            // Dashing steps.
            double dashStartPos = 0.0;
            int index = 0;
            while (true)
            {
                double dashLen = pattern[index++];
                if (index >= pattern.Length) index = 0;
                double dashEndPos = dashStartPos + dashLen;

                // The last dash is cut short at the curve's end instead of running past it.
                if (dashEndPos > curveLength)
                {
                    dashEndPos = curveLength; //Limit at end
                }

                double curveParamStart;
                // Lengths are turned into curve parameters so that Trim can cut the piece between
                // them.
                curve.LengthParameter(dashStartPos, out curveParamStart);
                double curveParamEnd;
                curve.LengthParameter(dashEndPos, out curveParamEnd);
                Curve dashedPart = curve.Trim(curveParamStart, curveParamEnd);

                // A piece that Trim cannot make is skipped, so fewer segments than dashes may come
                // back.
                if (dashedPart != null) segments.Add(dashedPart);

                double gapLen = pattern[index++];
                if (index >= pattern.Length) index = 0;
                dashStartPos = dashEndPos + gapLen;
                // Every length is above zero, so the start always moves forward and the loop ends.
                if (dashStartPos >= curveLength) break;
            }

            return segments;
        }
        public override BoundingBox ClippingBox => _clip;

        /// <summary>
        /// Draws each queued segment with the colour and width stored at the same position.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; ++i)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }

        #endregion
        protected override Bitmap Icon => Properties.Resources.Split_edge;
        public override GH_Exposure Exposure => GH_Exposure.senary;
        /// <summary>
        /// Grasshopper uses this ID to find the component in saved definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("7070765E-FD0D-4BDA-BE42-4475716B2E8A");
    }
}
