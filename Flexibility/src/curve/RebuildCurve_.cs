/*
 * Rebuilds a curve for a Grasshopper component, either segment by segment or by interpolating a
 * new curve through division points. SolveInstance reads the six inputs and passes them to Elmo2.
 * Elmo2 returns the new curve and, outside kink-split mode, the points it passed through. The
 * result may then be turned into a SubD-friendly NURBS curve. In both modes the degree depends on
 * ComponentCheck, which scans every instance of this component on the active canvas, so an empty
 * Degree input on one instance changes the degree used by all of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.curve
{
    public class RebuildCurve_ : GH_Component
    {
        public RebuildCurve_()
            : base("RebuildCurve+", "RebuildCurve", "Flexibility\n\\fRebuild Curve +", "Flexibility", "Curve")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Base curve to rebuild", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "N", "Rebuild points count", GH_ParamAccess.item, 10);
            pManager.AddBooleanParameter("KinkSplit", "Spl", "Split at kinks", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Tangents", "Tan", "Preserve tangents", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "Deg", "Rebuild curve degree", GH_ParamAccess.item, 3);
            pManager.AddBooleanParameter("ToSubDFriendly", "Sub", "Convert to SubD Friendly Nurbs", GH_ParamAccess.item,
                false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Rebuilt curve", GH_ParamAccess.item);
            pManager.AddPointParameter("Pts", "Pt", "Division points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            var pCount = 0;
            var split = false;
            var tan = false;
            var deg = 3;
            var toS = false;

            // Without a curve the solve stops before any output is set.
            if (!DA.GetData(0, ref crv)) return;

            DA.GetData(1, ref pCount);
            DA.GetData(2, ref split);
            DA.GetData(3, ref tan);
            DA.GetData(4, ref deg);
            DA.GetData(5, ref toS);

            Curve _crv = null;
            object _g = null;

            if (crv != null)
            {
                Elmo2(crv, pCount, split, tan, deg, out var crv2, out var pts);
                _crv = crv2;
                _g = pts;

                if (toS && crv2 != null)
                {
                    var nurbsCurve = crv2.ToNurbsCurve();

                    // Uses the rebuild count as the point count for the smooth-friendly form, and
                    // takes the closed flag from the input curve.
                    _crv = NurbsCurve.CreateSubDFriendly(nurbsCurve, pCount, crv.IsClosed);
                }
            }

            DA.SetData(0, _crv);
            // In kink-split mode Elmo2 leaves the points null.
            DA.SetDataList(1, (IEnumerable<Point3d>)_g);
        }

        public static void Elmo1(Curve curve, int count, bool kinkSplit, bool tangents, int degree, out Curve a,
            out object b)
        {
            a = null;
            b = null;

            // The interpolation in the else branch uses this degree of the input curve, not the
            // degree argument.
            var deg = curve.Degree;

            if (kinkSplit)
            {
                var segs = curve.GetSubCurves();
                var list = new List<Curve>(segs.Length);

                // ComponentCheck runs once here, so every segment follows the same degree rule.
                var _contextCompo = ComponentCheck();
                foreach (var seg in segs)
                {
                    // The segment's own degree is used when a Rebuild Curve component on the canvas
                    // has no Degree data.
                    var byDeg = _contextCompo ? seg.Degree : degree;
                    list.Add(seg.Rebuild(count, byDeg, tangents));
                }

                // JoinCurves can return several curves if the rebuilt segments do not meet end to
                // end; only the first is kept.
                a = Curve.JoinCurves(list)[0];
            }
            else
            {
                var segs = curve.GetSubCurves();
                var divisionPoints = new List<Point3d>();
                foreach (var seg in segs)
                {
                    // tangents is passed as DivideByCount's includeEnds argument, so with false
                    // the segment end points are left out of the list.
                    seg.DivideByCount(count, tangents, out var pts);
                    divisionPoints.AddRange(pts);
                }

                // Distinct removes the shared end points that neighbouring segments both return.
                var pDis = divisionPoints.Distinct().ToList();
                a = Curve.CreateInterpolatedCurve(pDis, deg);

                b = pDis;
            }
        }

        public static void Elmo2(Curve curve, int count, bool kinkSplit, bool tangents, int degree, out Curve a,
            out object b)
        {
            a = null;
            b = null;
            var degCheck = curve.Degree;

            if (kinkSplit)
            {
                var segs = curve.GetSubCurves();
                // Select is lazy, so this lambda and its canvas scan run once per segment, only
                // when JoinCurves enumerates the sequence.
                var list = segs.ToList().Select(i =>
                {
                    var c = degree;
                    if (ComponentCheck())
                        c = i.Degree;
                    return i.Rebuild(count, c, tangents);
                });
                var _jLine = Curve.JoinCurves(list)[0];
                a = _jLine;
            }
            else
            {
                // The given degree is used unless ComponentCheck finds an empty Degree input, in
                // which case the input curve's own degree replaces it.
                var cDeg = degree;
                if (ComponentCheck())
                    cDeg = curve.Degree;

                var segs1 = curve.GetSubCurves();
                var _pts = segs1.ToList().SelectMany(i =>
                {
                    // With the ends included, each open segment gives count + 1 points. For
                    // example, two segments at count 10 give 22 points, and Distinct below leaves
                    // 21 once the shared joint is merged.
                    i.DivideByCount(count, true, out var pts);
                    return pts.ToList();
                }).ToList();

                // Points are deduplicated by position, removing the shared end points that
                // neighbouring segments both return; the first one seen is kept.
                var list2 = _pts.Distinct().ToList();

                // Repeating the first point makes the interpolated curve close.
                if (curve.IsClosed)
                    list2.Add(list2[0]);

                a = Curve.CreateInterpolatedCurve(list2, cDeg);

                b = list2;
            }
        }

        /// <summary>
        /// Returns true if a Rebuild Curve component on the active canvas has no data in its fifth
        /// input, the Degree. Any failure, such as having no canvas, yields false.
        /// </summary>
        private static bool ComponentCheck()
        {
            try
            {
                var _canvas = Instances.ActiveCanvas;

                // Only instances of this component type are checked, and the one now solving is
                // among them.
                var components = _canvas.Document.Objects.OfType<RebuildCurve_>();

                foreach (var compo in components)
                {
                    // The count test keeps index 4 in range before its data is read.
                    if (compo.Params.Input.Count > 4
                        && compo.Params.Input[4].VolatileDataCount == 0) return true;
                }
            }
            catch { }

            return false;
        }

        protected override Bitmap Icon => Properties.Resources.Elmo;

        public override Guid ComponentGuid => new Guid("6E0AE5DC-7CAC-4F2A-9D64-746E9E448868");
    }
}
