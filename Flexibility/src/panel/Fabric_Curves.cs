/*
 * Turns curves lying on a surface into woven-fabric strands. Each valid curve is divided into
 * points, the points are pushed alternately to either side of the surface by a distance w, and a
 * new NURBS curve of the chosen degree is fitted through them. The push direction is the surface
 * normal at each point's closest surface location, or the Vect input when it is non-zero.
 * Neighbouring curves start their alternation with opposite signs, so strand crests and troughs
 * interleave, and the dir input swaps which curves start upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Panel
{
    // ReSharper disable once InconsistentNaming
    public class Fabric_Curves : GH_Component
    {
        public Fabric_Curves() : base("Fabric Curves", "Fabric Curves",
            "Flexibility\n\f Fabric Curves",
            "Flexibility", "Panel")
        {

        }


        #region Registering I/O

        /// <summary>Registers I/O parameters.</summary>
        protected override void RegisterInputParams(
          GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter(
              "surface", "Srf", "surface", GH_ParamAccess.item);
            pManager.AddCurveParameter(
              "Curves", "Crves", "Curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter(
              "Count", "Count", "Count", GH_ParamAccess.item, 12);
            pManager.AddNumberParameter("w", "w", "w", GH_ParamAccess.item, 1.25);
            pManager.AddBooleanParameter("dir", "dir", "direction first", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("degree", "degree", "degree", GH_ParamAccess.item, 3);
            pManager.AddVectorParameter("Vect", "Vect", "Vector w", GH_ParamAccess.item);
            // Vect is optional; when unset it stays zero and baft falls back to surface normals.
            pManager[6].Optional = true;

        }

        protected override void RegisterOutputParams(
          GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter(
              "Curves", "Crves", "Curves", GH_ParamAccess.list);
        }


        #endregion


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Surface srf = null;
            List<Curve> crv = new List<Curve>();
            // These starting values only hold if GetData fails; the registered defaults of 12,
            // 1.25, false and 3 normally replace them.
            int count = 2;
            double w = 2.5;
            bool dir = false;
            int degree = 5;
            Vector3d vect = new Vector3d();

            DA.GetData(0, ref srf);
            DA.GetDataList(1, crv);
            DA.GetData(2, ref count);
            DA.GetData(3, ref w);
            DA.GetData(4, ref dir);
            DA.GetData(5, ref degree);
            DA.GetData(6, ref vect);

            // Without a surface nothing is output; an empty curve list gives an empty result list.
            if (srf != null)
            {
                var isos = iso.baft(srf, crv, count, dir, w, degree, vect);
                var aa = isos;
                DA.SetDataList(0, aa);
            }
        }
        protected override System.Drawing.Bitmap Icon

        {
            get { return Properties.Resources.fabric; }
        }
        public override Guid ComponentGuid => new Guid("{0b0daa6c-874c-4c3d-b344-78b2793a5752}");

        public class iso
        {
            public static void rep(ref Surface surface)
            {
                // Both parameter directions are rescaled to 0 to 1 on the passed object itself, so
                // the caller's surface changes too; isocurve relies on this to step in fractions.
                var a = new Interval(0, 1);
                surface.SetDomain(0, a);
                surface.SetDomain(1, a);
            }

            public static List<Curve> isocurve(Surface surface, int count, int direction)
            {
                rep(ref surface);
                List<Curve> iso = new List<Curve>() { };
                double x = 0;
                // Steps of 1/count give count + 1 isocurves, e.g. count 4 yields parameters 0,
                // 0.25, 0.5, 0.75 and 1; direction selects which parameter is held constant.
                double d = 1.0 / count;
                for (int i = 0; i < count + 1; i++)
                {
                    iso.Add(surface.IsoCurve(direction, x));
                    x += d;
                }
                return iso;
            }

            public static List<Curve> baft(Surface srf, List<Curve> crv, int count, bool dir, double w, int degree, Vector3d vect)
            {
                List<Curve> values = new List<Curve>() { };
                double u = 0.555;
                double v = 0.555;
                // Iterating a copy lets invalid curves and those shorter than 0.0001 be removed
                // from crv, which is the caller's list, without changing the collection being
                // enumerated.
                var cre = crv.ToList(); // \ delete zero curve
                foreach (var c in cre)
                {
                    if (!c.IsValid || c.IsShort(0.0001)) crv.Remove(c);
                }
                foreach (Curve c in crv)
                {
                    // Dividing into count segments with ends included yields count + 1 points,
                    // e.g. 13 for the default 12.
                    c.DivideByCount(count, true, out Point3d[] points);
                    int a = 1;
                    dynamic sigh = null;
                    // Parity of the curve's index in the filtered list sets the first offset sign:
                    // with dir true even-indexed curves start at +1 and odd ones at -1, and with
                    // dir false the reverse.
                    if (dir)
                    {
                        int b;
                        if (crv.IndexOf(c) % 2 != 0) b = -1; else b = 1;
                        a = b;
                        sigh = b;
                    }
                    else
                    {
                        int b;
                        if (crv.IndexOf(c) % 2 != 0) b = 1; else b = -1;
                        a = b;
                        sigh = b;
                    }

                    List<Point3d> pts = new List<Point3d>() { };

                    foreach (var p in points)
                    {
                        // The closest surface parameters give the normal under each division
                        // point.
                        srf.ClosestPoint(p, out u, out v);
                        var NVeCTR = srf.NormalAt(u, v);
                        if (vect != new Vector3d(0, 0, 0)) NVeCTR = vect;
                        var trans = Transform.Translation(w * a * NVeCTR);
                        // Flipping the sign per point makes consecutive points alternate; with w
                        // 1.25 and a starting at 1 the offsets are +1.25, -1.25, +1.25 and so on
                        // along the normal.
                        a *= -1;
                        var moved = p;
                        moved.Transform(trans);
                        pts.Add(moved);
                    }
                    // The fitted curve is periodic only if the source curve was, and its degree
                    // comes straight from the input.
                    values.Add(NurbsCurve.Create(c.IsPeriodic, degree, pts));
                }

                return values;
            }
        }
    }
}
