/*
 * Cuts a rectangle centred on the origin into random smaller rectangles and outputs them with
 * their count. SolveInstance builds the start rectangle from half-widths, reseeds the random
 * generator from the seed input, and calls Split. Split calls SplitOnce on each piece until no
 * piece can be cut further. SplitOnce cuts at a random place that leaves each piece at least the
 * minimum size in the cut direction, choosing the direction by comparing the piece's shape with
 * the minimum size's aspect. The Ma to Md inputs scale the X extent of both halves of every cut
 * that divides the Y range, and this scaling compounds at each level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.curve
{
    public class Random_Rectangle : GH_Component
    {
        /// <summary>
        /// NextDouble(min, max) maps the base [0,1) value linearly, so results lie in [min, max).
        /// For example, 0.25 with 0 and 28 gives 7.
        /// </summary>
        class RangedRandom : Random
        {
            public RangedRandom() : base() { }

            public RangedRandom(int seed) : base(seed) { }

            public double NextDouble(double max)
            {
                return NextDouble() * max;
            }
            public double NextDouble(double min, double max)
            {
                return (max - min) * NextDouble() + min;
            }
        }

        /// <summary>
        /// Seeded from the seed input on every solve, so a seed gives the same rectangles.
        /// </summary>
        RangedRandom rand = new RangedRandom();

        public Random_Rectangle()
            : base("Random Rectangle", "Random Rectangle", "Flexibility\n\f Random Rectangle", "Flexibility", "Curve")
        {
        }





        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Lx and Ly are half-widths: the start rectangle spans -Lx..Lx and -Ly..Ly, so the
            // defaults give 38 by 32.
            pManager.AddNumberParameter("Lx", "Lx", "Lx", GH_ParamAccess.item, 19);
            pManager.AddNumberParameter("Ly", "Ly", "Ly", GH_ParamAccess.item, 16);
            // Vecx and Vecy are the minimum width and height of a piece.
            pManager.AddNumberParameter("Vecx", "Vecx", "Vecx", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("Vecy", "Vecy", "Vecy", GH_ParamAccess.item, 5);
            // Ma to Md are multipliers on the X interval ends of pieces made by Y cuts.
            pManager.AddNumberParameter("Ma", "Ma", "Ma", GH_ParamAccess.item, 0.995);
            pManager.AddNumberParameter("Mb", "Mb", "Mb", GH_ParamAccess.item, 0.895);
            pManager.AddNumberParameter("Mc", "Mc", "Mc", GH_ParamAccess.item, 0.995);
            pManager.AddNumberParameter("Md", "Md", "Md", GH_ParamAccess.item, 0.995);
            pManager.AddIntegerParameter("seed", "seed", "seed", GH_ParamAccess.item, 150);
        }




        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("PolyRectangle", "Rec", "Rectangle", GH_ParamAccess.list);
            pManager.AddIntegerParameter("lenght", "lenght", "lenght", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var lenx = 19.0;
            var leny = 15.0;
            var plusx = 4.0;
            var plusy = 6.0;
            var iseed = 150;
            var m1 = 1.0;
            var m2 = 1.0;
            var m3 = 1.0;
            var m4 = 1.0;


            da.GetData(0, ref lenx);
            da.GetData(1, ref leny);
            da.GetData(2, ref plusx);
            da.GetData(3, ref plusy);
            da.GetData(4, ref m1);
            da.GetData(5, ref m2);
            da.GetData(6, ref m3);
            da.GetData(7, ref m4);
            da.GetData(8, ref iseed);
            // A new generator for every solve, so the same seed and inputs give the same
            // rectangles.
            rand = new RangedRandom(iseed);




            var plane = new Rectangle3d(Plane.WorldXY, new Interval(-lenx, lenx), new Interval(-leny, leny));


            // A zero minimum would make the aspect ratio in SplitOnce zero or infinite, so nothing
            // is output.
            if (plusx == 0 || plusy == 0)
                return;

            var vec = new Vector3d(plusx, plusy, 0);
            var test = Split(plane, vec, m1, m2, m3, m4);

            var rects = test;

            var rectnum = test.Count;
            da.SetDataList(0, rects);

            da.SetData(1, rectnum);


        }




        /* next the normal splitting. aSource is the input rectangle, aMinSize is Vector3d containing the minimum width
        * and height. The result is a list of rectangles */

        public List<Rectangle3d> SplitOnce(Rectangle3d aSource, Vector3d aMinSize, double m1, double m2, double m3, double m4)
        {

            // r1 is the minimum's width-to-height ratio. A piece with Width > Height * r1 is only
            // ever cut in X; otherwise it is only cut in Y, and ties go to Y. With the defaults r1
            // = 1, so the 38 by 32 start is cut in X.
            var r1 = (aMinSize.X / aMinSize.Y);

            if (aSource.Width > (aSource.Height * r1))
            {

                // The piece needs room for two minimum widths. Otherwise null is returned, even if
                // a Y cut would fit, and Split keeps the piece as final.
                if (aSource.Width > (aMinSize.X * 2))
                {
                    // calculate the max x split coordinate

                    var max = aSource.Width - (aMinSize.X * 2);

                    // calculate a random place between 0 and the max - and add the minimal width


                    var split = rand.NextDouble(0, max) + aMinSize.X;

                    var rect1 = aSource;
                    var rect2 = aSource;

                    var int1 = rect1.X;
                    var int1b = rect1.Y;
                    var int2 = rect2.X;
                    var int2b = rect2.Y;

                    var int1max = int1.Max;
                    var int2min = int2.Max;

                    // The cut sits split units left of the right edge: rect1 runs from X.Min to
                    // X.Max - split, and rect2 from there to X.Max. Both are at least the minimum
                    // width. With width 38, minimum 5 and split 12, the pieces are 26 and 12 wide.
                    int1max = int1max - split;
                    int2min = int1max;

                    // Pieces are built on WorldXY, so the intervals are world coordinates. X cuts
                    // keep the Y range and ignore the m factors.
                    rect1 = new Rectangle3d(Plane.WorldXY, new Interval(int1.Min, int1max), new Interval(int1b.Min, int1b.Max));
                    rect2 = new Rectangle3d(Plane.WorldXY, new Interval(int2min, int2.Max), new Interval(int2b.Min, int2b.Max));

                    var newrect = new List<Rectangle3d>();

                    newrect.Add(rect1);
                    newrect.Add(rect2);
                    return newrect;
                }
            }
            else
            {

                if (aSource.Height > (aMinSize.Y * 2))
                {
                    // calculate the max y split coordinate
                    var max = aSource.Height - (aMinSize.Y * 2);

                    // split lies in [minY, Height - minY), so both halves are at least the minimum
                    // height.
                    var split = rand.NextDouble(0, max) + aMinSize.Y;

                    var rect1 = aSource;
                    var rect2 = aSource;

                    var int1 = rect1.Y;
                    var int1b = rect1.X;
                    var int2 = rect2.Y;
                    var int2b = rect2.X;

                    var int1max = int1.Max;
                    var int2min = int2.Min;

                    int1max = int1max - split;
                    int2min = int1max;

                    // Both halves keep the cut in Y but multiply their X interval ends by m1 to m4
                    // about the world origin. With the X range -19..19, Ma 0.995 and Mb 0.895,
                    // rect1 spans -18.905..17.005. Later Y cuts scale these pieces again.
                    rect1 = new Rectangle3d(Plane.WorldXY, new Interval(int1b.Min * m1, int1b.Max * m2), new Interval(int1.Min, int1max));
                    rect2 = new Rectangle3d(Plane.WorldXY, new Interval(int2b.Min * m3, int2b.Max * m4), new Interval(int2min, int2.Max));

                    var newrect = new List<Rectangle3d>();

                    newrect.Add(rect1);
                    newrect.Add(rect2);
                    return newrect;



                }

            }

            // null marks a piece that was not cut.
            return null;
        }

        // split a rectangle til all are the minimal size.
        // use the split above recursivly to do it.

        public List<Rectangle3d> Split(Rectangle3d aSource, Vector3d aMinSize, double m1, double m2, double m3, double m4)
        {
            var newone = new List<Rectangle3d>();

            // Depth first: each half is split in turn and its leaves appended in order, so rect1's
            // pieces come before rect2's. A piece for which SplitOnce returns null becomes a leaf.
            var rects = SplitOnce(aSource, aMinSize, m1, m2, m3, m4);

            if (rects != null)
            {
                foreach (var rect in rects)
                {
                    newone.AddRange(Split(rect, aMinSize, m1, m2, m3, m4));
                }
            }
            else
            {
                newone.Add(aSource);
            }
            return newone;
        }


        protected override Bitmap Icon
        {
            get { return Properties.Resources.random_rec; }
        }

        /// <summary>
        /// Places the component in the third group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        /// <summary>
        /// Fixed identity for the component; it must not change between builds.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0A6DC893-8F66-4F85-9BE1-DCE93ED02FCD"); }
        }


    }
}
