/*
 * Reports the UV domain of one face and the domain of one edge of a Brep, outputs that face's
 * surface and that edge's curve, and previews the edge. The face and edge indices are separate and
 * both default to 2. The preview state is cleared by BeforeSolveInstance, filled by SolveInstance
 * through prvc, and read by ClippingBox and DrawViewportWires. prvc's dash support goes unused
 * here because it is always called with mode 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class Brep_Domain : GH_Component
    {
        #region Fields

        /// <summary>
        /// Bounding box of every previewed curve, grown by each prvc call and returned as
        /// ClippingBox.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// Parallel preview lists, one entry in each per drawn segment; DrawViewportWires reads
        /// them by shared index.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        #endregion

        #region Constructor

        public Brep_Domain()
          : base("Brep Domain", "Brep_Domain", "Flexibility\n \u000CBrep_Domain{all edges or Face ot by index}", "Flexibility", "Surface")
        {
        }

        #endregion

        #region Parameters

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            // Face and edge indices are optional and fall back to 2 when not wired.
            pManager.AddIntegerParameter("FaceIndex", "F indx", "Face index", GH_ParamAccess.item, 2);
            pManager[1].Optional = true;
            pManager.AddIntegerParameter("EdgeIndex", "Eg indx", "Face index", GH_ParamAccess.item, 2);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs: 0 UV domain, 1 edge domain, 2 face surface, 3 edge curve, in SetData order.
            pManager.AddInterval2DParameter("FaceDomain", "F.D", "FaceDomain", GH_ParamAccess.item);
            pManager.AddIntervalParameter("EdgeDomain", "E.D", "EdgeDomain", GH_ParamAccess.item);
            pManager.AddBrepParameter("Face", "F", "Face", GH_ParamAccess.item);
            pManager.AddCurveParameter("Edge", "E", "Edge", GH_ParamAccess.item);
        }

        #endregion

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
            Brep Face = null;
            int brepindex = 1;
            int edgeindex = 2;
            da.GetData(0, ref Face);
            da.GetData(1, ref brepindex);
            da.GetData(2, ref edgeindex);

            // Direction 0 of the face gives the U interval and direction 1 gives the V interval. A
            // face with U 0 to 10 and V 0 to 5 gives the pair (0 to 10, 0 to 5).
            Grasshopper.Kernel.Types.UVInterval UVDomain =
                           new Grasshopper.Kernel.Types.UVInterval(Face.Faces[brepindex].Domain(0), Face.Faces[brepindex].Domain(1));
            Interval IEdgeDomain = Face.Edges[edgeindex].Domain;

            Grasshopper.Kernel.Types.UVInterval out_UVDomain = UVDomain;
            Interval out_IEdgeDomain = IEdgeDomain;
            // DuplicateSurface copies the face's underlying surface, so face trims are not carried
            // into output 2.
            Surface out_Face = Face.Faces[brepindex].DuplicateSurface();
            Curve out_Edge = Face.Edges[edgeindex].DuplicateCurve();
            da.SetData(0, out_UVDomain);
            da.SetData(1, out_IEdgeDomain);
            da.SetData(2, out_Face);
            da.SetData(3, out_Edge);

            // The edge is queued solid, in pale goldenrod at width 2, after the outputs are set.
            prvc(out_Edge, 0, Color.PaleGoldenrod, 2);
        }
        /// <summary>
        /// Picks a dash pattern by mode (0 solid, 1 and 2 short patterns, others a four-entry
        /// pattern), cuts the curve with it and queues every piece with the same colour and width.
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

            // The clipping box takes the full curve's box, whatever the dash pieces are.
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (Curve dashCrv in dashBrepParts)
            {
                _curves.Add(dashCrv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }

        }
        /// <summary>
        /// Turns a space-separated list into positive lengths, throwing on a token that is not a
        /// number or is zero or negative. "1.0 1.0 0.1 1.0" gives four entries; a blank string
        /// gives null.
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
        /// Cuts dashes by arc length, alternating pattern entries as dash and gap and wrapping the
        /// index. With length 4 and [1.0, 1.0, 0.1, 1.0], dashes cover 0 to 1, 2 to 2.1 and 3.1 to
        /// 4.0, where the last one is clipped at 4.0. The next start is 5.0, so 3 segments result.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            // No pattern returns the curve itself as the only segment.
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

                // Clamped so LengthParameter is never asked for a length beyond the curve.
                if (dashEndPos > curveLength)
                {
                    dashEndPos = curveLength; //Limit at end
                }

                double curveParamStart;
                curve.LengthParameter(dashStartPos, out curveParamStart);
                double curveParamEnd;
                curve.LengthParameter(dashEndPos, out curveParamEnd);
                Curve dashedPart = curve.Trim(curveParamStart, curveParamEnd);

                // Pieces that Trim cannot make are left out.
                if (dashedPart != null) segments.Add(dashedPart);

                double gapLen = pattern[index++];
                if (index >= pattern.Length) index = 0;
                dashStartPos = dashEndPos + gapLen;
                // Positive lengths make each start greater than the last, so the walk ends.
                if (dashStartPos >= curveLength) break;
            }

            return segments;
        }
        public override BoundingBox ClippingBox => _clip;

        /// <summary>
        /// Each segment is drawn with the colour and width at its own index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; ++i)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }

        #endregion

        #region Icon and GUID

        protected override Bitmap Icon => Properties.Resources.brep_doman;

        public override Guid ComponentGuid => new Guid("4DD5BC52-AD0D-4969-806D-D12ED90F8C2A");

        #endregion
    }
}
