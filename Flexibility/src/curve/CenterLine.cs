/*
 * Approximates the center line of a closed planar curve. Points are sampled along the curves,
 * Voronoi cells are built around them on the plane of the filled region, and only the cell edges
 * whose ends lie on that region are kept. The Voronoi step runs the Grasshopper Voronoi component
 * through NodeInCode in the nested helper class. The kept edges are output loose or joined.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using GH = Grasshopper;
using System.Linq;
using Rhino.Geometry.Intersect;
using System;
using Rhino.DocObjects;

namespace Flexibility.curve
{
    public class CenterLine : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CenterLine class.
        /// </summary>
        public CenterLine() : base("CenterLine", "CenterLine", "Flexibility\n\f CenterLine off Close Planer Curve", "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Input curve(s)", GH_ParamAccess.list);
            // This sets the spacing of the sample points that seed the Voronoi cells; a smaller
            // length gives more cells and a finer center line.
            pManager.AddNumberParameter("MinLength", "L", "Minimum length for division", GH_ParamAccess.item, 1.0);
            // Tolerance is used twice: once to build the planar region and once as the limit for
            // keeping an edge.
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance for curve filtering", GH_ParamAccess.item, 0.1);
            pManager.AddBooleanParameter("UseBoundingBox", "Bx?", "Switch for bounding box mode", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J?", "Join curves flag", GH_ParamAccess.item, true);
            // The radius is passed as the second argument to the Voronoi component.
            pManager.AddNumberParameter("Radus", "R", "Radius of Circle", GH_ParamAccess.item, 32.0);

            pManager[5].Optional = true;
            pManager[4].Optional = true;
            pManager[3].Optional = true;
        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Result Curves", "R", "Filtered and processed curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curve = new List<Curve>();
            double MinLenght = 1;
            double tolerance = 0.1;
            bool UseBoundingBox = false;
            bool Join = true;
            double Radus = 32;

            
            DA.GetDataList(0, curve);
            DA.GetData(1, ref MinLenght);
            DA.GetData(2, ref tolerance);
            DA.GetData(3, ref UseBoundingBox);
            DA.GetData(4, ref Join);
            DA.GetData(5, ref Radus);

          
            // DivideByLength includes the end points, and a null result, such as for a curve
            // shorter than the length, becomes an empty set of samples.
            var indexedCurve = curve.Select((c, idx) => new { Index = idx, Params = c.DivideByLength(MinLenght, true) ?? new double[0] });

            // The samples from all curves are flattened into one point list in input order.
            var curvePoint = indexedCurve.SelectMany(item =>
            item.Params.Select(t => item.Index < curve.Count ? curve[item.Index].PointAt(t) : Point3d.Unset)
            ).ToList();

            // A region is built from all curves together, but only the first resulting brep is
            // used from here on.
            var boundry = Brep.CreatePlanarBreps(curve, tolerance);
            if (boundry == null || boundry.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No planar region could be made from the input curves.");
                return;
            }

            // The rectangle is only used when UseBoundingBox is true.
            Rectangle3d boundin = Voronoi.ractan(boundry[0]);
            Plane plan = Plane.WorldXY;
            Plane planbr = Plane.WorldXY;


           // The plane of the region's first face becomes the plane the Voronoi cells are built
           // on.
           bool s0 = boundry[0].Faces[0].TryGetPlane(out plan);

            // Without bounding-box mode a default Rectangle3d is passed as the Voronoi boundary.
            Rectangle3d CurveRec =new Rectangle3d();
            if (UseBoundingBox)
                 CurveRec = boundin;


            // Cells that could not be read as polylines are dropped.
            var polyline = Voronoi.VoronoiFlat(curvePoint, Radus, CurveRec, plan).Where(j => j != null).ToList();
            // Every cell edge becomes one line. Because s is re-enumerated several times below in
            // the same order, list positions stay aligned.
            var s= polyline.SelectMany(k => k.GetSegments());


            

            // Extract start and end points
            var startPoints = s.Select(i => i.PointAt(0));
            var endPoints = s.Select(i => i.PointAt(1));

            // Calculate distances
            var distancesStart = startPoints.Select(j => { return boundry[0].ClosestPoint(j).DistanceTo(j); }).ToList();
            var distancesEnd = endPoints.Select(j => { return boundry[0].ClosestPoint(j).DistanceTo(j); }).ToList();

            // Sum corresponding distances
            var dPlus = distancesStart.Zip(distancesEnd, (x, y) => x + y).ToList();

            // Filter lines by tolerance
            var linefilter = s.Where((curves, i) => curve != null && dPlus[i] < tolerance).ToList();

            // Join curves if required
            if (Join)
            {
                // Lines are converted to NURBS and joined with a fixed 1e-5 tolerance.
                var jset= Curve.JoinCurves(linefilter.ConvertAll(c => { return c.ToNurbsCurve(); }), 1e-5).ToList();
                DA.SetDataList(0, jset);
            }
            else
            {
                DA.SetDataList(0, linefilter);
            }
        }


        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }

        }

        protected override System.Drawing.Bitmap Icon
        {

            get { return Properties.Resources.CenterLine2; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("F6429E34-1F6B-4DBE-BE05-9DF2290A19FE"); }
        }


        public class Voronoi
        {
            /// <summary>
            /// Arguments go to the Voronoi component in its input order (points, radius, boundary,
            /// plane). When the component cannot be found, an empty array is returned.
            /// </summary>
            public static object[] vp(List<Point3d> Points, double radios, Rectangle3d Boundary, Plane plan)
            {
                var comp = Rhino.NodeInCode.Components.FindComponent("Voronoi");
                var variableparameters1 = new object[] { Points, radios, Boundary, plan };
                if (comp != null)
                {
                    var output = comp.Evaluate(variableparameters1, true, out string[] m);
                    return output;
                }
                else return new object[0];
            }
            public static List<Polyline> VoronoiFlat(List<Point3d> Points, double radios, Rectangle3d Boundary, Plane plan)
            {
                // The first component output is read as a data tree of cell curves.
                var tree = vp(Points, radios, Boundary, plan)[0] as GH.DataTree<object>;
                // Each cell curve is converted with TryGetPolyline.
                List<Polyline> sd = tree.AllData().Select(i => { ((Curve)i).TryGetPolyline(out Polyline l); return l; }).ToList();
                return sd;
            }
            /// <summary>
            /// This does the same as VoronoiFlat but keeps the cells as curves instead of
            /// converting them.
            /// </summary>
            public static List<Curve> VoronoiFlatCurve(List<Point3d> Points, double radios, Rectangle3d Boundary, Plane plan)
            {
                var tree = vp(Points, radios, Boundary, plan)[0] as GH.DataTree<object>;
                List<Curve> sd = tree.AllData().Select(i => (Curve)i).ToList();
                return sd;
            }
            /// <summary>
            /// Bounding-box corners 0, 1 and 3 span the bottom face, so the rectangle runs from
            /// corner 0 to corner 2 on that face.
            /// </summary>
            public static Rectangle3d rect(Curve curve)
            {
                BoundingBox box = curve.GetBoundingBox(true);
                Point3d[] corners = box.GetCorners();
                Plane p = new Plane(corners[0], corners[1] - corners[0], corners[3] - corners[0]);

                Rectangle3d rect = new Rectangle3d(p, corners[0], corners[2]);


                return rect;
            }
            /// <summary>
            /// A plane is fitted through the eight box corners, and the rectangle is spanned
            /// between the box's Min and Max as seen on that plane.
            /// </summary>
            public static Rectangle3d ractan(Brep b)
            {
                BoundingBox box = b.GetBoundingBox(true);
                // Calculate rectangle from bounding box
                var s = Plane.FitPlaneToPoints(box.GetCorners(), out Plane p);
                Rectangle3d rect = new Rectangle3d(p, box.Min , box.Max );
                return rect;
            }

        }

    }

}
