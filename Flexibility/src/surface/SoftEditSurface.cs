/*
 * Applies Rhino's soft-edit deformation to the first face of an input Brep once per given UV
 * point, then re-trims the deformed surface with that face's original boundary. The input lists
 * are matched to the UV-point list by index, and a shorter list reuses its last item. A boolean
 * input chooses between a trimmed surface and a copy of the trim curves. BeforeSolveInstance
 * clears the preview state, and SolveInstance sends its wireframe and edge curves through prvc,
 * which splits them into dashes and stores them with a colour and width. DrawViewportWires then
 * draws those curves, and ClippingBox reports their combined bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI.Canvas;
using Grasshopper;
using System.Windows.Forms;
using System.Runtime.CompilerServices;


namespace Flexibility.surface
{
    public class SoftEditSurface : GH_Component
    {
        /// <summary>
        /// Union of the bounding boxes of every preview curve from this solution; it is reset to
        /// empty before each solution.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// Initializes a new instance of the SoftEditSurface class.
        /// </summary>
        public SoftEditSurface() : base("Soft Edit Surface", "SoftEditSrf", "Flexibility\n " + '\u000C' + " SoftEditSurface", "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "surface", GH_ParamAccess.item);
            // SolveInstance reparameterizes the surface to 0..1, so X and Y are read as normalized
            // u and v and Z is ignored.
            pManager.AddPointParameter("UVPoint", "uvpt", "uvPoints", GH_ParamAccess.list, new List<Point3d> { new Point3d(0.5, 0.5, 0), new Point3d(0.25, 0.05, 0) });
            pManager.AddVectorParameter("DeltaVector", "D-Vec", "DeltaVector", GH_ParamAccess.list, Vector3d.ZAxis * 11);
            pManager.AddNumberParameter("ULenght", "uLen", "uLenght", GH_ParamAccess.list, 8.8);
            pManager.AddNumberParameter("VLenght", "vLen", "vLenght", GH_ParamAccess.list, 8.5);
            pManager.AddBooleanParameter("FixEnds", "f-Ends", "fixEnds", GH_ParamAccess.list, false);
            pManager.AddNumberParameter("Tolerance", "tol", "Tolerance", GH_ParamAccess.item, DocumentTolerance());
            // True calls Brep.CreateTrimmedSurface and false calls Brep.CopyTrimCurves.
            pManager.AddBooleanParameter("method", "m?", "if false Copytrim else trimSrf", GH_ParamAccess.item, false);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddGeometryParameter("surface", "Srf", "surface", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Trimsurface", "trimSrf", "Trim surface if Surface is trimed", GH_ParamAccess.item);

        }
        /// <summary>
        /// _curves, _colors and _widths are parallel lists, and DrawViewportWires reads all three
        /// at the same index, so they must always grow together.
        /// </summary>
        readonly List<Curve> _curves = new List<Curve>();
        readonly List<System.Drawing.Color> _colors = new List<System.Drawing.Color>();
        readonly List<int> _widths = new List<int>();

        /// <summary>
        /// Runs once before all SolveInstance iterations, so preview curves from every data branch
        /// build up until the next solution.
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
            #region definition
            Brep Srf = null;
            List<Point3d> uvPoint = new List<Point3d>();
            List<Vector3d> dVec = new List<Vector3d>();
            List<double> uLen = new List<double>();
            List<double> vLen = new List<double>();
            List<bool> fixEnds = new List<bool>();
            double tolerance = 0.001;

            bool meth = true;

            #endregion
            #region Enter data

            da.GetData(0, ref Srf);
            da.GetDataList(1, uvPoint);
            da.GetDataList(2, dVec);
            da.GetDataList(3, uLen);
            da.GetDataList(4, vLen);
            da.GetDataList(5, fixEnds);
            da.GetData(6, ref tolerance);
            da.GetData(7, ref meth);

            #endregion
            #region Add here
            // Shows the trimmed-surface method by default; the else branch below overwrites it for
            // copy-trim.
            Message = '\u000C' + "" + " method=TrimSrf";

            dynamic method = null;
            dynamic trimS = null;
            Srf.Faces.ShrinkFaces(); // for safety
            // Keeps the original trimmed face as its own Brep so its trims can later be
            // transferred onto the deformed surface.
            Brep onSrf = Srf.DuplicateBrep().Faces.ExtractFace(0); // for trimming on Surface
            // Only face 0 is deformed, and its domains are set to 0..1, so a UV point of (0.5,
            // 0.5) is the mid-parameter point.
            NurbsSurface surface = ((Surface)Srf.Faces[0]).ToNurbsSurface();
            surface.SetDomain(0, new Interval(0, 1));
            surface.SetDomain(1, new Interval(0, 1));

            // Each soft edit takes the previous result as its input, so the edits add up in the
            // order of the points.
            for (int i = 0; i < uvPoint.Count; i++)
            {
                // With three points and one vector, i = 2 gives l1 = 0, so the single vector is
                // reused for every point.
                int l1 = i >= dVec.Count ? dVec.Count - 1 : i;
                int l2 = i >= uLen.Count ? uLen.Count - 1 : i;
                int l3 = i >= vLen.Count ? vLen.Count - 1 : i;
                int l4 = i >= fixEnds.Count ? fixEnds.Count - 1 : i;
                // The deformation uses the active document's absolute tolerance, while the
                // tolerance input is used only for trimming.
                method = Surface.CreateSoftEditSurface(surface, new Rhino.Geometry.Point2d(uvPoint[i].X, uvPoint[i].Y), dVec[l1], uLen[l2], vLen[l3], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, fixEnds[l4]);
                surface = method; // here we are sure it's a NURBS 
            }

            // Wraps the final deformed surface as a Brep so that its face can be the target of the
            // trim call.
            Brep methodBrep = Rhino.Geometry.Brep.TryConvertBrep(method); // for trim usage


            if (meth)
            { trimS = Rhino.Geometry.Brep.CreateTrimmedSurface(onSrf.Faces[0], methodBrep.Faces[0], tolerance); } // trim result as surface, not curves
            else
            {
                trimS = Rhino.Geometry.Brep.CopyTrimCurves(onSrf.Faces[0], methodBrep.Faces[0], tolerance);
                Message = '\u000C' + "" + " method=CoTrimSrf";
                                 
            }


            // Converts both results to Breps so the same wireframe and edge calls work on either
            // trim method.
            Brep finalmethod = Rhino.Geometry.Brep.TryConvertBrep(method);
            Brep FtrimS = Rhino.Geometry.Brep.TryConvertBrep(trimS);

            // visual preview:
            Curve[] methodCrv = finalmethod.GetWireframe(1);
            Curve[] trimSCrv = FtrimS.GetWireframe(2);
            // When meth is true only naked edges are copied; otherwise every edge is copied.
            Curve[] SrfCrv = FtrimS.DuplicateEdgeCurves(meth);


            da.SetData(0, method);
            da.SetData(1, trimS);

            // Mode 0 draws solid curves: white for the deformed surface, pink for the trimmed
            // wireframe and gold for the edges.
            foreach (Curve curve in methodCrv) prvc(curve, 0d, Color.White, 2);
            foreach (Curve curve in trimSCrv) prvc(curve, 0d, Color.DeepPink, 1);
            foreach (Curve curve in SrfCrv) prvc(curve, 0d, Color.Gold, 3);

            #endregion
        }
       
        /// <summary>
        /// Mode 0 gives a solid line and modes 1 to 3 give preset patterns; any other value is used
        /// as pattern text, so 0.5 becomes "0.5", a one-entry pattern with dash and gap both 0.5.
        /// </summary>
        private void prvc(Curve curve, double mode, System.Drawing.Color Colour, int Width)
        {
            string dashpattern = "";


            if (mode == 0.0) { dashpattern = ""; }
            else if (mode == 1.0) { dashpattern = "0.1 1.0"; }
            else if (mode == 2.0) { dashpattern = "1.0"; }
            else if (mode == 3.0) { dashpattern = "1.0 1.0 0.1 1.0"; }
            else { dashpattern = mode.ToString(); }

            double[] pattern = ParseDashPattern(dashpattern);
            IEnumerable<Curve> dashedCrvs = ApplyDashPattern(curve, pattern);


            // We update the clipping box manually

            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (Curve crv in dashedCrvs)
            {
                _curves.Add(crv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        /// <summary>
        /// Returns null for blank text and throws on any entry that does not parse or is not
        /// positive; two spaces in a row give an empty entry, which also throws.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern)) return null;

            // Split the string
            string[] values = pattern.Split(' ');

            // If there are no values, exit now
            if (values == null || values.Length == 0) return null;

            // Initialise the double array
            double[] dashes = new double[values.Length];

            // Parse all individual subsegments as doubles
            for (int i = 0; i < values.Length; i++)
            {
                double candidate;
                if (!double.TryParse(values[i], out candidate))
                    throw new Exception(values[i] + " is a not a valid number.");

                // Every dash or gap must have a positive size
                if (candidate <= 0.0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                dashes[i] = candidate;
            }

            // Return the array of doubles
            return dashes;
        }

        /// <summary>
        /// Walks along the curve's arc length, taking pattern entries as dash then gap and wrapping
        /// the index. For example, a curve of length 2.5 with pattern {1.0} gives dashes over 0..1
        /// and 2..2.5; then t0 becomes 3.5 and the loop stops.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            // Special case: null or empty pattern
            if (pattern == null || pattern.Length == 0) return new Curve[] { curve };

            // The dash and gap sizes are measured in this same arc length, so they are in model
            // units rather than screen units.
            var length = curve.GetLength();

            // Initialise a list of segments
            var output = new List<Curve>();

            // Initialise a distance tracker variable and pattern indexer
            double t0 = 0.0;
            int n = 0;

            // Loop through segments to draw one by one
            while (true)
            {
                // Current segment length
                double l = pattern[n++];
                // Wrapping after every read means an odd-length pattern swaps dash and gap roles
                // on each pass.
                if (n >= pattern.Length) n = 0;

                // Next distance tracker
                double t1 = t0 + l;

                // Clamp values
                if (t1 > length) t1 = length;

                // Extract curve
                curve.LengthParameter(t0, out double t0_out);
                // Converts arc-length distances to curve parameters so that Trim cuts at the right
                // lengths.
                curve.LengthParameter(t1, out double t1_out);
                var crv = curve.Trim(t0_out, t1_out);

                // Add to output
                if (crv != null) output.Add(crv);

                // Empty space
                l = pattern[n++];
                if (n >= pattern.Length) n = 0;

                // Next distance tracker
                t0 = t1 + l;

                // Break condition
                if (t0 >= length) break;
            }

            // Return valid segments
            return output;
        }
        /// <summary>
        /// Lets the Grasshopper viewport include the custom preview curves when it computes
        /// clipping planes.
        /// </summary>
        public override BoundingBox ClippingBox => _clip;

        /// <summary>
        /// Draws each stored curve with the colour and width kept at the same index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {

            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.SoftEditSrf;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            // A fixed identifier that lets saved definitions find this component again.
            get { return new Guid("058C7670-D439-45E1-844C-9602C99F40F2"); }
        }
    }
}
