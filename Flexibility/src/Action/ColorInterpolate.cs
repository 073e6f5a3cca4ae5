using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;

using Rhino;
using Rhino.Geometry;

namespace Flexibility.action {
    /// <summary>
    /// Blends an ordered colour list into a gradient and samples it at each value in Range.
    /// </summary>
    public class ColorInterpolate : GH_Component {
        public Point3d attr;
        public Arc LongArc;
        public Circle LatCircle;
        /// <summary>
        /// Read once, when the type is first used, from the document that is active at that moment.
        /// </summary>
        private static double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        /// <summary>
        /// Initializes a new instance of the ColorInterpolate class.
        /// </summary>
        public ColorInterpolate()
          : base("ColorInterpolate", "Color interpolate",
              "Flexibility\n\f " +
              "Color Interpolation", "Flexibility", "View") {
        }
        public override GH_Exposure Exposure
       => GH_Exposure.senary;
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddColourParameter("Colors", "Colors", "colors as List", GH_ParamAccess.list, new List<System.Drawing.Color>() { System.Drawing.Color.Honeydew, System.Drawing.Color.ForestGreen, System.Drawing.Color.Brown });
            pManager.AddNumberParameter("Range", "R", "Range0<=R<=1", GH_ParamAccess.list, new List<double>() { 0,0.1,0.2,0.3,0.4,0.5,0.6,0.7,0.8,0.9,1 });
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddColourParameter("Colors", "Colors", "colors as List", GH_ParamAccess.list);
        }

        /// <summary>
        /// Places an attractor on the bounding sphere of M. Longitude and latitude are normalized
        /// 0..1 values, not radians.
        /// </summary>
        public void GetAttractorAndTravelPaths(double longitude,double latitude,Mesh M) {
            Interval longitudeInterval = new Interval(0,2 * Math.PI);
            double parL = longitudeInterval.ParameterAt(longitude);
            Interval latitudeInterval = new Interval(-Math.PI / 2,Math.PI / 2);
            double paraLa = latitudeInterval.ParameterAt(latitude);
            Box M_box = new Box(Plane.WorldXY,M);
            Point3d[] M_Corners = M_box.GetCorners(); //corner points
            Sphere sphereAttr = new Sphere(M_box.Center,M_box.Center.DistanceTo(M_Corners[0]));
            attr = sphereAttr.PointAt(parL,paraLa);

            Point3d start = sphereAttr.PointAt(longitudeInterval.ParameterAt(0),
                                               latitudeInterval.ParameterAt(0)
                                               );//South Pole
            Point3d end = sphereAttr.PointAt(longitudeInterval.ParameterAt(1),
                                             latitudeInterval.ParameterAt(1)
                                             ); //North Pole
            LongArc = new Arc(start,attr,end);


            Line lat_Line = new Line(start,end);
            Point3d closestPoint = lat_Line.ClosestPoint(attr,true);
            double circleRad = closestPoint.DistanceTo(attr);
            // An attractor on the pole axis has no latitude circle, so Circle.Unset marks that
            // case.
            if (circleRad < tol) {
                LatCircle = Circle.Unset;
            } else LatCircle = new Circle(new Plane(closestPoint,lat_Line.Direction),closestPoint.DistanceTo(attr));
        }


        /// <summary>
        /// Evenly spaced stops: 3 colours give cuts 0, 0.5 and 1. Range values outside 0..1 are
        /// skipped, so the result can be shorter than range. A single colour gives no cuts to blend
        /// between, so its result is empty. Alpha is dropped.
        /// </summary>
        public static List<System.Drawing.Color> interpolate(List<System.Drawing.Color>  colors,List<double>range ) {
            List<double> Rs = new List<double>();
            List<double> Gs = new List<double>();
            List<double> Bs = new List<double>();
            List<double> cuts = new List<double>();
            List<System.Drawing.Color> result = new List<System.Drawing.Color>();
            //get the position of each color
            for (int i = 0; i < colors.Count; i++) {
                cuts.Add(1.0 / (colors.Count() - 1) * i);
            }
            //get the R,G, and B values for each color in a separate list
            foreach (System.Drawing.Color color in colors) {
                Rs.Add(color.R);
                Gs.Add(color.G);
                Bs.Add(color.B);
            }

            //doing the linear interpolation
            for (int i = 0; i < range.Count(); i++) {

                for (int k = 0; k < colors.Count() - 1; k++) {
                    //find the position of the ramp on the gradient
                    if (((range[i] < cuts[k]) || (range[i] > cuts[k + 1]))) {
                        continue;
                    }
                    //calculate the linear interpolation for each color value (R,G, and B) separately
                    double tempR = (Rs[k + 1] - Rs[k]) * (range[i] - cuts[k]) / (cuts[k + 1] - cuts[k]) + Rs[k];
                    double tempG = (Gs[k + 1] - Gs[k]) * (range[i] - cuts[k]) / (cuts[k + 1] - cuts[k]) + Gs[k];
                    double tempB = (Bs[k + 1] - Bs[k]) * (range[i] - cuts[k]) / (cuts[k + 1] - cuts[k]) + Bs[k];
                    // Convert.ToInt32 rounds half to even, so 136.5 becomes 136.
                    result.Add(System.Drawing.Color.FromArgb(Convert.ToInt32(tempR),Convert.ToInt32(tempG),Convert.ToInt32(tempB)));
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da) {
            List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
            List<double> range = new List<double>();
            da.GetDataList(0, colors);
            da.GetDataList(1, range);
            // The static helper above is not called here; Remap.interpolateColor builds the
            // output.
            List<System.Drawing.Color> result = Remap.interpolateColor(colors, range);
            da.SetDataList(0,result);
        }

        protected override System.Drawing.Bitmap Icon
          => Properties.Resources.ColorInterpolate;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("E13828C1-C07A-4A80-9096-B9DE63088840"); }
        }
    }
}
