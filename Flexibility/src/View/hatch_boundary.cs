/*
 * Grasshopper component that takes ids of Rhino hatch objects and outputs each hatch's outer and
 * inner boundary curves, one tree branch per hatch. Every boundary curve also goes through prvc,
 * which splits it by a dash pattern and stores the pieces, colours and widths in three parallel
 * lists. DrawViewportWires then draws those pieces inside ClippingBox. BeforeSolveInstance empties
 * the lists and box at the start of each run so previews do not build up.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel.Data;

namespace Flexibility.View
{
    public class hatch_boundary : GH_Component
    {
        public hatch_boundary()
          : base("hatch boundary", "Nickname",
              "Flexibility\n\f Get hatch boundary",
              "Flexibility", "View")
        {
        }

        /// <summary>
        /// _curves, _colors and _widths stay index-aligned: prvc appends to all three together, and
        /// the draw loop reads them by the same index.
        /// </summary>
        readonly List<Curve> _curves = new List<Curve>();
        readonly List<Color> _colors = new List<Color>();
        readonly List<int> _widths = new List<int>();

        /// <summary>
        /// Grows in prvc to enclose every previewed curve, so the viewport does not clip the
        /// preview.
        /// </summary>
        BoundingBox _clip;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            IGH_Param po = new Grasshopper.Kernel.Parameters.Param_Guid();

            pManager.AddParameter(po, "guid", "guid", "guid", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Outer", "Outer", "Outer", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Inner", "Inner", "Inner", GH_ParamAccess.tree);
        }

        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;

            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Guid> hatchId = new List<Guid>();
            DA.GetDataList(0, hatchId);

            foreach (var s in Params.Input[0].Sources)
            {
                // The InstanceGuid of each connected source parameter is added to the id list. Ids
                // from either route are kept only if they resolve to a HatchObject in the active
                // document.
                hatchId.Add(s.InstanceGuid);
            }


            DataTree<Curve> outer = new DataTree<Curve>();
            DataTree<Curve> inner = new DataTree<Curve>();

            int num = 0;

            foreach (var id in hatchId)
            {
                var rhinoObject = RhinoDoc.ActiveDoc.Objects.FindId(id);
                if (rhinoObject is Rhino.DocObjects.HatchObject)
                {
                    var hatch = rhinoObject.Geometry as Hatch;
                    // Get3dCurves(true) returns the outer boundary loops and Get3dCurves(false)
                    // the inner ones.
                    var outerCurves = hatch.Get3dCurves(true);
                    var innerCurves = hatch.Get3dCurves(false);
                    // num counts only hatches that were found, so branches have no gaps. For ids
                    // [hatch, point, hatch], the branches are {0} and {1}.
                    outer.AddRange(outerCurves.ToList(), new GH_Path(num));
                    inner.AddRange(innerCurves.ToList(), new GH_Path(num));
                    num++;
                }
            }


            foreach (var crv in outer.AllData())
            {
                // Mode 0 gives an empty pattern, so each outer curve is previewed whole in green
                // at width 4.
                prvc(crv, 0, Color.Green, 4);

            }

            foreach (var crv in inner.AllData())
            {
                //里面的线增加显示
                prvc(crv, 0, Color.Blue, 2);

            }


            DA.SetDataTree(0, outer);
            DA.SetDataTree(1, inner);
        }

        /// <summary>
        /// mode picks a dash pattern string, with any value above 2 using the last one. The curve's
        /// bounding box is always added to _clip, even when it is split into dashes.
        /// </summary>
        void prvc(Curve curve, int mode, Color Colour, int Width)
        {
            string a = "";
            if (mode == 0)
            {
                a = "";
            }
            else if (mode == 1)
            {
                a = "0.1 1.0";
            }
            else if (mode == 2)
                a = "1.0";
            else
            {
                a = "1.0 1.0 0.1 1.0";
            }

            // A single value such as "1.0" is used as both dash and gap, because the index wraps
            // in ApplyDashPattern.
            double[] dashPattern = ParseDashPattern(a);
            var dashedCurves = ApplyDashPattern(curve, dashPattern);


            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (var crv in dashedCurves)
            {
                _curves.Add(crv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            // Splits on single spaces, so "1.0 1.0 0.1 1.0" becomes [1, 1, 0.1, 1].
            var split = pattern.Split(' ');
            if (split == null || split.Length == 0)
                return null;

            var result = new double[split.Length];
            for (int i = 0; i < split.Length; i++)
            {
                if (!double.TryParse(split[i], out double d))
                    throw new Exception(split[i] + " is a not a valid number.");

                // Strictly positive lengths keep ApplyDashPattern moving forward on every pass,
                // which lets its loop end.
                if (d <= 0.0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                result[i] = d;
            }
            return result;
        }

        IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            // With no pattern, the whole curve is returned as one piece.
            if (pattern == null || pattern.Length == 0)
                return new[] { curve };

            var length = curve.GetLength();

            var result = new List<Curve>();

            double current = 0.0;
            int cnt = 0;

            // Walks along the arc length, taking a dash and then a gap from the pattern and
            // cycling through it. For length 2.5 and pattern [1.0], the dashes are 0–1 and 2–2.5
            // (the second is cut at the end); current then reaches 3.5, and the loop stops.
            while (true)
            {
                var dash = pattern[cnt++];
                if (cnt >= pattern.Length) cnt = 0;

                var next = current + dash;
                if (next > length) next = length;


                // LengthParameter turns the arc-length distances into curve parameters for Trim.
                curve.LengthParameter(current, out double c0);
                curve.LengthParameter(next, out double c1);
                var trim0 = curve.Trim(c0, c1);
                // Pieces for which Trim returns null are skipped.
                if (trim0 != null)
                    result.Add(trim0);

                var gap = pattern[cnt++];
                if (cnt >= pattern.Length) cnt = 0;

                current = next + gap;
                if (current >= length)
                    break;
            }

            return result;
        }

        public override BoundingBox ClippingBox => _clip;

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.hach_boundry;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid
        {
            get { return new Guid("18D00459-BFBC-476D-9DD0-4428CD514A8C"); }
        }
    }
}
