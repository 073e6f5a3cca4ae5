/*
 * Builds a closed outline from a list of edge lengths and previews it in the Rhino viewport.
 * SolveInstance lays the edges end to end, switching between the X and Y directions and turning
 * selected edges by angles from a list. It then drops the first and last edges and closes the
 * shape where two circles meet: one centred on the chain's start, with the first length as radius,
 * and one centred on its end, with the last length as radius. The joined curve and both circles
 * are output. Each is also passed to prvc, which stores the curve, colour and width in three
 * parallel lists that DrawViewportWires reads. BeforeSolveInstance empties those lists and the
 * clip box before each solution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino;

namespace Flexibility.curve
{
    public class PolyineEdge : GH_Component
    {
        /// <summary>
        /// _curves, _colors and _widths are parallel lists: entry n of each describes one preview
        /// curve, so they must be appended together, as prvc does.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();

        private readonly List<Color> _colors = new List<Color>();

        private readonly List<int> _widths = new List<int>();

        /// <summary>
        /// Union of the bounding boxes of every curve given to prvc. ClippingBox reports it so the
        /// viewport keeps the preview in view.
        /// </summary>
        private BoundingBox _clip;

        public PolyineEdge()
            : base("Polyine Edge", "PolyineEdge", "Flexibility\n\f Draw polyline by target Area", "Flexibility", "Curve") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("EdgeList", "Edge?", "List of double of polyline", GH_ParamAccess.list,
                new List<double> { 19.6, 8.8, 9, 2.7, 8.8 });
            // Entries are edge positions in EdgeList, and only matching edges get an angle. Index
            // 7 lies beyond the five default lengths, so it has no effect with the defaults.
            pManager.AddIntegerParameter(" Indices", "indx", "ist of index to change for target",
                GH_ParamAccess.list,
                new List<int> { 1, 2, 7 });
            pManager.AddNumberParameter("AngleList", "Angle?", "List of Angle of polyline", GH_ParamAccess.list,
                new List<double> { -70.54, -100.48, -120.42 });
            // Picks which of the two circle intersection points becomes the closing corner.
            pManager.AddBooleanParameter("side", "s", "sideAngle", GH_ParamAccess.item, false);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.list);
            pManager.AddCircleParameter("Circle", "Cir", "Circle", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            this._clip = BoundingBox.Empty;
            this._curves.Clear();
            this._colors.Clear();
            this._widths.Clear();
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            var lenlist = new List<double>();
            var indx = new List<int>();

            var anglelist = new List<double>();
            var boo = true;

            da.GetDataList(0, lenlist);
            da.GetDataList(1, indx);
            da.GetDataList(2, anglelist);
            da.GetData(3, ref boo);

            // The union of the list with itself removes duplicate indices.
            indx = indx.Union(indx).ToList();


            var linelist = new List<Line>();
            // sw flips before each edge, so it is -1 at edge 0, +1 at edge 1, -1 at edge 2 and so
            // on. Before any rotation, odd edges point along +Y and even edges after the first
            // point along -X.
            var sw = 1;
            var k = new Point3d();
            // p indexes anglelist and advances only when an indexed edge is built. Angles are
            // therefore used in the order the indexed edges occur, not by the value of the index.
            var p = 0;
            for (int i = 0; i < lenlist.Count; i++)
            {
                sw *= -1;
                // The first edge starts at the origin along +X and is never rotated.
                if (i == 0)
                    linelist.Add(new Line(Point3d.Origin, Vector3d.XAxis, lenlist[i]));
                else if (i % 2 != 0 && i > 0 && indx.Contains(i))
                {
                    var s = Vector3d.YAxis;

                    // Rotation about the Z axis by the angle converted from degrees. The centre
                    // point does not affect a vector, so only the direction turns. The new edge
                    // starts at the end of edge i-1.
                    s.Transform(Transform.Rotation(RhinoMath.ToRadians(anglelist[p]), linelist[i - 1].PointAt(1)));
                    linelist.Add(new Line(linelist[i - 1].PointAt(1), s * sw, lenlist[i]));

                    // p moves to the next angle and stays on the last angle once the list runs out.
                    p = p < anglelist.Count - 1 ? p + 1 : anglelist.Count - 1;
                }
                else if (i % 2 == 0 && i > 0 && indx.Contains(i))
                {
                    // Same as the odd case, but the direction that gets turned is X.
                    var s = Vector3d.XAxis;

                    s.Transform(Transform.Rotation(RhinoMath.ToRadians(anglelist[p]), linelist[i - 1].PointAt(1)));
                    linelist.Add(new Line(linelist[i - 1].PointAt(1), s * sw, lenlist[i]));

                    p = p < anglelist.Count - 1 ? p + 1 : anglelist.Count - 1;
                }
                else if (i % 2 != 0 && i > 0)
                    linelist.Add(new Line(linelist[i - 1].PointAt(1), Vector3d.YAxis * sw, lenlist[i]));
                else
                    linelist.Add(new Line(linelist[i - 1].PointAt(1), Vector3d.XAxis * sw, lenlist[i]));

            }

            // Removing index 0, then index Count-2 of the shortened list, drops the first and the
            // last edge and keeps the n-2 middle edges. Five lengths leave edges 1 to 3. The
            // indexing needs at least three lengths.
            linelist.RemoveAt(0);
            linelist.RemoveAt(lenlist.Count - 2);

            // The first and last lengths become radii. The new corner lies lenlist[0] from the
            // chain start, which is (19.6,0,0) with the defaults, and lenlist[n-1] from the chain
            // end. The two removed edges are thus rebuilt with their own lengths but new
            // directions.
            var circleFrom = new Circle(linelist[0].PointAt(0), lenlist[0]);
            var circleTo = new Circle(linelist[lenlist.Count - 3].PointAt(1), lenlist[lenlist.Count - 1]);

            Intersection.CircleCircle(circleFrom, circleTo, out Point3d c11, out Point3d c12);

            k = boo ? c11 : c12;

            // The two closing edges both start at the chosen corner k.
            linelist.Add(new Line(k, linelist[0].PointAt(0)));

            linelist.Add(new Line(k, linelist[lenlist.Count - 3].PointAt(1)));

            var orderedlist = linelist.ConvertAll(w => w.ToNurbsCurve());

            // JoinCurves merges the lines into one curve where their ends meet.
            var jlist = Curve.JoinCurves(orderedlist);

            var cirs = new List<Circle> { circleFrom, circleTo };
            var res = jlist;
            da.SetDataList(0, res.ToList());
            da.SetDataList(1, cirs);


            // Mode 0 previews each curve whole, with no dashes.
            foreach (var t in res)
                prvc(t, 0, Color.MediumVioletRed, 3);
            prvc(circleFrom.ToNurbsCurve(), 0, Color.Gold, 1);
            prvc(circleTo.ToNurbsCurve(), 0, Color.Chocolate, 1);

        }


        /// <summary>
        /// mode picks a dash pattern. Mode 0 gives an empty pattern, which ParseDashPattern turns
        /// into null, so the curve is stored undivided. Every piece gets the same colour and width,
        /// and the clip box grows by the whole curve's box.
        /// </summary>
        private void prvc(Curve curve, int mode, Color Colour, int Width)
        {

            string pattern;
            switch (mode)
            {
                case 0:
                    pattern = "";
                    break;
                case 1:
                    pattern = "0.1 1.0";
                    break;
                case 2:
                    pattern = "1.0";
                    break;
                default:
                    pattern = "1.0 1.0 0.1 1.0";
                    break;
            }

            var dashes = ParseDashPattern(pattern);
            var output = ApplyDashPattern(curve, dashes);


            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (var o in output)
            {
                _curves.Add(o);
                _colors.Add(Colour);
                _widths.Add(Width);
            }

        }



        /// <summary>
        /// Splits the text on single spaces into positive lengths, and returns null for a blank
        /// pattern. A token that is not a number throws, including the empty token two spaces in a
        /// row leave, as does a value of zero or less.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            var tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0) return null;

            var rc = new double[tokens.Length];
            for (var i = 0; i < tokens.Length; i++)
            {
                if (!double.TryParse(tokens[i], out var num))
                    throw new Exception(tokens[i] + " is a not a valid number.");
                if (num <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                rc[i] = num;
            }

            return rc;
        }

        /// <summary>
        /// Walks the curve by arc length, cutting a dash and then skipping a gap, with idx cycling
        /// through the pattern. For "0.1 1.0" on a curve of length 2.5, the dashes are 0–0.1,
        /// 1.1–1.2 and 2.2–2.3. The next start, 3.3, is past the end, so the loop stops. With an
        /// odd-length pattern, dash and gap values swap roles on each pass.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new[] { curve };

            var length = curve.GetLength();

            var curves = new List<Curve>();
            var distance = 0.0;
            var idx = 0;
            for (; ; )
            {
                var segmentLength = pattern[idx++];
                if (idx >= pattern.Length) idx = 0;

                var to = distance + segmentLength;
                // The last dash is cut off at the curve's end.
                if (to > length)
                    to = length;
                curve.LengthParameter(distance, out var u0);
                curve.LengthParameter(to, out var u1);
                // Any segment for which Trim returns null is left out.
                var segment = curve.Trim(u0, u1);
                if (segment != null)
                    curves.Add(segment);

                var skipLength = pattern[idx++];
                if (idx >= pattern.Length) idx = 0;

                distance = to + skipLength;
                if (distance >= length)
                    break;
            }

            return curves;

        }

        public override BoundingBox ClippingBox
        {
            get
            {
                return this._clip;
            }
        }

        /// <summary>
        /// Draws each stored curve with the colour and width at the same index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (var index = 0; index < this._curves.Count; ++index)
                args.Display.DrawCurve(this._curves[index], this._colors[index], this._widths[index]);
        }

        protected override Bitmap Icon => Properties.Resources.plyline_edge;

        /// <summary>
        /// Fixed identity for the component; it must not change between builds.
        /// </summary>
        public override Guid ComponentGuid => new Guid("CD513D6F-8A94-4239-B8A2-02316A35C456");
    }
}
