using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;

using Grasshopper.Kernel;


namespace Flexibility.curve
{
    /// <summary>
    /// Builds repeated rings of small polygons. Each ring sits on the segments of the previous
    /// ring, starting from a regular polygon inscribed in a circle.
    /// </summary>
    public class ShapeRotate : GH_Component
    {

        public ShapeRotate() : base("ShapeRotate", "ShapeRotate", "Flexibility ShapeRotate with Double mode", "Flexibility", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Center", "pts", "base point", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 20.0);
            pManager.AddIntegerParameter("Repetitions", "n", "Number of loops", GH_ParamAccess.item, 22);
            pManager.AddIntegerParameter("Divisions", "div", "Number of segments", GH_ParamAccess.item, 15);
            pManager.AddIntegerParameter("Edges", "edge", "Edges of polygon", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("Parameter", "para", "parameter along polygon", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("P2", "p2", "frame location parameter", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter(
             "Double",
             "Double",
             "Generate secondary offset polygons",
             GH_ParamAccess.item,
             false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polygons", "a", "Generated rotating polygons", GH_ParamAccess.list);
            pManager.AddCurveParameter("DoublePolygons", "b", "Offset polygons from Double mode", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d center = Point3d.Unset;//center of drawed above polygon
            double radius = 0;//drawed above polygon radius 
            int repetitions = 0; //number of rotating step
            int divisions = 0;  //number of segment
            int edges = 0;   //edge of polygon
            double parameter = 0;  //parameter for find point on rest of side of rotation polygon       
            double p2 = 0; //center of plane to find normal vector        
            bool doubleMode = false;//decide whether generate secondary offset polygons


            if (!DA.GetData(0, ref center)) return;
            if (!DA.GetData(1, ref radius)) return;
            if (!DA.GetData(2, ref repetitions)) return;
            if (!DA.GetData(3, ref divisions)) return;
            if (!DA.GetData(4, ref edges)) return;
            if (!DA.GetData(5, ref parameter)) return;
            if (!DA.GetData(6, ref p2)) return;
            if (!DA.GetData(7, ref doubleMode)) return;

            //vertext for local coordinate system
            Curve cir = new Circle(center, radius).ToNurbsCurve(); //drawed above polygon
            cir.DivideByCount(divisions, true, out Point3d[] pts);
            List<Point3d> plPts = pts.ToList();
            // The first point is appended again so the polyline closes, giving exactly divisions
            // segments.
            plPts.Add(pts[0]);
            Polyline pl = new Polyline(plPts);
            Polyline pl0 = pl;

            // Each repetition adds one polygon per segment, and the segment count stays at
            // divisions because Loop returns one point per segment plus the closing point.
            List<Curve> crvs = new List<Curve>(repetitions * divisions);


            for (int i = 0; i < repetitions; i++)
            {
                crvs.AddRange(Loop(center, pl0, edges, parameter, p2, out Polyline polygab));
                // The next ring is the closed polyline through the points at the chosen parameter
                // on this ring's polygons.
                pl0 = polygab;
            }

            DA.SetDataList(0, crvs);

            // Double mode copies each polygon, moving it from its group centre to the midpoint of
            // the group-centre polygon's edge that starts there.
            if (doubleMode && crvs.Count > 0 && divisions > 0)
            {
                int groupSize = divisions;

                // Groups are consecutive runs of divisions curves, which is one ring each. For
                // example, 22 repetitions of 15 give 330 curves in 22 groups.
                int groupCount = crvs.Count / groupSize;  //num of complete groups
                Point3d[] centers = new Point3d[crvs.Count]; //point to save center of each polygon
                for (int i = 0; i < crvs.Count; i++)  //pt arrangement
                {
                    // Non-polyline curves fall back to the point at mid-domain as their centre.
                    if (crvs[i].TryGetPolyline(out Polyline plCurrent)) centers[i] = plCurrent.CenterPoint();
                    else
                    {
                        Interval dom = crvs[i].Domain;
                        centers[i] = crvs[i].PointAt(dom.Mid);
                    }
                }

                //curves for contour of offseted rotating polygon-----------------------------------offset curves
                List<Curve> doubleCurves = new List<Curve>(crvs.Count);

                for (int g = 0; g < groupCount; g++)
                {
                    int start = g * groupSize; //start index of current group
                    if (start + groupSize > crvs.Count)
                    {
                        break; //end when there isnt any complete group
                    }

                    //use middle points of group make polygon
                    Point3d[] gp = new Point3d[groupSize + 1];

                    for (int k = 0; k < groupSize; k++)
                        gp[k] = centers[start + k];

                    gp[groupSize] = gp[0]; // closed polygon
                    Polyline polyGroup = new Polyline(gp);

                    //middle points of each line
                    Point3d[] mid = new Point3d[polyGroup.SegmentCount];

                    for (int k = 0; k < polyGroup.SegmentCount; k++)
                        mid[k] = polyGroup.SegmentAt(k).PointAt(0.5);
                    // offset point:center+(mid -polyGroup.PointAt(k))
                    // apply for each center order（bc gp has n+1 points）

                    for (int k = 0; k < groupSize; k++)
                    {
                        Curve c = crvs[start + k].DuplicateCurve();
                        // Shifts polygon k by half of the vector to the next centre in its ring,
                        // because mid[k] is halfway along the segment from gp[k] to gp[k+1].
                        Transform t = Transform.Translation(mid[k] - gp[k]);
                        c.Transform(t);

                        doubleCurves.Add(c);
                    }
                }

                DA.SetDataList(1, doubleCurves);
            }
        }
        /// <summary>
        /// Places one polygon on each segment of pl. Each polygon has a diameter equal to the
        /// segment length, lies in a vertical frame at p2 along the segment, and has its seam set
        /// to the point nearest the centre.
        /// </summary>
        private List<Curve> Loop(Point3d center, Polyline pl, int edge, double para, double p2, out Polyline polygab)
        {
            Line[] line = pl.GetSegments();//segments on each polygon with division
            int size = line.Length;

            List<Curve> crvs = new List<Curve>(size);
            List<Point3d> points = new List<Point3d>(size + 1); //store midpoint of pol

            Interval iv = new Interval(0, 1);

            for (int i = 0; i < size; i++)
            {
                NurbsCurve crv = line[i].ToNurbsCurve();
                // A domain of 0 to 1 makes p2 and para act as normalized parameters.
                crv.Domain = iv;
                Plane plane = HFrame(crv, p2);   //call planeframe module

                Circle circle = new Circle(plane, crv.GetLength() / 2);
                Polyline polygon = Polyline.CreateInscribedPolygon(circle, edge);

                NurbsCurve polycrv = polygon.ToNurbsCurve();
                polycrv.Domain = iv;
                polycrv.ClosestPoint(center, out double t);
                // The seam moves to the point nearest center, so para is measured from the side
                // that faces the centre.
                polycrv.ChangeClosedCurveSeam(t);
                // Changing the seam resets the domain, so it is set back to 0 to 1 here.
                polycrv.Domain = iv;

                points.Add(polycrv.PointAt(para));
                crvs.Add(polycrv);
            }

            points.Add(points[0]); //close pol ＝line repetition segments
            polygab = new Polyline(points);

            return crvs; //return to solve instance
        }
        private Plane HFrame(Curve curve, double parameter) //create frame on each line
        {
            // The normalized parameter is mapped into the curve's own domain.
            double t = curve.Domain.ParameterAt(parameter); //point on the curve
            Vector3d tangent = curve.TangentAt(t); //target vector(the point on the curve )
                                                   //curve, middle point tangent vector, perpendicular vector

            tangent.Z = 0; //target vector has nom z value
            if (!tangent.Unitize() || tangent.IsTiny()) 
                tangent = Vector3d.XAxis;

            // The frame's first axis is horizontal and perpendicular to the tangent and its second
            // axis is vertical, so the polygons stand upright across each segment.
            Vector3d xAxis = Vector3d.CrossProduct(Vector3d.ZAxis, tangent);  //cross product with target vector and unit z component

            return new Plane(curve.PointAt(t), xAxis, Vector3d.ZAxis); //생성된 평면 xaxis : perpendicular vector
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ShapeRotate;
        public override Guid ComponentGuid
        {
            get { return new Guid("6D753509-0054-4A0A-88FE-C9D90A2C22BE"); }
        }
    }
}
