/*
 * Builds a flat, inward-turning polygonal spiral on the XY plane as a chain of line segments and
 * outputs them joined. After reading the inputs, SolveInstance grows the chain one line at a time.
 * Each new line starts at the end of the previous one, is gap shorter, and points in a direction
 * turned by a fixed angle about Z. In all, n rounds of segments lines are made and then joined.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class SpiralNgon : GH_Component
    {
       
        public SpiralNgon()
          : base("SpiralNgon", "SpiralNgon",
            "Flexibility.Gh\n\f SpiralNgon",
            "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("lenght", "lenght", "lenght of first Edge of Spiral", GH_ParamAccess.item, 6.85);
            pManager.AddIntegerParameter("n", "n", "Number of repetitive spiral modules", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("Segments", "Segments", "Number Of segments Polygon", GH_ParamAccess.item, 8);
            pManager.AddNumberParameter("gap", "gap", "distance of varible line Spiral", GH_ParamAccess.item, 0.08);
            pManager.AddNumberParameter(" amplifyRandom", "amp", " amplify random normal 1.00 other value Increase or decrease random", GH_ParamAccess.item, 1.00);
        }
        
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve Spiral", GH_ParamAccess.list);
        }
      
        protected override void SolveInstance(IGH_DataAccess da)
        {
            double lenght = 6.85;
            int n = 0;
            int segments = 8;
            double gap = 0.08;
            double amplifyRandom = 1.00;


            da.GetData(0, ref lenght);
            da.GetData(1, ref n);
            da.GetData(2, ref segments);
            da.GetData(3, ref gap);
            da.GetData(4, ref amplifyRandom);

            // When lenght is zero nothing is written, so the output stays empty.
            if (lenght != 0)
            {
                Interval d = new Interval(0, 1);
                List<NurbsCurve> crv = new List<NurbsCurve>();
                // Seed line from the origin along +Y. Only its end point is used, as the start of
                // the first segment, and the seed is never added to the output. Setting the domain
                // to 0..1 makes PointAt(1) its end.
                NurbsCurve cur1 = new Line(Point3d.Origin, Vector3d.YAxis, lenght).ToNurbsCurve(); cur1.Domain = d;               
                
            int script = 0; 
                // f is the exterior angle of a regular polygon with segments sides, scaled by
                // amplifyRandom, and the polygon part uses integer division. With 8 segments:
                // (8-2)*180/8 = 135, and 180-135 = 45 degrees, times 1.00. The first line still
                // runs along +Y, because vec is rotated only after each line is made.
                Vector3d vec = Vector3d.YAxis; double f = RhinoMath.ToRadians((180 - (segments - 2) * 180 / segments) * amplifyRandom);
                // n modules are built. When n is 0 or less, crv stays
                // empty and the output is empty.
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < segments; j++)
                    {
                         // Shrinking before each line makes the first segment 6.85-0.08 = 6.77
                         // with the defaults.
                         lenght = lenght - gap;
                        NurbsCurve line = new Line(cur1.PointAt(1), vec, lenght).ToNurbsCurve(); line.Domain = d;                                                 
                        crv.Add(line);
                        vec.Rotate(f, Vector3d.ZAxis);                    
                        // j + script is the index of the line just added, since script counts the
                        // lines of earlier rounds. The next line therefore starts where this one
                        // ends.
                        cur1 = crv[j + script];
                    };
                    script += segments; 
                }
                // Consecutive lines share end points, so joining merges the chain into connected
                // curves.
                Curve[] jcrv= Curve.JoinCurves(crv);
            

                da.SetDataList(0, jcrv);
                
            }
        }
        
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.spiral;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("834E4FE4-CD91-4D18-AD0C-64E3C7D707BC");
    }
}
