/*
 * Makes a series of spirals about one axis whose radius changes from piece to piece, then
 * optionally stacks them along the axis and joins them. SolveInstance reads a base point, an axis
 * direction, a radius point, pitch, turn count, a start radius and a list of end radii. It creates
 * one spiral per list entry, each starting at the radius the previous one ended with. The varible
 * flag moves each spiral along the axis, and isJoin then decides whether the moved pieces are
 * joined into fewer curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class Spiral_Variable : GH_Component
    {
        public Spiral_Variable()
          : base("Spiral Variable", "Spiral Variable",
            "Flexibility.Gh\n\f Spiral Variable",
            "Flexibility.Gh", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Pt", "Point", GH_ParamAccess.item, new Point3d(0, 0, 0));
            pManager.AddVectorParameter("Axisdirction", "axisdir", "Axisdirction", GH_ParamAccess.item, new Vector3d(0, 0, 1));
            pManager.AddPointParameter("radiusPoint", "RadiiPt", "RadiusPoint", GH_ParamAccess.item, new Point3d(2.5412555515, -1.3809756425, 0));
            pManager.AddNumberParameter("pitch", "pitch", "pitch", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("turnCount", "turnCount", "turnCount", GH_ParamAccess.item, 5.0);
            pManager.AddNumberParameter("r0", "r0", "Radius0", GH_ParamAccess.item, 2.8);
            pManager.AddNumberParameter("r1", "r1", "Radius1", GH_ParamAccess.list, new List<double> { 11.6, 2.7, 0.85, 5.50 });
            pManager.AddBooleanParameter("varible", "varible", "varible", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("join?", "join", "join Curves?", GH_ParamAccess.item, true);

        }
    
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("spiral", "spiral", "spiral", GH_ParamAccess.list);
        }
       
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d PT = new Point3d();
            Vector3d axisDir = new Vector3d();
            Point3d pt = new Point3d();
            double pitch = 2.5;
            double turnCount = 2.8;
            double r0 = 2.8;
            List<double> r1 = new List<double>();
            Boolean varible = true;
            Boolean isJoin = true;


            da.GetData(0, ref PT);
            da.GetData(1, ref axisDir);
            da.GetData(2, ref pt);
            da.GetData(3, ref pitch);
            da.GetData(4, ref turnCount);
            da.GetData(5, ref r0);
            da.GetDataList(6, r1);
            da.GetData(7, ref varible);
            da.GetData(8, ref isJoin);


            List<NurbsCurve> crvs = new List<NurbsCurve>();
            for (int i = 0; i < r1.Count; i++)
            {
                // r0 is reassigned to the end radius just used, so the radii chain. With the
                // defaults the spirals run 2.8 to 11.6, 11.6 to 2.7, 2.7 to 0.85 and 0.85 to 5.5.
                // An empty r1 list yields no curves and an empty output.
                crvs.Add(NurbsCurve.CreateSpiral(PT, axisDir, pt, pitch, turnCount, r0, r1[i])); r0 = r1[i];     
            };
            // When varible is false, every spiral starts from the same base point on the axis, and
            // they are output unmoved and unjoined.
            if (varible)
            {
                List<NurbsCurve> list2 = crvs.ToList();
                for (int i = 0; i <list2.Count; i++)
                {
                    // Spiral i is shifted along axisDir by i*turnCount*pitch, the axial height one
                    // spiral covers, so each piece begins at the height where the one before it
                    // ends. With turnCount 5, pitch 2 and axis (0,0,1), the shifts are 0, 10, 20
                    // and 30. The vector is not unitized, so the spacing equals that height only
                    // when axisDir has length 1.
                    Transform trans = Transform.Translation(axisDir * (i * turnCount * pitch));
                    list2[i].Transform(trans);
                };
                if (isJoin) 
                {
                    // Joining succeeds only where stacked ends actually meet, so the result may
                    // hold fewer curves than list2.
                    Curve[] jc = Curve.JoinCurves(list2);
                    da.SetDataList(0, jc);
                   
                }
                else da.SetDataList(0, list2);
            }  else da.SetDataList(0, crvs);
        }
           
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Spiral_Variable;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("0EF28B0E-28CF-4140-AEB1-DBDE48B89FC2");
    }
}
