/*
 * Divides a curve into points spaced by a list of straight-line distances using repeated
 * DivideEquidistant calls, and outputs the points and a polyline through them. SolveInstance moves
 * the start of the working curve to each accepted point with SetStartPoint, so the next division
 * measures from there. Every point is confirmed against an unchanged copy with IsPointOnCurve, and
 * rounds repeat until Count is reached or the distances stop fitting. Exposure keeps the component
 * hidden.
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
    public class Divide_Distance_multiOLD_OBSOLETE : GH_Component
    {
        public Divide_Distance_multiOLD_OBSOLETE()
          : base("Divide Distance OLD", "Divide Distance",
            "Flexibility\n" +
            "\fDivide Distance",
            "Flexibility", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crve", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("dist", "d", " List of  multi distance", GH_ParamAccess.list, new List<double>() { 2.5, 5 });
            // Count caps the number of rounds, and 101 is used when nothing is connected.
            pManager.AddIntegerParameter("Count", "C", "Count of Point", GH_ParamAccess.item, 101);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "pts", "Points", GH_ParamAccess.list);
            // The polyline is sent through a generic parameter.
            pManager.AddGenericParameter("Polyline", "Ply", "Polyline", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            if (true)
            {
                Curve crv = null;
                List<double> dist = new List<double>();
                int counter = 8;
                bool distTo = false;


                da.GetData(0, ref crv);
                distTo = da.GetDataList(1, dist);
                // distTo keeps only the result of reading Count, replacing the result from the
                // distance list, and decides whether Count or the large fallback limits the
                // rounds.
                distTo = da.GetData(2, ref counter);

                List<Point3d> pointL = new List<Point3d>();
                // This copy is kept unchanged for the on-curve check while crv has its start point
                // moved.
                Curve trimmedCurve = crv.DuplicateCurve();
                int lim_counter = ((distTo == true)) ? counter : 1000000000;
                int i = 0;
                Point3d pC = Point3d.Unset;
                List<Point3d> pointLO = new List<Point3d>();
                int c = 0;

                // A single distance goes straight to DivideEquidistant over the whole curve, and
                // Count is not used.
                if (dist.Count == 1)
                    pointL = crv.DivideEquidistant(dist[0]).ToList();
                else
                {
                    pointLO.Add(crv.PointAtStart);
                    while ((i < lim_counter))
                    {
                        if (crv == null)
                            break;

                        // c is reassigned for each distance, so after this loop it reflects the
                        // last distance in the list; 100 ends the rounds.
                        foreach (var item in dist)
                            c = ((crv.DivideEquidistant(item)).Length <= 1) ? 100 : 0;
                        if (c != 0) break;

                        foreach (var item in dist)
                        {
                            if (!(crv.DivideEquidistant(item).Length > 1))
                                continue;

                            // Index 1 is taken as the first division point after the current start
                            // of crv.
                            pC = crv.DuplicateCurve().DivideEquidistant(item)[1];
                            if (IsPointOnCurve(trimmedCurve, pC, 0))
                            {
                                pointLO.Add(pC);
                                // Moving the start to the accepted point makes the next distance
                                // measure from it.
                                crv.SetStartPoint(pC);
                            }

                        }
                        i++;
                    }
                    // The end of crv closes the point list after the rounds finish.
                    pointLO.Add(crv.PointAtEnd);
                    pointL = pointLO.ToList();
                }

                Polyline _Polyline = new Polyline(pointL);
                da.SetDataList(0, pointL);
                da.SetData(1, _Polyline);
            }
        }
        /// <summary>
        /// Returns true only for a valid curve and point whose closest curve point lies within
        /// tolerance, and the tolerance is raised to at least RhinoMath.ZeroTolerance.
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

        /// <summary>
        /// Hidden exposure keeps this component out of the component toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.DivideCurveDistance;
        public override Guid ComponentGuid => new Guid("3982E67F-FF56-43D6-B7BC-7ED8BF85158B");
    }
}
