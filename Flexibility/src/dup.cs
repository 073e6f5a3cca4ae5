/*
 * Cleans up a list of Rhino curves by dropping geometric duplicates, reducing overlapping or
 * intersecting groups to one curve each, and optionally splitting, joining and simplifying the
 * result. overkill drives the pipeline: it may split curves at mutual intersections first, then
 * calls removedup, then removeOverlap, which calls removedup itself before and after grouping.
 * removedup relies on cullindex to delete extra copies in place. removeOverlap and overkill read
 * tolerances from the active Rhino document, so one must be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Flexibility
{
   public static class dup
    {
        /// <summary>
        /// Removes the listed positions from list in place and returns that same list. Indices are
        /// deduplicated and sorted, and any at or beyond list.Count are dropped before removal.
        /// </summary>
        public static object cullindex(List<Curve> list, List<int> index)
        {
            List<int> ind = index;
            List<int> dupIndices = ind.Distinct().ToList();
            dupIndices.Sort();
            List<int> sortedIdx = dupIndices.ToList();
            List<int> refinedIdx = new List<int> { };
            for (int k = 0; k < sortedIdx.Count; k++)
            {

                if (sortedIdx[k] < list.Count) { refinedIdx.Add(sortedIdx[k]); }
            }
            for (int j = 0; j < refinedIdx.Count; j++)
            {
                // Each earlier removal shifts later items left by one, so the j-th index is
                // reduced by j; e.g. indices {3,1,3} become {1,3}, removing position 1 and then
                // position 2.
                list.RemoveAt(refinedIdx[j] - j);
            };
            return list;
        }

        /// <summary>
        /// Returns a copy with the first of each set of geometrically equal curves kept; the input
        /// list is not changed.
        /// </summary>
        public static List<Rhino.Geometry.Curve> removedup(List<Rhino.Geometry.Curve> curve)
        {
            var newCurve = curve.ToList();
            for (int i = 0; i < curve.Count; i++)
            {
                List<int> index = new List<int> { };
                int ii = 0;
                while (newCurve.Count > ii)
                {
                    // curve[i] comes from the untouched input, while newCurve shrinks as
                    // duplicates go, so ii indexes the current copy.
                    if (Curve.GeometryEquals(curve[i], newCurve[ii]))
                    {
                        index.Add(ii);
                    }
                    ii++;
                }
                if (index.Count > 1)
                {
                    // The earliest match is kept and only later matches are culled.
                    index.RemoveAt(0);
                    cullindex(newCurve, index);
                }
            }
            return newCurve;
        }

        /// <summary>
        /// For each curve, gathers it with the curves it meets into one tree branch, then keeps the
        /// shortest (min) or longest curve of each branch. With intersect false, only overlapping
        /// curves join the group; with intersect true, any curve that touches does.
        /// </summary>
        public static List<Rhino.Geometry.Curve> removeOverlap(List<Rhino.Geometry.Curve> curve, bool min, bool intersect)
        { 
            double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            curve = removedup(curve); 
        var newCurve = curve.ToList();
            var tree = new Grasshopper.DataTree<Rhino.Geometry.Curve>();
            for (int i = 0; i < curve.Count; i++)
            {
                int ii = 0;
                while (newCurve.Count > ii)
                {
                    // Every deduplicated curve is tested against all of newCurve, including
                    // itself.
                    var seccs = Intersection.CurveCurve(curve[i], newCurve[ii], tol, tol);
                    if (seccs.Count != 0)
                    {
                        if (!intersect)
                        {
                            if (seccs[0].IsOverlap && !Curve.GeometryEquals(curve[i], newCurve[ii]))
                            {
                                tree.Add(newCurve[ii], new Grasshopper.Kernel.Data.GH_Path(i));
                            }
                            // curve[i] is added once per intersecting partner, so a branch can
                            // hold it several times; this does not change which length is picked.
                            tree.Add(curve[i], new Grasshopper.Kernel.Data.GH_Path(i));
                        }
                        else
                        {
                            if (!Curve.GeometryEquals(curve[i], newCurve[ii]))
                            {
                                tree.Add(newCurve[ii], new Grasshopper.Kernel.Data.GH_Path(i));
                            }
                            tree.Add(curve[i], new Grasshopper.Kernel.Data.GH_Path(i));
                        }
                    }
                    ii++;
                }
                
            }
            List<Curve> removedOL = new List<Curve>();
            for (int i = 0; i < tree.BranchCount; i++)
            {
            List<double> len = new List<double> { };
            // EnsurePath returns the branch at path i, creating it if absent.
            var treeBranch = tree.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(i));
            foreach (var crv in treeBranch)
                {
                len.Add(crv.GetLength());
                }
                if (min) removedOL.Add(treeBranch[len.IndexOf(len.Min())]); else removedOL.Add(treeBranch[len.IndexOf(len.Max())]);
            }
            // Different branches can pick the same curve, so the winners are deduplicated again.
            return removedup(removedOL);
        }

        /// <summary>
        /// Splits every curve at each point where it meets another curve, testing each unordered
        /// pair once; curves that meet nothing are kept whole.
        /// </summary>
        public static List<Rhino.Geometry.Curve> splitAtIntersections(List<Rhino.Geometry.Curve> crv, double tol)
        {
            List<double>[] crvsplAt = new List<double>[crv.Count];
            for (int i = 0; i < crv.Count - 1; i++)
            {
                for (int j = (i + 1); j < crv.Count; j++)
                {
                    var intersections = Intersection.CurveCurve(crv[i], crv[j], tol, tol);
                    if (intersections != null && intersections.Count > 0)
                    {
                        if (crvsplAt[i] == null) crvsplAt[i] = new List<double>();
                        if (crvsplAt[j] == null) crvsplAt[j] = new List<double>();
                        for (int k = 0; k < intersections.Count; k++)
                        {
                            crvsplAt[i].Add(intersections[k].ParameterA);
                            crvsplAt[j].Add(intersections[k].ParameterB);
                            // For an overlap, the overlap's end parameter is added as well, so the
                            // shared stretch becomes a piece of its own.
                            if (intersections[k].IsOverlap)
                            {
                                crvsplAt[i].Add(intersections[k].OverlapA[1]);
                                crvsplAt[j].Add(intersections[k].OverlapB[1]);
                            }
                        }
                    }
                }
            }
            List<Curve> refinedCurves = new List<Curve>();
            for (int i = 0; i < crv.Count; i++)
            {
                if (crvsplAt[i] == null) refinedCurves.Add(crv[i]);
                else
                {
                    refinedCurves.AddRange(crv[i].Split(crvsplAt[i]));
                }
            }
            return refinedCurves;
        }



        /// <summary>
        /// union splits at intersections first and joins after each stage; Overlap runs
        /// removeOverlap; Simplify uses toleranceS with the document's angle tolerance.
        /// </summary>
        public static List<Rhino.Geometry.Curve> overkill(List<Rhino.Geometry.Curve> curve, bool Overlap, bool intersect, bool min, bool union, double tolerance, bool Simplify, double toleranceS)
        {
            Curve outputCurve = null;
            //Create Output curve list
            List<Curve> OUTPUTCURVE = new List<Curve>();
            if (union) curve = splitAtIntersections(curve, tolerance);
         List<Curve> unique = removedup(curve);
            if (union) unique = Curve.JoinCurves(unique).ToList();
            List<Curve> second_curve = unique;
            //Step 2 Remove Overlapping
            if (Overlap)
            {
               List<Curve> overlap = removeOverlap(unique, min, intersect);
                if (union) overlap = Curve.JoinCurves(overlap).ToList();
                second_curve = overlap;
            }
            //Step 3 Simplify
            if (Simplify)
            {
                foreach (Curve item in second_curve)
                {
                    outputCurve = item.Simplify(Rhino.Geometry.CurveSimplifyOptions.All, toleranceS, Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                    // A null from Simplify keeps the curve as it was.
                    outputCurve = outputCurve == null ? item : outputCurve;
                    OUTPUTCURVE.Add(outputCurve);
                }
                second_curve = OUTPUTCURVE;
            }
            return second_curve;
        }
    }
}
