/*
 * Splits every curve in a set wherever it meets any other curve of the same set. Each unordered
 * pair is intersected once, and the hit parameters are collected per curve index in tree branch
 * {i}. GenerateResultCurves then cuts each curve at its own parameters and stores the pieces in
 * SplitCurve. The parallel and sequential paths fill the same tree and differ only in threading.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Flexibility
{
    public class SplitAll
    {

        public List<Curve> SplitCurve { get; private set; }

        public SplitAll(List<Curve> curves, bool parallel)
        {
            if (parallel) SplitP(curves);

            else Split(curves);
        }

        private void SplitP(List<Curve> curves)
        {
            // Tolerance is read from the active Rhino document and used as both the intersection
            // and the overlap tolerance, so a document must be active.
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var intersections = new DataTree<double>();
            int count = curves.Count;

            // Parallelize the outer loop
            Parallel.For(0, count, i =>
            {
                // Starting j at i + 1 visits each pair once, and both curves of the pair receive
                // their own parameter from each event.
                for (int j = i + 1; j < count; j++)
                {
                    CurveIntersections events =
                        Intersection.CurveCurve(curves[i], curves[j], tolerance, tolerance);

                    if (events != null && events.Count > 0)
                    {
                        // Since multiple threads might access intersections, lock the code appropriately
                        lock (intersections)
                        {
                            // The tree is shared by all parallel iterations, hence the lock; the
                            // order in which parameters enter a branch varies with thread timing.
                            foreach (IntersectionEvent iE in events)
                            {
                                intersections.Add(iE.ParameterA, new GH_Path(i));
                                intersections.Add(iE.ParameterB, new GH_Path(j));

                                // For an overlap, the end parameter of the overlap interval is
                                // added too, so the shared stretch can come out as its own piece.
                                if (iE.IsOverlap)
                                {
                                    intersections.Add(iE.OverlapA.T1, new GH_Path(i));
                                    intersections.Add(iE.OverlapB.T1, new GH_Path(j));
                                }
                            }
                        }
                    }
                }
            });

            GenerateResultCurves(curves, intersections, count);
        }

        private void Split(List<Curve> curves)
        {
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var intersections = new DataTree<double>();
            int count = curves.Count;

            for (int i = 0; i < count; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    CurveIntersections events =
                        Intersection.CurveCurve(curves[i], curves[j], tolerance, tolerance);

                    if (events != null && events.Count > 0)
                    {
                        foreach (IntersectionEvent iE in events)
                        {
                            intersections.Add(iE.ParameterA, new GH_Path(i));
                            intersections.Add(iE.ParameterB, new GH_Path(j));

                            if (iE.IsOverlap)
                            {
                                intersections.Add(iE.OverlapA.T1, new GH_Path(i));
                                intersections.Add(iE.OverlapB.T1, new GH_Path(j));
                            }
                        }
                    }
                }
            }

            GenerateResultCurves(curves, intersections, count);
        }

        private void GenerateResultCurves(List<Curve> curves, DataTree<double> intersections, int count)
        {
            var res = new List<Curve>();
            for (int i = 0; i < count; i++)
            {
                // Branch returns null for a curve that met nothing, and that curve is passed
                // through whole; any curve with parameters is replaced by its split pieces, in
                // index order.
                List<double> par = intersections.Branch(new GH_Path(i));
                if (par is null) res.Add(curves[i]);
                else res.AddRange(curves[i].Split(par));
            }
            SplitCurve = res;
        }
    }

}
