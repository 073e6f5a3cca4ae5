/*
 * Static geometry helpers for Rhino and Grasshopper. They build plane-aligned bounding boxes and
 * trace one face of each, search rotated planes for the smallest such rectangle, and cut section
 * rectangles through a box. They also average numbers and points, align the seams of closed curves
 * before a SubD loft or sweep, and build regular polygons on a given edge. Further helpers reset
 * curve and surface domains to [0,1], read mesh faces, rebuild and sort lists, and run Grasshopper
 * components by name. The classes hold no state: MinCrv calls bx and GetArea once per rotation
 * angle, and every other method works only on its arguments, some by modifying the curves or
 * surfaces passed in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace Flexibility
{
    public static class bbx
    {

        /// <summary>
        /// Returns one polyline per box and, through box, the boxes themselves. With union false
        /// there is one box per geometry; with union true there is a single box around all of them.
        /// index picks which face of each box is traced.
        /// </summary>
        public static List<Polyline> bx(List<GeometryBase> geometry, Plane plan, bool union, int index, out List<Box> box)
        {
            List<GeometryBase> geom = geometry;
            Box bBox = new Box();
            BoundingBox box_bn = BoundingBox.Unset;
            List<Box> Rc = new List<Box>();
            BoundingBox box_un = BoundingBox.Unset;
            List<Box> Vector = new List<Box>();

            for (int a = 0; a < geom.Count; a++)
            {

                // The returned BoundingBox is measured in plan's coordinates, while bBox is the
                // same box placed in world space.
                box_bn = geom[a].GetBoundingBox(plan, out bBox);
                
                // box_un starts unset, so the first union takes the first box's extents; later
                // unions grow it in plan coordinates.
                box_un.Union(box_bn);
                
                Rc.Add(bBox);
            }

            if (union)
            {
                // box_un holds plan-coordinate extents, so a world-aligned box of that size is
                // moved from WorldXY onto the first oriented box's plane. This needs at least one
                // geometry.
                Plane Ps = Rc[0].Plane;
                Box x = new Box(box_un);
                x.Transform(Transform.PlaneToPlane(Plane.WorldXY,Ps));

                Vector.Add(x);
            }
            else
            {
                Vector = Rc;
            }

            box = Vector;
            
            List<Polyline> output = new List<Polyline>();
            List<Point3d> ptRemove = new List<Point3d>();
            for (int i = 0; i < Vector.Count; i++)
            {
                double volume = Vector[i].Volume;
                
                if (volume != 0)
                {
                   // The face's edges are joined into a loop and only the first joined curve is
                   // kept.
                   BrepEdgeList crv =  Vector[i].ToBrep().Faces.ExtractFace(index).Edges;
                    Curve[] jointCrv = Curve.JoinCurves(crv);
                    Curve joint = jointCrv[0];
                    // The tolerance is 0.0001 with angle tolerance 0.00001, no minimum edge length
                    // and a practically unbounded maximum, so straight box edges stay single
                    // segments.
                    PolylineCurve polycrv = joint.ToPolyline(0.0001, 0.00001, 0.000, 100000000000000);
                    
                    Polyline polycrv2 = polycrv.ToPolyline();

                    output.Add(polycrv2);
                    
                }
                else
                {
                    Point3d[] pts = Vector[i].GetCorners();
                    // A zero-volume box has no solid face to extract, so the first five of its
                    // eight corners are used instead. For a box with zero height, the fifth corner
                    // lies over the first and closes the outline.
                    for (int j = 0; j < 5; j++)
                    {
                        ptRemove.Add(pts[j]);
                    }
                    
                    Polyline polycrv2 = new Polyline(ptRemove);
                    output.Add(polycrv2);
                    
                    // A fresh list is needed because Polyline was built from the previous points.
                    ptRemove = new List<Point3d>();

                }

            }


            return output;
        }

        public static double[] GetAreaParallel(Curve[] curve)
        {
            double[] areas = new double[curve.Length];

            // Each iteration writes only its own slot, so the parallel loop needs no locking.
            Parallel.For(0, curve.Length, (i) =>
            {
                AreaMassProperties amp = AreaMassProperties.Compute(curve[i]);
                areas[i] = amp.Area;
            });

            return areas;
        }


        public static double[] GetArea(Polyline[] rec)
        {
            double[] areas = new double[rec.Length];

            Parallel.For(0, rec.Length, (i) =>
            {
                Line[] seg = rec[i].GetSegments();
                // Treats each polyline as a rectangle: first side times second side. For example,
                // sides of 3 and 4 give 12. At least two segments are required.
                areas[i] = seg[0].Length * seg[1].Length;
            });

            return areas;
        }


        /// <summary>
        /// Searches rotated frames for the smallest bounding rectangle. The boxes and outlines for
        /// each angle are stored in branch {k}, and the branch whose first outline has the least
        /// area is returned.
        /// </summary>
        public static List<Polyline> MinCrv(List<GeometryBase> geometry , Plane plan , bool union , int index , bool min , int step , out List<Box> mbox)
        {
            List<Box> MBox = new List<Box>();

            DataTree<Box>  BOX = new DataTree<Box> ();
            DataTree<Polyline>  POLY = new DataTree<Polyline>();
            DataTree<double>  volume = new DataTree<double>();
            DataTree<Polyline>  MinRec = new DataTree<Polyline>();

            List<Polyline> Rc = new List<Polyline>();
            List<Box> boxX = new List<Box>();
            List<Box> boxU = new List<Box>();

            mbox = new List<Box>();

            List<double> AreaMin = new List<double>();
            List<double> AreaX = new List<double>();

            List<Polyline> po = new List<Polyline>();
            

            int indexRc = 0;

            // The angle steps by π/(2·step) from 0 to π/2. With step 2 the samples are 0, π/4 and
            // π/2. Quarter-turn steps are enough because a rectangle repeats its shape after 90
            // degrees.
            for (double i = 0; i <= (Math.PI) / 2; i = i + (Math.PI / (step * 2)))
            {


                // Plane is a struct, so rotating nPlan leaves plan untouched for the next angle.
                Plane nPlan = plan;
                nPlan.Rotate(i, plan.Normal);

                List<Polyline> crv = bx(geometry, nPlan, union, index , out boxX);
                double[] area = GetArea(crv.ToArray());
                // Only the first outline's area takes part in the comparison, even when bx returns
                // several.
                AreaMin.Add(area[0]);
                po.Add(crv[0]);
                
                BOX.AddRange(boxX, new GH_Path(indexRc));
                POLY.AddRange(crv, new GH_Path(indexRc));
                volume.AddRange(area.ToList(), new GH_Path(indexRc));


                indexRc += 1;

            }

            double minArea = AreaMin.Min();
            
            // IndexOf returns the first match, so when areas tie, the smallest angle wins.
            boxU = BOX.EnsurePath(new GH_Path(AreaMin.IndexOf(minArea)));
            Rc = POLY.EnsurePath(new GH_Path(AreaMin.IndexOf(minArea)));
            mbox = boxU;

            return Rc;
        }
    }


    public static class bbxRectangle
    {
        /// <summary>
        /// For each box (one per geometry, or one overall when union is set), returns a rectangle
        /// through it and, in X and Y, each rectangle's two side lengths.
        /// </summary>
        public static List<Rectangle3d> brec(List<GeometryBase> G , Plane plan , int Axis , double side , bool union , out List<double> X , out List<double> Y)
        {
            Interval B;
            
            
            List<GeometryBase> geom = G;
            Plane pln = plan;

            int ax = Axis;
            double sd = side;
            bool un = union;

            List<Rectangle3d> rec = new List<Rectangle3d>();
            List<BoundingBox> box = new List<BoundingBox>();
            BoundingBox box_un = BoundingBox.Unset;

            // Maps world coordinates into pln's frame, so each bounding box is measured along
            // pln's axes.
            Transform to_plan = Transform.ChangeBasis(Plane.WorldXY, pln);

            for (int i = 0; i < geom.Count; i++)
            {
                BoundingBox box_n = geom[i].GetBoundingBox(to_plan);

                if (un)
                {
                    box_un.Union(box_n);
                }
                else
                {
                    box.Add(box_n);
                }
            }

            if (un)
            {
                box.Add(box_un);
            }


            for (int i = 0; i < box.Count; i++)
            {
                Box B3 = new Box(box[i]);
                // The box was built in pln coordinates; assigning pln as its plane puts it back in
                // world space.
                B3.Plane = pln;
                if (ax == 0)
                {
                    // Axis 0 cuts parallel to pln's XY plane. sd is a unitized height where 0 is
                    // the bottom and 1 the top, and the cut is centred on the box's X and Y.
                    Plane P1 = new Plane(B3.PointAt(0.5, 0.5, sd), pln.XAxis , pln.YAxis);
                    
                    B = B3.X ;
                    double x1 = -Math.Abs(B.Length * 0.5);
                    B = B3.X;
                    // The intervals are centred on P1. For example, a box spanning 2 to 6 along X
                    // gives [-2, 2].
                    Interval x2 = new Interval(x1 , Math.Abs(B.Length * 0.5));

                    B = B3.Y;
                    double y1 = -Math.Abs(B.Length * 0.5);
                    B = B3.Y;
                    Interval y2 = new Interval(y1, Math.Abs(B.Length * 0.5));

                    Rectangle3d r = new Rectangle3d( P1, x2, y2);
                    r.Plane = new Plane(P1.Origin, P1.XAxis ,P1.YAxis);
                    rec.Add(r);
                }
                else if (ax != 1)
                {
                    Plane P1 = new Plane(B3.PointAt(sd, 0.5, 0.5), pln.YAxis, pln.ZAxis);

                    B = B3.Y;
                    double y1 = -Math.Abs(B.Length * 0.5);
                    B = B3.Y;
                    Interval y2 = new Interval(y1, Math.Abs(B.Length * 0.5));

                    B = B3.Z;
                    double z1 = -Math.Abs(B.Length * 0.5);
                    B = B3.Z;
                    Interval z2 = new Interval(z1, Math.Abs(B.Length * 0.5));

                    Rectangle3d r = new Rectangle3d(P1, y2, z2);
                    r.Plane = new Plane(P1.Origin, P1.XAxis, P1.YAxis);
                    rec.Add(r);
                }
                else 
                {
                    // Axis 1 cuts parallel to pln's XZ plane at unitized Y position sd.
                    Plane P1 = new Plane(B3.PointAt(0.5, sd, 0.5), pln.XAxis, pln.ZAxis);

                    B = B3.X;
                    double x1 = -Math.Abs(B.Length * 0.5);
                    B = B3.X;
                    Interval x2 = new Interval(x1, Math.Abs(B.Length * 0.5));

                    B = B3.Z;
                    double z1 = -Math.Abs(B.Length * 0.5);
                    B = B3.Z;
                    Interval z2 = new Interval(z1, Math.Abs(B.Length * 0.5));

                    Rectangle3d r = new Rectangle3d(P1, x2, z2);
                    r.Plane = new Plane(P1.Origin, P1.XAxis, P1.YAxis);
                    rec.Add(r);
                }

               

            }

            List<double> a = new List<double>();
            List<double> b = new List<double>();

            for (int i = 0; i < rec.Count; i++)
            {
                B = rec[i].X;
                double z1 = B.T1;
                B = rec[i].X;
                // Side lengths come from the rectangle's intervals. For example, an X interval of
                // [-2, 2] gives 4.
                a.Add(z1 - B.T0);

                B = rec[i].Y;
                double z2 = B.T1;
                B = rec[i].Y;
                b.Add(z2 - B.T0);
            }
            List<Rectangle3d> rcReturn = rec;
            X = a;
            Y = b;

            return rcReturn;
        }
        
    }

    public static class avg
    {
        public static double avrage(List<double> a)
        {
            double sum = 0.0;

            foreach (double n in a)
            {
                sum += n;
            }

            // An empty list gives 0/0, which is NaN.
            return sum / a.Count;
        }

        public static Point3d avragepoint(List<Point3d> a)
        {
            double X = 0;
            double Y = 0;
            double Z = 0;

            foreach (Point3d p in a)
            {
                X += p.X;
                Y += p.Y;
                Z += p.Z;
            }

            // Each coordinate is averaged separately, and an empty list gives NaN coordinates.
            X /= a.Count;
            Y /= a.Count;
            Z /= a.Count;

            Point3d pt = new Point3d(X, Y, Z);

            return pt;
        }

        /// <summary>
        /// Moves each vertex along the line from cen to that vertex, to the fraction param of its
        /// length. This scales the polyline about cen.
        /// </summary>
        public static Polyline AvragePointOffset(Polyline plyine, double param , Point3d cen)
        {
            Interval i = new Interval(0.0, 1.0);

            List<int> num = new List<int>();
            List<Curve> line = new List<Curve>();
            List<Point3d> pt = new List<Point3d>();

            for (int j = 0; j < plyine.Count; j++)
            {
                num.Add(j);
                Curve line_n = new Line(cen, plyine[j]).ToNurbsCurve();
                // A [0,1] domain makes param a fraction of the line. With cen at the origin, a
                // vertex at (4,0,0) and param 0.25, the point lands at (1,0,0).
                line_n.Domain = i;

                pt.Add(line_n.PointAt(param));
            }
            
            Polyline poly = new Polyline(pt);
            return poly;
        }
    }

    public static class bridg
    {

        public static void rep(ref Curve a)
        {
            Interval i = new Interval(0.0, 1.0);
            a.Domain = i;
        }

        /// <summary>
        /// Duplicates each closed curve and aligns its seam to the one before it, so curve k+1
        /// starts at the point nearest curve k's start. The first curve's seam goes to Parameter on
        /// its normalized domain. The list must not be empty, and the input curves are left
        /// unchanged.
        /// </summary>
        public static List<Curve> seams(List<Curve> crv, double Parameter)
        {

            List<Curve> crvA = crv;


            double param = Parameter;

            List<Curve> outPut = new List<Curve>();

            Curve crv_a = crvA[0].DuplicateCurve();

                rep(ref crv_a);

                double n = 0;

            // The first curve's orientation name (clockwise, counterclockwise or undefined) is the
            // reference that every later curve is matched to.
            string normA = crv_a.ClosedCurveOrientation().ToString();
            crv_a.ChangeClosedCurveSeam(param);

                outPut.Add(crv_a);



            for (int j = 1; j < crvA.Count; j++)
                {
                    Curve crv_b = crvA[j].DuplicateCurve();

                    // Only the first curve is the reference, so every later curve is made to run
                    // the same way as that one.
                    if (crv_b.ClosedCurveOrientation().ToString() != normA) crv_b.Reverse();
                
                    // Normalizing after Reverse keeps each curve's domain at [0,1] whatever
                    // Reverse did to it.
                    rep(ref crv_b);

                // The reference point is the seam of the previous output curve.
                crv_b.ClosestPoint(outPut[j - 1].PointAtStart, out n);
                crv_b.ChangeClosedCurveSeam(n);

                outPut.Add(crv_b);

                }


          
            return outPut;
        }

        /// <summary>
        /// Lofts a non-closed SubD through the curves with v divisions. When u is 6 or more, each
        /// curve is first rebuilt as a SubD-friendly NURBS curve with u points; otherwise it is
        /// converted as is.
        /// </summary>
        public static SubD SubDloft(List<Curve> curve , bool corner , bool crease , int u , int v)
        {
            List<NurbsCurve> nurbs = new List<NurbsCurve>();

            foreach (Curve c in curve)
            {
                if(u>= 6)  nurbs.Add(NurbsCurve.CreateSubDFriendly(c, u, c.IsClosed));
                else nurbs.Add(c.ToNurbsCurve());
            }

            SubD subD = SubD.CreateFromLoft(nurbs, false, corner, crease, v);
            return subD;
        }

        public static SubD SubDsweep1(List<Curve> shape, Curve rail, int divide)
        {
            List<NurbsCurve> nurbsShape = new List<NurbsCurve>();

            foreach (Curve c in shape) nurbsShape.Add(c.ToNurbsCurve());


            // Only the rail is rebuilt SubD-friendly, using divide points; the shapes are plain
            // NURBS conversions.
            NurbsCurve nbs = NurbsCurve.CreateSubDFriendly(rail, divide, rail.IsClosed);

            // The sweep is not closed, adds no corners and uses no road-like frame.
            SubD subD = SubD.CreateFromSweep(nbs,nurbsShape,false,false,false,Vector3d.Unset);

            return subD;
        }
    }

    public class pg
    {
        /// <summary>
        /// Builds a regular polygon with segment sides, one side running from pA to pB. side swaps
        /// the endpoints.
        /// </summary>
        public static void PolylineEdge(Point3d pA, Point3d pB, int segment, bool side, out Polyline pgon)
        {
            if (side) swap(ref pA, ref pB);

            double dist = pA.DistanceTo(pB);
            // This is the circumradius for a chord of length dist. For a hexagon with dist 2,
            // sin(π/6) is 0.5, so c is 2.
            double c = dist / (Math.Sin(Math.PI / segment) * 2);


            // The polygon is built on a circle centred at the world origin in the XY plane, then
            // moved into place.
            Polyline poly = Polyline.CreateInscribedPolygon(new Circle(c), segment);

            // Vertex 0 is moved onto pA first, so the rotation about pA keeps it there.
            Transform tr1 = Transform.Translation(new Vector3d((pA - poly[0])));
            poly.Transform(tr1);

            // Turning the edge from vertex 0 to vertex 1 parallel to the line from pA to pB puts
            // vertex 1 on pB, since both edges have length dist.
            Transform rtt = Transform.Rotation((Vector3d)(poly[0] - poly[1]) , (Vector3d)(pA - pB) , pA);
            poly.Transform(rtt);

            pgon = poly;
        }

        /// <summary>
        /// Same construction as PolylineEdge, returned instead of passed out.
        /// </summary>
        public static Polyline PolylineEdge2(Point3d pA, Point3d pB, int segment, bool side)
        {
            if (side) swap(ref pA, ref pB);

            double dist = pA.DistanceTo(pB);
            double c = dist / (Math.Sin(Math.PI / segment) * 2);


            Polyline poly = Polyline.CreateInscribedPolygon(new Circle(c), segment);

            Transform tr1 = Transform.Translation(new Vector3d((pA - poly[0])));
            poly.Transform(tr1);

            Transform rtt = Transform.Rotation((Vector3d)(poly[0] - poly[1]) , (Vector3d)(pA - pB) , pA);
            poly.Transform(rtt);

            return poly;
        }

        public static void swap(ref Point3d a, ref Point3d b)
        {
            Point3d tmp = a;
            a = b;
            b = tmp;
        }

        public static void swap(ref object a, ref object b)
        {
            object tmp = a;
            a = b;
            b = tmp;
        }

        /// <summary>
        /// circumscribed polygon
        /// </summary>
        /// <param name="cen"> center of circumscription </param>
        /// <param name="r"> radius</param>
        /// <param name="segment"> number of polygon segments</param>
        public static Polyline circumscribed(Point3d cen , double r , int segment)
        {
            // In a circumscribed polygon the circle touches each edge, so r is the apothem and the
            // vertices lie outside the circle.
            Polyline poly = Polyline.CreateCircumscribedPolygon(new Circle(cen, r), segment);
            return poly;
        }

        /// <summary>
        /// inscribed polygon
        /// </summary>
        /// <param name="cen">center of inscribe polygon</param>
        /// <param name="r">radius</param>
        /// <param name="segment">number of polygon segments</param>
        public static Polyline inscribed(Point3d cen, double r, int segment)
        {
            
            // In an inscribed polygon the vertices lie on the circle of radius r.
            Polyline poly = Polyline.CreateInscribedPolygon(new Circle(cen, r) , segment);
            return poly;
        }

        /// <summary>
        /// circumscribed polygon
        /// </summary>
        /// <param name="circle"> circumscribing circle </param>
        /// <param name="segment"> number of polygon segments</param>
        public static Polyline circumscribed(Circle circle, int segment)
        {
            Polyline poly = Polyline.CreateCircumscribedPolygon(circle , segment);
            return poly;
        }

        /// <summary>
        /// inscribed polygon
        /// </summary>
        /// <param name="circle">inscribe circle</param>
        /// <param name="segment">number of polygon segments</param>
        public static Polyline inscribed(Circle circle, int segment)
        {
            Polyline poly = Polyline.CreateInscribedPolygon(circle, segment);
            return poly;
        }

        public static void ReparametrizeSrf(ref Surface s)
        {
            // The duplicate is taken before the domains change, so cSf keeps the original
            // parameter ranges.
            BrepFace cSf = Brep.TryConvertBrep(s.Duplicate()).Faces[0];

            Interval w = new Interval(0, 1);
            // Sets both parameter directions of s to [0,1]. The ref parameter modifies the
            // caller's surface.
            s.SetDomain(0, w);
            s.SetDomain(1, w);

            UVInterval firstDomain = new UVInterval(s.Domain(0), s.Domain(1));
            UVInterval reparmetrizeDomain = new UVInterval(cSf.Domain(0), cSf.Domain(1));
        }

        public static void ReparametrizeCurve(Curve c)
        {
            c.Domain = new Interval(0, 1);
        }
    }

    public static class pl
    {
        /// <summary>
        /// Extension method that turns any curve into a Polyline value.
        /// </summary>
        public static Polyline topoly(this Curve c)
        {
           // The curve is sampled within 0.00001 distance and angle tolerance, and the
           // PolylineCurve is then unwrapped into a Polyline.
           Polyline poly = c.ToPolyline(0.00001, 0.00001, 0.000, 000000).ToPolyline();

            return poly;
        }

        /// <summary>
        /// Normalizes s to [0,1] in both directions and returns both its original and its new
        /// domains, so a caller can map parameters between them.
        /// </summary>
        public static void ReparametrizeSrf(ref Surface s, out UVInterval firstDomain, out UVInterval reparmetrizeDomain)
        {
            BrepFace cSf = Brep.TryConvertBrep(s.Duplicate()).Faces[0];

            Interval w = new Interval(0, 1);
            s.SetDomain(0, w);
            s.SetDomain(1, w);

            UVInterval reparmetrize = new UVInterval(s.Domain(0), s.Domain(1));
            // first holds the domains from before the change. For example, an original U range of
            // [0,10] maps a parameter of 2.5 to 0.25.
            UVInterval first = new UVInterval(cSf.Domain(0), cSf.Domain(1));
            firstDomain = first;
            reparmetrizeDomain = reparmetrize;

        }

        public static void ReparametrizeCurve(Curve c)
        {

            c.Domain = new Interval(0, 1);

        }


        /// <summary>
        /// get the points of a face of a mesh 
        /// </summary>
        /// <param name="mesh"> the mesh</param>
        /// <param name="index"> the face to obtain</param>
        /// <param name="center"> return to the center of the face</param>
        /// <param name="normal"> return to the normal of the face</param>
        public static List<Point3d> DeFace(Mesh mesh, int index, out Point3d center, out Vector3d normal)
        {
            List<Point3d> p = new List<Point3d>();
            MeshFace f = mesh.Faces[index];
            bool IsQuad= f.IsQuad;
            int c;

            // Quads have four vertex indices and triangles three; only the used corners are read.
            if (IsQuad == true)
            {
                c = 4;
            }
            else
            {
                c = 3;
            }

            for (int i = 0; i < c; i++)
                p.Add(mesh.Vertices[f[i]]);

            center = mesh.Faces.GetFaceCenter(index);
            // Reads the stored face normal, so the mesh's face normal list must hold an entry for
            // index.
            normal = mesh.FaceNormals[index];

            return p;
        }
    }

    public static class rp
    {
        public static void ReparametrizeSrf(ref Surface s)
        {
            // The duplicate keeps the surface's original domains, which are read after s is reset.
            BrepFace cSf = Brep.TryConvertBrep(s.Duplicate()).Faces[0];

            Interval w = new Interval(0, 1);
            s.SetDomain(0, w);
            s.SetDomain(1, w);

            UVInterval firstDomain = new UVInterval(s.Domain(0), s.Domain(1));
            UVInterval reparmetrizeDomain = new UVInterval(cSf.Domain(0), cSf.Domain(1));
        }

        public static void ReparametrizeCurve(Curve c)
        {
            c.Domain = new Interval(0, 1);
        }
    }

    public static class seam
    {

        public static void rp(ref Curve a)
        {   
            Interval i = new Interval(0.0, 1.0);
            a.Domain = i;
        }

        /// <summary>
        /// Aligns seams like bridg.seams, but matches directions against the first output curve
        /// with DoDirectionsMatch. The reference point is the previous output curve evaluated at
        /// the parameter its seam was moved to. The list must not be empty.
        /// </summary>
        public static List<Curve> seams(List<Curve> crv, double Parameter)
        {
            List<Curve> crvA =crv;


            double param = Parameter;
            
            List<Curve> outPut = new List<Curve>();
                    
                Curve crv_a = crvA[0].DuplicateCurve();  

                rp(ref crv_a);
                                   
                double n = 0;

                // n carries the seam parameter from one curve to the next, starting with
                // Parameter.
                n = param;
                crv_a.ChangeClosedCurveSeam(param);
                outPut.Add(crv_a);
                
             

                for (int j = 1; j < crvA.Count; j++)
                {
                    Curve crv_b = crvA[j].DuplicateCurve();

                // crv_a is already the first output curve, so every curve is compared with that
                // one, not with its neighbour.
                if (!Curve.DoDirectionsMatch(crv_b, crv_a)) crv_b.Reverse();

                rp(ref crv_b);
                    // param becomes the seam parameter found for the previous curve, which is
                    // where that curve's start was placed.
                    param = n;

                    crv_b.ClosestPoint(outPut[j-1].PointAt(param), out n);
                    crv_b.ChangeClosedCurveSeam(n);

                    outPut.Add(crv_b);

                }


          
            return outPut;
        }
    }

    public static class convert
    {
        public static DataTree<Point3d> conver(DataTree<object> Tree)
        {
            DataTree<Point3d> Tree2 = new DataTree<Point3d>();

            // Reads the branches in order, whatever their paths, into the paths {0}, {1} and so
            // on. Each item must be a boxed Point3d, or the cast throws.
            for (int branchIndex = 0; branchIndex < Tree.BranchCount; branchIndex++)
            {
                Tree2.AddRange(Tree.Branch(branchIndex).ConvertAll(j => (Point3d)j), new GH_Path(branchIndex));
            }
            return Tree2;
        }

        /// <summary>
        /// Returns list reordered by ascending key. IndexOf picks the first match, so duplicate
        /// keys repeat one item: keys [2,1,2] with items [a,b,c] give [b,a,a].
        /// </summary>
        public static List<object> sortList(List<object> list, List<double> key)
        {
            // Copying the keys keeps the original order available for the IndexOf lookups.
            List<double> sorted = key.ToList();
            sorted.Sort();
            List<object> sortedd = new List<object>();
            foreach (double s in sorted)
                sortedd.Add(list[key.IndexOf(s)]);
            return sortedd;
        }

    }


    public static class dispatch2
    {
        public static object listitem(DataTree<object> List, List<int> Indices, bool wrap)
        {
            // Looks up the Grasshopper List Item component by name and runs it on a tree, a list
            // of indices and a wrap flag.
            var listItem = Rhino.NodeInCode.Components.FindComponent("ListItem");
            object[] inputs = new object[] { List, Indices, wrap };
            if (listItem != null)
            {
                string[] warnings;
                // Runs with keepTree set; warnings are discarded. The result is the component's
                // output array as an object.
                object[] outputs = listItem.Evaluate(inputs, true, out warnings);

                return outputs;
            }
            // Returns null when the component cannot be found.
            return null;
        }
        public static object CullIndex(DataTree<object> List, List<int> Indices, bool wrap)
        {
            // Runs the Cull Index component by name in the same way as listitem, returning null
            // when it is not found.
            var cullIndex = Rhino.NodeInCode.Components.FindComponent("CullIndex");
            object[] inputs = new object[] { List, Indices, wrap};
            if (cullIndex != null)
            {
                string[] warnings;
                object[] outputs = cullIndex.Evaluate(inputs, true, out warnings);
                return outputs;
            }
            return null;
        }

    }
}
