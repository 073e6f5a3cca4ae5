/*
 * Places points along a curve so that consecutive points are a given straight-line distance apart,
 * cycling through a list of distances. When Count is absent or zero, SolveInstance steps by
 * intersecting a sphere around the last point with the rest of the curve. That branch outputs the
 * points, their curve parameters, their tangents and a polyline through them. Otherwise the
 * remaining curve is repeatedly divided with DivideEquidistant, the first division point for each
 * distance is taken and checked with IsPointOnCurve, and only the points and polyline outputs are
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino; 
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Flexibility.curve
{
    public class Divide_Distance_multi : GH_Component
    {
        public Divide_Distance_multi()
          : base("Divide Distance multi", "Divide Distance",
            "Flexibility\n" +
            "\fDivide Distance",
            "Flexibility", "Curve")
        {


        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crve", "Curve", GH_ParamAccess.item);
            // The default pattern is seven steps of 0.3 followed by one of 1.2; with wrap on, the
            // pattern repeats until the curve runs out.
            pManager.AddNumberParameter("dist", "d", " List of  multi distance", GH_ParamAccess.list, new List<double>() { 0.3, 0.3, 0.3, 0.3, 0.3, 0.3, 0.3,1.2 });
            pManager.AddBooleanParameter("wrap", "wrap", "wrap", GH_ParamAccess.item, true);
            // Count selects the algorithm in SolveInstance: 0 or no value uses the sphere
            // stepping, and any other value uses the division rounds and caps how many there are.
            pManager.AddIntegerParameter("Count", "C", "Count of Point\n" +
                "{This option is typically slower, and may yield unrealistic results with large datasets. Therefore, it " +
                "is recommended to use it only for short curves or when a small number of points is required. The default value " +
                "should ideally be 0.\r\n" +
                "}", GH_ParamAccess.item, 0);
            // Indices 2 and 3 are wrap and Count, and both also carry defaults.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "pts", "Points", GH_ParamAccess.list);
            pManager.AddCurveParameter("Polyline", "Poly", "Polyline", GH_ParamAccess.item);
            // dParams and Tangent are filled only by the sphere-stepping branch.
            pManager.AddNumberParameter("dParams", "Params", " dividedParams", GH_ParamAccess.list);
            pManager.AddVectorParameter("Tangent", "Tan", "Tangent", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            if (true)
            {
                int Count = 0;
                Curve rail = null;
                List<double> distlist = new List<double>();
                bool wrap = true;

                da.GetData(0, ref rail);
                da.GetDataList(1, distlist);
                da.GetData(2, ref wrap);
                // cnt records whether a Count value was obtained, and together with Count it
                // decides the branch below.
                bool cnt = da.GetData(3, ref Count);


                if (!cnt || Count == 0)
                {
                    Point3d spine_start = rail.PointAtStart;

                    // The three lists run in parallel, so entry k of points, params and tangents
                    // describes the same point, starting with the curve start.
                    List<Point3d> pts = new List<Point3d>() { spine_start };
                    List<double> params_ = new List<double>() { rail.Domain.T0 };
                    List<Vector3d> tangs = new List<Vector3d>() { rail.TangentAtStart };

                    // This working copy is trimmed after each step so later intersections only see
                    // the curve beyond the last point, while rail itself stays whole.
                    Curve trimmedCurve = rail.DuplicateCurve();

                    int i = 0;
                    Point3d[] inter_point;
                    double[] inter_paramA;
                    Curve[] inter_curve;
                    double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;


                    // distlist.Count is re-read on each pass, so the appends made under wrap keep
                    // the loop going until an intersection fails.
                    while (i < distlist.Count)
                    {
                        double dist = distlist[i];
                        // The sphere holds every point at straight-line distance dist from the
                        // current point, so steps are chord lengths, not arc lengths. Example:
                        // from (0,0,0) on a straight line along x with dist 0.3, the next point is
                        // (0.3,0,0).
                        Sphere sphere = new Sphere(spine_start, dist);


                        if (Intersection.CurveBrep(trimmedCurve, sphere.ToBrep(), tolerance, out inter_curve, out inter_point, out inter_paramA))
                        {
                            if ((inter_paramA.Length != 0))
                            {
                                // Sorting the parameters and reordering the points with them makes
                                // index 0 the crossing nearest the current point along the curve,
                                // even if the curve passes through the sphere again later.
                                Array.Sort(inter_paramA, inter_point);
                                spine_start = inter_point[0];
                                pts.Add(spine_start);
                                params_.Add(inter_paramA[0]);
                                tangs.Add(trimmedCurve.TangentAt(inter_paramA[0]));



                                // Cutting the curve at the new point makes it the start for the
                                // next sphere, so earlier crossings are not found again.
                                trimmedCurve = trimmedCurve.Trim(inter_paramA[0], trimmedCurve.Domain.T1);

                                if (wrap == true)
                                {
                                    // Appending the used distance cycles the list: after the eight
                                    // defaults are consumed the list holds sixteen entries, the
                                    // second eight matching the first, and so on.
                                    distlist.Add(distlist[i]);

                                }
                                i++;

                            }
                            else
                            {
                                // No crossing means no part of the remaining curve lies at
                                // distance dist from the current point, so stepping ends with the
                                // points found so far.
                                break;
                            }

                        }
                        else
                        {
                            break;
                        }
                    }

                    Polyline _Polyline = new Polyline(pts);
                    // Outputs are written in registration order: points, polyline, parameters,
                    // tangents.
                    da.SetDataList(0, pts);
                    da.SetData(1, _Polyline);
                    da.SetDataList(2, params_);
                    da.SetDataList(3, tangs);
                }
                else
                {
                    // curveD is shortened as points are found, while trimmedCurve stays a full
                    // copy used to confirm each new point lies on the original curve.
                    Curve curveD = rail;
                    List<double> dist = distlist.ToList();
                    List<Point3d> pointL = new List<Point3d>();
                    Curve trimmedCurve = curveD.DuplicateCurve();
                    // Count is nonzero here; a negative value skips the loop, so only the start
                    // and end points are output.
                    int lim_counter = ((cnt == true)) ? Count : 1000000000;
                    int i = 0;
                    Point3d pC = Point3d.Unset;
                    List<Point3d> pointLO = new List<Point3d>();
                    int counter = 0;

                    // A single distance is handed straight to DivideEquidistant on the whole
                    // curve, without appending the curve end and regardless of Count.
                    if (dist.Count == 1)
                        pointL = curveD.DivideEquidistant(dist[0]).ToList();
                    else
                    {
                        pointLO.Add(curveD.PointAtStart);
                        while ((i < lim_counter))
                        {
                            if (curveD == null)
                                break;

                            // The round stops only when no distance fits the remaining curve.
                            counter = 100;
                            foreach (var item in dist)
                                if ((curveD.DivideEquidistant(item)).Length > 1) counter = 0;
                            if (counter != 0) break;

                            // Each round tries every distance in list order, so one round can add
                            // up to one point per distance.
                            foreach (var item in dist)
                            {
                                if (curveD == null)
                                    break;
                                // A distance that gives no second division point on the remaining
                                // curve is skipped for this round.
                                if (!(curveD.DivideEquidistant(item).Length > 1))
                                    continue;

                                // Index 1 is taken as the first point at distance item beyond the
                                // current start of curveD.
                                pC = curveD.DuplicateCurve().DivideEquidistant(item)[1];
                                // The point must lie on the full copy within zero tolerance, and
                                // its parameter on curveD is needed for the trim.
                                if (IsPointOnCurve(trimmedCurve, pC, 0) && curveD.ClosestPoint(pC, out double t))
                                {
                                    pointLO.Add(pC);
                                    // Trimming at the new point makes the next division
                                    // measure from there.
                                    curveD = curveD.Trim(t, curveD.Domain.T1);
                                }

                            }
                            i++;
                        }
                        // The end of the full curve closes the list, whatever distance is left
                        // over.
                        pointLO.Add(trimmedCurve.PointAtEnd);
                        pointL = pointLO.ToList();
                    }

                    Polyline _Polyline = new Polyline(pointL);
                    da.SetDataList(0, pointL);
                    da.SetData(1, _Polyline);
                }
            }
        }
        /// <summary>
        /// Returns true only when the curve and point are valid, a closest point is found, and it
        /// lies within tolerance of the point. A tolerance below RhinoMath.ZeroTolerance, including
        /// the 0 passed by SolveInstance, is raised to it.
        /// </summary>
        private static bool IsPointOnCurve(Curve curve, Point3d point, double tolerance)
        {
            bool rc = false;

            if (curve != null && curve.IsValid && point.IsValid)
            {
                // check tolerance
                if (tolerance < RhinoMath.ZeroTolerance) tolerance = RhinoMath.ZeroTolerance;
                if (curve.ClosestPoint(point, out double t))
                {
                    Point3d cp = curve.PointAt(t);
                    if (point.DistanceTo(cp) <= tolerance)
                        rc = true;
                }
            }
            return rc;
        }





        protected override System.Drawing.Bitmap Icon => Properties.Resources.DivideCurveDistance;

        /// <summary>
        /// Grasshopper identifies saved instances of this component by this GUID.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8982E68F-FF56-43D6-B7BC-7ED8BF85158B");
    }
}
