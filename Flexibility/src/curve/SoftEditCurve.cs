/*
 * Grasshopper component that applies a sequence of soft edits to one curve and previews the result
 * as a thick dark red line. SolveInstance reads the curve and four lists and passes the curve to
 * rp.ReparametrizeCurve. It then applies one Curve.CreateSoftEditCurve per t value, feeding each
 * result into the next edit. The finished curve goes to the output and to prvc, which cuts it by a
 * dash pattern and stores the pieces, with colour and width, in three parallel lists.
 * BeforeSolveInstance empties that preview state, ClippingBox exposes its bounds, and
 * DrawViewportWires draws the pieces.
 */
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Flexibility.curve
{
    public class SoftEditCurve : GH_Component
    {
        public SoftEditCurve() : base("Soft Edit Curve", "Nickname", "Flexibility\n\u000C SoftEditCurve", "Flexibility", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "CurveToSoft Edit", GH_ParamAccess.item);
            pManager.AddNumberParameter("t", "t", "t parameter on Curve", GH_ParamAccess.list, 0.5);
            pManager.AddVectorParameter("delta", "d", "delta Vector force", GH_ParamAccess.list);
            pManager.AddNumberParameter("lenght", "len", "lenght Distance of force to Curve", GH_ParamAccess.list, 8.55);
            pManager.AddBooleanParameter("fixends", "f-end", "fixends", GH_ParamAccess.list, true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "CurveToSoft Edit", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {

            Curve Oldcurve = null;
            List<double> t = new List<double> { };
            List<Vector3d> delta = new List<Vector3d> { };
            List<double> lenght = new List<double> { };
            List<bool> fixends = new List<bool> { };
            
            da.GetData(0, ref Oldcurve);
            da.GetDataList(1, t);
            da.GetDataList(2, delta);
            da.GetDataList(3, lenght);
            da.GetDataList(4, fixends);
            rp.ReparametrizeCurve(Oldcurve);
            for (int i = 0; i < t.Count; i++)
            {
                // Lists shorter than t reuse their last item. With t = {0.2, 0.5, 0.8} and one
                // delta vector, all three edits move by that vector, while lengths {4, 6} give 4,
                // 6, 6.
                int ti = i >= delta.Count ? delta.Count - 1 : i;
                int li = i >= lenght.Count ? lenght.Count - 1 : i;
                int fi = i >= fixends.Count ? fixends.Count - 1 : i;
                Curve newCurve = Curve.CreateSoftEditCurve(Oldcurve,t[i],delta[ti],lenght[li],fixends[fi]);
                // The edited curve becomes the input of the next edit, so edits accumulate in list
                // order.
                Oldcurve = newCurve;
            }

            // Mode 0 gives an empty pattern, so the curve is previewed whole and undashed in dark
            // red at width 3.
            if (Oldcurve != null) prvc(Oldcurve, 0, Color.DarkRed, 3);
            da.SetData(0, Oldcurve);
        }

        /// <summary>
        /// Maps mode to a dash pattern string: 0 is solid, 1 to 3 are fixed patterns, and any other
        /// value becomes a single length used for both dashes and gaps. It then cuts the curve and
        /// appends every piece with the same colour and width, widening the clipping box by the
        /// whole curve's bounds.
        /// </summary>
        void prvc(Curve curve, double mode, Color Colour, int Width)
        {

            string pattern = "";
           
            if (mode == 0)
            {
                pattern = "";
            }
            else if (mode == 1)
            {
                pattern = "0.1 1.0";
            }
            else if (mode == 2)
                pattern = "1.0";
            else if (mode == 3)
            {
                pattern = "1.0 1.0 0.1 1.0";
            }
            else
                pattern = mode.ToString();
            double[] dashPattern = ParseDashPattern(pattern);
            IEnumerable<Curve> dashedCurves = ApplyDashPattern(curve, dashPattern);

            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (Curve tc in dashedCurves)
            {
                _curves.Add(tc);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        /// <summary>
        /// Reads space-separated positive lengths. A blank pattern returns null, which
        /// ApplyDashPattern treats as a solid curve. Any token that is not a number, or is zero or
        /// negative, throws.
        /// </summary>
        double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;
            string[] vals = pattern.Split(new char[] { ' ' });
            if (vals == null || vals.Length == 0)
                return null;
            double[] res = new double[vals.Length];

            for (int i = 0; i < vals.Length; i++)
            {
                double x = 0.0;
                if (!Double.TryParse(vals[i], out x))
                    throw new Exception(vals[i] + " is a not a valid number.");

                if (x <= 0.0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                res[i] = x;
            }

            return res;
        }

        /// <summary>
        /// Walks along the curve by arc length, alternating dash and gap lengths taken cyclically
        /// from pattern, and trims out each dash. For a curve of length 10 and pattern {1, 1, 0.1,
        /// 1}, the dashes cover 0–1, 2–2.1, 3.1–4.1, 5.1–5.2 and so on, until the position passes
        /// 10.
        /// </summary>
        IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new Curve[] { curve };

            double curveLength = curve.GetLength();
            List<Curve> result = new List<Curve>();

            double t = 0.0;

            int k = 0;

            // The do-while always produces at least one dash, so a curve shorter than the first
            // dash comes back whole after clamping.
            do
            {
                double d1 = pattern[k++];
                if (k >= pattern.Length) k = 0;

                double t2 = t + d1;
                // Make sure we don't leave the curve
                if (t2 > curveLength) t2 = curveLength;

                double crvT1;
                // LengthParameter turns an arc length measured from the start into the curve
                // parameter that Trim needs.
                curve.LengthParameter(t, out crvT1);
                double crvT2;
                curve.LengthParameter(t2, out crvT2);
                Curve dashedCrv = curve.Trim(crvT1, crvT2);
                if (dashedCrv != null)
                    result.Add(dashedCrv);
                // Make gaps
                double d2 = pattern[k++];
                if (k >= pattern.Length) k = 0;

                t = t2 + d2;
            }
            while (t < curveLength);

            return result;
        }

        /// <summary>
        /// These are parallel lists: index i in each describes one preview piece, so they must
        /// always grow and clear together.
        /// </summary>
        List<Curve> _curves = new List<Curve>();
        List<Color> _colors = new List<Color>();
        List<int> _widths = new List<int>();
        BoundingBox _clip = BoundingBox.Empty;

        /// <summary>
        /// Lets the viewport account for every previewed piece when setting clipping planes.
        /// </summary>
        public override BoundingBox ClippingBox => _clip;

        /// <summary>
        /// SolveInstance runs once per data item, so clearing here instead of there lets the
        /// preview collect curves from every item in one solution.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            // Clear stuff if necessary
            _clip = BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.SoftEditCurvee;

      
        public override Guid ComponentGuid
        {
            get { return new Guid("A4A0E4D5-E1BC-45BD-9AA0-E5A6A5EB604F"); }
        }
    }
}
