/*
 * Splits one or more meshes by curves along a single direction, and previews the projected cutter
 * curves in the viewport. The fast input and the mesh count choose one of four SplitMesh methods.
 * Each returns the pieces and hands back the projected curves through an out argument.
 * BeforeSolveInstance clears the preview state once per solution, then each SolveInstance call
 * adds its curves through prvc. DrawViewportWires draws them, and ClippingBox reports their
 * combined bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Flexibility.mesh
{
    public class MeshSplitCrv : GH_Component
    {
        /// <summary>
        /// This is the union of the bounding boxes of all previewed curves. Grasshopper uses it as
        /// the clipping box.
        /// </summary>
        BoundingBox _clip;
        /// <summary>
        /// _curves, _colors and _widths run in parallel: index i in each describes one drawn
        /// segment, so they must always grow together.
        /// </summary>
        readonly List<Curve> _curves = new List<Curve>();
        readonly List<Color> _colors = new List<Color>();
        readonly List<int> _widths = new List<int>();

        public MeshSplitCrv()
          : base("Mesh Splitby Curve", "MeshSplit",
              "Flexibility\n\u000C Mesh Split by Curves",
              "Flexibility", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", "m", "mesh To Split it!", GH_ParamAccess.list);
            pManager.AddCurveParameter("cutter", "c", "cutter must Curves ", GH_ParamAccess.list);
            // The default direction is the world Z axis.
            pManager.AddVectorParameter("dir", "d", "direction", GH_ParamAccess.item, Rhino.Geometry.Vector3d.ZAxis);
            // No default value is set, so GetData returns false when this input is unconnected.
            pManager.AddNumberParameter("tol", "t", "tolerance", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;

            pManager.AddBooleanParameter("fast", "f", "faster", GH_ParamAccess.item, true);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", "m", "List mesh", GH_ParamAccess.list);
            pManager.AddCurveParameter("cut", "c", "cutter project on Mesh ", GH_ParamAccess.list);
        }

        /// <summary>
        /// This runs once before all SolveInstance iterations of a solution, so the preview builds
        /// up across iterations and is not lost between them.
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
            List<Mesh> mesh = new List<Mesh>();
            List<Curve> cutter = new List<Curve>();
            Vector3d dir = new Vector3d { };
            double tol = 0.001;

            //get
            da.GetDataList(0, mesh);
            da.GetDataList(1, cutter);
            da.GetData(2, ref dir);
            // The return value shows whether a tolerance was given. Without one, the document
            // tolerance replaces the 0.001 start value.
            bool tol_bool = da.GetData(3, ref tol);

            bool fast = true;
            da.GetData(4, ref fast);

            if (!tol_bool) tol = DocumentTolerance();

            List<Curve> projcurve = new List<Curve>();
            List<Mesh> result = new List<Mesh>();
            if (fast == false)
            {
                // A single mesh goes to the one-mesh method, while any other count, zero included,
                // goes to the list method.
                if (mesh.Count == 1) result = SplitMesh.splone(mesh[0], cutter, dir, tol, out projcurve);
                else result = SplitMesh.spl(mesh, cutter, dir, tol, out projcurve);
            }
            else
            {

                if (mesh.Count == 1) result = SplitMesh.sploneFast(mesh[0], cutter, dir, tol, out projcurve);
                else result = SplitMesh.splFast(mesh, cutter, dir, tol, out projcurve);

            }

            da.SetDataList(0, result);
            da.SetDataList(1, projcurve);

            // Mode 0 means an empty pattern, so each projected curve is stored whole in gold at
            // width 2.
            foreach (var item in projcurve) prvc(item, 0, Color.Gold, 2);

        }

        /// <summary>
        /// Modes 1, 2 and others pick a dash pattern string of alternating dash and gap lengths.
        /// That string is parsed and applied, and the resulting segments are stored with the given
        /// colour and width.
        /// </summary>
        void prvc(Curve curve, int mode, Color Colour, int Width)
        {

            string patt;
            if (mode == 0)
            { patt = ""; }
            else if (mode == 1)
            { patt = "0.1 1.0"; }
            else
            { if (mode == 2) patt = "1.0"; else { patt = "1.0 1.0 0.1 1.0"; } }

            double[] dashes = ParseDashPattern(patt);

            IEnumerable<Curve> dashedCurves = ApplyDashPattern(curve, dashes);
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));



            foreach (var dash in dashedCurves)
            {
                _curves.Add(dash);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        /// <summary>
        /// A null return means no dashing. Any other result is an array of positive lengths split
        /// on single spaces. An entry that does not parse, or is zero or negative, throws.
        /// </summary>
        double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            string[] parts = pattern.Split(' ');
            if (parts == null || parts.Length == 0)
                return null;

            double[] dashes = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                double number;
                if (!double.TryParse(parts[i], out number))
                    throw new Exception(parts[i] + " is a not a valid number.");
                if (number <= 0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                dashes[i] = number;
            }

            return dashes;
        }

        /// <summary>
        /// The method walks along the curve by arc length, taking a dash, then a gap, and cycles
        /// through the pattern. In a pattern of odd length, each entry alternates between dash and
        /// gap on each cycle. For example, pattern {1.0} on a curve of length 3.5 gives dashes over
        /// [0,1] and [2,3]. The next start would be 4, which is at least 3.5, so the walk stops.
        /// </summary>
        IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new[] { curve };

            double t = curve.GetLength();
            var dashed = new List<Curve>();

            double start = 0;
            for (int i = 0; true; )
            {
                double dash = pattern[i++];
                if (i == pattern.Length)
                    i = 0;

                // Select dash
                double end = start + dash;
                // The last dash is clipped at the curve end so that the length parameter stays in
                // range.
                if (end > t)
                    end = t;

                double tmin, tmax; // curve parameters for dash
                // These calls turn arc lengths into curve parameters for the trim.
                curve.LengthParameter(start, out tmin);
                curve.LengthParameter(end, out tmax);

                Curve s = curve.Trim(tmin, tmax);
                // A trim that returns null is dropped, so there is no gap-filling segment.
                if (s != null)
                    dashed.Add(s);

                double gap = pattern[i++];
                if (i == pattern.Length)
                    i = 0;
                start = end + gap;

                if (start >= t)
                    break;
            }

            return dashed;
        }

        public override BoundingBox ClippingBox
        {
            get { return _clip; }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Each stored segment is drawn with its own colour and width, which relies on the
            // lists staying the same length.
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.meshSplitCrv;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("FCBC403A-3789-483A-94BB-8970EAA72D9A");
    }
}
