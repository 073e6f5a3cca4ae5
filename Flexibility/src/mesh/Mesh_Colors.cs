/*
 * Blends a list of colours over numbers in 0..1 by linear RGB interpolation. When a mesh is given,
 * it also colours the mesh's vertices by their distance to an attractor point on a sphere that
 * encloses the mesh. The longitude and latitude fractions place that point on the sphere. A
 * pole-to-pole arc and a latitude circle through the point are output and drawn as preview wires.
 * SolveInstance first calls GetAttractorAndTravelPaths, which fills attr, LongArc and LatCircle,
 * and then reads those fields. For preview, BeforeSolveInstance empties three parallel lists and
 * the clip box, prvc appends to them, and DrawViewportWires and ClippingBox read them.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using PolylineCurve = Rhino.Geometry.PolylineCurve;
using Flexibility.Properties;
#endregion

namespace Flexibility.mesh
{
    public class Mesh_Colors : GH_Component
    {
        /// <summary>
        /// Attractor point set by GetAttractorAndTravelPaths and read straight after in
        /// SolveInstance; every vertex distance is measured from it.
        /// </summary>
        public Point3d attr;
        /// <summary>
        /// Half meridian from the sphere's south pole through attr to its north pole, rebuilt on
        /// each call of GetAttractorAndTravelPaths.
        /// </summary>
        public Arc LongArc;
        /// <summary>
        /// Circle of latitude through attr, centred on the pole-to-pole axis; it is Circle.Unset
        /// when attr lies within tol of that axis.
        /// </summary>
        public Circle LatCircle;

        /// <summary>
        /// Static initializer, so the active document's absolute tolerance is read once, when the
        /// class is first used, and not on each solution.
        /// </summary>
        private static double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        private BoundingBox _clip; //Clip Box:: Bounding box of the previewed curves
        /// <summary>
        /// _curves, _colors and _widths are parallel lists: entry i of each describes one preview
        /// wire, so prvc adds to all three together.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();
        /// <summary>
        /// Initializes a new instance of the Mesh_Colors class.
        /// </summary>
        public Mesh_Colors() : base(
            "Mesh Colors", 
            "Mesh Colors",
            "Flexibility\n\fMesh Colors Vertices by interpolate Colors",
            "Flexibility", 
            "Mesh"
        ){  }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The three default colours give breakpoints 0, 0.5 and 1 in interpolate.
            pManager.AddColourParameter("Colors", "Colors", "Colors", GH_ParamAccess.list, new List<Color> { Color.Aqua, Color.DarkCyan, Color.Brown });
            pManager.AddNumberParameter("Range", "Range", ",Range\n\f; 0<=list double <=1; \n as Vertex.Count of Mesh", GH_ParamAccess.list);
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("longitude", "longitude", ",0<longitude<1", GH_ParamAccess.item, 0.85082);
            pManager.AddNumberParameter("latitude", "latitude", ",0<latitude<1", GH_ParamAccess.item, 0.55082);
            pManager.AddBooleanParameter("mode", "m", ",mode", GH_ParamAccess.item, false);

            // Inputs 1 to 4 may be left empty; the mesh branch of SolveInstance runs only when a
            // mesh arrives.
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[2].Optional = true;
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Colors", "Colors", GH_ParamAccess.list);
            pManager.AddPointParameter("attrPoint", "attr", "Attractor Point", GH_ParamAccess.item);
            pManager.AddCurveParameter("Ring", "Ring", "longitude Arc and latitude Circle  ", GH_ParamAccess.list);
            pManager.AddColourParameter("ColorsM", "ColorsM", "ColorsMesh", GH_ParamAccess.list);
            pManager.AddNumberParameter("Range M", "RangeM ", ",Range Mesh", GH_ParamAccess.list);
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh Color Vertex", GH_ParamAccess.item);

        }


        protected override void BeforeSolveInstance()
        {
            // Runs before the solutions of a pass, so the preview holds only the wires added by
            // prvc in this pass; without it, wires would pile up across recomputes.
            _clip = BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Color> Colors = new List<Color>();
            List<double> Range = new List<double>();
            Mesh M = null;
            double longitude = 0.85;
            double latitude = 0.65;
            bool mode = true;
            da.GetDataList(0, Colors);
            da.GetDataList(1, Range);
            // M0 is false when no mesh arrives; outputs 1 to 5 then stay unset, and only the
            // colours for Range go out.
            bool M0 = da.GetData(2, ref M);
            da.GetData(3, ref longitude);
            da.GetData(4, ref latitude);
            da.GetData(5, ref mode);
            // Colours for the explicit Range values; output 0 does not depend on the mesh.
            var Colorset = interpolate(Colors, Range);

            da.SetDataList(0, Colorset);


            if (M0)
            {
                // Fills attr, LongArc and LatCircle, which the following lines read, so this call
                // must come first.
                GetAttractorAndTravelPaths(longitude, latitude, M);

                Point3d attra = attr;
                Arc longa = LongArc;
                Circle lata = LatCircle;
                List<Curve> crv = new List<Curve> { longa.ToNurbsCurve() ,lata.ToNurbsCurve() };
                da.SetData(1, attra);
                da.SetDataList(2,crv);

                // Mode 0 gives an empty dash pattern, so each curve is stored whole for the
                // viewport preview.
                prvc(longa.ToNurbsCurve(), 0, Color.GreenYellow, 5);
                prvc(lata.ToNurbsCurve(), 0, Color.DarkRed, 5);

                Point3d[] V = M.Vertices.ToPoint3dArray();
                List<double> normalface = new List<double>();
                // One value per mesh vertex, in vertex order, so the colour list later lines up
                // with the vertices of MC.
                for (int i = 0; i < V.Length; i++)
                {
                    double distance =V[i].DistanceTo(attr);
                    // With mode on, nearness counts instead of distance: the value becomes 1/d. d
                    // is first raised to tol, so a vertex on the attractor gives a finite 1/tol
                    // instead of a division by zero. Example: d = 4 gives 0.25 and d = 0.5 gives
                    // 2.
                    if (mode)
                    {
                        if (distance < tol)
                        {
                            distance = tol;
                        }
                        distance = 1/distance;
                    }
                    normalface.Add(distance);
                }

                // Given the interval 0..1, because interpolate only yields a colour for values
                // inside 0..1.
                normalface = Remap.RemapFast(normalface, new Interval(0.0, 1.0));

                // Replaces the Range-based colours, so output 3 carries the distance-based colours
                // while output 0 keeps the Range result.
                var coloset = interpolate(Colors, normalface);
                Colorset = coloset;


                var Crangeset = normalface;

                // Sets the vertex colours on a copy of the mesh taken from the input; the copy
                // goes out on output 5.
                var MC = M.DuplicateMesh();
                // Clearing first drops any colours the input mesh carried, so the appended list
                // maps onto vertex 0 onward.
                MC.VertexColors.Clear();
                MC.VertexColors.AppendColors(coloset.ToArray());


                 da.SetDataList(3, Colorset);
                 da.SetDataList(4, Crangeset);
                 da.SetData(5, MC);
            }


        }

        /// <summary>
        /// Turns the two fractions into sphere angles: longitude 0..1 spans 0 to 2π and latitude
        /// 0..1 spans -π/2 to π/2. Example: longitude 0.5 and latitude 0.5 give u = π and v = 0, a
        /// point on the equator.
        /// </summary>
        public void  GetAttractorAndTravelPaths(double longitude, double latitude, Mesh M)
        {
           
            Interval Iu = new Interval(0.0, 2.0 * Math.PI);
            double u = Iu.ParameterAt(longitude);
            Interval Iv = new Interval(-Math.PI * 0.5, Math.PI * 0.5);
            double v = Iv.ParameterAt(latitude);

            // World-aligned box around the mesh. The radius from its centre to a corner is half
            // the box diagonal, so the sphere encloses the whole box.
            Box box = new Box(Plane.WorldXY, M);
            Point3d[] points = box.GetCorners();
            double d = box.Center.DistanceTo(points[0]);
            Sphere sphere = new Sphere(box.Center,d);
            attr = sphere.PointAt(u, v);


            #region Paths
            // Parameter 0 of both intervals gives u = 0, v = -π/2, and parameter 1 gives u = 2π, v
            // = π/2. These are the south and north poles, so the arc runs pole to pole through
            // attr.
            Point3d lo1 = sphere.PointAt(Iu.ParameterAt(0), Iv.ParameterAt(0));
            Point3d lo2 = sphere.PointAt(Iu.ParameterAt(1), Iv.ParameterAt(1));
            LongArc = new Arc(lo1, attr, lo2);
            Line line = new Line(lo1, lo2);
            // Foot of attr on the pole axis; its distance to attr is the radius of the latitude
            // circle, and the axis direction becomes the circle plane's normal.
            Point3d line_cp = line.ClosestPoint(attr, true);
            double dis = line_cp.DistanceTo(attr);
            // An attr at or near a pole leaves no usable radius, so the circle is left unset.
            if (dis < tol)
            {
               LatCircle = Circle.Unset;
            }
            else
            {
                LatCircle = new Circle(new Plane(line_cp, line.Direction), dis);
            }
            #endregion
        }

        /// <summary>
        /// Colours sit at evenly spaced breakpoints Dom[i] = i/(n-1). Each value x is matched to
        /// the first segment [Dom[k], Dom[k+1]] that holds it, and each RGB channel is blended
        /// linearly across that segment. Alpha is not carried, so results are opaque.
        /// </summary>
        public static List<Color> interpolate(List<Color> colors, List<double> range)
        {
            List<double> R = new List<double>();
            List<double> G = new List<double>();
            List<double> B = new List<double>();
            List<double> Dom = new List<double>();

            List<Color> CrC = new List<Color>();
        

            for (int i = 0; i < colors.Count; i++)
            {
                // With one colour this is 1/0 times 0, and the segment loop below never runs, so
                // no colours come back; with no colours the list stays empty as well.
                Dom.Add(1.0 / (colors.Count()- 1) * i);
            }

            foreach (Color c in colors)
            {

                R.Add(c.R);
                G.Add(c.G);
                B.Add(c.B);

            }

            for (int i = 0; i < range.Count();i++)
            {
                double x = range[i];
                for (int k = 0; k <  colors.Count() - 1; k++)
                {
                    // A value equal to a shared breakpoint lands in the lower segment, because the
                    // break stops at the first match. A value below 0 or above 1 matches no
                    // segment and adds nothing, so the result can be shorter than range.
                    if(x < Dom[k] || x>Dom[k+1])
                    {
                        continue;
                    }
                    else
                    {
                        // Example with Aqua (0,255,255) and DarkCyan (0,139,139) at breakpoints 0
                        // and 0.5: x = 0.25 sits halfway, so g = (139-255)*0.25/0.5+255 = 197, and
                        // b likewise.
                        double r = ((R[k + 1] - R[k]) * (x - Dom[k]) / (Dom[k + 1] - Dom[k])) + R[k];
                        double g = ((G[k + 1] - G[k]) * (x - Dom[k]) / (Dom[k + 1] - Dom[k])) + G[k];
                        double b = ((B[k + 1] - B[k]) * (x - Dom[k]) / (Dom[k + 1] - Dom[k])) + B[k];
                        // Convert.ToInt32 rounds to the nearest integer, with halves going to the
                        // even neighbour.
                        CrC.Add(Color.FromArgb(Convert.ToInt32(r), Convert.ToInt32(g), Convert.ToInt32(b)));
                        break;
                    }

                }
            }
            return CrC;
        }
        #region drawDottedLine
        //.................................
        private void prvc(Curve curve, int mode, Color Colour, int Width)
        {
            if (curve == null)
                return;
            string pat = "";

            if (mode == 0)
            {
                pat = "";
            }
            else if (mode == 1)
            {
                pat = "0.1 1.0";
            }
            else if (mode == 2)
                pat = "1.0";
            else
            {
                pat = "1.0 1.0 0.1 1.0";
            }
            double[] pattern = ParseDashPattern(pat);
            IEnumerable<Curve> dashes = ApplyDashPattern(curve, pattern);

            // Growing the clip box by the whole curve's box keeps the viewport from culling these
            // wires.
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (Curve dash in dashes)
            {
                _curves.Add(dash);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        private double[] ParseDashPattern(string pattern)
        {
            // An empty pattern returns null, which ApplyDashPattern treats as a solid curve.
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            // Splits on single spaces; a double space yields an empty token, which fails to parse
            // and throws.
            string[] tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0)
                return null;

            double[] numbers = new double[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                double n;
                if (!double.TryParse(tokens[i], out n))
                    throw new Exception(tokens[i] + " is a not a valid number.");
                // Zero or negative lengths are refused, because ApplyDashPattern advances by each
                // entry and an all-zero pattern would never move along the curve.
                if (n <= 0.0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                numbers[i] = n;
            }
            return numbers;
        }

        /// <summary>
        /// Walks the curve by arc length, taking pattern entries alternately as dash and gap and
        /// wrapping to the start of the pattern; each dash is trimmed between the length parameters
        /// of its ends. Example: pattern 0.1 1.0 on a curve of length 2.5 gives dashes 0–0.1,
        /// 1.1–1.2 and 2.2–2.3, and then from = 3.3 ends the loop.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new Curve[] { curve };

            double curve_length = curve.GetLength();

            List<Curve> dashes = new List<Curve>();
            double from = 0.0;
            int i = 0;
            do
            {
                double delta = pattern[i++];
                // Wrapping here lets a single-entry pattern serve as both dash and gap, so 1.0
                // gives dashes of length 1 with gaps of length 1.
                if (i >= pattern.Length)
                    i = 0;

                double to = from + delta;
                // The last dash is cut at the end of the curve.
                if (to > curve_length)
                    to = curve_length;

                double t1;
                curve.LengthParameter(from, out t1);
                double t2;
                curve.LengthParameter(to, out t2);
                Curve dash = curve.Trim(t1, t2);
                // A trim that returns null adds no dash.
                if (dash != null)
                    dashes.Add(dash);

                delta = pattern[i++];
                if (i >= pattern.Length)
                    i = 0;

                from = to + delta;
            }
            while (from < curve_length);

            return dashes;
        }
        #endregion

        /// <summary>
        /// Gets the clipping box to be used for previews.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            // Union of the boxes of every curve previewed in this pass; it stays empty when no
            // mesh reached prvc.
            get { return _clip; }
        }

        /// <summary>
        /// Draws all the information we have stored in the _curves collection.
        /// </summary>
        /// <param name="args">Preview display arguments.</param>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Relies on the three lists having equal length, which prvc maintains.
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }

        /// <summary>
        /// Exposure override for this component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Gets the icon for this component.
        /// </summary>
        protected override Bitmap Icon => Resources.interpolate_color_mesh;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("ABAA5AAA-3BA7-4173-B3FE-B4540CFE93FA");
    }
}
