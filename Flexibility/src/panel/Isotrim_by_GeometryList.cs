// Ignore Spelling: Srf Geo min isotrim

using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.NodeInCode;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.Panel
{
    /// <summary>
    /// Grasshopper component that cuts surfaces into a grid of patches, then, over several passes,
    /// subdivides each patch again more or less finely depending on how close its centre lies to a
    /// set of attractor geometries.
    /// </summary>
    public class Isotrim_by_GeometryList : GH_Component
    {
        public Isotrim_by_GeometryList()
            : base(
                name: "Isotrim by Geometry List+",
                nickname: "Isotrim by Geometry+",
                description: "Flexibility\n" +
                             "\f Isotrim by Geometry List  by minimum Distance from Attractor Geometry(Advance) +", 
                category: "Flexibility",
                subCategory: "Panel")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Inputs 0 and 1 are optional; when no surface comes in, SolveInstance builds a
            // default square so the component still produces output.
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry for Atrractor", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U-First", "U", "first Divide Surface in U parameters", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("V-First", " V", "first Divide Surface in V parameters", GH_ParamAccess.item, 6);
            // Each interval gives, for one pass, the range that clamped distances are remapped
            // into; its ends are truncated to integers and become per-patch division counts.
            pManager.AddIntervalParameter("Domain", "D", "Domain of divide SURFACE by Attractor", GH_ParamAccess.list, 
                new List<Interval> { new Interval(1, 6), new Interval(1, 4) });
            pManager.AddIntegerParameter("n", " n", "Count of repeat loop", GH_ParamAccess.item, 2);
            // One clamp value per pass; when there are fewer entries than passes, the last entry
            // is reused.
            pManager.AddNumberParameter("min", " min", "minimum distance to divide loop", GH_ParamAccess.list, 17.588);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<IGH_GeometricGoo> ggl = new List<IGH_GeometricGoo>();
            List<GeometryBase> geolist = new List<GeometryBase>();
            // Each incoming goo is unwrapped into a plain GeometryBase so the pull-point component
            // can take one uniform list; goo types not matched below are silently dropped.
            var datageo = da.GetDataList(1, ggl);

            if (da.GetDataList(1, ggl))
            {
                foreach (var item in ggl)
                {
                    switch (item)
                    {
                        // Circles, rectangles, arcs and lines are value types, so they are turned
                        // into NURBS curves and boxes into Breps to obtain GeometryBase objects.
                        case GH_Circle circle: geolist.Add(circle.Value.ToNurbsCurve()); break;
                        case GH_Rectangle rectangle: geolist.Add(rectangle.Value.ToNurbsCurve()); break;
                        case GH_Arc arc: geolist.Add(arc.Value.ToNurbsCurve()); break;
                        case GH_Line line: geolist.Add(line.Value.ToNurbsCurve()); break;
                        case GH_Box box: geolist.Add(box.Value.ToBrep()); break;
                        case GH_Surface srf: geolist.Add(srf.Value); break;
                        case GH_Point pt: geolist.Add(new Point(pt.Value)); break;
                        case GH_Curve crv: geolist.Add(crv.Value); break;
                        case GH_Mesh msh: geolist.Add(msh.Value); break;
                        case GH_Brep bsf: geolist.Add(bsf.Value); break;
                        case GH_SubD sbd: geolist.Add(sbd.Value); break;
                        case GH_Extrusion ext: geolist.Add(ext.Value); break;
                    }
                }
            }

            List<Surface> surfaceList = new List<Surface>();
            List<Brep> edHs = new List<Brep>();
            // geoO is the same list object as geolist, so the fallback point added below also ends
            // up among the attractors.
            List<GeometryBase> geoO = geolist;

            int MASTERCOUNTU = 2;
            int MASTERCOUNTv = 2;
            List<Interval> Domain = new List<Interval>();
            int COUNT = 2;
            List<double> distance = new List<double>();

            bool srfdata = da.GetDataList(0, edHs);

            if (!srfdata)
            {
                // Fallback when no surface is supplied: a 32 by 32 square on the world XY plane,
                // corners at (0,0) and (32,32), with its centroid (16,16,0) used as an attractor
                // point.
                Rectangle3d rect0 = new Rectangle3d(Plane.WorldXY, 32, 32);

                surfaceList.Add(Brep.CreatePlanarBreps(rect0.ToNurbsCurve(), 0.001).First().Faces[0].DuplicateSurface());
                Point3d centro2 = AreaMassProperties.Compute(surfaceList).Centroid;

                Point ptc = new Point(centro2);
                geoO.Add(ptc);
            }

            da.GetData(2, ref MASTERCOUNTU);
            da.GetData(3, ref MASTERCOUNTv);
            da.GetDataList(4, Domain);
            da.GetData(5, ref COUNT);
            da.GetDataList(6, distance);

            foreach (Brep clu in edHs)
            { surfaceList.Add(clu.Faces[0].DuplicateSurface()); }

            List<int> Domain_0 = new List<int>();
            List<int> Domain_1 = new List<int>();

            foreach (Interval item in Domain)
            { Domain_0.Add((int)item.T0); Domain_1.Add((int)item.T1); }

            var knk = isotrim.ist(surfaceList, geoO, MASTERCOUNTU, MASTERCOUNTv, Domain_0, Domain_1, COUNT, distance);

            var trim0 = knk;

            da.SetDataList(0, trim0);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.isotrim_geometry_;

        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid => new Guid("0D45B888-51C4-4DA7-8412-ED97E1883416");

        public static class isotrim
        {
            /// <summary>
            /// Splits a UV domain into u by v equal cells measured from 0, so it expects a domain
            /// starting at 0, which isotrimSrf guarantees. For u = 5 over 0 to 1, the step is 0.2
            /// and the cells are [0,0.2] through [0.8,1.0].
            /// </summary>
            public static List<UVInterval> dividdomain(UVInterval Domain, int u, int v)
            {
                var dus = new List<UVInterval>();

                var d_0 = Domain.U;
                double m_0 = d_0.Length / u;

                var d_1 = Domain.V;
                double m_1 = d_1.Length / v;

                for (double j_0 = 0.0; j_0 < d_0.Length; j_0 += m_0)
                {
                    // The step is added repeatedly as a double, so rounding can leave one extra
                    // loop start just below the length; the 0.0001 tolerance keeps the last true
                    // cell and skips any cell that would overshoot.
                    if (j_0 + m_0 > d_0.Length + 0.0001)
                    { continue; }
                    var i_0 = new Interval(j_0, j_0 + m_0);
                    for (double j_1 = 0.0; j_1 < d_1.Length; j_1 += m_1)
                    {
                        if (j_1 + m_1 > d_1.Length + 0.0001)
                        { continue; }

                        var i_1 = new Interval(j_1, j_1 + m_1);
                        dus.Add(new UVInterval(i_0, i_1));
                    }
                }
                return dus;

            }

            public static List<Surface> isotrimSrf(Surface srf, int u, int v)
            {
                Interval surfaceIntervalNormalized = new Interval(0, 1);
                // Reparameterising to 0 to 1 in both directions makes the cells from dividdomain
                // line up with the surface, and this changes the passed surface in place.
                srf.SetDomain(0, surfaceIntervalNormalized);
                srf.SetDomain(1, surfaceIntervalNormalized);

                var divdomain = dividdomain(new UVInterval(srf.Domain(0), srf.Domain(1)), u, v);
                var trim = new List<Surface>();

                foreach (var item in divdomain)
                    trim.Add(srf.Trim(item.U, item.V));

                return trim;
            }
            /// <summary>
            /// Linearly maps the list from its own min and max onto Target. With Target (1,6) and
            /// values 0, 5, 10 the result is 1, 3.5, 6; with Target (6,1) it is reversed to 6, 3.5,
            /// 1.
            /// </summary>
            public static List<double> remap(List<double> list, Interval Target)
            {
                var ls = new List<double>();
                var max = list.Max();
                var min = list.Min();
                var dist = max - min;
                // When all values are equal, using a span of 1 avoids division by zero, and every
                // value maps to Target.Min when ascending, or Target.Max when descending.
                if (dist == 0) dist = 1;
                foreach (var item in list)
                    if (Target.T0 < Target.T1) // Ascending
                        ls.Add((item - list.Min()) / dist * (Target.Max - Target.Min) + Target.Min);
                    else // Descending
                        ls.Add(Target.Max + Target.Min - ((item - list.Min()) / dist * (Target.Max - Target.Min) + Target.Min));

                return ls; // remap list from list min to list max to Min and Max
            }

            private static double RemapValues(double aValue, double leftMin, double leftMax)
            {
                double leftSpan = leftMax - leftMin;
                double valueScaled = (aValue - leftMin) / leftSpan;
                return valueScaled;
            }


            /// <summary>
            /// Cuts every input surface into u by v patches, then repeats n passes. Each pass
            /// measures the distance from every patch centre to the geometry, clamps it, remaps it
            /// into that pass's domain, and re-divides each patch into k by k pieces. If n is below
            /// 1, no pass runs and an empty list is returned.
            /// </summary>
            public static List<Surface> ist(List<Surface> srf, List<GeometryBase> geometry, int u, int v, List<int> ux, List<int> uv, int n, List<double> min)
            {
                Interval surfaceIntervalNormalized = new Interval(0, 1);
                var srfs = new List<Surface>();
                foreach (var isd in srf)
                { srfs.AddRange(isotrimSrf(isd, u, v)); }
                var srfsT = new List<Surface>();

                List<Point3d> point = new List<Point3d>();
                int count = 1;
                int q0 = 0;
                int q = 0;

                while (!(count > n))
                {
                    srfsT = new List<Surface>();

                    List<double> Isotrim_CP_distCSharp = new List<double>();
                    List<double> distance_List = new List<double>();
                    point = new List<Point3d>();
                    foreach (var isd in srfs)
                    {
                        // The domain is normalised so (0.5, 0.5) is the parametric centre of each
                        // patch.
                        isd.SetDomain(0, surfaceIntervalNormalized);
                        isd.SetDomain(1, surfaceIntervalNormalized);

                        isd.Evaluate(0.5, 0.5, 1, out Point3d pt, out Vector3d[] vec);

                        point.Add(pt);
                    }

                    List<double> Distance = new List<double>();
                    List<Point3d> CP2 = new List<Point3d>();
                    // The returned distances are in the same order as the points, and so as srfs;
                    // the index s below relies on this.
                    Distance = pullpoint.Distance(point, geometry, out CP2);

                    q = count - 1;
                    if (q >= min.Count) q = min.Count - 1;

                    foreach (var item in Distance)
                    {
                        // Distances at or above the pass's min value are capped to it, so all far
                        // patches share the same, extreme remapped count.
                        if (item >= min[q]) { distance_List.Add(min[q]); }
                        else { distance_List.Add(item); }
                    }
                    Isotrim_CP_distCSharp = distance_List;

                    q0 = count - 1;
                    if (q0 >= ux.Count) q0 = ux.Count - 1;

                    // ux and uv are indexed together and clamped only against ux.Count, so uv
                    // needs at least as many entries. Example: clamped 17.588 against Domain (1,6)
                    // maps to 6 if it is the largest distance.
                    Isotrim_CP_distCSharp = remap(Isotrim_CP_distCSharp, new Interval(ux[q0], uv[q0]));

                    int s = 0;
                    foreach (var isd in srfs)
                    {
                        // Counts are truncated toward zero, so a remapped 3.5 gives a 3 by 3
                        // split, that is 9 new patches.
                        srfsT.AddRange(isotrimSrf(isd, (int)Isotrim_CP_distCSharp[s], (int)Isotrim_CP_distCSharp[s]));
                        s++;
                    }

                    // The output of one pass becomes the input of the next, so the number of
                    // patches grows multiplicatively with each pass.
                    srfs = srfsT.ToList();
                    count++;
                }
                return srfsT;
            }
        }

        public static class pullpoint
        {
            /// <summary>
            /// Runs Grasshopper's PullPoint component through NodeInCode on the points and
            /// geometry, returning its output trees, or null if the component cannot be found.
            /// </summary>
            public static object pull(List<Point3d> B, List<GeometryBase> D)
            {
                var info = Rhino.NodeInCode.Components.FindComponent("PullPoint");
                var inputs = new object[] { B, D };
                if (info != null)

                {
                    var result = info.Evaluate(inputs, true, out string[] messages);
                    return result;
                }

                return null;
            }

            public static List<double> Distance(List<Point3d> Point, List<GeometryBase> Geometry, out List<Point3d> ClosestPoint)
            {
                // Output 0 of PullPoint holds the closest points and output 1 the distances;
                // AllData flattens each tree into a list in branch order.
                dynamic ret = pull(Point, Geometry);
                dynamic allData0 = ret[1];
                dynamic allData1 = ret[0];

                List<double> dist = new List<double>();
                List<Point3d> pts = new List<Point3d>();

                var d0 = allData0.AllData();
                foreach (var item in d0)
                {
                    dist.Add(item);
                }
                var p0 = allData1.AllData();
                foreach (var item in p0)
                {
                    pts.Add(item);
                }
                ClosestPoint = pts;
                return dist;
            }
        }
    }
}
