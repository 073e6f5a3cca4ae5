/*
 * A Grasshopper component that cuts a closed planar land curve into pieces of given areas by
 * sweeping closed splitter regions across it. SolveInstance rotates the land and splitters so the
 * move direction points along -Y and closes each splitter upward into a region. SliceCurves then
 * handles one piece at a time: Brent root finding on sliceClosedCurve's area-versus-shift function
 * gives the downward shift that meets the target area, the piece is cut off, and the remainder
 * becomes the next land. What is left is added by a boolean difference and everything is rotated
 * back. The static sCC links SliceCurves to f, so it must be set before each Brent call. prvc
 * collects dashed preview pieces into three parallel lists that are cleared before every solve and
 * drawn in DrawViewportWires.
 */
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Parameters;
using System.Drawing;
using System.Globalization;
using Grasshopper.Kernel.Special;
using static Flexibility.IntersectionDifferenceFastter.TrimByRegions;
using System.Threading.Tasks;

namespace Flexibility.curve
{
    /// <summary>
    /// The component keeps two toggles, Fast and LT, which are saved with the document. It also
    /// keeps preview state that is rebuilt on every solve.
    /// </summary>
    public class Divide_Area : GH_Component    
    {
        /// <summary>
        /// This holds the slicer for the current cut. SliceCurves assigns it and the static f reads
        /// it, and all instances of the component share this one field.
        /// </summary>
        static sliceClosedCurve sCC;
        /// <summary>
        /// This is the signature shared by the RootFinding solvers. It maps a downward shift to an
        /// enclosed area.
        /// </summary>
        public delegate double FunctionOfOneVariable(double x);

        /// <summary>
        /// This is the union of the bounding boxes of every previewed curve, returned as
        /// ClippingBox so the viewport does not clip the preview.
        /// </summary>
        BoundingBox _clip;
        /// <summary>
        /// These three lists run in parallel: entry i of _curves is drawn with _colors[i] and
        /// _widths[i]. prvc appends to all three together, so they stay the same length.
        /// </summary>
        readonly List<Curve> _curves = new List<Curve>();
        readonly List<Color> _colors = new List<Color>();
        readonly List<int> _widths = new List<int>();

        /// <summary>
        /// Both toggles start on. Fast picks the TrimByRegions path in SliceCurves, and LT switches
        /// the direction preview from a solid to a dashed line.
        /// </summary>
        bool _fast = true; bool _lt = true;
        public Divide_Area()
          : base("Divide Area", "Divide Area",
            "Flexibility\n\u000C Divide_Close Curve by Area and splitterCurve\n\u000C thanks for @sample_user_one\r\n\r\n@sample_user_two  ",
            "Flexibility", "Curve")
        {
        }
        /// <summary>
        /// Each setter refreshes the component message, so a menu toggle or a document load is
        /// shown at once.
        /// </summary>
        public bool LT { get => _lt; set { _lt = value; UpdateMessage(); } }
        public bool Fast { get => _fast; set { _fast = value; UpdateMessage(); } }
        /// <summary>
        /// This builds the two-line message under the component from the current Fast and LT
        /// values.
        /// </summary>
        void UpdateMessage()
        {
            string a = "Fast: " + (Fast ? "Yes" : "No");
            Message = a + "   \n\u000C LT " + (_lt ? "Yes" : "No");
        }

        /// <summary>
        /// This restores the toggles under the keys "Fast" and "LT", the same keys Write uses. It
        /// goes through the properties so the message is refreshed as well.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            Fast = reader.GetBoolean("Fast");
            LT = reader.GetBoolean("LT");
            return base.Read(reader);
        }

