/*
 * Grasshopper component that builds a 3D curve from two curves seen along two view directions with
 * Curve.CreateCurve2View, and draws its own styled preview. When neither input curve is connected,
 * two interpolated sample curves built from fixed points are used instead. Each solution clears
 * the preview lists in BeforeSolveInstance. SolveInstance then passes the first result and both
 * inputs to prvc, which splits a curve into dash pieces and records each piece with its colour and
 * width. ClippingBox and DrawViewportWires read those lists back for display.
 */
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Flexibility.Properties;


namespace Flexibility.curve
{
    public class Curve_from_2_views : GH_Component
    {
        /// <summary>
        /// Union of the bounding boxes of every previewed curve, so the viewport does not clip the
        /// custom drawing; reset to Empty before each solution.
        /// </summary>
        BoundingBox _clip;
        /// <summary>
        /// _curves, _colors and _widths are parallel: entry i of each describes one drawn piece, so
        /// entries must always be added to all three together.
        /// </summary>
        readonly List<Curve> _curves=new List<Curve>();
        readonly List<Color> _colors= new List<Color>();
        readonly List<int> _widths=new List<int>();

        /// <summary>
        /// Initializes a new instance of the Curve_from_2_views class.
        /// </summary>
        public Curve_from_2_views()
          : base("Curve from 2 views", "Curve2view",
              "Flexibility\n\f Curve from 2 views",
              "Flexibility", "Curve")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA ", "crvA ", "curveA ", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB ", "crvB ", "curveB ", GH_ParamAccess.item);
            pManager.AddVectorParameter("vectorA", "v-A", "vectorA", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddVectorParameter("vectorB", "v-B", "vectorB", GH_ParamAccess.item, Vector3d.YAxis);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve ", "Curve ", "Curve ", GH_ParamAccess.list);
        }
        protected override void BeforeSolveInstance()
        {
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

            List<Point3d> ptA = new List<Point3d>
      {
        new Point3d(-27.4015504849, -0.75019703, 0),
        new Point3d(-27.4015504849, -0.75019703, 0),
        new Point3d(-16.9439338832, -0.398128187, 0),
        new Point3d(-6.5803861149, -1.73350435, 0),
        new Point3d(3.0580434982, -5.7342295611, 0),
        new Point3d(12.8038191767, -9.3214702882, 0),
        new Point3d(22.4220862755, -6.178108191, 0)
      };

            List<Point3d> ptB = new List<Point3d>
      {
        new Point3d(22.4220862755, -6.178108191, 18.0327868852),
        new Point3d(12.5323921562, -9.9525249677, 12.4999432379),
        new Point3d(1.8189119473, -15.3286658468, 13.7988631444),
        new Point3d(-8.9952135211, -17.3548253202, 19.0720901164),
        new Point3d(-20.7249373826, -17.7305605986, 22.4284767609),
        new Point3d(-32.9098360656, -17.7611691061, 23.3716821944)
      };

            Curve crv1 = Curve.CreateInterpolatedCurve(ptA, 5);
            Curve crv2 = Curve.CreateInterpolatedCurve(ptB, 5);
            Curve CurveA=null;
            Curve CurveB = null;
            Vector3d vectorA = new Vector3d(0, 0, 1);
            Vector3d vectorB = new Vector3d(0, 1, 0);
            bool A = da.GetData(0, ref CurveA);
            bool B = da.GetData(1, ref CurveB);
            da.GetData(2, ref vectorA);
            da.GetData(3, ref vectorB);

            // The samples apply only when both inputs are absent; with just one curve connected,
            // the other stays null and the method returns without output.
            if(!A&&!B)
            {
                CurveA = crv1;
                CurveB = crv2;
            }
            if (CurveA == null || CurveB == null) return;


            // The document's absolute and angle tolerances are passed through; a null or empty
            // result ends the solution with no output and no preview.
            Curve[] A_V2View = Curve.CreateCurve2View(CurveA, CurveB, vectorA, vectorB, DocumentTolerance(), DocumentAngleTolerance());


            Curve[] connect = A_V2View;
            if (connect == null || connect.Length == 0) return;

             da.SetDataList(0, connect);
            // connect[0] is read only after the empty-result check above.
            prvc(connect[0], 2, Color.Gold, 5);
             prvc(connect[0], 0, Color.Goldenrod, 1);

             prvc(CurveA, 0, Color.Blue, 2);
             prvc(CurveB, 0, Color.DimGray, 2);

        }
        /// <summary>
        /// Mode 0 gives an empty pattern and so the whole curve, modes 1 and 2 give the patterns
        /// "0.1 1.0" and "1.0", and any other value gives the four-value pattern. All lengths are
        /// in model units along the curve.
        /// </summary>
        void prvc(Curve curve, int mode, Color Colour, int Width) {
            string dash_pattern = "";
            if (mode == 0) {
                dash_pattern = "";
            } else if (mode == 1) {
                dash_pattern = "0.1 1.0";
            } else if (mode == 2) dash_pattern = "1.0"; else {
                dash_pattern = "1.0 1.0 0.1 1.0";
            }

            var pattern = ParseDashPattern(dash_pattern);
            IEnumerable<Curve> subCurves = ApplyDashPattern(curve, pattern);

            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (var cc in subCurves) {
                _curves.Add(cc);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        double[] ParseDashPattern(string pattern) {
            // A blank pattern returns null, which ApplyDashPattern treats as a single solid curve.
            if (string.IsNullOrWhiteSpace(pattern)) return null;

            // Only single spaces separate values, so a doubled space yields an empty token, and
            // that token throws below.
            string[] numbers = pattern.Split(' ');

            if (numbers == null || numbers.Length == 0) return null;

            double[] result = new double[numbers.Length];

            for (int i = 0; i < numbers.Length; i++) {
                if (!double.TryParse(numbers[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var part)) throw new Exception(numbers[i] + " is a not a valid number.");
                // Strictly positive values make each pass of the loop in ApplyDashPattern move t0
                // forward, so the dash loop always ends.
                if (part <= 0) throw new Exception("Dashes or gaps must have a strictly positive length.");
                else result[i] = part;
            }

            return result;
        }

        /// <summary>
        /// Walks the curve by arc length, alternating dash and gap values from the pattern and
        /// wrapping the index, so a one-value pattern uses that value for both. Example: a curve of
        /// length 2.5 with pattern [1.0] gives dashes over lengths 0 to 1 and 2 to 2.5, then t0
        /// reaches 3.5 and the loop stops.
        /// </summary>
        IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern) {
            if (pattern == null || pattern.Length == 0) return new Curve[] { curve };

            double curveLength = curve.GetLength();

            var patternCurves = new List<Curve>();

            double t0 = 0;
            int patternIndex = 0;
            while (true) {
                // Next dash
                double dash = pattern[patternIndex++];
                if (patternIndex >= pattern.Length) patternIndex = 0;

                // Calculate t1
                double t1 = t0 + dash;
                // The last dash is clamped to the curve's end, so it is cut short rather than
                // running past the curve.
                if (t1 > curveLength) t1 = curveLength;

                // Convert the lengths to parameters.
                curve.LengthParameter(t0, out var tpara0);
                curve.LengthParameter(t1, out var tpara1);

                var crv = curve.Trim(tpara0, tpara1);

                // A trim that returns null is skipped, and that dash is left out.
                if (crv != null) patternCurves.Add(crv);

                // Calculate t0
                double gap = pattern[patternIndex++];
                if (patternIndex >= pattern.Length) patternIndex = 0;

                t0 = t1 + gap;


                if (t0 >= curveLength) break;
            }

            return patternCurves;
        }
        public override BoundingBox ClippingBox
        {
            get { return _clip; }
        }

        /// <summary>
        /// Each stored piece is drawn with the colour and width at the same index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for(int i=0;i<_curves.Count;i++)
            args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        protected override System.Drawing.Bitmap Icon => Resources.Curve2viwe;
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        public override Guid ComponentGuid
        {
            get { return new Guid("C78AF640-43D4-4F9F-A2EA-FB2132305491"); }
        }
    }
}
