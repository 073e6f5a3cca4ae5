/*
 * Offsets one curve with Curve.Offset, using a direction point, a normal, a distance, a loose flag
 * and integer corner and end styles. A single-side run makes one offset by the distance. A
 * both-side run first offsets by minus the distance with no end style, then offsets that result by
 * twice the distance. The second offset therefore lands at the same distance on the opposite side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Flexibility.Gh.curve
{
    public class offsetCruve : GH_Component
    {

        public offsetCruve() : base("offsetCurve+", "offsetCrv+", "Flexibility.Gh\n\f offsetCruve", "Flexibility.Gh", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("directionPoint", "P", "directionPoint", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("normal", "normVec", "normal", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "Dist", "Distance", GH_ParamAccess.item, 2.55);
            pManager.AddBooleanParameter("loose", "loose", "loose", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("cornerStyle", "Corner.St", "cornerStyle", GH_ParamAccess.item, 1);

            pManager.AddIntegerParameter("endStyle", "End.St", "endStyle", GH_ParamAccess.item, 1);

            pManager.AddBooleanParameter("Bothside", "2Side", "Bothside", GH_ParamAccess.item, false);

            // pManager[5] and [6] are the corner and end style inputs registered above, so
            // reordering the inputs breaks these casts. The named values are cast straight to
            // CurveOffsetCornerStyle and CurveOffsetEndStyle, so each number must match its enum
            // value.
            var CornerStyle = (Param_Integer)pManager[5];
            CornerStyle.AddNamedValue("None", 0);
            CornerStyle.AddNamedValue("Sharp", 1);
            CornerStyle.AddNamedValue("Round", 2);
            CornerStyle.AddNamedValue("Smooth", 3);
            CornerStyle.AddNamedValue("Chamfer", 4);

            var endStyle = (Param_Integer)pManager[6];
            endStyle.AddNamedValue("None",0);
            endStyle.AddNamedValue("Sharp", 1);
            endStyle.AddNamedValue("Round", 2);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d Dir = Point3d.Unset;
            Vector3d VecNor = Vector3d.Unset;
            Curve cr = null;
            double d = 0;
            bool A = false;
            int Corner = 0;
            int endStyle = 0;
            bool BothOffSet = false;

            da.GetData(0, ref Dir);
            da.GetData(1, ref VecNor);
            da.GetData(2, ref cr);
            da.GetData(3, ref d);
            da.GetData(4, ref A);
            da.GetData(5, ref Corner);
            da.GetData(6, ref endStyle);
            da.GetData(7,ref BothOffSet);

            // The message shows None for end style 0, Round for 2, and Sharp for any other value,
            // including values outside the named list.
            Message = "Sharp";
            if(endStyle == 0)
                Message = "None";
            if (endStyle == 2)
                Message = "Round";

            // Open curve with an end style: only the second offset's results are output, carrying
            // the chosen end style.
            if (BothOffSet && cr.IsClosed==false && endStyle != 0)
            {
                // Example: with distance 2.55, the first offset sits at -2.55 and the second, 5.1
                // from it, sits at +2.55 from the original curve.
                var crs1 =cr.Offset(Dir, VecNor, d * (-1), DocumentTolerance(), DocumentTolerance(), A, (CurveOffsetCornerStyle)Corner, CurveOffsetEndStyle.None);
                var crs2 = crs1[0].Offset(Dir, VecNor, d * 2, DocumentTolerance(), DocumentTolerance(), A, (CurveOffsetCornerStyle)Corner, (CurveOffsetEndStyle)endStyle);
                da.SetDataList(0, crs2);
            }
            else if ((BothOffSet && cr.IsClosed)||(BothOffSet && cr.IsClosed == false && endStyle == 0))
            {
                var OneSideOffs = new List<object>(); 
                var  crs1 = cr.Offset(Dir, VecNor, d * (-1), DocumentTolerance(), DocumentTolerance(), A, (CurveOffsetCornerStyle)Corner, CurveOffsetEndStyle.None);
                if (crs1 == null || crs1.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed.");
                    return;
                }
                OneSideOffs.Add(crs1[0]);

                var crs2 = crs1[0].Offset(Dir, VecNor, d * 2, DocumentTolerance(), DocumentTolerance(), A, (CurveOffsetCornerStyle)Corner, (CurveOffsetEndStyle)endStyle);
                OneSideOffs.Add(crs2[0]);

                da.SetDataList(0, OneSideOffs);
            }
            
            else
            {
                // A single side uses the signed distance as given, with the document tolerance for
                // both tolerance arguments.
                var crs = cr.Offset(Dir, VecNor, d, DocumentTolerance(), DocumentTolerance(), A, (CurveOffsetCornerStyle)Corner, (CurveOffsetEndStyle)endStyle);
                da.SetDataList(0, crs);

            }
        }

        public override GH_Exposure Exposure => GH_Exposure.septenary;

        protected override Bitmap Icon => Properties.Resources.offsetCrvee;

        public override Guid ComponentGuid => new Guid("8DD255B0-4718-4800-9898-78A6701BD3C8");
    }
}
