/*
 * Helpers that make the normal and UV directions of single-face Breps agree. tafkik separates
 * single-face Breps from other geometry and runs UnifyUVN against three unit reference squares,
 * then against each face in turn. Frames are read through uvn after rep sets the domains to [0,1],
 * and faces are changed in place.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.Gh
{
    public static class uvns
    {
        /// <summary>
        /// Sets both parameter domains of the given surface to [0,1] in place, so that evaluating
        /// at 0.5, 0.5 hits the domain midpoint.
        /// </summary>
        public static void rep(Surface s)
        {
            Rhino.Geometry.Interval I = new Rhino.Geometry.Interval(0, 1);
            s.SetDomain(0, I);
            s.SetDomain(1, I);

        }
        public static void uvn(Brep srf , out Vector3d x ,out Vector3d y,out Vector3d z)
        {
            // Works on a duplicate of the first face's surface, so reparameterising here leaves
            // the Brep itself unchanged; any other faces are ignored.
            Surface ss = srf.Faces[0].DuplicateSurface();
            Point3d P = new Point3d();
            Vector3d[] D;
            List<Vector3d> L = new List<Vector3d>();
            rep(ss);
            ss.Evaluate(0.5, 0.5, 1, out P, out D);
            foreach (Vector3d v in D)
            {
                v.Unitize();
                L.Add(v);
            }
            // D holds the first derivatives from Evaluate: index 0 is along u and index 1 is along
            // v.
            x = L[0];
            y = L[1];
            z = ss.NormalAt(0.5, 0.5);
            z.Unitize();
        }
        public static void UnifyUVN(List<Brep> brep,Brep g , out List<Brep> A)
        {
            List<Brep> AAA = brep; Brep nf = null;
            List<Brep> B = new List<Brep>();
            Vector3d x, y, uv;

            Point3d P = new Point3d();

            Vector3d[] D;
            List<Vector3d> L = new List<Vector3d>();
            BrepFace s = g.Faces[0];

            // BrepFace is a Surface, so this reparameterises the reference Brep's own first face
            // rather than a copy.
            rep(s);
            s.Evaluate(0.5, 0.5, 1, out P, out D);


            foreach (Vector3d v in D)
            {
                v.Unitize();
                L.Add(v);
            }
            Vector3d x9, y9;


            x9 = L[0];
            y9 = L[1];

            Vector3d z = s.NormalAt(0.5, 0.5);
            z.Unitize();

            foreach (Brep bb in AAA)
            {
                bb.Faces.ShrinkFaces();
                uvn(bb, out x, out y, out uv);
                uv.Unitize();
                // IsParallelTo returns 1, -1 or 0; both -1 (opposite) and 0 (not parallel) flip
                // the Brep, so only a normal already aligned with z is left as is.
                if (uv.IsParallelTo(z).ToString() == "-1" || uv.IsParallelTo(z).ToString() == "0") { bb.Flip(); ; }
                uvn(bb, out x, out y, out uv);

                BrepFace sss = bb.Faces[0];
                nf = bb.Faces[0].Brep;
                // After the normal is fixed, a u direction that is not parallel to the reference u
                // swaps u and v; then u and v are each reversed if they point opposite to the
                // reference.
                if (x.IsParallelTo(x9).ToString() == "0") { bb.Faces[0].Transpose(true); nf = bb.Faces[0].Brep; }
                uvn(nf, out x, out y, out uv);
                if (x.IsParallelTo(x9).ToString() == "-1") { nf.Faces[0].Reverse(0, true); nf = bb.Faces[0].Brep; }
                uvn(nf, out x, out y, out uv);
                if (y.IsParallelTo(y9).ToString() == "-1") { nf.Faces[0].Reverse(1, true); nf = bb.Faces[0].Brep; }
                B.Add(nf);
            }
            A = B;
        }
        public static List<GeometryBase> tafkik(List<GeometryBase> t)
        {
            List<Brep> gf = new List<Brep>();
            List<GeometryBase> th = new List<GeometryBase>();

            foreach (GeometryBase g in t)
            {
                // Exact type-name test, so only objects whose runtime type is Brep itself can be
                // aligned; all others pass through unchanged.
                if (g.GetType().Name.ToString() == "Brep")
                {

                    if ((g as Brep).IsSurface || (g as Brep).Faces.Count == 1) gf.Add(g as Brep);

                    else
                        th.Add(g);
                }
               
 



                else
                    th.Add(g);
            }
            // Unit squares on WorldXY, WorldYZ and WorldZX, degree 3 with 5 control points each
            // way, used only as orientation references.
            Brep hh = NurbsSurface.CreateFromPlane(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            Brep hh1 = NurbsSurface.CreateFromPlane(Plane.WorldYZ, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            Brep hh2 = NurbsSurface.CreateFromPlane(Plane.WorldZX, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();

            UnifyUVN(gf, hh, out gf);
            UnifyUVN(gf, hh1, out gf);
            UnifyUVN(gf, hh2, out gf);
            // Enumerates the list as it stood before this loop while gf is reassigned; the faces
            // are the same objects, so each pass aligns all of them to one member.
            foreach (Brep gg in gf) UnifyUVN(gf, gg, out gf);
            // Unmatched geometry comes first and the aligned single-face Breps last, so input
            // order is not kept.
            th.AddRange(gf);

            return th;


        }
        public static List<Brep> tafkik(List<Brep> t)
        {
            List<Brep> gf = new List<Brep>();
            List<Brep> th = new List<Brep>();

            foreach (Brep g in t)
            {
                if (g.GetType().Name.ToString() == "Brep")
                {

                    if (g.IsSurface || g.Faces.Count == 1) gf.Add(g);
                  

                    else
                        th.Add(g);
                }




                else
                    th.Add(g);
            }
            Brep hh = NurbsSurface.CreateFromPlane(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            Brep hh1 = NurbsSurface.CreateFromPlane(Plane.WorldYZ, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            Brep hh2 = NurbsSurface.CreateFromPlane(Plane.WorldZX, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            UnifyUVN(gf, hh, out gf);
            UnifyUVN(gf, hh1, out gf);
            UnifyUVN(gf, hh2, out gf);
            foreach (Brep gg in gf ) UnifyUVN(gf,gg, out gf);
            th.AddRange(gf);

            return th;


        }



    }
}
