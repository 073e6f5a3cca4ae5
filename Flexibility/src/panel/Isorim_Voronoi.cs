/*
 * Builds Voronoi panels in Grasshopper whose cell density follows the distance to attractor
 * geometry. SolveInstance reads eleven inputs, turns the attractor goo into RhinoCommon geometry
 * and hands everything to RunScript. For each round, RunScript builds a bounded Voronoi of the
 * current points, scales each cell about its centre, and measures each centre's distance to the
 * attractors. It remaps that distance into a point count per cell. Each cell is meshed and sampled
 * with that many area-weighted random points, which seed the next round, and those points can also
 * be turned into a sub-Voronoi clipped to the parent cell. The Voronoi, Pull Point and Trim with
 * Regions steps are run as built-in Grasshopper components through NodeInCode.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.NodeInCode ;
using Grasshopper.Kernel.Parameters;
using System.Net.Configuration;
namespace Flexibility.Panel
{
    public class Isorim_Voronoi : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs, sub-tabs will be created.
        /// </summary>
        public Isorim_Voronoi()
          : base("Isorim Voronoi", "IsorimVoronoi",
              "Flexibility\n\n Isotrim Voronoi by Geometry List by minimum Distance from Attractor Geometry (Advance) +",
              "Flexibility", "Panel")
        {
        }



        /// <summary>
        /// Set exposure for this component.
        /// </summary>
        public override GH_Exposure Exposure
        {
            // senary places the component in the sixth exposure group of the Panel sub-tab.
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Use the pManager object to register your input parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
            pManager.AddPointParameter("Points", "P", "Base points for Voronoi", GH_ParamAccess.list);
            // Number of Voronoi rounds; a value below 1 leaves RunScript's loop unexecuted, so the
            // output is an empty list.
            pManager.AddIntegerParameter("Iterations", "N", "Number of iterations", GH_ParamAccess.item);

            pManager.AddNumberParameter("Scale", "S", "Scale factor for Voronoi cells", GH_ParamAccess.item);

            pManager.AddNumberParameter("SubScale", "SS", "Scale factor for sub subdivided Voronoi", GH_ParamAccess.item);

            // Target range of point counts per cell; distances are mapped linearly into it, so a
            // reversed interval such as 40 to 10 gives the cells nearest the attractors the most
            // points.
            pManager.AddIntervalParameter("Remap Range", "R", "Remap range for attractor influence", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Attractors", "A", "List of attractor geometries", GH_ParamAccess.list);


            // Acts as a floor on each cell's remapped point count before rounding.
            pManager.AddNumberParameter("Min", "Min", "Minimum point count limit", GH_ParamAccess.item);

            // The same seed is reused for every cell, so each cell draws the same random sequence.
            pManager.AddIntegerParameter("Seed", "Seed", "Random seed", GH_ParamAccess.item);

            pManager.AddPlaneParameter("Plane", "Pln", "Projection plane", GH_ParamAccess.item);
            pManager.AddRectangleParameter("Boundary", "B", "Boundary rectangle", GH_ParamAccess.item);

            pManager.AddBooleanParameter("SubVoronoi", "SV", "Perform sub Voronoi subdivision", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Only the geometry of the last round reaches this output.
            pManager.AddCurveParameter("Voronoi Output", "V", "Voronoi or SubVoronoi curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input
            List<Point3d> pts = new List<Point3d>();
            int n = 0;
            double Scale = 1;

            double SubScale = 1;
            Interval ptcount = new Interval();
            double min = 0;


            int seed = 0;
            Plane plane = Plane.WorldXY;
            Rectangle3d Boundry = new Rectangle3d();
            bool SubVoronoi = false;


            // The registration order above defines the indices 0 to 10 read here, so reordering
            // inputs means changing both places; a missing required input ends the solve with no
            // output.
            if (!DA.GetDataList<Point3d>(0, pts)) { return; };
            if (!DA.GetData<int>(1, ref n)) { return; };
            if (!DA.GetData<double>(2, ref Scale)) { return; };
            if (!DA.GetData<double>(3, ref SubScale)) { return; }
            if (!DA.GetData<Interval>(4, ref ptcount)) { return; }

            var atrractor = new List<GeometryBase>();
            List<IGH_GeometricGoo> geometryIn = new List<IGH_GeometricGoo>();
            // Attractors are optional: if the list cannot be read, atrractor stays empty and the
            // solve continues.
            if (DA.GetDataList(5, geometryIn))
            {
                foreach (var ig in geometryIn)
                {
                    // Circles, rectangles, arcs and lines become NURBS curves and boxes become
                    // breps, so every attractor is a GeometryBase for Pull Point; goo of any other
                    // type matches no case and is dropped.
                    switch (ig)
                    {
                        case GH_Circle circle:
                            atrractor.Add(circle.Value.ToNurbsCurve());
                            break;
                        case GH_Rectangle rect:
                            atrractor.Add(rect.Value.ToNurbsCurve());
                            break;
                        case GH_Arc arc:
                            atrractor.Add(arc.Value.ToNurbsCurve());
                            break;
                        case GH_Line line:
                            atrractor.Add(line.Value.ToNurbsCurve());
                            break;
                        case GH_Box box:
                            atrractor.Add(box.Value.ToBrep());
                            break;
                        case GH_Surface surf:
                            atrractor.Add(surf.Value);
                            break;

                        case GH_Point pt:
                            atrractor.Add(new Rhino.Geometry.Point(pt.Value));
                            break;

                        case GH_Curve curve:
                            atrractor.Add(curve.Value);
                            break;

                        case GH_Mesh mesh:
                            atrractor.Add(mesh.Value);
                            break;

                        case GH_Brep brep:
                            atrractor.Add(brep.Value);
                            break;

                        case GH_SubD subd:
                            atrractor.Add(subd.Value);
                            break;

                        case GH_Extrusion extrusion:
                            atrractor.Add(extrusion.Value);
                            break;
                    }
                }
            }




            if (!DA.GetData<double>(6, ref min)) return;
            if (!DA.GetData<int>(7, ref seed)) return;
            if (!DA.GetData<Plane>(8, ref plane)) return;
            if (!DA.GetData<Rectangle3d>(9, ref Boundry)) return;
            if (!DA.GetData<bool>(10, ref SubVoronoi)) return;


            #endregion

            // RunScript reports through a ref object; both of its branches assign a List<Curve>,
            // so the type test below passes whenever RunScript returns normally.
            object a = null;
            RunScript(   pts ,    n ,    Scale,     SubScale,     ptcount,     atrractor ,min, seed,plane,Boundry,SubVoronoi, ref a);


            if (a is List<Curve> voroni) DA.SetDataList(0, voroni);
        }



        /// <summary>
        /// In each round vr is the fresh Voronoi of pts, vc the scaled cells and sv the output
        /// curves; sv is recreated and vr reassigned every round, so only the final round's
        /// geometry is returned. The points sampled inside the cells replace pts, so the seed count
        /// grows: 10 cells of 20 points each seed 200 cells in the next round.
        /// </summary>
        private void RunScript(List<Point3d> pts, int n, double Scale, double SubScale, Interval ptcount, List<GeometryBase> atrractor, double min, int seed, Plane plane, Rectangle3d boundry, bool SubVoronoi, ref object a)
        {
            var sv = new List<Curve>();
            var voroniPolys = new List<Polyline>();

            var vr = new List<Polyline>();
            var vc = new List<Polyline>();

            int x = 1;
            var clist = new List<Point3d>();

            while (x <= n)
            {
                sv = new List<Curve>();
                clist.Clear();

                // 5000 is passed as the Voronoi component's radius input; cells are bounded by the
                // rectangle on the given plane.
                vr = Voronoi.VoronoiFlat(pts, 5000, boundry, plane);






            // Polyline is a reference type and the lambda returns v itself, so scaling here also
            // changes the polylines held in vr. With Scale 0.8, each cell shrinks by a fifth
            // toward its centre. Null entries, from curves that could not be read as polylines,
            // are passed through as null.
            vc = vr.Select(v => 
                {
                    if (v == null)
                        return null;

                    // 1. Compute the centroid once
                    Point3d c = v.CenterPoint();

                    // 2. Record it
                    clist.Add(c);

                    // 3. Scale the polyline in-place around its own CENTER
                    v.Transform(Transform.Scale(c, Scale));

                    // 4. Return the original polyline (now scaled)
                    return v;
                })
                .ToList();


                // One distance per centroid, in clist order; EditAtt[i] is later read for the i-th
                // cell of vc, so the lists are paired by index.
                var att = subdivide.Distance(clist, atrractor, out var clos);
                // Example: distances 2, 5 and 8 with range 10 to 40 remap to 10, 25 and 40.
                var EditAtt = subdivide.Remap(att, ptcount);



                var ptn = new List<Point3d>();

                int i = 0;

                foreach (var v in vc)
                {
                    var v_cen = v.CenterPoint();

                    var vcnur = v.Duplicate().ToNurbsCurve();


                    vcnur.Transform(Transform.Scale(v_cen,0.92));

                    // "Min" is a floor on the point count: 12.4 with Min 20 gives 20.
                    int nT = (int)Math.Round(Math.Max(EditAtt[i] , min), 0);


                    // The scaled cell outline is meshed so its area can be sampled; the points
                    // therefore land inside the shrunk cell.
                    var md = Mesh.CreateFromClosedPolyline(v);


                    // Returns at most nT points, possibly fewer, because each face's share is
                    // truncated.
                    var mp = MeshPopulateUltraFast(md, nT, seed);


                    if (SubVoronoi == true)
                    {
                        // The sub-Voronoi is built over the whole boundary rectangle and then
                        // clipped back to the parent cell by intesecR.
                        var vrr = Voronoi.VoronoiFlat(mp, 5000, boundry, plane);


                        // Each sub-cell may yield zero or more joined pieces; SelectMany flattens
                        // them into one list that vvvvPL then follows index by index.
                        var vvvv = vrr.SelectMany(k => trimbyRegions.intesecR( k.ToNurbsCurve() , new List<Curve>() { v.ToNurbsCurve() } , plane )).ToList();


                        var vvvvPL = vvvv.Select(g =>

                    {
                        g.TryGetPolyline(out Polyline p);

                        // The centre of each clipped piece becomes the pivot for the SubScale
                        // scaling below, matched to vvvv through the counter ccc.
                        return p.CenterPoint();
                    }

                    ).ToList();


                        int ccc = 0;




                        var scalsv = new List<Curve>();



                        foreach (var vvv in vvvv)
                        {
                            var tran = Transform.Scale(vvvvPL[ccc] , SubScale);

                            // Scaling a duplicate leaves the clipped piece in vvvv unchanged.
                            var vvvvDup = vvv.DuplicateCurve();

                            vvvvDup.Transform(tran);
                            scalsv.Add(vvvvDup);

                            ccc++;


                        }

                        sv.AddRange(scalsv);



                    }


                    // The sampled points of every cell become the next round's seeds, whether or
                    // not SubVoronoi is on.
                    ptn.AddRange(mp);


                    i++;
                }

               


                // The scaled main cells are added after the sub-cells, so the SubVoronoi output
                // holds both.
                sv.AddRange(vc.ConvertAll(w => w.ToNurbsCurve()));

               
                pts = ptn;


                voroniPolys.AddRange(vc);
                x++;
            }


            // With SubVoronoi on the output is sv; otherwise it is the last round's vr, whose
            // polylines were already scaled in place.
            a = SubVoronoi == true ? new List<Curve>(sv) : vr.ConvertAll<Curve>(pl => pl.ToNurbsCurve());





        }

        /// <summary>
        /// Triangulates a copy of the mesh, builds cumulative face areas, and gives face fi the
        /// integer part of nPoints times its area share. Example: 10 points over three equal faces
        /// gives 3.33 per face, so 3 each and 9 in all; a face whose share is below 1 gets none.
        /// </summary>
        private List<Point3d> MeshPopulateUltraFast(Mesh mesh, int nPoints, int seed)
        {
            var tri = mesh.DuplicateMesh();
            tri.Faces.ConvertQuadsToTriangles();

            // A new Random with the given seed makes the sample repeatable for the same mesh and
            // count.
            var rnd = new Random(seed);
            int faceCount = tri.Faces.Count;
            var cumulative = new double[faceCount];
            double total = 0;

            for (int fi = 0; fi < faceCount; fi++)
            {
                total += FaceArea(fi, tri);
                cumulative[fi] = total;
            }

            var result = new List<Point3d>(nPoints);

            for (int fi = 0; fi < faceCount; fi++)
            {
                double before = fi > 0 ? nPoints * cumulative[fi - 1] / total : 0;
                double upTo = nPoints * cumulative[fi] / total;

                int count = (int)(upTo - before);

                if (count > 0) AddRandomPoints(tri, fi, count, rnd, result);
            }

            return result;
        }

        /// <summary>
        /// Sums triangle A-B-C and, for a quad, triangle A-C-D; after ConvertQuadsToTriangles only
        /// the first triangle applies.
        /// </summary>
        private double FaceArea(int i, Mesh m)
        {
            var face = m.Faces[i];

            Point3d p0 = m.Vertices[face.A];
            Point3d p1 = m.Vertices[face.B];
            Point3d p2 = m.Vertices[face.C];

            double area = TriangleArea(p0, p1, p2);

            if (face.IsQuad) area += TriangleArea(p0, p2, m.Vertices[face.D]);

            return area;
        }

        /// <summary>
        /// Heron's formula on the three side lengths: sides 3, 4 and 5 give s = 6 and area
        /// sqrt(6*3*2*1) = 6. Math.Max clamps a tiny negative product from rounding on
        /// near-degenerate triangles to zero.
        /// </summary>
        private double TriangleArea(Point3d a, Point3d b, Point3d c)
        {
            double ab = a.DistanceTo(b);
            double bc = b.DistanceTo(c);
            double ca = c.DistanceTo(a);

            double s = (ab + bc + ca) * 0.5;

            return Math.Sqrt(Math.Max(s * (s - ab) * (s - bc) * (s - ca), 0));
        }

        /// <summary>
        /// Samples the triangle uniformly: u and w weight the two edges from p0, and a pair with u
        /// + w &gt; 1 lies in the mirrored half of the parallelogram and is folded back, so 0.7 and
        /// 0.6 become 0.3 and 0.4. Only vertices A, B and C are read, so the mesh must already be
        /// triangulated.
        /// </summary>
        private void AddRandomPoints(Mesh m, int faceIndex, int count, Random rnd, List<Point3d> target)
        {
            var face = m.Faces[faceIndex];

            Point3d p0 = m.Vertices[face.A];
            Point3d p1 = m.Vertices[face.B];
            Point3d p2 = m.Vertices[face.C];

            Vector3d e0 = p2 - p0;
            Vector3d e1 = p1 - p0;

            for (int k = 0; k < count; k++)
            {
                double u = rnd.NextDouble();
                double w = rnd.NextDouble();

                if (u + w > 1)
                {
                    u = 1 - u;
                    w = 1 - w;
                }

                target.Add(p0 + e0 * u + e1 * w);
            }
        }

        public class Voronoi
        {

            /// <summary>
            /// Runs the built-in Voronoi component by name with points, radius, boundary and plane;
            /// the array order must match that component's inputs. If the component is not found,
            /// an empty array is returned.
            /// </summary>
            public static object[] vp(List<Point3d> Points, double radios, Rectangle3d Boundary, Plane plan)
            {
                var func = Components.FindComponent("Voronoi");

                object[] input = { Points, radios, Boundary, plan };

                if (func != null)
                {
                    string[] message;
                    object[] output = func.Evaluate(input, true, out message);

                    return output;


                }

                return new object[0];
            }

            /// <summary>
            /// Takes the first output tree, flattens it and converts each cell curve to a polyline;
            /// TryGetPolyline leaves the entry null when a curve is not polyline-like, which is why
            /// the caller checks for null.
            /// </summary>
            public static List<Polyline> VoronoiFlat(List<Point3d> Points, double radios, Rectangle3d Boundary, Plane plan)
            {

                var vor = vp(Points, radios, Boundary, plan)[0] as DataTree<object>;

                var vorList = vor.AllData().Select(i =>
                    {
                        Curve p = (Curve)i;


                        p.TryGetPolyline(out Polyline pl);

                        return pl;


                    }).ToList();

                return vorList;


            }


        }




        public static class subdivide
        {


            /// <summary>
            /// Maps each value linearly from the list's own min-max range onto target. If all
            /// values are equal or target is a single value, every entry becomes target.Mid, which
            /// avoids dividing by a zero length. Min and Max need a non-empty list.
            /// </summary>
            public static List<double> Remap(List<double> list, Interval target)
            {
                var Remap = new List<double>();

                var source = new Interval(list.Min(), list.Max());

                foreach (var num in list)
                {
                    if (source.IsSingleton || target.IsSingleton == true)
                    {
                        Remap.Add(target.Mid);
                        continue;


                    }


                    var t = (num - source.T0) / source.Length;

                    Remap.Add(target.T0 + t * target.Length);
                }
                return Remap;
            }
            /// <summary>
            /// Evaluates the built-in Pull Point component on points B and geometries D; returns
            /// its whole output array, or null when the component is not found.
            /// </summary>
            public static object pull(List<Point3d> B, List<GeometryBase> D)
            {
                var func = Components.FindComponent("PullPoint");

                object[] input = { B, D };

                if (func != null)
                {
                    string[] message;
                    object[] output = func.Evaluate(input, true, out message);
                    return output;
                }



                return null;


            }
            /// <summary>
            /// Both output trees are flattened with AllData: distances become the return value and
            /// closest points go to ClosestPoint, each in the order the component produced them.
            /// </summary>
            public static List<double> Distance(List<Point3d> Point, List<GeometryBase> Geometry, out List<Point3d> ClosestPoint)
            {

                // Output 0 of PullPoint holds the closest points and output 1 the distances. The
                // component is evaluated twice, once for each output.
                var pt = ((dynamic)pull(Point, Geometry))[0];
                var dt = ((dynamic)pull(Point, Geometry))[1];

                var dist = new List<double>();

                var pts = new List<Point3d>();

                var dis = dt;

                dynamic ts = dis;

                foreach (var n in ts.AllData())
                {
                    dist.Add(n);
                }


                dynamic tmp2 = pt;

                foreach (var c in tmp2.AllData()) { pts.Add(c); }


                ClosestPoint = pts;

                return dist;

            }



        }




        public class trimbyRegions
        {
            /// <summary>
            /// Trims crv by the regions and each region by crv, then joins the inside pieces of
            /// both, so the joined result outlines where the two curves overlap.
            /// </summary>
            public static List<Curve> intesecR(Curve crv, List<Curve> region, Plane plan)
            {
                var RGCV = new List<Curve>();
                List<Curve> CI,CO;
                TrimRegions(crv, region, plan, out CI, out CO);




                foreach(var x in region)
                {
                    List<Curve> Cin, Cout;

                    TrimRegions(x, new List<Curve>() {crv }, plan, out Cin, out Cout);

                    CO.AddRange(Cout);
                    CI.AddRange(Cin);

                }





                RGCV.AddRange(Curve.JoinCurves(CI));




                return RGCV;


            }

            /// <summary>
            /// Splits the two output trees of Trim with Regions into plain lists: output 0 goes
            /// into Ci and output 1 into Co.
            /// </summary>
            public static void TrimRegions(Curve crv, List<Curve> region, Plane plan, out List<Curve> Ci, out List<Curve> Co)
            {



                Ci = new List<Curve>();
                Co = new List<Curve>();
                dynamic t = TrimRegion(crv, region, plan);

                foreach (object i in t[0].AllData()) Ci.Add(i as Curve);
                foreach (object i in t[1].AllData()) Co.Add(i as Curve);

            }

            /// <summary>
            /// Runs the built-in Trim with Regions component with curve, regions and plane; returns
            /// the output array, or null when the component is not found.
            /// </summary>
            public static object TrimRegion(Curve Crv, List<Curve> regions, Plane plan)
            {
                var func = Components.FindComponent("TrimwithRegions");

                object[] input = { Crv, regions, plan };

                if (func != null)
                {
                    string[] message;
                    object[] output = func.Evaluate(input, true, out message);
                    return output;
                }

                return null;

            }

        }
        protected override Bitmap Icon => Properties.Resources.isotrim_Voronoi;
        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this Guid, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("569B6A90-17F4-4D15-838A-2AF66BB2BCE3");
    }
}