        /// <summary>
        /// This stores both toggles before the base data, under the keys Read expects.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("Fast", Fast);
            writer.SetBoolean("LT", LT);
            return base.Write(writer);
        }

        /// <summary>
        /// This adds two checkable menu items. Each one flips its toggle and calls
        /// ExpireSolution(true) so the output is recomputed with the new setting.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            // The item is light green when its option is on and violet red when it is off. The
            // hover handlers below turn it orange while the pointer is over it and restore the
            // colour for the current state on leave.
            var FastItem = new ToolStripMenuItem(" FastItem", null, (object sender, EventArgs e) =>
            {
                Fast = !Fast;
                ExpireSolution(true);
            })
            { Checked = Fast, BackColor = Fast ? Color.LightGreen : Color.MediumVioletRed };
            FastItem.MouseEnter += (object sender, EventArgs e) => FastItem.BackColor = Color.Orange;
            FastItem.MouseLeave += (object sender, EventArgs e) => FastItem.BackColor = Fast ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(FastItem);

            var LTItem = new ToolStripMenuItem(" LTItem", null, (object sender, EventArgs e) =>
            {
                LT = !LT;
                ExpireSolution(true);
            })
            { Checked = LT, BackColor = LT ? Color.LightGreen : Color.MediumVioletRed };
            LTItem.MouseEnter += (object sender, EventArgs e) => LTItem.BackColor = Color.Orange;
            LTItem.MouseLeave += (object sender, EventArgs e) => LTItem.BackColor = LT ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(LTItem);
        }

        /// <summary>
        /// The input indices 0 to 6 are the land, the splitters, the division count, the area list,
        /// the mode, the tolerance and the direction. SolveInstance reads them by these positions.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("CurveLand", "Curve", "Close Curve to  divide", GH_ParamAccess.item);
            pManager.AddCurveParameter("SpilterCurve", "Spilter", "Curve that split landCurve to custom Area", GH_ParamAccess.list);
            pManager.AddIntegerParameter("division", "div", "divideCount", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("AreaList", "A-list", "List of Area that divide the CurveLand", GH_ParamAccess.list, new List<double> { 8, 15 });
            pManager.AddIntegerParameter("mode", "m?", "\n\u000C mode=1 for divide to equal Area " + "\n\u000C mode= 0 divide by Area List" + "", GH_ParamAccess.item, 1);
            // pManager[4] is the mode integer parameter. It is cast so named values can be
            // attached to it.
            Param_Integer param1 = (Param_Integer)pManager[4];
            param1.AddNamedValue("¶ divide equal Area ?", 0);
            param1.AddNamedValue("¶ Divide Area List?", 1);
            pManager.AddNumberParameter("tol", "t", "Tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddVectorParameter("Direction", "di", "Direction", GH_ParamAccess.item);
            // An unset direction makes GetData(6) return false, which SolveInstance uses to derive
            // the direction itself. Inputs 2 and 3 fall back to their registered defaults.
            pManager[6].Optional = true;
            pManager[3].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output 0 receives the divided pieces and output 1 the outline showing the move
            // direction.
            pManager.AddCurveParameter("Curve", "C", "Divided boundry", GH_ParamAccess.tree);
            pManager.AddCurveParameter("vector", "v", "Default Vector Line Move", GH_ParamAccess.list);
        }
        /// <summary>
        /// Grasshopper calls this once before the solve iterations, so the preview holds only
        /// curves from the current solution.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;

            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }
        /// <summary>
        /// Order matters here. The direction is found first, the geometry is rotated, the splitters
        /// are closed, the pieces are sliced and the leftover added, and finally everything is
        /// rotated back by the same direction.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // The toggle values are copied once so the whole solve uses one consistent setting.
            bool fast = Fast;
            bool LT = this.LT;

            Curve Land = null;
            List<Curve> spilter = new List<Curve>();
            int divideCount = 2;
            List<double> divlist = new List<double>();
            int mode = 1; double tol = 0.01;
            Vector3d direction = new Vector3d();

            da.GetData(0, ref Land);
            da.GetDataList(1, spilter);
            da.GetData(2, ref divideCount);
            da.GetDataList(3, divlist);
            da.GetData(4, ref mode);
            da.GetData(5, ref tol);
            // direct is false when no direction vector is connected. The default direction is then
            // computed below.
            var direct = da.GetData(6, ref direction);

            // The land must be a closed planar curve, otherwise Compute gives no result and
            // reading Centroid fails.
            AreaMassProperties amp = AreaMassProperties.Compute(Land);
            var LandCentroit = amp.Centroid;
            List<GeometryBase> y = spilter.ConvertAll(jj => (GeometryBase)jj).ToList();
            Point3d crvclosest;
            List<Box> box;
            // With a single splitter, the point nearest the land centroid is taken on the splitter
            // itself. With several splitters, it is taken on the first polyline from
            // bbxfast.MinCrv built around all of them.
            if (y.Count == 1)
            {
                // The duplicate is reparameterized to 0 to 1 so the input curve keeps its own
                // domain.
                Curve cruniq = spilter[0].DuplicateCurve(); cruniq.Domain = new Interval(0, 1);
                cruniq.ClosestPoint(LandCentroit, out double ee);
                crvclosest = cruniq.PointAt(ee);
            }
            else
            {
                var bb = bbxfast.MinCrv(y, Plane.WorldXY, true, 4, true, 50, out box);
                Polyline spilterbb = bb[0];
                crvclosest = spilterbb.ClosestPoint(LandCentroit);
            }
            var move = new Line();
            // Without an input, the direction runs from the nearest splitter point to the land
            // centroid. With an input, a line of the same length is laid from that point along the
            // given vector.
            if (!direct)
            {
                move = new Line(crvclosest, LandCentroit);
                Vector3d dirdef = new Vector3d(move.UnitTangent);
                direction = dirdef;
            }
            else
            { move = new Line(crvclosest, direction, LandCentroit.DistanceTo(crvclosest)); }

            // In prvc, mode 2 draws dashes of 1.0 with gaps of 1.0, and mode 0 draws a solid line.
            int ModeCurve = 0;
            if (LT)
                ModeCurve = 2;
            else { ModeCurve = 0; }
            // The move line is morphed into an outline shape that is both output and previewed in
            // yellow.
            var arr = flesh(move.ToNurbsCurve());
            da.SetData(1, arr);
            prvc(arr.ToNurbsCurve(), ModeCurve, Color.Yellow, 4);
            List<Curve> tree = new List<Curve>();
            // The land curve is rotated in place and returned through the out parameter, and the
            // splitters come back as rotated copies. After this the move direction points along
            // -Y.
            spilter = help.rotate(spilter, Land, direction, out Land, false);
            double ArealandLength = Land.GetLength();
            // Each splitter is closed upward with sides 1.2 times the land perimeter, which turns
            // it into a region that can be shifted down into the land.
            foreach (var curs in spilter)
            { tree.Add(help.close(curs,ArealandLength*1.2, Vector3d.YAxis)); }
            spilter = tree;
            // 0.001 is the boolean tolerance inside the slicer, and tol is the x-axis tolerance of
            // the Brent search.
            var crvlist = SliceCurves(spilter, Land, divideCount, divlist, mode, 0.001, tol, fast);
            // The leftover piece is the land minus the union of all sliced pieces. It is appended
            // so the output covers the whole land.
            var CreatedFaces = Curve.CreateBooleanUnion(crvlist, 1e-4);
            crvlist.AddRange(Curve.CreateBooleanDifference(Land, CreatedFaces.ToList(), 1e-4));
            // Passing true applies the inverse rotation, which returns the pieces and the land to
            // their original orientation.
            var back = help.rotate(crvlist, Land, direction, out Land, true);
            var delsplit = back;
            da.SetDataList(0, delsplit);
            foreach (var item in delsplit)
                prvc(item, 0, Color.Beige, 3);
        }
        /// <summary>
        /// A fixed closed polyline laid out along the X axis is bent along Target by a flow morph.
        /// Both the source line and the polyline are rebuilt on every call.
        /// </summary>
        public static Curve flesh(Curve Target)
        {

            List<Point3d> pointcordony = new List<Point3d> {
                  new Point3d(46.1301, -0.5714, 0),
                  new Point3d(46.9341553656, 0.0000000000, 0),
                  new Point3d(46.1301, 0.5714, 0),
                  new Point3d(38.8355821323, 5.2669242364, 0),
                  new Point3d(37.9059, 3.5528, 0),
                  new Point3d(43.2582, 0.65, 0 ),
                  new Point3d(0.3364091397, 0.65, 0 ),
                  new Point3d(0, 0.65, 0 ),
                  new Point3d(0, -0.65, 0 ),
                  new Point3d(43.2582, -0.65, 0 ),
                  new Point3d(37.9059, -3.5528, 0 ),
                  new Point3d(38.8355821323, -5.2669242365, 0 ),
                  new Point3d(46.1301, -0.5714, 0 )};
            // The source line runs from the origin to the largest X among the points, so the whole
            // polyline lies over its length.
            var srcline = new Line(Point3d.Origin, new Point3d(46.9341553656, 0, 0)).ToNurbsCurve();
            var complex_shape = new Polyline(pointcordony).ToNurbsCurve();
            // The three false flags turn off preserve-structure, the straight option and the rigid
            // option of FlowSpaceMorph. Morph changes complex_shape in place.
            var morph = new Rhino.Geometry.Morphs.FlowSpaceMorph(srcline, Target, false, false, false);
            morph.Morph(complex_shape);
            return complex_shape;
        }

        /// <summary>
        /// The cutter regions are already closed and oriented so that moving them toward -Y cuts
        /// into the land. Each loop pass cuts one piece of the target area from the current land
        /// and replaces the land with what remains.
        /// </summary>
        public static List<Curve> SliceCurves(List<Curve> cutter, Curve cutted, int divideCount, List<double> divlist, int mode, double tolerance, double tol, bool fast)
        {
            // wayIn turns true once a cut leaves more than one remainder. From then on the land is
            // worked on in its mirrored state.
            bool wayIn = false;
            List<Curve> facesOut = new List<Curve>();
            List<Curve> facesemporary = new List<Curve>();
            List<Curve> bROut = new List<Curve>();
            List<Curve> bRTemporary = new List<Curve>();

            var massProp_cutted = AreaMassProperties.Compute(cutted);
            // For example, a land of area 100 with divideCount 5 gives 20 per piece.
            double gaol = massProp_cutted.Area / divideCount;
            int n = 0;
            // In mode 0 the loop runs from 1 to divideCount-1, which is one cut fewer than the
            // piece count because the last piece is the leftover added by SolveInstance. In any
            // other mode it runs once per entry of divlist.
            int count = mode == 0 ? divideCount : divlist.Count;
            int startpoint = mode == 0 ? 1 : 0;
            var landDup = cutted.DuplicateCurve();
            var landcenrtion = AreaMassProperties.Compute(landDup).Centroid;
            // The plane passes through the land centroid and is spanned by X and Z, so the mirror
            // flips Y about the centroid. The same transform maps the mirrored pieces back at the
            // end.
            var pln = new Plane(landcenrtion, Vector3d.XAxis, Vector3d.ZAxis);
            var transform180 = Transform.Rotation(Math.PI, landcenrtion);
            var transform_ba3 = Transform.Rotation(-Math.PI, landcenrtion);
            var transformationTransform = Transform.Mirror(pln);
            for (int splitIndex = startpoint; splitIndex < count; splitIndex++)
            {
                // Each pass picks a cutter and reuses the last one when it runs out. With 3
                // cutters in mode 0, splitIndex 1, 2, 3 and 4 give n = 0, 1, 2 and 2. With 3
                // cutters in any other mode, indexes 0, 1, 2 and 3 give n = 0, 1, 2 and 2.
                if (mode == 0)
                    n = splitIndex < cutter.Count ? splitIndex - 1 : cutter.Count - 1;
                else
                    n = splitIndex < cutter.Count - 1 ? splitIndex : cutter.Count - 1;


                // This must be assigned before Brent, because f evaluates areas through this
                // static instance.
                sCC = new sliceClosedCurve(cutter[n], cutted, tolerance);
                // In any other mode the list entry at splitIndex is the target, and it is also
                // stored in gaol.
                double aimArea = mode == 0 ? gaol : gaol = divlist[splitIndex];
                // Brent searches shifts between 0 and maxYtranslation for the one whose
                // intersection area equals aimArea. If the two ends do not straddle the target,
                // its ArgumentException leaves SolveInstance.
                double shift = RootFinding.Brent(f, 0, sCC.maxYtranslation, tol, aimArea);
                // The shift is applied as a move along -Y, the same way getArea applies it during
                // the search.
                var pseudoEndpoint = new Vector3d(0, -shift, 0);
                var c_cutterTemporary = cutter[n].DuplicateCurve();
                var cutterNow = cutter[n].DuplicateCurve();
                c_cutterTemporary.Transform(Transform.Translation(pseudoEndpoint));
                // Both branches produce the cut piece list and the remainder list from the land
                // and the shifted cutter. Fast uses TrimByRegions, and the other branch uses two
                // Rhino boolean operations.
                if (fast)
                {
                    IntersectionDifferenceFastter.TrimByRegions.SubtractWithIntersect(cutted,
                   new List<Curve> { c_cutterTemporary }, Plane.WorldXY,
                   out List<Curve> ku, out List<Curve> rest, out List<Curve> _, out List<Curve> _); 
                    facesemporary = ku; bRTemporary = rest;
                }
                else
                {
                    facesemporary = Curve.CreateBooleanIntersection(cutted, c_cutterTemporary, 0.001).ToList();
                    bRTemporary = Curve.CreateBooleanDifference(cutted, c_cutterTemporary, 0.001).ToList();
                }
                // Pieces cut after the first split are mirrored and go to bROut, so they can be
                // mirrored back before being returned.
                if (!wayIn)
                    facesOut.AddRange(facesemporary);
                else
                    bROut.AddRange(facesemporary);
                // A single remainder becomes the land for the next cut. Otherwise the current land
                // is mirrored and kept, and the remainder pieces are not carried forward.
                if (bRTemporary.Count == 1)
                {
                    cutted = bRTemporary[0];
                }
                else
                {
                    // The land is mirrored on a copy and then copied again, so the mirrored curve
                    // does not share an object with the earlier cutted.
                    var dupilicate = cutted.DuplicateCurve();
                    dupilicate.Transform(transformationTransform);
                    cutted = dupilicate.DuplicateCurve();
                    wayIn = true;
                }
            }
            // The mirror is its own inverse, so applying it once more returns the pieces in bROut
            // to their true positions.
            var hh = new List<Curve>();
            foreach (var item in bROut)
            {
                var dyy = item.DuplicateCurve();

                dyy.Transform(transformationTransform);
                hh.Add(dyy);
            }
            facesOut.AddRange(hh);
            return facesOut;
        }
        /// <summary>
        /// This closes cuter into a region in the same way as help.close, but along any vector vec.
        /// Both sides have length f times the length of cuted. The domains of both input curves are
        /// set to 0 to 1 in place.
        /// </summary>
        public static Curve[] closecurve(Curve cuter, Curve cuted, double f, Vector3d vec)
        {

            var intervall = new Interval(0, 1);
            cuter.Domain = intervall;
            cuted.Domain = intervall;
            // The two sides start at the cutter ends and run parallel. line3 joins their far ends,
            // and the join returns every curve that could be formed.
            var move1 = new Line(cuter.PointAt(0), vec, cuted.GetLength() * f);
            var move2 = new Line(cuter.PointAt(1), vec, cuted.GetLength() * f);
            var line3 = new Line(move1.PointAt(1), move2.PointAt(1));
            var curve = Curve.JoinCurves(new List<Curve> { move1.ToNurbsCurve(), move2.ToNurbsCurve(), line3.ToNurbsCurve(), cuter.ToNurbsCurve() });
            return curve;
        }

        /// <summary>
        /// This adapts the static slicer to the FunctionOfOneVariable signature that Brent needs.
        /// </summary>
        public static double f(double x)
        { return sCC.getArea(x); }

        /// <summary>
        /// This turns the mode into a dash pattern: 0 is solid, 1 is "0.1 1.0", 2 is "1.0", and any
        /// other value is "1.0 1.0 0.1 1.0". Each dash piece is stored with its colour and width
        /// for drawing.
        /// </summary>
        void prvc(Curve curve, int mode, Color Colour, int Width)
        {
            string pattern = "";
            if (mode == 0)
                pattern = "";
            else if (mode == 1)
                pattern = "0.1 1.0";
            else if (mode == 2)
                pattern = "1.0";
            else
                pattern = "1.0 1.0 0.1 1.0";

            // An empty pattern parses to null, and ApplyDashPattern then returns the whole curve
            // as one piece.
            double[] dashes = ParseDashPattern(pattern);
            IEnumerable<Curve> pieces = ApplyDashPattern(curve, dashes);
            // The clip box grows by the whole curve, not just the dashes, so the gaps stay inside
            // it.
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (var piece in pieces)
            {
                _curves.Add(piece);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        /// <summary>
        /// This reads space-separated dash and gap lengths using invariant culture, so "0.1" parses
        /// the same in any locale. A blank pattern gives null.
        /// </summary>
        double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            // Each single space separates two parts, so two spaces in a row leave an empty part.
            // That part fails to parse and throws.
            string[] parts = pattern.Split(' ');
            if (parts == null || parts.Length == 0)
                return null;

            double[] values = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    throw new Exception(parts[i] + " is a not a valid number.");
                if (value <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                values[i] = value;
            }
            return values;
        }

        /// <summary>
        /// This cuts the curve into dashes by arc length, taking dash and gap lengths from the
        /// pattern in turn and cycling it. For example, with "0.1 1.0" on a curve of length 2.5 the
        /// dashes are 0 to 0.1, 1.1 to 1.2 and 2.2 to 2.3. With "1.0" the single value serves as
        /// both dash and gap, giving 0 to 1 and 2 to 2.5.
        /// </summary>
        IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new Curve[] { curve };

            double length = curve.GetLength();
            var dashes = new List<Curve>();
            double start = 0;
            int index = 0;
            while (true)
            {
                // index wraps to 0 after each read, so a pattern of odd length swaps the dash and
                // gap roles on the next cycle.
                double dash = pattern[index++];
                if (index >= pattern.Length) index = 0;

                double end = start + dash;
                // The last dash is clamped to the curve end rather than running past it.
                if (end > length) end = length;

                curve.LengthParameter(start, out double t0);
                curve.LengthParameter(end, out double t1);
                // Trim can return null, for example when both parameters coincide, and such a
                // piece is skipped.
                Curve piece = curve.Trim(t0, t1);
                if (piece != null)
                    dashes.Add(piece);

                double gap = pattern[index++];
                if (index >= pattern.Length) index = 0;

                // The loop ends once the next dash would start at or beyond the curve length.
                start = end + gap;
                if (start >= length)
                    break;
            }
            return dashes;
        }

        /// <summary>
        /// Grasshopper reads this to include the preview curves in the zoom and clipping extents.
        /// </summary>
        public override BoundingBox ClippingBox => _clip;

        /// <summary>
        /// This draws the pieces that prvc collected during the last solve, using the colour and
        /// width stored at the same index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }

        protected override Bitmap Icon => Properties.Resources.divide_area;

        public override Guid ComponentGuid => new Guid("160B44E6-3454-4505-9048-1CBC86984BE7");

        /// <summary>
        /// This evaluates how much of the land a cutter region covers after the cutter is moved
        /// down by a given amount. Brent searches this function for a target area.
        /// </summary>
        public class sliceClosedCurve
        {
            Curve cutter;
            Curve cutted; public double maxYtranslation;
            double tolerance;
            /// <summary>
            /// Both curves are duplicated, so later changes to the land in SliceCurves do not
            /// affect an evaluator that is already built.
            /// </summary>
            public sliceClosedCurve(Curve c_cutter, Curve c_cutted, double tol)
            {
                cutter = c_cutter.DuplicateCurve();
                cutted = c_cutted.DuplicateCurve();
                tolerance = tol;

                BoundingBox curveBb = cutted.GetBoundingBox(true);
                BoundingBox cuttleBb = cutter.GetBoundingBox(true);
                // This is 1.2 times the cutter's lowest Y minus the land's lowest Y, and it is the
                // upper end of the Brent bracket. Example: cutter bottom at Y 10 and land bottom
                // at Y 0 give 12.
                maxYtranslation = (cuttleBb.Center.Y - cuttleBb.Diagonal.Y / 2 - (curveBb.Center.Y - curveBb.Diagonal.Y / 2)) * 1.2;
            }
            /// <summary>
            /// The cutter is moved down by dy and intersected with the stored land, and the areas
            /// of all resulting regions are added up. An empty intersection gives 0.
            /// </summary>
            public double getArea(double dy)
            {
                var pseudoEndpoint = new Vector3d(0, -dy, 0);
                var c_cutter = cutter.DuplicateCurve();
                c_cutter.Transform(Transform.Translation(pseudoEndpoint));
                var cuttedClosed = cutted;
                var curvedPortions = Curve.CreateBooleanIntersection(c_cutter, cuttedClosed, tolerance);
                double closedArea = 0;

                foreach (var curvedPortion in curvedPortions)
                {
                    var areaProp = AreaMassProperties.Compute(curvedPortion);
                    closedArea += areaProp.Area;
                }

                return closedArea;
            }
        }
        /// <summary>
        /// These are one-variable root finders. Each one solves f(x) = target by subtracting target
        /// and searching for a zero.
        /// </summary>
        public static class RootFinding
        {
            private const int maxIterations = 50; // This is used to ensure convergence to tolerance for each algorithm

            /// <summary>
            /// This overload discards the iteration count and the error estimate.
            /// </summary>
            public static double Bisect(FunctionOfOneVariable f, double left, double right, double tolerance = 1E-06, double target = 0)
            {
                int iterationsUsed; double errorEstimate;
                return Bisect(f, left, right, tolerance, target, out iterationsUsed, out errorEstimate);
            }   // End of "Bisection" overload

            /// <summary>
            /// Finds the root of a given FunctionProcessor using the Bisection algorithm.
            /// </summary>
            /// <param name="f">FunctionProcessor to find the root of.</param>
            /// <param name="left">Left bound of the search bracket. f must be increasing on
            /// the bracket.</param>
            /// <param name="right">Right bound of the search bracket. f must be increasing on
            /// the bracket.</param>
            /// <param name="tolerance">Maximum size of the left/right bracket around the actual 
            /// root. Uses an x-axis tolerance.</param>
            /// <param name="target">The output value the FunctionProcessor will be zero-ed on.</param>
            /// <param name="iterationsUsed">The number of iterations needed to reach the specified
            /// tolerance.</param>
            /// <param name="errorEstimate">Estimate of the error in the root estimate. For bisection,
            /// this is the size of the left/right bounds of the final search bracket.</param>
            /// <returns>The root of the FunctionProcessor.</returns>
            public static double Bisect(FunctionOfOneVariable f, double left, double right, double tolerance, double target,
                out int iterationsUsed, out double errorEstimate)
            {
                if (tolerance <= 0)
                {
                    string msg = string.Format("Tolerance must be positive. Recieved {0}.", tolerance);
                    throw new ArgumentOutOfRangeException(msg);
                }

                // errorEstimate starts at MaxValue and keeps it if the method throws before
                // searching.
                iterationsUsed = 0;
                errorEstimate = double.MaxValue;

                // Will use this wrapper function to reformulate the problem as finding the root of y = 0.
                FunctionOfOneVariable modifiedF = (double x) => f(x) - target;

                double left_output = modifiedF(left);
                double right_output = modifiedF(right);

                // The check uses >= 0, so an end point that already equals the target is also
                // rejected.
                if (left_output * right_output >= 0)
                {
                    string msg1 = "Invalid starting bracket. Function must be above target on one end " +
                        "and below target on other end.";
                    string msg2 = string.Format("{0} Target: {1}. f(left) = {2}. f(right) = {3}",
                        msg1, target, left_output + target, right_output + target);
                    throw new ArgumentException(msg2);
                }

                double midpoint, midpoint_output;
                // delta is halved on each pass and both branches move one end to the midpoint, so
                // the bracket width always equals delta. For example, with left 0, right 8 and
                // tolerance 1, delta goes 4, 2, 1 and the loop stops after 3 passes.
                double delta = right - left;

                // The loop stops at 50 passes even if the tolerance is not reached, and
                // errorEstimate then reports the remaining width.
                for (iterationsUsed = 0; iterationsUsed < maxIterations && delta > tolerance; iterationsUsed++)
                {
                    delta *= 0.5;
                    midpoint = left + delta;
                    if ((midpoint_output = modifiedF(midpoint)) == 0)
                    {
                        errorEstimate = 0;
                        return midpoint;
                    }
                    else if (left_output * midpoint_output < 0)
                    {
                        right_output = modifiedF(right = midpoint);
                    }
                    else
                    {
                        left_output = modifiedF(left = midpoint);
                    }
                }

                errorEstimate = right - left;
                // The lower end of the final bracket is returned, which can be up to errorEstimate
                // below the root.
                return left;
            }   // End of "Bisect" method with more output variables

            /// <summary>
            /// This is the overload SliceCurves uses. It drops the iteration count and the error
            /// estimate.
            /// </summary>
            public static double Brent(FunctionOfOneVariable f, double left, double right, double tolerance = 1E-06, double target = 0)
            {
                int iterationsUsed; double errorEstimate;
                return Brent(f, left, right, tolerance, target, out iterationsUsed, out errorEstimate);
            }

            /// <summary>
            /// Finds the root of a given FunctionProcessor using the Brent algorithm.
            /// </summary>
            /// <param name="g">FunctionProcessor to find the root of.</param>
            /// <param name="left">Left bound of the search bracket. f must be increasing on
            /// the bracket.</param>
            /// <param name="right">Right bound of the search bracket. f must be increasing on
            /// the bracket.</param>
            /// <param name="tolerance">Maximum size of the left/right bracket around the actual 
            /// root. Uses an x-axis tolerance.</param>
            /// <param name="target">The output value the FunctionProcessor will be zero-ed on.</param>
            /// <param name="iterationsUsed">The number of iterations needed to reach the specified
            /// tolerance.</param>
            /// <param name="errorEstimate">Estimate of the error in the root estimate.</param>
            /// <returns>The root of the FunctionProcessor.</returns>
            /// <remarks>
            /// The overall approach is to attempt inverse quadratic interpolation among three data points. If this method fails (i.e.,
            /// it produces a point that doesn't fall inside the next bracket), then default to the bisection algorithm for one iteration.
            /// </remarks>
            public static double Brent(FunctionOfOneVariable g, double left, double right, double tolerance,
                                       double target, out int iterationsUsed, out double errorEstimate)
            {
                if (tolerance <= 0)
                {
                    string msg = string.Format("Tolerance must be positive. Recieved {0}.", tolerance);
                    throw new ArgumentOutOfRangeException(msg);
                }

                errorEstimate = double.MaxValue;
                // Will use this wrapper function to reformulate the problem as finding the root of y = 0.
                FunctionOfOneVariable f = (double x) => g(x) - target;

                // a and b are the last two iterates and c keeps the opposite-sign end, so b and c
                // bracket the root. t is the user tolerance.
                double a = left, b = right, t = tolerance;
                iterationsUsed = 0;
                double fa = f(a), fb = f(b);

                // fa and fb must be of opposite sign to create valid bracket.
                if (fa * fb > 0)
                {
                    string msg1 = "Invalid starting bracket. Function must be above target on one end " +
                        "and below target on other end.";
                    string msg2 = string.Format("{0} Target: {1}. f(left) = {2}. f(right) = {3}", msg1, target,
                                                 fa + target, fb + target);
                    throw new ArgumentException(msg2);
                }

                // d is the last step and e the step before it. Starting both at the bracket width
                // lets the first pass try interpolation.
                double c = a, fc = fa, d = b - a, e = b - a, m, tol, p, s, q, r;

                do
                {
                    // Keep b as the point with the smallest magnitude of f.
                    if (Math.Abs(fc) < Math.Abs(fb))
                    {
                        a = b;
                        b = c;
                        c = a;
                        fa = fb;
                        fb = fc;
                        fc = fa;
                    }

                    // The count is raised before the exit test, so a root found on the first check
                    // reports 1 iteration.
                    iterationsUsed++;

                    // The |b| term uses machine epsilon, so the tolerance stays close to t.
                    tol = 2.0 * 2.220446049250313E-16 * Math.Abs(b) + t;   // This is the x-axis error tolerance:  tol = 2 eps * |b| + delta x.
                    m = 0.5 * (c - b);   // Half the width of the current bracket
                    errorEstimate = m;

                    // Exit when the bracket is within tolerance or the value of "f" at b is 0.
                    if (!(Math.Abs(m) > tol && fb != 0)) break;

                    // Interpolation is skipped when the previous step was already tiny or when f
                    // did not shrink from a to b.
                    if (Math.Abs(e) < tol || Math.Abs(fa) <= Math.Abs(fb))  // The bisection case
                    {
                        e = d = m;
                    }
                    else   // The interpolation case.
                    {
                        // When only two distinct points exist (a == c), this uses the secant step.
                        // With three points it uses inverse quadratic interpolation.
                        p = fb / fa;

                        if (a == c)
                        {
                            q = 2 * m * p;
                            s = 1 - p;
                        }
                        else
                        {
                            s = fa / fc;
                            r = fb / fc;

                            q = p * (2 * m * s * (s - r) - (b - a) * (r - 1));
                            s = (s - 1) * (r - 1) * (p - 1);
                        }

                        // Make sure that q is positive.
                        if (q > 0)
                            s = -s;
                        else
                            q = -q;

                        // The older step is kept in p and compared below, so an interpolated step
                        // must be smaller than half of it to be accepted.
                        p = e;
                        e = d;

                        // If this condition is TRUE, we're doing the 3-point (i.e. inverse parabolic) interpolation.
                        if (2 * q < 3 * m * s - Math.Abs(tol * s) && q < Math.Abs(0.5 * p * s)) d = q / s;
                        // Fallback is bisection algorithm.
                        else e = d = m;
                    }

                    // The old b becomes a before b moves. This keeps the last two iterates for the
                    // next interpolation.
                    a = b; fa = fb;

                    // Add increment to the argument.
                    if (Math.Abs(d) > tol)
                        b += d;
                    else if (m > 0)
                        b += tol;
                    else
                        b -= tol;

                    // After 50 iterations the new b is returned without being evaluated.
                    if (iterationsUsed == maxIterations)
                        return b;

                    fb = f(b);

                    // Reset the bracket when fb and fc have the same sign.
                    if (!(fb > 0 && fc > 0 || fb <= 0 && fc <= 0)) continue;
                    // c takes the previous iterate so that b and c straddle the root again. The
                    // step history is reset to the new bracket width.
                    c = a; fc = fa; d = e = b - a;

                } while (true);

                return b;   // This is the root estimate.
            }   // End of method Brent

            /// <summary>
            /// This overload drops the iteration count and the error estimate. A derivative
            /// function is required.
            /// </summary>
            public static double Newton(FunctionOfOneVariable f, FunctionOfOneVariable fprime, double guess,
                                        double tolerance = 1E-06, double target = 0)
            {
                int iterationsUsed; double errorEstimate;
                return Newton(f, fprime, guess, tolerance, target, out iterationsUsed, out errorEstimate);
            }

            /// <summary>
            /// Finds the root of a given function using Newton's Method.
            /// </summary>
            /// <param name="f">Function to find the real root of. f' should be a *strictly* increasing (or decreasing--though the absolute
            /// value doesn't really matter here) function. That is,
            /// f("right") > f(*any number between left and right*) > f("root estimate") > f("left")
            /// </param>
            /// <param name="fprime">Derivative or approximated derivative of f.</param>
            /// <param name="guess">The initial guess at the root.</param>
            /// <param name="tolerance">Tolerance for the root value.</param>
            /// <param name="target">The putput value the functin "f" will be zero-ed on.</param>
            /// <param name="iterationsUsed">The number of iterations needed to reach the specified
            /// tolerance.</param>
            /// <param name="errorEstimate">Estimate of the error in the root estimate.</param>
            /// <returns>The approximate value of the root of the function f.</returns>
            /// <remarks>
            /// The method needs an initial "guess" near the root. 
            /// Thus, the method is only guaranteed to converge for a small enough region around the root itself. If the function
            /// is convex, then f and fprime are of the same signs; if f is concave, then f and fprime are of the opposite signs. 
            /// </remarks>
            public static double Newton(FunctionOfOneVariable f, FunctionOfOneVariable fprime, double guess,
                                        double tolerance, double target, out int iterationsUsed, out double errorEstimate)
            {
                if (tolerance <= 0)
                {
                    string msg = string.Format("Tolerance must be positive. Recieved {0}.", tolerance);
                    throw new ArgumentOutOfRangeException(msg);
                }

                iterationsUsed = 0;
                errorEstimate = double.MaxValue;

                // Will use this wrapper function to reformulate the problem as finding the root of y = 0.
                FunctionOfOneVariable modifiedF = (double x) => f(x) - target;

                // This is plain Newton iteration from guess. Each pass moves by -g/g', and
                // errorEstimate is the size of that move.
                double rootGuess = guess, rootGuessPrev;
                iterationsUsed = 0;

                do
                {
                    rootGuessPrev = rootGuess;
                    double g = modifiedF(rootGuessPrev);
                    double gprime = fprime(rootGuessPrev);
                    double denominator = Math.Abs(gprime);

                    // The step is taken only when g/g' cannot overflow. This holds when |g'|
                    // exceeds 1 or |g| is below MaxValue times |g'|. With g' = 0 the test fails
                    // and the loop stops.
                    if (denominator > 1 || Math.Abs(g) < Double.MaxValue * denominator)
                    {
                        rootGuess = rootGuessPrev - g / gprime;
                        errorEstimate = Math.Abs(rootGuess - rootGuessPrev);
                    }
                    else
                    {
                        // When the step is refused, the current guess is returned with
                        // errorEstimate set to MaxValue.
                        rootGuess = rootGuessPrev;
                        errorEstimate = Double.MaxValue;
                        break;
                    }
                    iterationsUsed++;

                } while (iterationsUsed < maxIterations && errorEstimate > tolerance);

                return rootGuess;
            }
        }

        /// <summary>
        /// These are helpers for SolveInstance that close splitters into regions and rotate the
        /// geometry to and from the working orientation.
        /// </summary>
        public static class help
        {
            /// <summary>
            /// This closes an open curve into a loop by running a side from each end along +Y, or
            /// along +X when vect is not parallel to Y. The sides are sized so both reach the same
            /// level, joined by a top line. The curve's domain is set to 0 to 1 in place.
            /// </summary>
            public static Curve close(Curve crv,double y,Vector3d vect)
            {
                var interval = new Interval(0, 1);
                crv.Domain = interval;
                // IsParallelTo returns 1 only for the same sense, so a vect pointing along -Y
                // selects the X axis.
                Vector3d direction = (vect.IsParallelTo(Vector3d.YAxis)==1)?Vector3d.YAxis:Vector3d.XAxis;

                var end1 = crv.PointAt(0);
                var end2 = crv.PointAt(1);
                Line portrait = new Line(end1, direction, y);
                // This length makes the second side end at end1.Y + y. For example, end1.Y = 2,
                // end2.Y = 5 and y = 10 give sides of 10 and 7, both ending at Y 12.
                Line portraitSymmetric = new Line(end2, direction, (end1.Y) - (end2.Y) + y);
                if(vect.IsParallelTo(Vector3d.YAxis) != 1)
                    portraitSymmetric = new Line(end2, direction, (end1.X) - (end2.X) + y);
                var closingLine = new Line(portrait.PointAt(1), portraitSymmetric.PointAt(1));
                // Only the first joined curve is returned. If the four curves fail to join into
                // one, this is not the closed region.
                var curve = Curve.JoinCurves(new List<Curve>{ portrait.ToNurbsCurve(), portraitSymmetric.ToNurbsCurve(), closingLine.ToNurbsCurve(),crv});
                return curve[0];

            }
            /// <summary>
            /// This rotates about the world origin so direction points along -Y, or applies the
            /// inverse rotation when invers is true. The land is transformed in place, and the
            /// cutters come back as rotated copies.
            /// </summary>
            public static List<Curve>rotate(List<Curve> cutter, Curve cutted,Vector3d direction,out Curve land,bool invers)
            {
                Curve ku = null;
                var cc = new List<Curve>();

                // A direction already parallel to -Y is left unrotated.
                if (direction.IsParallelTo(Vector3d.YAxis) != -1)
                {
                    // For example, direction (1, 0) is at π/2 from Y, so the turn is 3π/2
                    // counterclockwise, which carries it to (0, -1). When X is 0 or less, the
                    // angle to -Y is used directly, so (-1, 0) turns π/2 to (0, -1).
                    var xform = Transform.Rotation(Vector3d.VectorAngle(direction, Vector3d.YAxis) + Math.PI, Point3d.Origin);
                    if (direction.Y <= 0 && direction.X >= 0)
                      xform = Transform.Rotation(Vector3d.VectorAngle(direction, Vector3d.YAxis) + Math.PI, Point3d.Origin);
                    if (direction.Y <= 0 && direction.X <= 0)
                      xform = Transform.Rotation(Vector3d.VectorAngle(direction, -Vector3d.YAxis), Point3d.Origin);
                    if (direction.Y >= 0 && direction.X <= 0)
                      xform = Transform.Rotation(Vector3d.VectorAngle(direction, -Vector3d.YAxis), Point3d.Origin);
                    // The inverse of a rotation is the rotation by the negative angle, which
                    // undoes the forward call made with the same direction.
                    if (invers)
                        xform.TryGetInverse(out xform);
                    foreach (var ii in cutter)
                    {
                        ku = ii.DuplicateCurve();
                        ku.Transform(xform);
                        cc.Add(ku);
                    }
                    cutter = cc;
                    cutted.Transform(xform);
                }
                // When direction is already along -Y, both the land and the cutters are returned
                // as given.
                land = cutted;
                return cutter;
            }
        }
        /// <summary>
        /// These are helpers that build plane-aligned bounding outlines around geometry and search
        /// rotations for the outline with the smallest area.
        /// </summary>
        public static class bbx
        {
            /// <summary>
            /// One box is built per geometry, aligned to plan, or a single union box when union is
            /// true. For each box, face number index of a solid box, or the rectangle of a flat
            /// box, is returned as a curve.
            /// </summary>
            public static List<Curve> bx(List<GeometryBase> geometry, Plane plan, bool union, int index,out List<Box> box)
            {
                var ggs = geometry; Plane plane;
                Box boudingbox = new Box();
                BoundingBox unitbbx = BoundingBox.Unset;
                var aa = new List<Box>();
                BoundingBox unionbbx = BoundingBox.Unset;

                var bbx = new List<Box>();
                for (int i = 0; i < ggs.Count; i++)
                {
                    // This returns the box in plane coordinates, which are unioned, and also the
                    // oriented box, which is kept.
                    unitbbx = ggs[i].GetBoundingBox(plan, out boudingbox);
                    unionbbx.Union(unitbbx);
                    aa.Add(boudingbox);
                }
                // The union box is built in plane coordinates and then moved into the plane of the
                // first oriented box, so it is aligned like the individual boxes.
                if (union)
                {
                    plane = aa[0].Plane;
                    Box mybox = new Box(unionbbx);
                    mybox.Transform(Transform.PlaneToPlane(Plane.WorldXY, plane));
                    bbx.Add(mybox);
                }
                else { bbx = aa; }
                box = bbx;
                var fintcurve = new List<Curve>();
                var pt = new List<Point3d>();
                for (int i = 0; i < bbx.Count; i++)
                {
                    double vol = bbx[i].Volume;
                    // A solid box gives the joined edges of the requested Brep face, and only the
                    // first joined curve is kept.
                    if (vol != 0)
                    {
                        var j = bbx[i].ToBrep().Faces.ExtractFace(index).Edges;
                        Curve[] curvess = Curve.JoinCurves(j);
                        fintcurve.Add(curvess[0]);
                    }
                    else
                    {
                        // For a box flat along its own Z, corner 4 sits on corner 0, so these five
                        // corners trace a closed rectangle.
                        Point3d[] cc = bbx[i].GetCorners();
                        for (int z = 0; z < 5; z++) { pt.Add(cc[z]); }
                        var ll = new Polyline(pt);
                        fintcurve.Add(ll.ToNurbsCurve());
                        pt = new List<Point3d>();
                    }
                }
                return fintcurve;
            }
            /// <summary>
            /// Each area is computed on its own thread. Every iteration writes only its own slot,
            /// so the array needs no lock.
            /// </summary>
            public static double[] GetAreaParallel(Curve[] curve)
            {
                var areas = new double[curve.Length];
                System.Threading.Tasks.Parallel.For(0, curve.Length, i =>
                {
                    AreaMassProperties massProp2 = AreaMassProperties.Compute(curve[i]);
                    areas[i] = massProp2.Area;
                });
                return areas;
            }

            /// <summary>
            /// The plane is turned about its normal in small steps below a quarter turn, and the
            /// box outlines are built at each angle. The outlines and boxes with the smallest
            /// first-curve area are kept.
            /// </summary>
            public static List<Curve> MinCrv(List<GeometryBase> geometry, Plane plan, bool union, int index, bool min, int step, out List<Box> mbox)
            {
                List<Box> abox;
                var box = new DataTree<Box>();
                var fintcurve = new DataTree<Curve>();
                var area = new DataTree<double>();
                var outbox = new DataTree<Curve>();

                List<Curve> cutter2 = new List<Curve>();
                List<Box> aqwe2 = new List<Box>();
                List<Box> trendBox = new List<Box>();
                mbox = new List<Box>();
                List<double> area2 = new List<double>();
                List<double> sareaO = new List<double>();
                List<Curve> pl2 = new List<Curve>();
                int i = 0;
                // The step is π/(2·step), so step 50 samples angles π/100 apart. A quarter turn is
                // enough because a rectangle repeats every π/2.
                for (double j = 0.0; j < Math.PI / 2; j += (Math.PI / step) / 2)
                {
                    // Plane is a struct, so dup2 is a copy and rotating it leaves plan unchanged
                    // for the next angle.
                    var dup2 = plan; dup2.Rotate(j, plan.Normal);
                    var roted = bx(geometry, dup2, union, index, out abox);
                    var areatest = GetAreaParallel(roted.ToArray());
                    sareaO.Add(areatest[0]);
                    pl2.Add(roted[0]);
                    box.AddRange(abox, new Grasshopper.Kernel.Data.GH_Path(i));
                    fintcurve.AddRange(roted, new Grasshopper.Kernel.Data.GH_Path(i));
                    area.AddRange(areatest.ToList(), new Grasshopper.Kernel.Data.GH_Path(i));
                    i++;
                    // The minimum is taken over every angle sampled so far, and IndexOf picks the
                    // first angle when areas tie. After the loop, cutter2 and aqwe2 hold the
                    // branch with the smallest area.
                    double ss = sareaO.Min();
                    aqwe2 = box.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(sareaO.IndexOf(ss)));
                    cutter2 = fintcurve.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(sareaO.IndexOf(ss)));
                }
                mbox = aqwe2;
                return cutter2;
            }
        }
    }
}
