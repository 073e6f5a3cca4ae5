/*
 * Fillets every corner of one curve with a single radius at the document tolerances and returns
 * the filleted curve together with a polyline through its segment joints as the chamfer.
 * SolveInstance explodes the filleted PolyCurve, takes one point per segment plus a closing point
 * and builds the polyline. Both results go to the outputs and through prvc into parallel preview
 * lists. BeforeSolveInstance clears those lists, and DrawViewportWires and ClippingBox read them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System.Drawing;

namespace Flexibility.Gh.curve
{
    public class FilletPolyCurve : GH_Component
    {

        /// <summary>
        /// Preview state shared by prvc, BeforeSolveInstance, ClippingBox and DrawViewportWires;
        /// the three lists are filled together and must keep equal lengths.
        /// </summary>
        private BoundingBox _clip;
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();
        public FilletPolyCurve()
            : base("FilletPolyCurve", "FilletPoly",
                "Flexibility.Gh\n\f Fillet and Chamfer PolyCurve",
                "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 2.28);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("FilletCurve", "Fillet", "FilletCurve", GH_ParamAccess.list);
            pManager.AddCurveParameter("ChamferCurve", "Chamfer", "ChamferCurve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs once per solution, so the preview collects the curves of all iterations.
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
            double r = 0.85;
            da.GetData(0, ref curve);
            da.GetData(1, ref r);

            var tolerance = GH_Component.DocumentTolerance();
            var angleTolerance = GH_Component.DocumentAngleTolerance();

            // Both tolerances come from the document, so the same radius can succeed or fail
            // depending on the model's units and settings.
            var crv = Curve.CreateFilletCornersCurve(curve, r, tolerance, angleTolerance);
            PolyCurve s = crv as PolyCurve;
            // A result that is not a PolyCurve, null included, stops the solve with a warning and
            // no outputs, since the exploding below needs segments.
            if (s == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The corners could not be filleted with this radius.");
                return;
            }
            // Flattening nested poly curves first makes Explode return single segments, not
            // sub-polycurves, so every joint gets its own point.
            s.RemoveNesting();
            var test = s.Explode();
            List<Curve> chamfer = test.ToList<Curve>();
            List<Point3d> getPts = new List<Point3d>();
            // Each segment is duplicated and its point at parameter 0.0 is taken; consecutive
            // segments meet end to start, so these points are the joints, and each fillet arc is
            // replaced by its chord.
            foreach (var item in chamfer)
            {
                var tmp = item.DuplicateCurve(); rp.ReparametrizeCurve(tmp);
                getPts.Add(tmp.PointAt(0.0));
            }
            // One more point finishes the polyline: a closed curve repeats the first segment's
            // start to close it, and an open curve adds the last segment's point at 1.0. For
            // example, five segments give six points.
            if (curve.IsClosed) getPts.Add(chamfer[0].PointAtStart);
            else { var tmp = chamfer[chamfer.Count - 1].DuplicateCurve(); rp.ReparametrizeCurve(tmp); getPts.Add(tmp.PointAt(1.0)); }

            Polyline line = new Polyline(getPts);



            
            // The fillet output is the whole PolyCurve, not its exploded pieces.
            da.SetData(0, crv);
            da.SetData(1, line);
            // Mode 0 means both curves are drawn whole: the fillet in dark red at width 3 and the
            // chamfer polyline, converted to NURBS, in white at width 2.
            prvc(crv, 0, Color.DarkRed, 3);
            prvc(line.ToNurbsCurve(), 0, Color.White, 2);


        }

        // BEGIN: Preview

        private void prvc(Curve curve, double mode, Color Colour, int Width)
        {
            // An empty pattern means the whole curve is stored; modes 1 to 3 choose preset dash
            // patterns, and any other mode becomes a one-number pattern.
            string s = "";

            if (mode == 0)
            {
                s = "";
            }
            else if (mode == 1)
            {
                s = "0.1 1.0";
            }
            else if (mode == 2)
                s = "1.0";
            else if (mode == 3)
            {
                s = "1.0 1.0 0.1 1.0";

            }
            else
                s = mode.ToString();
            var pattern = this.ParseDashPattern(s);
            var curves = this.ApplyDashPattern(curve, pattern);
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (var c in curves)
            {
                _curves.Add(c);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        /// <summary>
        /// Space-separated lengths become a double array. Blank input returns null, a token that is
        /// not a number throws, and a zero or negative length throws.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            var tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0)
                return null;

            var result = new double[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                double d;
                if (!double.TryParse(tokens[i], out d))
                    throw new Exception(tokens[i] + " is a not a valid number.");
                if (d <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                result[i] = d;
            }
            return result;
        }

        /// <summary>
        /// Dashes and gaps alternate along the arc length with a wrapping pattern index. The final
        /// dash is clamped at the curve's end, and a null Trim result is skipped.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new[] { curve };

            var crvLength = curve.GetLength();
            var curves = new List<Curve>();

            var t = 0.0;
            var i = 0;
            while (true)
            {
                var dash = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;
                var dashEnd = t + dash;
                if (dashEnd > crvLength)
                    dashEnd = crvLength;
                double l;
                curve.LengthParameter(t, out l);
                double p;
                curve.LengthParameter(dashEnd, out p);
                var c = curve.Trim(l, p);
                if (c != null)
                    curves.Add(c);

                var space = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;
                t = dashEnd + space;

                if (t >= crvLength)
                {
                    break;
                }
            }

            return curves;
        }

        // END Preview
        public override BoundingBox ClippingBox { get { return _clip; } }

        /// <summary>
        /// Index i of each parallel list gives one curve with its own colour and width.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        protected override Bitmap Icon => Flexibility.Gh.Properties.Resources.filletPolyCurve;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("DBBDAC66-D1B1-476C-A682-F79A73F5D7C9"); }
        }
    }
}
