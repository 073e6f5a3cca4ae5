using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Render;

namespace Flexibility
{
    public static class uvns
    {

        // set surface internal domains to 0-1 [U, V] 
        public static void rep(Surface s)
        {
            // Reparameterizing to 0..1 makes 0.5, 0.5 the middle of the domain whatever the
            // surface's own range.
            Interval iv = new Interval(0, 1);
            // internal domain
            s.SetDomain(0, iv);
            s.SetDomain(1, iv);
        }
        // UVN function divides a surface into its [U,V,N] Vectors
        public static void uvn(Brep srf, out Vector3d x, out Vector3d y, out Vector3d z)
        {
            // change the domain to [0,1] so that we can get every point easily
            Surface s = srf.Faces[0].DuplicateSurface();
            Point3d pt = new Point3d();
            // Vector3d[]. as it is an array we need to call it just once outside of the loop
            Vector3d[] tVecArr;
            List<Vector3d> UVLIST = new List<Vector3d>();
            rep(s);
            // evaluate the Vectors to get a point as well as the UV Vectors
            // 1 is for 1st Derivatives of Vectors. 0.5 is for the place in u and v we need to evaluate the Vector3d. (0, 0) is the start point, (1, 1) is the End point and any other value is in between of these values
            s.Evaluate(0.5, 0.5, 1, out pt, out tVecArr);
            // Vector3d is a struct, so Unitize changes only the loop copy and the stored
            // derivatives keep their length.
            foreach (var v in tVecArr)
            {
                v.Unitize(); UVLIST.Add(v);
            }
            // we need to call V[...] and N just once outside of loop
            x = UVLIST[0];
            y = UVLIST[1];
            // The normal, unlike the derivatives, is unitized where it is stored.
            z = s.NormalAt(0.5, 0.5);
            // we need to unitize normal Vector3d
            z.Unitize();
        }

        // UnifyUVN function is actually the same as uvn function except it takes a Brep list as a reference brep and compares the rest with the first surface
        public static void UnifyUVN(List<Brep> brep, Brep g, out List<Brep> A)
        {
            List<Brep> Base = brep;
            Brep tS = null;
            // list of final Breps
            var l3 = new List<Brep>();
            //for p and q values   
            Vector3d p, q, r;
            Point3d pt = new Point3d();
            Vector3d[] tVecArr;
            List<Vector3d> UVLIST = new List<Vector3d>();
            // Reference brep Normal Vectors
            BrepFace s = g.Faces[0];
            // This sets the domain of g's own face, so the reference brep is changed too.
            rep(s);
            s.Evaluate(0.5, 0.5, 1, out pt, out tVecArr);
            foreach (var v in tVecArr) { v.Unitize(); UVLIST.Add(v); }
            Vector3d La, Mo, No = s.NormalAt(0.5, 0.5);
            No.Unitize();
            La = UVLIST[0];
            Mo = UVLIST[1];
            // loop based on each brep of Base
            foreach (var l in Base)
            {
                // Shrinking the faces changes the input breps in place before they are measured.
                l.Faces.ShrinkFaces();
                // p, q, r = U, V, N ; Vectors for compare with reference brep
                uvn(l, out p, out q, out r);
                // get a unitize Vector for compare
                r.Unitize();
                // IsParallelTo gives 1 for parallel, -1 for opposite and 0 for neither, so the
                // brep is flipped unless the normals agree.
                if (r.IsParallelTo(No).ToString() == "-1" || r.IsParallelTo(No).ToString() == "0")
                    l.Flip();
                uvn(l, out p, out q, out r);
                // if U and V are parallel, the surfaces won't transpose
                var BrepFace = l.Faces[0];
                tS = l.Faces[0].Brep;
                // A U direction not parallel to the reference either way is taken to be swapped
                // with V.
                if (p.IsParallelTo(La).ToString() == "0")
                {
                    l.Faces[0].Transpose(true);
                    tS = l.Faces[0].Brep;
                }
                uvn(tS, out p, out q, out r);
                // After any transpose, a reversed U or V is turned round along that direction.
                if (p.IsParallelTo(La).ToString() == "-1")
                {
                    tS.Faces[0].Reverse(0, true);
                    tS = l.Faces[0].Brep;
                }
                uvn(tS, out p, out q, out r);
                if (q.IsParallelTo(Mo).ToString() == "-1")
                {
                    tS.Faces[0].Reverse(1, true);
                    tS = l.Faces[0].Brep;
                }
                l3.Add(tS);
            }
            // Output
            A = l3;

        }

        // this function is a functionality of "UnifyUVN" function for geometries(breps is an exception)
        public static List<GeometryBase> tafkik(List<GeometryBase> t)
        {
            // -----------------start
            // make a brep list
            List<Brep> input = new List<Brep>();
            // make a output list
            var output = new List<GeometryBase>();
            foreach (var item in t)
            {
                // check if the item is a brep
                if (item.GetType().Name.ToString() == "Brep")
                {
                    var b = item as Brep;
                    // check if the item is a brep with one face or a surface
                    if (b.IsSurface || b.Faces.Count == 1)
                        input.Add(item as Brep);
                    else
                        output.Add(item);
                }
                // add any item other than breps to output list
                else output.Add(item);
            }
            // surface X brep
            Brep r1 = NurbsSurface.CreateFromPlane(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            // surface Y brep
            Brep r2 = NurbsSurface.CreateFromPlane(Plane.WorldYZ, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            // surface Z brep
            Brep r3 = NurbsSurface.CreateFromPlane(Plane.WorldZX, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            // Reference brep [the first face of the XY surface]
            Brep reference = r1;
            // replace the content of a brep with other brep 
            UnifyUVN(input, reference, out input);
            // Each pass feeds the previous result in, so the last reference plane decides what the
            // earlier ones left ambiguous.
            UnifyUVN(input, r2, out input);
            UnifyUVN(input, r3, out input);
            // check for transform the rest of the breps. 
            foreach (var y in input)
                UnifyUVN(input, y, out input);
            output.AddRange(input);
            return output;
        } // ---------------------end


        // This function is [tafkik] function for breps (some parameters and niches are different because of brep inputs)
        public static List<Brep> tafkik(List<Brep> t)
        {
            // -----------------start
            List<Brep> input = new List<Brep>();
            var output = new List<Brep>();
            foreach (var item in t)
            {
                if (item.GetType().Name.ToString() == "Brep")
                {
                    if (item.IsSurface || item.Faces.Count == 1)
                        input.Add(item);
                    else
                        output.Add(item);
                }
                else output.Add(item);
            }
            Brep r1 = NurbsSurface.CreateFromPlane(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            Brep r2 = NurbsSurface.CreateFromPlane(Plane.WorldYZ, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            Brep r3 = NurbsSurface.CreateFromPlane(Plane.WorldZX, new Interval(0, 1), new Interval(0, 1), 3, 3, 5, 5).ToBrep();
            // predefine [no need to use these breps and faces but to reset the UVN in order to set as default]
            // XY plane
            UnifyUVN(input, r1, out input);
            // YZ plane
            UnifyUVN(input, r2, out input);
            // ZX plane
            UnifyUVN(input, r3, out input);
            // Same per-brep pass as above.
            foreach (var y in input) UnifyUVN(input, y, out input);
            output.AddRange(input);
            return output;
        }
    }
}
