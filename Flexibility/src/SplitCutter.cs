/*
 * Splits each curve of one list where it meets any curve of a second, cutter list; the cutters
 * themselves are neither split nor returned. Parameters on each cut curve are gathered per curve
 * index in tree branch {i}, either in parallel over the curves or sequentially.
 * GenerateResultCurves then turns them into pieces stored in SplitCurve.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Flexibility
{
    public class SplitCutter
    {

        public List<Curve> SplitCurve { get; private set; }

        public SplitCutter(List<Curve> curves, List<Curve> cutters, bool parallel)
        {
            if (parallel) SplitP(curves, cutters);
            else Split(curves, cutters);
        }

        private void SplitP(List<Curve> curves, List<Curve> cutters)
        {
            // Tolerance comes from the active Rhino document and serves both as the intersection
            // and the overlap tolerance.
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var intersections = new DataTree<double>();
            int loopStop = curves.Count;

            // Iterations run over the curves, not the cutters, and each one writes to the shared
            // tree only inside the lock.
            Parallel.For(0, loopStop, i =>
            {
                for (int j = 0; j < cutters.Count; j++)
                {
                    CurveIntersections events = Intersection.CurveCurve(curves[i], cutters[j], tolerance, tolerance);
                    if (events != null && events.Count > 0)
                    {
                        lock (intersections)
                        {
                            foreach (IntersectionEvent iE in events)
                            {
                                // Only ParameterA, the position on curves[i], is kept; for an
                                // overlap, the end of the overlap on that curve is added as a
                                // second cut.
                                intersections.Add(iE.ParameterA, new GH_Path(i));
                                if (iE.IsOverlap) intersections.Add(iE.OverlapA.T1, new GH_Path(i));
                            }
                        }
                    }
                }
            });

            GenerateResultCurves(curves, intersections, loopStop);
        }

        private void Split(List<Curve> curves, List<Curve> cutters)
        {
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var intersections = new DataTree<double>();
            int loopStop = curves.Count;

            for (int i = 0; i < loopStop; i++)
            {
                for (int j = 0; j < cutters.Count; j++)
                {
                    CurveIntersections events = Intersection.CurveCurve(curves[i], cutters[j], tolerance, tolerance);

                    if (events != null && events.Count > 0)
                    {
                        foreach (IntersectionEvent iE in events)
                        {
                            intersections.Add(iE.ParameterA, new GH_Path(i));
                            if (iE.IsOverlap) intersections.Add(iE.OverlapA.T1, new GH_Path(i));
                        }
                    }
                }
            }

            GenerateResultCurves(curves, intersections, loopStop);
        }

        private void GenerateResultCurves(List<Curve> curves, DataTree<double> intersections, int loopStop)
        {
            var spCurves = new List<Curve>();
            for (int i = 0; i < loopStop; i++)
            {
                // A null branch means no cutter touched the curve, so it is output unchanged; e.g.
                // with curves A and B where only A is hit, the result is A's pieces followed by B.
                List<double> par = intersections.Branch(new GH_Path(i));

                if (par is null) spCurves.Add(curves[i]);
                else spCurves.AddRange(curves[i].Split(par));
            }

            SplitCurve = spCurves;
        }
    }

}
