/*
 * Offsets one curve with RhinoCommon's Curve.Offset, either once or to both sides. SolveInstance
 * picks one of three branches from the two-side flag, whether the curve is closed and the end
 * style. Both two-side branches first offset by minus the distance with no end style, then offset
 * that curve by twice the distance. For a distance of 2.05 this gives passes at −2.05 and then
 * +4.10 from there, which lands near +2.05 from the input. The component message shows the chosen
 * end style.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.curve { public class offsetCruve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveOffset class.
        /// </summary>
        public offsetCruve()
          : base("OffsetCurve", "Offset",
              "Flexibility\n\f offset Cruve",
              "Flexibility", "Curve")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Pt", "directionPoint", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("Norm", "Vec", "normal", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddCurveParameter("Crv", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Dist", "Dist", "Distance?", GH_ParamAccess.item, 2.05);
            pManager.AddBooleanParameter("loose", "lose", "loose?", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Corner.St", "Corn", "cornerStyle?", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("End.St", "End", "endStyle?", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("2side", "2Sid", "Bothside?", GH_ParamAccess.item, false);

            // Index 5 is the corner-style integer registered above. SolveInstance casts the chosen
            // number straight to CurveOffsetCornerStyle, so these values must match that enum's
            // numbers.
            var z = (Param_Integer)pManager[5];
            z.AddNamedValue("None", 0);
            z.AddNamedValue("Sharp", 1);
            z.AddNamedValue("Round", 2);
            z.AddNamedValue("Smooth", 3);
            z.AddNamedValue("Chamfer", 4);

            // End style offers only 0 to 2. The value is cast to CurveOffsetEndStyle, and it also
            // sets the message and picks the branch, where 0 means no end style.
            var y = (Param_Integer)pManager[6];
            y.AddNamedValue("None", 0);
            y.AddNamedValue("Sharp", 1);
            y.AddNamedValue("Round", 2);

            // Added after the named values so that it takes index 8, the index read as the
            // tolerance in SolveInstance. It defaults to the document tolerance at the time of
            // registration.
            pManager.AddNumberParameter("Tolerance", "Tol", "Distance Tolerance", GH_ParamAccess.item, DocumentTolerance());

            // Every input except the curve at index 2 is optional. Unconnected inputs fall back to
            // the defaults registered above.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            var Point = Point3d.Unset;
            var normal = Vector3d.Unset;
            Curve crv = null;

            double distance = 0.0;
            bool loose = false;
            int cornerStyle = 0;
            int endStyle = 0;
            bool twoside = false;
            double tol = DocumentTolerance();
            // The angle tolerance has no input, so it is always the document's.
            double tol2 = DocumentAngleTolerance();



            da.GetData(0, ref Point);
            da.GetData(1, ref normal);
            da.GetData(2, ref crv);
            da.GetData(3, ref distance);
            da.GetData(4, ref loose);
            da.GetData(5, ref cornerStyle);
            da.GetData(6, ref endStyle);
            da.GetData(7, ref twoside);
            da.GetData(8, ref tol);

            // Any end style other than 0 or 2 is labelled Sharp.
            Message = "Sharp";

            if (endStyle == 0)
                Message = "None";

            if (endStyle == 2)
                Message = "Round";




            // An open curve, both sides, with an end style. The first pass at −distance has no
            // ends, and the second pass at +2·distance applies the requested end style. Only the
            // curves from that second pass are output.
            if (twoside == true && !crv.IsClosed && endStyle != 0)
            {
                var cc2 = crv.Offset(Point, normal, distance * -1.0, tol, tol2, loose, (CurveOffsetCornerStyle)cornerStyle, CurveOffsetEndStyle.None);
                // If the first pass yields null or no curves, a warning is raised and the method
                // returns without setting any output.
                if (cc2 == null || cc2.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed.");
                    return;
                }
                var Ccrvve = cc2[0].Offset(Point, normal, distance * 2, tol, tol2, loose, (CurveOffsetCornerStyle)cornerStyle, (CurveOffsetEndStyle)endStyle);

                da.SetDataList(0, Ccrvve);
            }
            else if (twoside == true && crv.IsClosed || twoside == true && !crv.IsClosed && endStyle == 0)
            {
                var jj = new List<object>();
                var cc2 = crv.Offset(Point, normal, distance * -1.0, tol, tol2, loose, (CurveOffsetCornerStyle)cornerStyle, CurveOffsetEndStyle.None);
                if (cc2 == null || cc2.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed.");
                    return;
                }
                jj.Add(cc2[0]);
                var Ccrvve = cc2[0].Offset(Point, normal, distance * 2, tol, tol2, loose, (CurveOffsetCornerStyle)cornerStyle, (CurveOffsetEndStyle)endStyle);
                jj.Add(Ccrvve[0]);

                da.SetDataList(0, jj);
            }
            else
            {
                // One-sided: a single offset at the given distance, using the requested corner and
                // end styles. All curves it returns are passed to the output.
                var Ccrvve = crv.Offset(Point, normal, distance, tol, tol2, loose, (CurveOffsetCornerStyle)cornerStyle, (CurveOffsetEndStyle)endStyle);
                da.SetDataList(0, Ccrvve);
            }
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon
        /// will appear. There are seven possible locations (primary to septenary),
        /// each of which can be combined with the GH_Exposure.obscure flag, which
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Offset_CCurve;


        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8DD255B0-4718-4800-9898-78A6701BD3C8");
    }
}
