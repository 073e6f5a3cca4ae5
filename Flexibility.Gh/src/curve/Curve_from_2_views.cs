/*
 * Builds a 3D curve from two curves seen along two view directions with Curve.CreateCurve2View,
 * and draws its own dashed preview. BeforeSolveInstance empties the preview lists and the bounding
 * box. Each SolveInstance run then appends pieces through prvc, and ClippingBox and
 * DrawViewportWires read those lists afterwards. When neither curve input has data, two
 * interpolated sample curves built in the code are used so the component still shows a result.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;


namespace Flexibility.Gh.curve
{
    public class Curve_from_2_views : GH_Component
    {
        /// <summary>
        /// Union of the boxes of the previewed curves. It restarts as Empty before each solve, so
        /// it only covers current previews.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// _curves, _colors and _widths are parallel lists: entry i of each describes one drawn
        /// piece. prvc appends to all three together, so their counts always match.
        /// </summary>
        private readonly List<Rhino.Geometry.Curve> _curves = new List<Rhino.Geometry.Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();



        public Curve_from_2_views() : base("Curve from 2 views", "Curve2view", "Flexibility.Gh\n\f Curve from 2 views", "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveA ", "curveA ", "curveA ", GH_ParamAccess.item);
            pManager.AddCurveParameter("CurveB ", "curveB ", "curveB ", GH_ParamAccess.item);
            pManager.AddVectorParameter("vectorA", "v-A", "vectorA", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddVectorParameter("vectorB", "v-B", "vectorB", GH_ParamAccess.item, Vector3d.YAxis);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve ", "Curve ", "Curve ", GH_ParamAccess.list);

        }
        /// <summary>
        /// Grasshopper calls this once before the SolveInstance runs of a solve. Earlier previews
        /// are dropped, while previews from several data items in one solve accumulate.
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

            List<Point3d> FrontPt = new List<Point3d>
            {
                new Point3d(-27.4015504849, -0.75019703, 0),
                new Point3d(-27.4015504849, -0.75019703, 0),
                new Point3d(-16.9439338832, -0.398128187, 0),
                new Point3d(-6.5803861149, -1.73350435, 0),
                new Point3d(3.0580434982, -5.7342295611, 0),
                new Point3d(12.8038191767, -9.3214702882, 0),
                new Point3d(22.4220862755, -6.178108191, 0)
            };

            List<Point3d> TopPt = new List<Point3d>
            {
                new Point3d(22.4220862755, -6.178108191, 18.0327868852),
                new Point3d(12.5323921562, -9.9525249677, 12.4999432379),
                new Point3d(1.8189119473, -15.3286658468, 13.7988631444),
                new Point3d(-8.9952135211, -17.3548253202, 19.0720901164),
                new Point3d(-20.7249373826, -17.7305605986, 22.4284767609),
                new Point3d(-32.9098360656, -17.7611691061, 23.3716821944)
            };

            // Degree 5 interpolation through the listed points. These curves are used only when
            // neither curve input is supplied.
            Curve crvFront = Curve.CreateInterpolatedCurve(FrontPt, 5);
            Curve crvTop = Curve.CreateInterpolatedCurve(TopPt, 5);

            Curve curveA = null;
            Curve curveB = null;
            var vectorA = new Vector3d(0, 0, 1);
            var vectorB = new Vector3d(0, 1, 0);

            // e0 and e1 record whether each optional curve input produced data.
            bool e0 = da.GetData(0, ref curveA);
            bool e1 = da.GetData(1, ref curveB);
            da.GetData(2, ref vectorA);
            da.GetData(3, ref vectorB);

            // If only one curve is supplied, the component reports a warning and stops.
            if (!e0 & !e1)
            {
                curveA = crvFront;
                curveB = crvTop;
            }
            if (curveA == null || curveB == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Both curves are needed.");
                return;
            }




            // Each curve is paired with its view direction, and the document's distance and angle
            // tolerances are passed in. The result may be null or empty, which is handled below.
            var curves = Curve.CreateCurve2View(curveA, curveB, vectorA, vectorB, DocumentTolerance(), DocumentAngleTolerance());



            var views = curves;

            if (views == null || views.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The two views give no curve.");
                return;
            }

            da.SetDataList(0, views);

            // Only views[0] is previewed, drawn twice: first as a thick dashed gold line, then as
            // a thin solid line. Both inputs are drawn solid.
            prvc(views[0], 2, Color.Gold, 5);
            prvc(views[0], 0, Color.Goldenrod, 1);
            prvc(curveA, 0, Color.Blue, 2);
            prvc(curveB, 0, Color.DimGray, 2);



        }

        /// <summary>
        /// mode picks a dash pattern: 0 is solid, 1 gives short dashes with long gaps, 2 gives
        /// dashes and gaps of length 1, and any other value gives a dash-dot pattern.
        /// </summary>
        private void prvc(Rhino.Geometry.Curve curve, int mode, System.Drawing.Color Colour, int Width)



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
            else
            {
                pattern = "1.0 1.0 0.1 1.0";
            }



            // An empty pattern parses to null, which ApplyDashPattern turns into the whole curve
            // as one piece.
            double[] dashes = ParseDashPattern(pattern);

            IEnumerable<Rhino.Geometry.Curve> pieces = ApplyDashPattern(curve, dashes);



            // The box is taken from the full curve rather than the pieces; a loose box is enough
            // for clipping.
            _clip = Rhino.Geometry.BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (var c in pieces)
            {
                _curves.Add(c);
                _colors.Add(Colour);
                _widths.Add(Width);
            }



        }



        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern)) return null;



            // Splitting on single spaces means two spaces in a row produce an empty entry, which
            // TryParse rejects, so the method throws.
            string[] components = pattern.Split(' ');
            if (components == null || components.Length == 0) return null;



            double[] dashes = new double[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                double val;
                if (!double.TryParse(components[i], out val)) throw new Exception(components[i] + " is a not a valid number.");
                // Zero or negative lengths are refused because ApplyDashPattern advances
                // curveParam by these values and could otherwise never reach the curve length.
                if (val <= 0) throw new Exception("Dashes or gaps must have a strictly positive length.");
                dashes[i] = val;
            }



            return dashes;
        }



        /// <summary>
        /// Walks the curve by arc length, reading dash and gap values alternately from the pattern
        /// and cutting one piece per dash.
        /// </summary>
        private IEnumerable<Rhino.Geometry.Curve> ApplyDashPattern(Rhino.Geometry.Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0) return new[] { curve };



            double crvLength = curve.GetLength();
            List<Rhino.Geometry.Curve> pieces = new List<Rhino.Geometry.Curve>();



            double curveParam = 0.0;
            int patternIndex = 0;



            while (true)
            {
                // The index wraps after every read, so an odd-length pattern swaps dash and gap
                // roles each cycle. A pattern of 1.0 alone makes every dash and every gap 1.0.
                double dashLength = pattern[patternIndex++];
                if (patternIndex >= pattern.Length) patternIndex = 0;



                double maxCrvParam = curveParam + dashLength;
                // The last dash is clamped to the curve length. Example: pattern 1.0 on a curve of
                // length 2.5 gives pieces 0 to 1 and 2 to 2.5, then curveParam reaches 3.5 and the
                // loop ends.
                if (maxCrvParam > crvLength) maxCrvParam = crvLength;



                double t0;
                // LengthParameter converts an arc length measured from the curve start into a
                // curve parameter for Trim.
                curve.LengthParameter(curveParam, out t0);



                double t1;
                curve.LengthParameter(maxCrvParam, out t1);



                Rhino.Geometry.Curve piece = curve.Trim(t0, t1);
                // Trim can return null; such dashes are skipped.
                if (piece != null) pieces.Add(piece);



                double gapLength = pattern[patternIndex++];
                if (patternIndex >= pattern.Length) patternIndex = 0;



                curveParam = maxCrvParam + gapLength;
                // The loop only ends after a gap, so at least one dash is always attempted.
                if (curveParam >= crvLength) break;
            }



            return pieces;
        }





        /// <summary>
        /// Returns the box built up by prvc so that Grasshopper does not clip the custom preview.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                return _clip;
            }
        }


        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Draws each stored piece with the colour and width at the same index.
            for (int i = 0; i < _curves.Count; i++)

                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);

        }
        protected override Bitmap Icon => Flexibility.Gh.Properties.Resources.Curve2viwe;
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        public override Guid ComponentGuid
        {
            get { return new Guid("C78AF640-43D4-4F9F-A2EA-FB2132305491"); }
        }
    }
}
