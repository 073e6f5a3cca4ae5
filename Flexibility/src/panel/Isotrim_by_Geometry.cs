/*
 * Subdivides surfaces into panels whose density follows their distance to attractor geometry.
 * SolveInstance turns each attractor item into a GeometryBase, takes the first face of each input
 * brep as a surface, and passes everything to isotrim.ist. That method splits each surface into a
 * u×v grid. Then, for n rounds, it measures each panel's midpoint distance to the attractors
 * through pullpoint, remaps those distances into the Domain input, and re-splits each panel into
 * k×k pieces by its remapped value. Surfaces are reparameterised to 0..1 in place before every
 * split, which the grid arithmetic in dividdomain relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.NodeInCode;
namespace Flexibility.panel
{
    public class Isotrim_by_Geometry : GH_Component
    {
        /// <summary>
        /// Arguments are name, nickname, description, then the ribbon tab and panel that host the
        /// component.
        /// </summary>
        public Isotrim_by_Geometry()
          : base("Isotrim by Geometry", "Isotrim by Geometry",
              "Flexibility\n\f Isotrim by Geometry",
              "Flexibility", "Panel")
        {
        }

        /// <summary>
        /// Inputs are read back by index in SolveInstance, so this order is fixed: 0 surfaces, 1
        /// attractors, 2 and 3 grid counts, 4 domain, 5 rounds.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry for Atrractor", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U-First", "U", "first Divide Surface in U parameters", GH_ParamAccess.item,8);
            pManager.AddIntegerParameter("V-First", " V", "first Divide Surface in V parameters", GH_ParamAccess.item, 8);
            // Only the integer part of each end is used, so an interval of (1.9, 5.7) acts as 1 to
            // 5.
            pManager.AddIntervalParameter("Domain", "D", "Domain of divide SURFACE by Attractor", GH_ParamAccess.item, new Rhino.Geometry.Interval (1, 5));
            pManager.AddIntegerParameter("n", " n", "Count of repeat loop", GH_ParamAccess.item, 2);


        }


        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.isotrim_geometry; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies the component in saved definitions and must stay the same.
            get { return new Guid("0D45B998-51C4-4DA7-8412-ED97E1883416"); }
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<IGH_GeometricGoo> dm = new List<IGH_GeometricGoo>();
            List<GeometryBase> reject = new List<GeometryBase>();
            // Items whose type matches none of the cases below are dropped without any message.
            if (da.GetDataList(1, dm))
            {
                foreach (var keshi in dm)
                {
                    switch (keshi)
                    {
                        // Circle, rectangle, arc and line goo hold structs rather than
                        // GeometryBase, so they are converted to NURBS curves; a box likewise
                        // becomes a brep.
                        case GH_Circle s:
                            reject.Add(s.Value.ToNurbsCurve());
                            break;
                        case GH_Rectangle s:
                            reject.Add(s.Value.ToNurbsCurve());
                            break;
                        case GH_Arc s:
                            reject.Add(s.Value.ToNurbsCurve());
                            break;
                        case GH_Line s:
                            reject.Add(s.Value.ToNurbsCurve());
                            break;
                        case GH_Box s:
                            reject.Add(s.Value.ToBrep());
                            break;
                        case GH_Surface s:
                            reject.Add(s.Value);
                            break;
                        case GH_Point s:
                            // Point3d is a struct, so it is wrapped in a Point object to fit the
                            // GeometryBase list.
                            reject.Add(new Rhino.Geometry.Point(s.Value));
                            break;
                        case GH_Curve s:
                        
                            reject.Add(s.Value);
                            break;
                        case GH_Mesh s:

                            reject.Add(s.Value);
                            break;
                        case GH_Brep s:

                            reject.Add(s.Value);
                            break;
                        case GH_SubD s:

                            reject.Add(s.Value);
                            break;
                        case GH_Extrusion s:

                            reject.Add(s.Value);
                            break;
                    }
                }
            }

            List<Brep> breps = new List<Brep>();
            List<Surface> Srf = new List<Surface>();
            List<GeometryBase> Geometry = reject;
            // These values apply only if GetData fails; the registered inputs supply 8, 8, (1,5)
            // and 2 by default.
            int u = 2, v = 2;
            Interval div_by_target = new Interval(1, 5);
            int n = 2;

            da.GetDataList(0, breps);
            da.GetData(2,ref u);
            da.GetData(3, ref v);
            da.GetData(4, ref div_by_target);
            da.GetData(5, ref n);
            foreach(Brep brep in breps)
            {
                // Only the first face of each brep is used, so the other faces of a polysurface
                // are ignored.
                Srf.Add(brep.Faces[0].DuplicateSurface());
            }
            List<Surface> k = isotrim.ist(Srf, Geometry, u, v,(int)div_by_target.T0,(int)div_by_target.T1,n);
            var surfaces = k;
            da.SetDataList(0, surfaces);
     
        }
        public static class isotrim
        {
            
            /// <summary>
            /// Builds u×v cells, with U in the outer loop and V in the inner one. Each direction
            /// starts at 0 rather than at Domain's own start, so it expects a domain beginning at
            /// 0, as isotrimSrf ensures. Example: u=4 on 0..1 gives [0,0.25], [0.25,0.5],
            /// [0.5,0.75] and [0.75,1].
            /// </summary>
            public static List<UVInterval> dividdomain(UVInterval Domain, int u, int v)
            {
                var data = new List<UVInterval>();

                var domainU = Domain.U;
                var lengthU = domainU.Length / u;
                var domainV = Domain.V;
                var lengthV = domainV.Length / v;

                double startU = 0.0;
                while (startU < domainU.Length)
                {
                    // The 0.00001 slack lets the last cell through when the summed steps land just
                    // above the length, and still stops a step that would overshoot. A count of 0
                    // makes the step infinite, so this breaks at once and no cells are returned.
                    if (startU + lengthU > domainU.Length + 0.00001)
                        break;
                    var interval = new Rhino.Geometry.Interval(startU, startU + lengthU);
                    double startV = 0.0;
                    while (startV < domainV.Length)
                    {
                        if (startV + lengthV > domainV.Length + 0.00001)
                            break;
                        var domainVV = new UVInterval(interval, new Rhino.Geometry.Interval(startV, startV + lengthV));
                        data.Add(domainVV);
                        startV += lengthV;
                    }

                    startU += lengthU;
                }

                return data;
            }

            /// <summary>
            /// Resets both directions of srf to 0..1 in place, so the caller's surface keeps this
            /// parameterisation. It then trims one piece per cell, so a count of k in both
            /// directions yields k² pieces.
            /// </summary>
            public static List<Surface> isotrimSrf(Surface srf, int u, int v)
            {
                var target = new Interval(0, 1);
                srf.SetDomain(0, target);
                srf.SetDomain(1, target);

                var domains = dividdomain(new UVInterval(srf.Domain(0), srf.Domain(1)), u, v);
                var surfaces = new List<Surface>();
                foreach (var dom in domains)
                    surfaces.Add(srf.Trim(dom.U, dom.V));
                return surfaces;
            }

            /// <summary>
            /// Maps values linearly from their own min..max onto Target. If Target is decreasing
            /// (T0 &gt; T1), the result is mirrored so the smallest value still lands on T0.
            /// Example: [0,5,10] to (1,5) gives 1,3,5; to (5,1) it gives 5,3,1.
            /// </summary>
            public static List<double> remap(List<double> list, Interval Target)
            {
                var data = new List<double>();
                var rawDiff = list.Max() - list.Min();
                // When every value is equal, the spread is set to 1 to avoid dividing by zero, so
                // every output equals T0 in either direction. An empty list throws from Max().
                if (rawDiff == 0)
                    rawDiff = 1;
                foreach (var aValue in list)
                {
                    if (Target.T0 < Target.T1)
                        data.Add(((aValue - list.Min()) / (rawDiff)) * (Target.Max - Target.Min) + Target.Min);
                    else
                        data.Add((Target.Max + Target.Min) -
                            (((aValue - list.Min()) / (rawDiff)) * (Target.Max - Target.Min) + Target.Min));
                }

                return data;
            }

            private static double RemapValues(double aValue, double leftMin, double leftMax)
             => (aValue - leftMin) / (leftMax - leftMin);

            /// <summary>
            /// After the initial u×v split, each of the n rounds replaces every panel with its k×k
            /// subdivision. Here k is the panel's distance to the geometry, remapped into ux..uv.
            /// With ux &lt; uv, the nearest panel gets ux and the farthest gets uv. Example:
            /// distances 0, 5 and 10 remapped to (1,5) give k = 1, 3 and 5, so those panels become
            /// 1, 9 and 25 pieces.
            /// </summary>
            public static List<Surface> ist(List<Surface> srf, List<Rhino.Geometry.GeometryBase> geometry, int u, int v,int ux, int uv ,int n)
            {
                var target = new Interval(0, 1);
                List<Surface> srfs = new List<Surface>();
                foreach (var s in srf)
                    srfs.AddRange(isotrimSrf(s, u, v));

                 List<Surface> hold_srfs = new List<Surface>();
                List<Point3d> midpt;
                Point3d pt;
                Vector3d[] _;
                
                for (int j=0;j<n;j++)
                {
                    hold_srfs = new List<Surface>();

                    List<double> list= new List<double>();
                   midpt = new List<Point3d>();
                    foreach (var s in srfs)
                    {
                        // Re-normalising each panel makes (0.5, 0.5) its parametric centre, which
                        // is the point measured against the attractors.
                        s.SetDomain(0, target);
                        s.SetDomain(1, target);
                        s.Evaluate(0.5, 0.5, 1, out pt, out _);
                        midpt.Add(pt);
                    }

                    var clostpt = new List<Point3d>();
                    // Distances come back in midpt order, which matches srfs, so list[count] below
                    // belongs to the same panel.
                    var list_ = pullpoint.Distance(midpt,geometry, out clostpt);
                    list = list_;
                    list = remap(list, new Interval(ux, uv));
                    var count = 0;
                    foreach (var s in srfs)
                    {
                        // The cast truncates, so a remapped 2.9 splits into 2×2. A value below 1
                        // truncates to 0, dividdomain returns no cells, and that panel disappears;
                        // this happens only when ux or uv is below 1.
                        hold_srfs.AddRange(isotrimSrf(s, (int)list[count], (int)list[count]));
                        count++;
                    }
                    srfs = hold_srfs.ToList();
                }

                return hold_srfs;
            }
        }
        public static class pullpoint
        {
            /// <summary>
            /// Runs the PullPoint component through NodeInCode, with the points and geometry as its
            /// two inputs, and returns its outputs array. Warnings are discarded, and null is
            /// returned when the component cannot be found.
            /// </summary>
            public static dynamic pull(List<Rhino.Geometry.Point3d> B, List<Rhino.Geometry.GeometryBase> D)
            {
                var comp = Components.FindComponent("PullPoint");
                object[] args = new object[] { B, D };
                if (comp != null)
                {
                    string[] warnings;
                    var tmpfg = comp.Evaluate(args, true, out warnings);
                    var outputs = tmpfg;
                    return outputs;
                }

                return null;
            }
            public static List<double> Distance(List<Rhino.Geometry.Point3d> Point, List<Rhino.Geometry.GeometryBase> Geometry, out List<Rhino.Geometry.Point3d> ClosestPoint)
            {
                // Output 1 of PullPoint is the distance tree and output 0 the closest-point tree;
                // each is read from a separate evaluation. If pull returned null, indexing it here
                // fails at runtime.
                var u = pull(Point, Geometry)[1];
                var v = pull(Point, Geometry)[0];
                var list = new List<double>();
                var E1= new List<Rhino.Geometry.Point3d>();
                // AllData flattens each tree into one sequence in point order, which keeps the
                // distances aligned with the input points.
                foreach (var u2 in u.AllData())
                    list.Add(u2);
               foreach(var v2 in v.AllData())
                {
                    E1.Add(v2);
                }
                ClosestPoint = E1;
                return list;
            }
        }
    }
}
