/*
 * Pulls a geometry toward a base Brep by moving its points along a direction or to the closest
 * point, weighting the pull by each point's height in the geometry's bounding box. SolveInstance
 * converts the incoming Grasshopper goo to RhinoCommon geometry, clamps the numeric inputs,
 * duplicates the geometry and applies a fresh InvariantDirectionalMorpher to it once per
 * iteration. The morpher's MorphPoint tries several strategies in turn, treating an exception in
 * one as a miss, and returns the point unchanged when all fail. Points in the bottom snap band
 * land exactly on the target; above it the fraction moved depends on height, scaled by the factor
 * and shaped by the falloff exponent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect; // for Intersection.ProjectPointsToBreps

using Rhino.Geometry.Morphs;

namespace Flexibility.Panel
{
public class Directional_Morpher_ : GH_Component
{
    public Directional_Morpher_() : base("Directional Morpher+", "DirectionalMorpher+", "Flexibility\n\u000C Directional Morpher plus", "Flexibility", "Panel")
    {
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;
    protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.DirectionalMorpherplus;

    public override Guid ComponentGuid => new Guid("5122AF00-ACCD-4541-83FE-DD6642243267");

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddGenericParameter("Geometry", "G", "Input geometry", GH_ParamAccess.item);
        pManager.AddBrepParameter("Base", "B", "Base Brep for morphing", GH_ParamAccess.item);
        pManager.AddVectorParameter("Direction", "D", "Morph direction", GH_ParamAccess.item, Vector3d.ZAxis);
        pManager.AddNumberParameter("Tolerance", "Tol", "Search tolerance", GH_ParamAccess.item, 0.001);
        pManager.AddIntegerParameter("Iterations", "It", "Number of iterations", GH_ParamAccess.item, 1);
        pManager.AddIntegerParameter("Method", "M", "0=Projection, 1=ClosestPoint", GH_ParamAccess.item, 0);
        var methodParam = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[5];
        methodParam.AddNamedValue("0 = Projection", 0);
        methodParam.AddNamedValue("1 = ClosestPoint", 1);
        pManager.AddNumberParameter("Factor", "F", "Morphing factor (0..1)", GH_ParamAccess.item, 1.0);
        pManager.AddNumberParameter("SnapExtent", "SE", "Bottom extent fraction to snap fully (0..1)", GH_ParamAccess.item, 0.03);
        pManager.AddNumberParameter("Falloff", "FO", "Falloff exponent", GH_ParamAccess.item, 1.0);
        pManager.AddBooleanParameter("Preserve", "P", "PreserveStructure", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddGeometryParameter("Result", "R", "Morphed geometry", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        GeometryBase geomA = null; IGH_GeometricGoo geoB = null;
        if (da.GetData(0, ref geoB))
        {
            // Circles, rectangles, arcs and lines become NURBS curves and boxes and extrusions
            // become Breps so they can be morphed; any other goo type leaves geomA null and yields
            // a null result.
            switch (geoB)
            {
                case GH_Circle c: geomA = c.Value.ToNurbsCurve(); break;
                case GH_Rectangle r: geomA = r.Value.ToNurbsCurve(); break;
                case GH_Arc a: geomA = a.Value.ToNurbsCurve(); break;
                case GH_Line l: geomA = l.Value.ToNurbsCurve(); break;
                case GH_Box b: geomA = b.Value.ToBrep(); break;
                case GH_Surface s: geomA = s.Value; break;
                case GH_Point p: geomA = new Rhino.Geometry.Point(p.Value); break;
                case GH_Curve crv: geomA = crv.Value; break;
                case GH_Mesh m: geomA = m.Value; break;
                case GH_Brep brp: geomA = brp.Value; break;
                case GH_SubD sd: geomA = sd.Value; break;
                case GH_Extrusion ext: geomA = ext.Value.ToBrep(); break;
            }
        }
        Brep targetBrep = null; Vector3d dir = Vector3d.ZAxis; double tol = 0.001; int iter = 1; int method = 0;
        double factor = 1.0; double snapExtent = 0.03; double falloff = 1.0; bool preserve = true;
        da.GetData(1, ref targetBrep);
        da.GetData(2, ref dir);
        da.GetData(3, ref tol);
        da.GetData(4, ref iter);
        da.GetData(5, ref method);
        da.GetData(6, ref factor);
        da.GetData(7, ref snapExtent);
        da.GetData(8, ref falloff);
        da.GetData(9, ref preserve);

        // A missing geometry or base Brep clears the output instead of raising an error.
        if (geomA == null || targetBrep == null) { da.SetData(0, null); return; }

        // Inputs are clamped here and again in the morpher constructor: at least one pass, factor
        // and snap extent within 0..1, falloff not negative, and a zero direction replaced by
        // world Z.
        int n = Math.Max(1, iter);
        double f = Math.Max(0.0, Math.Min(1.0, factor));
        double snap = Math.Max(0.0, Math.Min(1.0, snapExtent));
        double fo = Math.Max(0.0, falloff);
        if (!dir.Unitize()) dir = Vector3d.ZAxis;

        // Working on a duplicate leaves the input geometry unchanged.
        var partA = geomA.Duplicate();
        for (int i = 0; i < n; i++)
        {
            // A new morpher is built each pass with the bounding box of the already morphed
            // geometry, so height weights follow its current shape; the tolerance is floored at
            // 1e-6.
            var morpher = new InvariantDirectionalMorpher(new List<Brep> { targetBrep }, dir, Math.Max(1e-6, tol), method, f, snap, fo, preserve, partA.GetBoundingBox(true));
            morpher.Morph(partA);
        }
        da.SetData(0, partA);
    }

    /// <summary>
    /// SpaceMorph whose MorphPoint moves each point toward the target Brep, with
    /// ComputeLocalFactorByHeight deciding how far.
    /// </summary>
    private class InvariantDirectionalMorpher : SpaceMorph
    {
        private readonly List<Brep> m_target;
        private readonly Vector3d m_dir;
        private readonly double m_tol;
        private readonly int m_method;
        private readonly double m_factor;
        private readonly double m_snapExtent;
        private readonly double m_falloff;
        private readonly BoundingBox m_bbox;
        /// <summary>
        /// ThreadStatic gives each thread its own one-element buffer for ProjectPointsToBreps; such
        /// a field starts null on every thread, hence the null checks before each use.
        /// </summary>
        [ThreadStatic]
        private static Point3d[] g_arr; // reuse buffer per thread

        public InvariantDirectionalMorpher(List<Brep> target, Vector3d dir, double tol, int method, double factor, double snapExtent, double falloff, bool preserve, BoundingBox bbox)
        {
            m_target = target ?? new List<Brep>();
            m_dir = dir; if (!m_dir.Unitize()) m_dir = Vector3d.ZAxis;
            m_tol = tol; m_method = method; m_factor = Math.Max(0.0, Math.Min(1.0, factor));
            m_snapExtent = Math.Max(0.0, Math.Min(1.0, snapExtent));
            m_falloff = Math.Max(0.0, falloff);
            // PreserveStructure is the SpaceMorph setting, passed through from the Preserve input.
            PreserveStructure = preserve; m_bbox = bbox;
        }

        /// <summary>
        /// Maps a world Z to a move fraction using the bounding box captured at construction,
        /// independent of the morph direction. Example: box Z 0..10, snap 0.03, factor 1, falloff
        /// 1; z = 5 gives t = 0.5 and 0.5 / 0.97 ≈ 0.515, while z = 0.2 gives t = 0.02, inside the
        /// snap band, so 1.
        /// </summary>
        private double ComputeLocalFactorByHeight(double pointZ)
        {
            double totalH = m_bbox.Max.Z - m_bbox.Min.Z;
            double t = 0.0;
            if (totalH > 1e-12) t = (pointZ - m_bbox.Min.Z) / totalH;
            t = Math.Max(0.0, Math.Min(1.0, t));
            // Inside the snap band the result is 1 regardless of the factor; a flat box puts every
            // point here because t stays 0.
            if (t <= m_snapExtent) return 1.0; // strictly at base
            double remH = 1.0 - m_snapExtent;
            if (remH <= 1e-12) return 1.0; // degenerate
            double local = (1.0 - t) / remH; // 1 at edge of snap zone, 0 by top
            local = Math.Max(0.0, Math.Min(1.0, local));
            // Falloff above 1 makes the fraction drop faster just above the snap band, below 1
            // slower; 0 turns every value into 1 before scaling by the factor.
            if (m_falloff != 1.0) local = Math.Pow(local, m_falloff);
            double eff = m_factor * local;
            return Math.Max(0.0, Math.Min(1.0, eff));
        }

        public override Point3d MorphPoint(Point3d input)
        {
            // Method 1 searches for the closest point first; every other value, including 0,
            // projects along the direction first.
            if (m_target == null || m_target.Count == 0) return input;
            if (m_method == 1) // ClosestPoint with fallback
            {
                ComponentIndex ci;
                Point3d cp = Point3d.Unset;
                double s, u, v;
                Vector3d normal;
                bool ok = false;
                try
                {
                    // Only the first Brep in the list is searched; a maximum distance of 0 places
                    // no limit on the search.
                    ok = m_target[0].ClosestPoint(input, out cp, out ci, out s, out u, 0.0, out normal);
                }
                catch { ok = false; }
                if (ok)
                {
                    if (input.DistanceTo(cp) < 1e-12) return input; // no movement
                    double loc = ComputeLocalFactorByHeight(input.Z);
                    // Fractions at or above 0.999999 return the target point exactly instead of
                    // interpolating to a point just short of it.
                    if (loc >= 0.999999) return cp; // strict target
                    return input + (cp - input) * loc;
                }
                // Fallback manual search
                double best = double.MaxValue; Point3d bestPt = input;
                try
                {
                    foreach (var face in m_target[0].Faces)
                    {
                        double uu, vv;
                        if (face.ClosestPoint(input, out uu, out vv))
                        {
                            var pt = face.PointAt(uu, vv);
                            double dist = input.DistanceTo(pt);
                            if (dist < best) { best = dist; bestPt = pt; }
                        }
                    }
                }
                catch { }
                // A best distance of 1e-12 or less also skips this branch, so such a point goes on
                // to the projection below.
                if (best < double.MaxValue && best > 1e-12)
                {
                    double loc = ComputeLocalFactorByHeight(input.Z);
                    if (loc >= 0.999999) return bestPt;
                    return input + (bestPt - input) * loc;
                }
                // Last resort downward projection
                try
                {
                    if (g_arr == null) g_arr = new Point3d[1];
                    g_arr[0] = input;
                    // Projects along m_dir within m_tol; only the first point returned is used.
                    var pts = Intersection.ProjectPointsToBreps(m_target.ToArray(), g_arr, m_dir, m_tol);
                    if (pts != null && pts.Length > 0)
                    {
                        var p0 = pts[0];
                        if (input.DistanceTo(p0) < 1e-12) return input;
                        double loc = ComputeLocalFactorByHeight(input.Z);
                        if (loc >= 0.999999) return p0;
                        return input + (p0 - input) * loc;
                    }
                }
                catch { }
                return input;
            }
            // Projection first
            // Reuse static buffer (not strictly needed) but provides consistency with generic morpher
            if (g_arr == null) g_arr = new Point3d[1];
            g_arr[0] = input;
            Point3d[] cpa = null;
            try
            {
                // Projects along the unit direction onto every target Brep; an exception counts as
                // no hit.
                cpa = Intersection.ProjectPointsToBreps(m_target.ToArray(), g_arr, m_dir, m_tol);
            }
            catch { cpa = null; }
            if (cpa != null && cpa.Length > 0)
            {
                Point3d p = cpa[0];
                double loc = ComputeLocalFactorByHeight(input.Z);
                if (loc >= 0.999999) return p; // strict target
                double dist = input.DistanceTo(p);
                // A hit within half the tolerance is taken exactly, even when the height fraction
                // would move the point only partway.
                if (dist <= m_tol * 0.5) return p; // never partial if within tol
                return input + (p - input) * loc;
            }
            // Projection failed fallback
            ComponentIndex ci2;
            Point3d cp2 = Point3d.Unset;
            double s2, u2, v2;
            Vector3d n2;
            bool ok2 = false;
            try
            {
                // This fallback search is limited to m_tol, so points farther than that from the
                // first Brep stay where they are.
                ok2 = m_target[0].ClosestPoint(input, out cp2, out ci2, out s2, out u2, m_tol, out n2);
            }
            catch { ok2 = false; }
            if (ok2)
            {
                if (input.DistanceTo(cp2) < 1e-12) return input;
                double loc = ComputeLocalFactorByHeight(input.Z);
                if (loc >= 0.999999) return cp2;
                return input + (cp2 - input) * loc;
            }
            return input; // give up
        }
    }
}
}
