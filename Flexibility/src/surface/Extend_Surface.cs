/*
 * Extends a surface past chosen edges by given distances, one edge after another. SolveInstance
 * walks the edge indices, pairs each with a distance and a smooth flag, and hands the first face
 * of the current brep to ext.extendS. extendS finds the midpoint of the chosen edge, extends a
 * copy of the surface on each of its four sides, and keeps the extension whose boundary encloses
 * that midpoint, as tested by cont. Each result replaces the brep, so later indices refer to edges
 * of the already extended surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// grasshopper
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
// rhino
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino;
// extra
using Grasshopper;
using Rhino.Render;
using static Flexibility.surface.Extend_Surface.ext;


namespace Flexibility.surface
{
    public class Extend_Surface : GH_Component
    {
        public Extend_Surface()
          : base("Extend Surface", "Extend_Surface", "Flexibility\n\u000C" + "Extend_Surface by select Edges index", "Flexibility", "Surface")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Only the first face of this brep is ever extended.
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("indexEdge", "Ix", "indexEdge", GH_ParamAccess.list);
            // The Distance and Smooth lists can be shorter than the edge list, in which case their
            // last item is reused for the remaining edges.
            pManager.AddNumberParameter("Distance", "Dist", "Distance", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Smooth?", "S", "Smooth Extend?", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            List<int> ix = new List<int>();
            List<double> d = new List<double>();
            List<bool> s = new List<bool>();

            da.GetData(0, ref brep);

            da.GetDataList(1, ix);
            da.GetDataList(2, d);
            da.GetDataList(3, s);

            List<Point3d> ptA = new List<Point3d>();
            Point3d ptB = new Point3d();
            int H = 0;
            int id = 0;

            // Distances and flags are matched to edges by position and clamped to the last item.
            // Example: with ix = {0, 2, 3} and d = {1.5}, H is 0 on every pass, so all three edges
            // extend by 1.5.
            for (int i = 0; i < ix.Count; i++)
            {
                H = i <= d.Count - 1 ? i : d.Count - 1;
                id = i <= s.Count - 1 ? i : s.Count - 1;
                var extendSurface = ext.extendS(brep.Faces[0].DuplicateSurface(), ix[i], d[H], s[id], out ptB);
                // The brep is rebuilt from the extended surface, so the next index is read against
                // its edges, not against those of the input.
                brep = extendSurface.ToBrep();
                ptA.Add(ptB);
            }
            var Brep = brep;
            List<Point3d> Pts = ptA;

            // output
            da.SetData(0, Brep);
        }

        public override GH_Exposure Exposure { get => GH_Exposure.tertiary; }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.extendSurfaceE;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("15CABCE5-0A87-442B-A6CE-6372820D7AD0"); }
        }

        public static class ext
        {
            public static bool pibBrep(Brep brep, Point3d pts, double tol)
            {
                Brep[] out3, out4;
                var out1 = Brep.CreateOffsetBrep(brep, -0.1, false, false, 0.001, out out3, out out4);
                var out2 = Brep.CreateOffsetBrep(out1[0], 0.2, true, true, 0.001, out out3, out out4);

                return out2[0].IsPointInside(pts, tol, false);
            }
            public static Surface extendS(Surface srf, int ix, double d, bool s, out Point3d pts)
            {
                // The domain is reset to 0..1 only on a copy, which is used to build the edges;
                // the extension below still works on srf itself.
                Interval I = new Interval(0, 1);
                var srfD = srf.Duplicate() as Surface;
                srfD.SetDomain(0, I);
                srfD.SetDomain(1, I);
                srfD.Transform(Transform.Scale(srfD.PointAt(.5, .5), 1));

                var b = Brep.TryConvertBrep(srfD);
                Surface outputSrf = null;
                
                // Edge ix of the converted copy is reparametrized to 0..1, so parameter 0.5 is its
                // parametric middle, and that point is also passed out through pts.
                var crv =((Curve) b.Edges[ix].ToNurbsCurve()).DuplicateCurve();
                crv.Domain = I;

                var ptmid = crv.PointAt(0.5);
                pts = ptmid;

                List<Surface> listSrfExtended = new List<Surface>();

                List<IsoStatus> test = new List<IsoStatus>() 
                                    { IsoStatus.South, IsoStatus.West, IsoStatus.East, IsoStatus.North, };

                // The surface is extended by d on each of the four sides, with s choosing smooth
                // or straight continuation, which gives four candidates.
                foreach (var item in test)
                {
                    var srfs = (srf.Duplicate() as Surface).Extend(item, d, s);
                    listSrfExtended.Add(srfs);
                }

                // A candidate is kept when the edge midpoint falls inside its boundary. Extending
                // the chosen side moves that edge outward and swallows its midpoint, while
                // extending any other side leaves the midpoint on the boundary. If several
                // candidates pass, the last one in South, West, East, North order wins; if none
                // pass, null is returned.
                foreach (var i in listSrfExtended)
                {
                    if (cont(i, ptmid))
                        outputSrf= i;
                }

                return outputSrf;
            }

            /// <summary>
            /// Tests containment in a plane tangent to the surface at the point's closest location,
            /// so the boundary curve joined from the brep edges can be checked with a planar region
            /// test at tolerance 0.00001. Only the first joined curve is used, so inner trims are
            /// not considered.
            /// </summary>
            public static bool cont(Surface srf, Point3d pt)
            {
                bool pib = false;
                Plane plane = Plane.Unset;

                srf.ClosestPoint(pt, out double outU, out double outV);
                var parameterPt = srf.PointAt(outU, outV);
                var vector = srf.NormalAt(outU, outV);
                Plane planeM = new Plane(parameterPt, vector);
                var outB = Brep.TryConvertBrep(srf);

                var nurbsEdge = Curve.JoinCurves(outB.Edges)[0];

                pib = nurbsEdge.Contains(pt, planeM, 0.00001)== PointContainment.Inside;


                return pib;
            }

        }
    }

}
