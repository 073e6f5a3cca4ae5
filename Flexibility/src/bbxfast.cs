/*
 * Builds bounding rectangles for geometry in a chosen plane and searches rotations of that plane
 * for the smallest. bx boxes each geometry, or their union, in the plane and turns one face of
 * each box into a closed polyline. MinCrv calls bx across a sweep of rotated planes, measures the
 * first outline with GetArea and returns the outline and boxes of the smallest.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino;

namespace Flexibility
{
    public static class bbxfast
    {

        public static List<Polyline> bx(List<GeometryBase> geometry, Plane plan, bool union, int index, out List<Box> box)
        {

            List<Box> box1 = new List<Box>();

            BoundingBox uni = BoundingBox.Unset;

            foreach (var g in geometry)
            {
                // GetBoundingBox returns the extents in plane coordinates and gives the
                // world-placed box through out; uni merges the plane-space extents.
                g.GetBoundingBox(plan, out Box bound);
                uni.Union(g.GetBoundingBox(plan, out Box x));

                box1.Add(bound);
            }

            Box bBox;

            if (union)
            {

                // uni is in plane coordinates, so the WorldXY box built from it is mapped onto the
                // first box's plane to place it in the world; this needs at least one geometry.
                Box bBoxu = new Box(uni);

                Box unionPlane = box1[0];
                bBox = GetTransformedBox(bBoxu, unionPlane.Plane);

                box = new List<Box>{ bBox };
            }
            else
            {
                box = box1;
            }




            List<Polyline> crv = box.Select(b => VolumeToPolyline(b, index)).ToList();


            return crv;





        }

        private static Box GetTransformedBox(Box box, Plane targetPlane)
        {
            
            box.Transform(Transform.PlaneToPlane(Plane.WorldXY, targetPlane));

            return box;
        }

        private static Polyline VolumeToPolyline(Box box, int index)
        {


            if (box.Volume != 0)
            {
  

                // index picks which of the box's six brep faces becomes the outline.
                var curves = Curve.JoinCurves(box.ToBrep().Faces.ExtractFace(index).Edges);

                return curves[0].ToPolyline(0.0001, 0.00001, 0, long.MaxValue).ToPolyline();


            }
            else
            {
                // GetCorners lists the four bottom corners, then the top four, so when the height
                // is zero the fifth corner repeats the first and closes the rectangle.
                var corners = box.GetCorners().Take(5);
                return new Polyline(corners);
            }




        }

        public static double[] GetAreaParallel(Curve[] curves)
        {
            double[] areas = new double[curves.Length];

            Parallel.For(0, curves.Length, i =>
            {
                areas[i] = AreaMassProperties.Compute(curves[i]).Area;
            });

            return areas;
        }
        public static double[] GetArea(Polyline[] polylines)
        {
            double[] areas = new double[polylines.Length];

            Parallel.For(0, polylines.Length, i =>
            {
                Line[] lines = polylines[i].GetSegments();
                // Area is the product of the first two segment lengths, which holds for the
                // rectangular outlines bx produces; each parallel iteration writes only its own
                // slot.
                areas[i] = lines[0].Length * lines[1].Length;
            });

            return areas;
        }
        public static List<Polyline> MinCrv(List<GeometryBase> geometry, Plane plan, bool union, int index, bool min, int step, out List<Box> mbox)
        {

            DataTree<Box> bbox = new DataTree<Box>();
            DataTree<Rhino.Geometry.Polyline> boxes = new DataTree<Polyline>();
            DataTree<double> Area = new DataTree<double>();

            List<double> xArea = new List<double>();
            List<Polyline> nBoxcrv = new List<Polyline>();



            // A rectangle repeats every quarter turn, so angles from 0 to π/2 cover every
            // orientation about the normal; step 2 gives increments of π/4.
            double inc = Math.PI / (step * 2);
            int c = 0;

            for (double a = 0; a <= Math.PI / 2; a += inc)
            {
                // Plane is a struct, so rotating nPlane leaves plan unchanged.
                Plane nPlane = plan;
                nPlane.Rotate(a, plan.Normal);
                List<Box> box;
                var crv = bx(geometry, nPlane, union, index, out box);


                var newArea = GetArea(crv.ToArray());

                xArea.Add(newArea[0]);
                nBoxcrv.Add(crv[0]);

                bbox.AddRange(box, new GH_Path(c));
                boxes.AddRange(crv, new GH_Path(c));
                Area.AddRange(newArea.ToList(), new GH_Path(c));
                c++;

            }


            // IndexOf returns the first minimum, so ties keep the smallest angle.
            int index0 = xArea.IndexOf(xArea.Min());

            mbox = bbox.EnsurePath(new GH_Path(index0));



            return boxes.EnsurePath(new GH_Path(index0));
        }

    }
}
