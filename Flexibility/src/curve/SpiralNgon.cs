using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Flexibility.Properties;

namespace Flexibility.curve
{
    public class SpiralNgon : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SpiralNgon()
          : base("Spiral Ngon", "SpiralNgon",
              "Flexibility\n\f SpiralNgon",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("lenght", "len", "lenght of first Edge of Spiral", GH_ParamAccess.item, 6.85);
            pManager.AddIntegerParameter("n", "n", "Number of repetitive spiral modules", GH_ParamAccess.item, 12 );
            pManager.AddIntegerParameter("Segments", "Seg", "Number Of segments Polygon", GH_ParamAccess.item, 8);
            pManager.AddNumberParameter("gap", "gap", "distance of varible line Spiral", GH_ParamAccess.item, 0.08);
            pManager.AddNumberParameter(" amplifyRandom", "amp", " amplify random normal 1.00 other value Increase or decrease random", GH_ParamAccess.item, 1.00);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve Spiral", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double lenght = 6.85;
            int n = 0;
            int segments = 8;
            double gap = 0.08;
            double amplifyRandom = 1.0;

            DA.GetData(0, ref lenght);
            DA.GetData(1, ref n);
            DA.GetData(2, ref segments);
            DA.GetData(3, ref gap);
            DA.GetData(4, ref amplifyRandom);

            // A zero length produces no output at all.
            if (lenght != 0)
            {
                var interval = new Interval(0, 1);
                List<NurbsCurve> curvelist = new List<NurbsCurve>();
                NurbsCurve Line1 = new Line(Point3d.Origin, Vector3d.YAxis, lenght).ToNurbsCurve();
                // With the domain set to 0..1, PointAt(1) below is always the end point of the
                // edge.
                Line1.Domain = interval;
                int k = 0;
                Vector3d vectorAngleR = Vector3d.YAxis;
                // This is the exterior angle of a regular polygon: with 8 segments 180 − 1080/8 =
                // 45°, with 7 about 51.43°. amplifyRandom then scales the angle.
                var angle = RhinoMath.ToRadians((180 - (segments - 2) * 180.0 / (segments)) * (amplifyRandom));
               
                // The loop builds n modules. With n = 12 and 8 segments that is 96 edges.
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < segments; j++)
                    {
                        // Each edge is gap shorter than the one before, so the first emitted edge
                        // is 6.85 − 0.08 = 6.77 long and the seed line itself is never output.
                        lenght -= gap;
                        NurbsCurve line2 = new Line(Line1.PointAt(1), vectorAngleR, lenght).ToNurbsCurve();
                        line2.Domain = interval;
                        curvelist.Add(line2);
                        vectorAngleR.Rotate(angle, Vector3d.ZAxis);
                        // The index j + k points to the edge just added, so the next edge starts
                        // at its end.
                        Line1 = curvelist[j + k];

                    }
                    k += segments;
                }
                Curve[] spiralR = Curve.JoinCurves(curvelist);
                DA.SetDataList(0, spiralR);
            }
        }

        protected override System.Drawing.Bitmap Icon => Resources.spiral;

        public override GH_Exposure Exposure {get => GH_Exposure.tertiary;}

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("834E4FE4-CD91-4D18-AD0C-64E3C7D707BC"); }
        }
    }
}
