/*
 * Builds a Grasshopper component that outputs a list of closed cell outlines, or lines and
 * circles, arranged around a centre. SolveInstance reads six inputs and picks one static method of
 * the nested grid class by the integer Mode. Modes 0 to 9 first sample points on concentric rings
 * in the base plane and then join chosen points into closed polylines. Modes 10 to 17 use only the
 * plane origin and draw lines and circles with world X, Y and Z directions. No state is shared
 * between calls: each method builds and returns a new list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.curve
{
    /// <summary>
    /// Grasshopper component class. It registers its inputs and outputs, then turns them into
    /// curves on each solve.
    /// </summary>
    public class Grids : GH_Component
    {
        /// <summary>
        /// Arguments to the base constructor are name, nickname, description, category and
        /// subcategory, which decide where the component appears in the toolbar.
        /// </summary>
        public Grids()
          : base("Grids", "Grids",
            "Flexibility\n" + "\u000C Grids",
            "Flexibility", "Curve")
        {
        }
        /// <summary>
        /// Input order matters: SolveInstance reads the inputs by index 0 to 5, so reordering or
        /// inserting a parameter here shifts every GetData call.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // WorldXY is the default plane, so the grid sits in the world XY plane centred on the
            // origin when nothing is connected.
            pManager.AddPlaneParameter("Plane", "P", "Base Plane for the grid", GH_ParamAccess.item, Plane.WorldXY);
            pManager[0].Optional = true;
            // Hides the plane input's viewport preview so the default plane is not drawn alongside
            // the grid.
            pManager.HideParameter(0);
            // Inner radius is the radius of ring 0. Each later ring i has radius radius + size *
            // i.
            pManager.AddNumberParameter("Inner Radius", "R", "The inner radius of the grid", GH_ParamAccess.item, 1.0);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Size", "S", "Distance between concentric grid loops", GH_ParamAccess.item, 1.0);
            pManager[2].Optional = true;
            // Maps to the radial argument of every mode. In modes 0 to 9 it sets how many rows of
            // cells are built outward. In modes 10, 11 and 15 to 17 it sets the number of radial
            // lines or the spiral density.
            pManager.AddIntegerParameter("Extent R", "Er", "Number of Grid Cells in the radial direction", GH_ParamAccess.item, 6);
            pManager[3].Optional = true;
            // Maps to the polar argument of every mode. In modes 0 to 9 it sets how many cells go
            // around each row. In the circle-based modes it sets how many circles are drawn.
            pManager.AddIntegerParameter("Extent P", "Ep", "Number of Grid Cells in the polar direction", GH_ParamAccess.item, 12);
            pManager[4].Optional = true;

            // The description text lists the mode numbers handled by the if chain in
            // SolveInstance. Any other integer produces an empty output list.
            pManager.AddIntegerParameter("Mode", "mode" , "0=Diamond\n" + "1=Hexagon\n" + "2=Quad\n" + "3=Triangle\n" + "4=TriangleB\n" + "5=Pentagon\n" + "6=HexagonB\n" + "7=Octagon\n" + "8=Hexagrid\n" + "9=Decagon\n" + "10=RadialStar\n" + "11=Spiral\n" + "12=Web\n" + "13=Flower\n" + "14=Wave\n" + "15=RadiatingLines\n" + "16=Sunburst\n" + "17=Checker", GH_ParamAccess.item,0 );

            // The cast holds because AddIntegerParameter creates a Param_Integer. The named values
            // below fill a right-click menu that sets the mode integer.
            Param_Integer modeint = (Param_Integer)pManager[5];
            modeint.AddNamedValue("¶ Diamond?",0);
            modeint.AddNamedValue("¶ Hexagon?",1);
            modeint.AddNamedValue("¶ Quad?",2);
            modeint.AddNamedValue("¶ Triangle?",3);
            modeint.AddNamedValue("¶ TriangleB?",4);
            modeint.AddNamedValue("¶ Pentagon?",5);
            modeint.AddNamedValue("¶ HexagonB?",6);
            modeint.AddNamedValue("¶ Octagon?",7);
            modeint.AddNamedValue("¶ Hexagrid?",8);
            modeint.AddNamedValue("¶ Decagon?",9);
            modeint.AddNamedValue("¶ RadialStar?",10);
            modeint.AddNamedValue("¶ Spiral?",11);
            modeint.AddNamedValue("¶ Web?",12);
            modeint.AddNamedValue("¶ Flower?",13);
            modeint.AddNamedValue("¶ Wave?",14);
            modeint.AddNamedValue("¶ RadiatingLines?",15);
            modeint.AddNamedValue("¶ Sunburst?",16);
            modeint.AddNamedValue("¶ Checker?",17);
        }

        /// <summary>
        /// One output: a list of curves, one entry per cell or per line or circle.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Cells", "C", "Grid Cell Outlines", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads inputs with fallback defaults, dispatches on mode, and writes the resulting list
        /// to output 0.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Each local starts with the same default as its registered input. GetData's return
            // value is ignored, so a missing value leaves the default in place.
            Plane plane1 = Plane.WorldXY;
            DA.GetData(0, ref plane1);

            double radius1 = 1.0;
            DA.GetData(1, ref radius1);

            double size1 = 1.0;
            DA.GetData(2, ref size1);

            int radial1 = 6;
            DA.GetData(3, ref radial1);

            int polar1 = 12;
            DA.GetData(4, ref polar1);

            int mode = 0;
            DA.GetData(5, ref mode);

            // Passed as the c argument of modes 0 to 9, where it is added to every ring radius. At
            // 0.0 it leaves the ring radii unchanged.
            double border1 = 0.0;



            // Starts empty, so a mode outside 0 to 17 outputs an empty list rather than failing.
            List<Curve> list = new List<Curve>();
            // The checks are independent ifs rather than else-ifs, but at most one can match
            // because each tests a different constant.
            if (mode == 0) { list = grid.Diamond(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 1) { list = grid.Hexagon(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 2) { list = grid.Quad(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 3) { list = grid.Triangle(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 4) { list = grid.TriangleB(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 5) { list = grid.Pentagon(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 6) { list = grid.HexagonB(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 7) { list = grid.Octagon(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 8) { list = grid.Hexagrid(plane1, radius1, size1, radial1, polar1, border1); }
            if (mode == 9) { list = grid.Decagon(plane1, radius1, size1, radial1, polar1, border1); }

            // Modes 10 to 17 take only the plane origin. The plane's axes and the Size input do
            // not affect their output.
            Point3d center = plane1.Origin;
            if (mode == 10) { list = grid.RadialStar( center,  radius1,  radial1,  polar1); }
            if (mode == 11) { list = grid.Spiral( center,  radius1,  radial1,  polar1); }
            if (mode == 12) { list = grid.Web( center,  radius1,  radial1,  polar1); }
            if (mode == 13) { list = grid.Flower( center,  radius1,  radial1,  polar1); }
            if (mode == 14) { list = grid.Wave( center,  radius1,  radial1,  polar1); }
            if (mode == 15) { list = grid.RadiatingLines(center,  radius1,  radial1,  polar1); }
            if (mode == 16) { list = grid.Sunburst( center,  radius1,  radial1,  polar1); }
            if (mode == 17) { list = grid.Checker( center,  radius1,  radial1,  polar1); }


            // Writes whichever list the matching mode produced, or the empty list.
            DA.SetDataList(0, list);
        }

        /// <summary>
        /// Toolbar icon, taken from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.grid;
        public override GH_Exposure Exposure
        {
            // Tertiary exposure places the component in the third group of its subcategory panel.
            get { return GH_Exposure.tertiary; }
        }

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so it must stay
        /// fixed once files reference it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("B702361F-843A-42B7-9897-DE110D5857ED"); }
        }

        /// <summary>
        /// Static curve builders. The grid modes share one pattern: rings indexed by i, points
        /// around each ring indexed by j at angle 2π·j/polars, and indices wrapped modulo polars so
        /// cells close across the seam at j = 0. With x = R·sin and y = R·cos, point j = 0 lies on
        /// the plane's Y axis and j increases clockwise seen from the plane normal.
        /// </summary>
        public static class grid
        {
            /// <summary>
            /// Diamonds spanning three rings. The ring count is radial + 2 because each cell needs
            /// rings i, i+1 and i+2. The point count is polar * 2 because each diamond takes two
            /// angular steps. Example radial 6, polar 12: 8 rings of 24 points, and 6 rows of 12
            /// cells, giving 72 diamonds.
            /// </summary>
            public static List<Curve> Diamond(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 2;
                int polars = polar * 2;

                double radInc = 1.0 / radial;
                double polInc = 1.0 / polars;
                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        // Ring radius grows linearly with i. With radius 1, size 1 and c 0, ring 3
                        // has radius 4.
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                // Stops two rings short so that ip2 stays a valid ring index.
                for (int i = 0; i < radials - 2; i++)
                {
                    for (int j = 0; j < polars; j += 2)
                    {
                        int ip1 = i + 1;
                        int ip2 = i + 2;

                        // Alternates 1 for even rows and 0 for odd rows, shifting successive rows
                        // by one angular step so the diamonds interlock like a running bond.
                        int offset = (i + 1) % 2;

                        // Example i = 0, j = 0, polars 24: offset 1 gives jcc 1, jp1 2 and jp2 3.
                        // At j = 22 they wrap to 23, 0 and 1.
                        int jp1 = (j + offset + 1) % polars;
                        int jcc = (j + offset) % polars;
                        int jp2 = (j + offset + 2) % polars;

                        Polyline pline = new Polyline();
                        // Vertices in order: inner tip on ring i, side point on ring i+1, outer
                        // tip on ring i+2, other side on ring i+1. The first point is repeated so
                        // the polyline closes.
                        pline.Add(pts[i][jp1]);
                        pline.Add(pts[ip1][jcc]);
                        pline.Add(pts[ip2][jp1]);
                        pline.Add(pts[ip1][jp2]);
                        pline.Add(pts[i][jp1]);

                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Hexagons spanning three rings, with 4 angular steps per cell, so polar 12 gives 48
            /// points per ring and 12 hexagons per row.
            /// </summary>
            public static List<Curve> Hexagon(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 2;
                int polars = polar * 4;

                double radInc = 1.0 / radial;
                double polInc = 1.0 / polars;
                // Half of one angular step. It rotates every ring by the same half step, so point
                // 0 no longer sits exactly on the Y axis.
                double shift = (2 * Math.PI * polInc) / 2;
                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(shift + 2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(shift + 2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                // One row of hexagons per ring index up to radial - 1, with each hexagon reaching
                // two rings outward.
                for (int i = 0; i < radials - 2; i++)
                {
                    for (int j = 0; j < polars; j += 4)
                    {
                        int ip1 = i + 1;
                        int ip2 = i + 2;

                        // Alternates 2 for even rows and 0 for odd rows, half a cell width, so
                        // adjacent rows nest into each other.
                        int offset = (i + 1) % 2;
                        offset *= 2;

                        int jcc = (j + offset) % polars;
                        int jp1 = (j + offset + 1) % polars;
                        int jp2 = (j + offset + 2) % polars;
                        int jp3 = (j + offset + 3) % polars;

                        Polyline pline = new Polyline();
                        // Six vertices: two on the inner ring (jp1, jp2), one on the middle ring
                        // at jp3, two on the outer ring (jp2, jp1), one on the middle ring at jcc,
                        // then back to the start.
                        pline.Add(pts[i][jp1]);
                        pline.Add(pts[i][jp2]);
                        pline.Add(pts[ip1][jp3]);
                        pline.Add(pts[ip2][jp2]);
                        pline.Add(pts[ip2][jp1]);
                        pline.Add(pts[ip1][jcc]);
                        pline.Add(pts[i][jp1]);
                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Plain polar grid of four-sided cells. radial + 1 rings bound radial rows, and polar
            /// points per ring give polar cells per row. Example 6 and 12 yield 72 cells.
            /// </summary>
            public static List<Curve> Quad(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 1;
                int polars = polar;

                double radInc = 1.0 / radial;
                double polInc = 1.0 / polar;
                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                for (int i = 0; i < radials - 1; i++)
                {
                    for (int j = 0; j < polars; j++)
                    {
                        int ip1 = i + 1;
                        // The modulo wraps the last cell of each row back to point 0, closing the
                        // ring without a gap.
                        int jp1 = (j + 1) % polars;

                        Polyline pline = new Polyline();
                        // Corner order: ring i at j and j+1, then ring i+1 at j+1 and j, then
                        // closing. This traces the cell boundary without crossing itself.
                        pline.Add(pts[i][j]);
                        pline.Add(pts[i][jp1]);
                        pline.Add(pts[ip1][jp1]);
                        pline.Add(pts[ip1][j]);
                        pline.Add(pts[i][j]);
                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Triangles between each pair of adjacent rings, with two triangles per two angular
            /// steps. Radial 6 and polar 12 give 24 points per ring and 6 × 24 = 144 triangles.
            /// </summary>
            public static List<Curve> Triangle(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 1;
                int polars = polar * 2;

                double radInc = 1.0 / radial;
                double polInc = 1.0 / polars;
                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                for (int i = 0; i < radials - 1; i++)
                {
                    for (int j = 0; j < polars; j += 2)
                    {
                        int ip1 = i + 1;

                        // Alternates 1 and 0 by row, shifting the triangle strip one step on every
                        // other ring.
                        int polarsOffset = (i + 1) % 2;

                        int jcc = (j + polarsOffset) % polars;
                        int jp1 = (j + polarsOffset + 1) % polars;
                        int jp2 = (j + polarsOffset + 2) % polars;
                        int jp3 = (j + polarsOffset + 3) % polars;

                        Polyline pt1 = new Polyline();
                        // First triangle points outward: apex on ring i at jp1, base on ring i+1
                        // from jcc to jp2.
                        pt1.Add(pts[i][jp1]);
                        pt1.Add(pts[ip1][jcc]);
                        pt1.Add(pts[ip1][jp2]);
                        pt1.Add(pts[i][jp1]);
                        grids.Add(pt1.ToNurbsCurve());

                        Polyline pt2 = new Polyline();
                        // Second triangle points inward: apex on ring i+1 at jp2, base on ring i
                        // from jp1 to jp3. Together the pair tile the strip between the rings.
                        pt2.Add(pts[ip1][jp2]);
                        pt2.Add(pts[i][jp3]);
                        pt2.Add(pts[i][jp1]);
                        pt2.Add(pts[ip1][jp2]);
                        grids.Add(pt2.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Uses the same vertices and stagger as Diamond but splits each diamond into two
            /// triangles along its radial diagonal, from ring i at jp1 to ring i+2 at jp1. This
            /// gives twice as many curves as Diamond for the same inputs.
            /// </summary>
            public static List<Curve> TriangleB(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 2;
                int polars = polar * 2;

                double radInc = 1.0 / radial;
                double polInc = 1.0 / polars;
                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                for (int i = 0; i < radials - 2; i++)
                {
                    for (int j = 0; j < polars; j += 2)
                    {
                        int ip1 = i + 1;
                        int ip2 = i + 2;

                        int offset = (i + 1) % 2;

                        int jcc = (j + offset) % polars;
                        int jp1 = (j + offset + 1) % polars;
                        int jp2 = (j + offset + 2) % polars;

                        // Left half: inner tip, side on ring i+1 at jcc, outer tip.
                        Polyline pline1 = new Polyline();
                        pline1.Add(pts[i][jp1]);
                        pline1.Add(pts[ip1][jcc]);
                        pline1.Add(pts[ip2][jp1]);
                        pline1.Add(pts[i][jp1]);

                        // Right half: inner tip, outer tip, side on ring i+1 at jp2. It shares the
                        // diagonal edge with the left half.
                        Polyline pline2 = new Polyline();
                        pline2.Add(pts[i][jp1]);
                        pline2.Add(pts[ip2][jp1]);
                        pline2.Add(pts[ip1][jp2]);
                        pline2.Add(pts[i][jp1]);

                        grids.Add(pline1.ToNurbsCurve());
                        grids.Add(pline2.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Groups the points of each ring into runs of five consecutive points. Each run
            /// becomes one closed polyline through those points on ring i, so every curve lies on a
            /// single ring's point set. Radial 6 and polar 12 give 60 points per ring and 6 × 12 =
            /// 72 curves.
            /// </summary>
            public static List<Curve> Pentagon(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 1;
                int polars = polar * 5;

                double polInc = 1.0 / polars;

                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                // Uses rings 0 to radial - 1 only. The outermost sampled ring is not read here.
                for (int i = 0; i < radials - 1; i++)
                {
                    for (int j = 0; j < polars; j += 5)
                    {
                        Polyline pline = new Polyline();

                        // The modulo is what keeps j + k inside the ring on the last group. With j
                        // stepping by 5 and polars a multiple of 5, it never actually wraps.
                        for (int k = 0; k < 5; k++)
                        {
                            pline.Add(pts[i][(j + k) % polars]);
                        }
                        // Returns to the group's first point so the curve closes across the chord
                        // from point j+4 to point j.
                        pline.Add(pts[i][j]);
                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Same grouping as Pentagon with runs of six points, but odd rings are rotated before
            /// sampling.
            /// </summary>
            public static List<Curve> HexagonB(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 1;
                int polars = polar * 6;

                double polInc = 1.0 / polars;

                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        // For odd i the rotation is polInc·π, half of the 2π·polInc step between
                        // points, so odd rings sit halfway between the even rings' points. Even
                        // rings get zero rotation.
                        double offset = (i % 2) * polInc * Math.PI;
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j + offset);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j + offset);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                for (int i = 0; i < radials - 1; i++)
                {
                    // Each curve takes six consecutive points of ring i. Polar 12 gives 72 points
                    // per ring and 12 curves per ring.
                    for (int j = 0; j < polars; j += 6)
                    {
                        Polyline pline = new Polyline();

                        for (int k = 0; k < 6; k++)
                        {
                            pline.Add(pts[i][(j + k) % polars]);

                        }
                        pline.Add(pts[i][j]);
                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Same grouping as Pentagon with runs of eight points. polar * 8 points per ring give
            /// polar closed curves per ring, over rings 0 to radial - 1.
            /// </summary>
            public static List<Curve> Octagon(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 1;
                int polars = polar * 8;

                double polInc = 1.0 / polars;

                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                for (int i = 0; i < radials - 1; i++)
                {
                    for (int j = 0; j < polars; j += 8)
                    {
                        Polyline pline = new Polyline();

                        for (int k = 0; k < 8; k++)
                        {
                            pline.Add(pts[i][(j + k) % polars]);
                        }
                        pline.Add(pts[i][j]);
                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Triangles from three consecutive points of one ring. j advances by 1, not 3, so each
            /// ring yields polars overlapping triangles and each triangle shares two points with
            /// the next. Polar 12 gives 36 points and 36 triangles per ring.
            /// </summary>
            public static List<Curve> Hexagrid(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 1;
                int polars = polar * 3;

                double polInc = 1.0 / polars;

                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                for (int i = 0; i < radials - 1; i++)
                {
                    for (int j = 0; j < polars; j++)
                    {
                        Polyline pline = new Polyline();

                        pline.Add(pts[i][j]);
                        // Both wrapped indices let the last two triangles of a ring reach back to
                        // points 0 and 1.
                        pline.Add(pts[i][(j + 1) % polars]);
                        pline.Add(pts[i][(j + 2) % polars]);
                        pline.Add(pts[i][j]);
                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            /// <summary>
            /// Same grouping as Pentagon with runs of ten points. polar * 10 points per ring give
            /// polar closed curves per ring.
            /// </summary>
            public static List<Curve> Decagon(Plane plane, double radius, double size, int radial, int polar, double c)
            {
                int radials = radial + 1;
                int polars = polar * 10;

                double polInc = 1.0 / polars;

                List<Curve> grids = new List<Curve>();
                List<List<Point3d>> pts = new List<List<Point3d>>();

                for (int i = 0; i < radials; i++)
                {
                    pts.Add(new List<Point3d>());
                    for (int j = 0; j < polars; j++)
                    {
                        double x = (radius + size * i + c) * Math.Sin(2 * Math.PI * polInc * j);
                        double y = (radius + size * i + c) * Math.Cos(2 * Math.PI * polInc * j);

                        Point3d pt = plane.PointAt(x, y);
                        pts[i].Add(pt);
                    }
                }

                for (int i = 0; i < radials - 1; i++)
                {
                    for (int j = 0; j < polars; j += 10)
                    {
                        Polyline pline = new Polyline();

                        for (int k = 0; k < 10; k++)
                        {
                            pline.Add(pts[i][(j + k) % polars]);
                        }
                        pline.Add(pts[i][j]);
                        grids.Add(pline.ToNurbsCurve());
                    }
                }

                return grids;
            }

            // Radial Star
            public static List<Curve> RadialStar(Point3d c, double r, int rad, int cir)
            {
                // The rad lines of equal length r start at c, spaced 2π/rad apart from the world X
                // axis counter-clockwise. rad 4 points them along +X, +Y, -X and -Y.
                List<Curve> crv = new List<Curve>();
                double r1 = 2.0 * Math.PI / rad;
                for (int i = 0; i < rad; i++)
                {
                    // The direction is built in world X and Y, so the output ignores the input
                    // plane's orientation.
                    Vector3d v = new Vector3d(Math.Cos(i * r1), Math.Sin(i * r1), 0.0);
                    Point3d pt = c + (v * r);
                    crv.Add(new Line(c, pt).ToNurbsCurve());
                }
                return crv;
            }

            // Spiral
            public static List<Curve> Spiral(Point3d c, double r, int rad, int cir)
            {
                // A single polyline spiral winding outward from c to distance r over three full
                // turns.
                List<Curve> crv = new List<Curve>();
                Polyline pl = new Polyline();
                // Vertex count grows with rad × cir. The defaults 6 and 12 give 432 segments,
                // about 144 per turn.
                int allVertices = rad * cir * 6;
                for (int i = 0; i <= allVertices; i++)
                {
                    // t runs from 0 to 1 inclusive, so the first vertex is c itself and the last
                    // lies at distance r.
                    double t = (double)i / (double)allVertices;
                    // 6π radians gives three turns. The radius grows linearly with the angle, so
                    // successive turns are r/3 apart.
                    double a = t * 6 * Math.PI;
                    double d = t * r;
                    Vector3d v = new Vector3d(Math.Cos(a), Math.Sin(a), 0.0);
                    Point3d pt = c + (v * d);
                    pl.Add(pt);
                }
                crv.Add(pl.ToNurbsCurve());
                return crv;
            }

            // Web
            public static List<Curve> Web(Point3d c, double r, int rad, int cir)
            {
                // The cir concentric circles are spaced evenly out to radius r. cir 4 with r 4
                // gives radii 1, 2, 3 and 4. cir of zero or less gives an empty list.
                List<Curve> crv = new List<Curve>();
                double r1 = r / (double)cir;
                for (int i = 1; i <= cir; i++)
                {
                    // Plane with world Z as normal through c, so the circles lie parallel to world
                    // XY.
                    Plane plane = new Plane(c, Vector3d.ZAxis);
                    Circle cir1 = new Circle(plane, r1 * i);
                    crv.Add(cir1.ToNurbsCurve());
                }
                return crv;
            }

            // Flower
            public static List<Curve> Flower(Point3d c, double r, int rad, int cir)
            {
                // Lines from c whose length follows r·sin(3a). Where the sine is negative, the
                // endpoint lands on the opposite side of c. With rad 6 every angle is a multiple
                // of 60°, so sin(3a) is zero and all lines collapse to points at c.
                List<Curve> crv = new List<Curve>();
                double r1 = 2.0 * Math.PI / rad;
                for (int i = 0; i < rad; i++)
                {
                    double a = i * r1;
                    double d = r * Math.Sin(3.0 * a);
                    Vector3d v = new Vector3d(Math.Cos(a), Math.Sin(a), 0.0);
                    Point3d pt = c + (v * d);
                    crv.Add(new Line(c, pt).ToNurbsCurve());
                }
                return crv;
            }

            // Wave
            public static List<Curve> Wave(Point3d c, double r, int rad, int cir)
            {
                // Concentric circles like Web, but each radius is scaled by up to 20 percent. The
                // scale is largest halfway out and returns to 1 at the outermost circle.
                List<Curve> crv = new List<Curve>();
                double r1 = r / (double)cir;
                for (int i = 1; i <= cir; i++)
                {
                    // Example cir 4, r 4: at i = 2 the radius is 2·(1 + 0.2·sin(π/2)) = 2.4. At i
                    // = 4 sin(π) is zero, so the outer circle has radius exactly 4.
                    double r2 = i * r1 * (1 + 0.2 * Math.Sin(i * Math.PI / cir));
                    Plane plane = new Plane(c, Vector3d.ZAxis);
                    Circle cir1 = new Circle(plane, r2);
                    crv.Add(cir1.ToNurbsCurve());
                }
                return crv;
            }

            // Radiating Lines
            public static List<Curve> RadiatingLines(Point3d c, double r, int rad, int cir)
            {
                // Produces the same lines as RadialStar: rad lines of length r at equal angles
                // from world X.
                List<Curve> crv = new List<Curve>();
                for (int i = 0; i < rad; i++)
                {
                    double a = 2.0 * Math.PI * i / rad;
                    Vector3d v = new Vector3d(Math.Cos(a), Math.Sin(a), 0.0);
                    Point3d pt = c + (v * r);
                    crv.Add(new Line(c, pt).ToNurbsCurve());
                }
                return crv;
            }

            // Sunburst
            public static List<Curve> Sunburst(Point3d c, double r, int rad, int cir)
            {
                // Combines rad radial lines of length r with cir concentric circles spaced r/cir
                // apart. Lines come first in the list, then circles.
                List<Curve> crv = new List<Curve>();
                double r1 = r / (double)cir;
                for (int i = 0; i < rad; i++)
                {
                    // radial lines for sunburst
                    double a = i * 2 * Math.PI / rad;
                    Vector3d v = new Vector3d(Math.Cos(a), Math.Sin(a), 0.0);
                    Point3d pt = c + (v * r);
                    crv.Add(new Line(c, pt).ToNurbsCurve());
                }
                for (int j = 1; j <= cir; j++)
                {
                    // concentric circles for sunburst
                    Circle cir1 = new Circle(new Plane(c, Vector3d.ZAxis), j * r1);
                    crv.Add(cir1.ToNurbsCurve());
                }
                return crv;
            }

            // Checker
            public static List<Curve> Checker(Point3d c, double r, int rad, int cir)
            {
                // Keeps only the odd-numbered circles of the Web spacing. cir 5 with r 5 gives
                // radii 1, 3 and 5. cir 4 with r 4 gives 1 and 3.
                List<Curve> crv = new List<Curve>();
                double r1 = r / (double)cir;
                // Starts at 1 and steps by 2, so the circle count is ceil(cir / 2).
                for (int i = 1; i <= cir; i += 2)
                {
                    Circle cir1 = new Circle(new Plane(c, Vector3d.ZAxis), i * r1);
                    crv.Add(cir1.ToNurbsCurve());
                }
                return crv;
            }

            // Circular Mesh
            public static List<Curve> CircularMesh(Point3d c, double r, int rad, int cir)
            {
                // Concatenates RadiatingLines and Web: rad spokes followed by cir evenly spaced
                // circles. Unlike Sunburst, the spokes come from RadiatingLines.
                List<Curve> crv = new List<Curve>();
                crv.AddRange(RadiatingLines(c, r, rad, cir));
                crv.AddRange(Web(c, r, rad, cir));

                return crv;
            }
        }
      }
}
