/*
 * Grasshopper component that rebuilds each input curve as a wavy curve alternating to either side
 * of a surface, with neighbouring curves in opposite phase. SolveInstance reads a surface, a list
 * of curves, a division count, an offset distance w, a phase flag, a degree and an optional
 * vector, then hands them to iso.baft and outputs what it returns. baft samples points along each
 * curve and pushes them alternately by +w and -w. The push follows the surface normal at the
 * nearest surface point, or the given vector. It then builds a NURBS curve with the moved points
 * as control points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace Flexibility.Gh.curve
{

    public class Fabric_Curves : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Fabric_Curves class.
        /// </summary>
        public Fabric_Curves()
          : base("Fabric Curves", "Fabric Curves", "Flexibility.Gh\n\u000C Fabric Curves", "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads these inputs by the same indices 0 to 6. Only the vector at 6
            // may be left empty, in which case it stays zero and surface normals are used.
            pManager.AddSurfaceParameter("surface", "Srf", "surface", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "Count", "Count", GH_ParamAccess.item , 12);
            pManager.AddNumberParameter("w", "w", "w", GH_ParamAccess.item , 1.25);
            pManager.AddBooleanParameter("dir", "dir", "direction first", GH_ParamAccess.item,false);
            pManager.AddIntegerParameter("degree", "degree", "degree", GH_ParamAccess.item, 3);
            pManager.AddVectorParameter("Vect", "Vect", "Vector w", GH_ParamAccess.item);
            pManager[6].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These starting values are replaced by the inputs or their registered defaults
            // whenever those yield data.
            Surface surface = null; List<Curve> curve = new List<Curve>();
            int count = 2; double w = 2.5; bool dir = false;
            int degree = 5; Vector3d vect = new Vector3d();

            da.GetData(0, ref surface);
            da.GetDataList(1, curve);
            da.GetData(2, ref count);
            da.GetData(3, ref w);
            da.GetData(4, ref dir);
            da.GetData(5, ref degree);
            da.GetData(6, ref vect);

            // Without a surface nothing is computed and the output stays empty.
            if (surface!=null)
            {
                List<Curve> crv = iso.baft(surface, curve, count, dir, w, degree, vect);
                var curves = crv;
                da.SetDataList(0, curves);
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.fabric;  }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0B0DAA6C-874C-4C3D-B344-78B2793A5752" ); }
        }
        public class iso
        {

            /// <summary>
            /// Reparameterizes the surface to 0..1 in both directions, changing the passed object
            /// itself, so isocurve can step through normalized parameters.
            /// </summary>
            public static void rep(ref Surface surface)
            {
                Interval domain = new Interval(0, 1);
                surface.SetDomain(0, domain);
                surface.SetDomain(1, domain);

            }

            /// <summary>
            /// Returns count+1 isocurves spaced evenly over the normalized domain. For count 4 the
            /// parameters are 0, 0.25, 0.5, 0.75 and about 1, the last being a sum of repeated
            /// additions.
            /// </summary>
            public static List<Curve> isocurve(Surface surface, int count, int direction)
            {
                rep(ref surface);
                List<Curve> all_iso = new List<Curve>();
                var cont = 0.0;
                var pace = 1.0 / count;

                for (int i = 0; i < count + 1; i++)
                {
                    all_iso.Add(surface.IsoCurve(direction, cont));
                    cont += pace;
                }

                return all_iso;
            }


            public static List<Curve> baft(Surface srf, List<Curve> crv, int count, bool dir, double w, int degree, Vector3d vect)
            {
                List<Curve> creates = new List<Curve>();

                // i and h only receive the closest-point parameters for each sample; their
                // starting values are never read.
                double i = 0.555, h = 0.555;

                //curves that are not valid
                var flagged = crv.ToList();
                // Iterates over a copy because curves that are invalid or shorter than 1e-4 are
                // removed from crv itself, the caller's list. Removing while enumerating crv
                // directly would throw.
                foreach (var c in flagged)
                    if (!c.IsValid || c.IsShort(1.0e-4))
                        crv.Remove(c);

                foreach (Curve curve in crv)
                {
                    // With ends included, an open curve gives count+1 points and a closed one
                    // gives count points.
                    curve.DivideByCount(count, true, out Point3d[] points);

                    // direction per k ( either points or translate by w parameter )
                    int k = 1;

                    // k is the sign of the first offset. With dir false, the curve at index 0
                    // starts at -1 and the one at index 1 at +1; dir true swaps this, so the flag
                    // flips the whole pattern while neighbours keep opposite phases.
                    if (dir == true)
                    { if (crv.IndexOf(curve) % 2 != 0) { k = -1; } else { k = 1; } }
                    else { if (crv.IndexOf(curve) % 2 != 0) { k = 1; } else { k = -1; } }

                    List<Point3d> list = new List<Point3d>();

                    foreach (var pt in points)
                    {
                        // Each sample is projected onto the surface to find the parameters where
                        // the normal is evaluated.
                        srf.ClosestPoint(pt, out i, out h);

                        Vector3d normalDir = srf.NormalAt(i, h);
                        // A non-zero vector replaces every normal, so all offsets go along that
                        // one direction, and its length scales the offset together with w.
                        if (vect != new Vector3d(0, 0, 0)) normalDir = vect;
                        Transform tra = Transform.Translation(w * k * normalDir);
                        // Flipping k after each point alternates the offset. For example, with w
                        // 1.25 and k starting at -1, successive points move by -1.25, +1.25, -1.25
                        // along their normals.
                        k = k * -1;
                        Point3d moved = pt;
                        moved.Transform(tra);
                        list.Add(moved);
                    }
                    // The moved points are used as control points, so the result approaches them
                    // rather than passing through them, and it is periodic whenever the source
                    // curve is.
                    creates.Add(NurbsCurve.Create(curve.IsPeriodic, degree, list));

                }
                return creates;
            }
        }
    }
}
