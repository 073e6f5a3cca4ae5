/*
 * Builds a hexagonal panel pattern from a grid of points. The flat point list is folded into rows,
 * and closed six-sided polylines and their centre points are read off at fixed index offsets, with
 * open four-point half-hexagons filling the gaps along the first and last rows. Hexagons in even
 * rows start at column 0 and those in odd rows at column 2, both stepping four columns, so each
 * odd-row hexagon shares edges with the even-row ones beside it. SolveInstance sends the full
 * hexagons, the half-hexagons and both sets of centres to four outputs. HexagonSolver repeats the
 * same construction separately and keeps the results in properties, so a change to one copy does
 * not reach the other.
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
    public class Hexagon_Panel : GH_Component
    {
        public Hexagon_Panel() : base("Hexagon Panel", "Hexagon Panel",
            "Flexibility\n\f Hexagon Panel",
            "Flexibility", "Panel")
        {

        }


        #region Registering I/O

        /// <summary>Registers I/O parameters.</summary>
        protected override void RegisterInputParams(
          GH_InputParamManager pManager)
        {
            pManager.AddPointParameter(
                "Points", "pts", "Ponts from divide  Surface", GH_ParamAccess.list);
            // U is stored in vcount and counts row intervals, while V goes to hcount and counts
            // column intervals, so the grid has U + 1 rows of V + 1 points.
            pManager.AddIntegerParameter("U", "U", "U divide", GH_ParamAccess.item);
            pManager.AddIntegerParameter("V", "V", "V divide", GH_ParamAccess.item);
            // Flatten merges all incoming branches into one list, so the grid is read from a
            // single ordered sequence.
            pManager[0].DataMapping = GH_DataMapping.Flatten;

        }

        protected override void RegisterOutputParams(
          GH_OutputParamManager pManager)
        {
            // Both curve outputs are named Curves: the first carries full hexagons and the second
            // half-hexagons.
            pManager.AddCurveParameter(
              "Curves", "Curves", "Curves", GH_ParamAccess.list);
            pManager.AddCurveParameter(
              "Curves", "Curves", "Curves", GH_ParamAccess.list);
            pManager.AddPointParameter(
              "Center", "Cen", "Center Point of Panels", GH_ParamAccess.list);
            // Cen2 carries the half-hexagon centres, in the same order as the second curve output.
            pManager.AddPointParameter(
              "Center2", "Cen2", "Center2 Point of Panels", GH_ParamAccess.list);
       }


        #endregion

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> points = new List<Point3d>() { };
            // U and V have no defaults, so an unconnected input keeps this local value of 2.
            int vcount = 2;
            int hcount = 2;

            DA.GetDataList(0, points);
            DA.GetData(1, ref vcount);
            DA.GetData(2, ref hcount);

            // An empty list gives no outputs; otherwise the list must hold at least
            // (vcount+1)·(hcount+1) points in row order or the indexing throws, and extra points
            // are ignored.
            if (!(points.Count == 0))
            {
                int count = 0;
                List<List<Point3d>> D2 = new List<List<Point3d>>() { };

                // count equals i·(hcount+1) + j, so with hcount 7 the point at index 10 lands in
                // row 1, column 2.
                for (int i = 0; i <= vcount; i++)
                {
                    List<Point3d> temp = new List<Point3d>() { };
                    for (int j = 0; j <= hcount; j++)
                    {
                        Point3d p = new Point3d(points[count]);
                        temp.Add(p);
                        count++;
                    }
                    D2.Add(temp);
                }
                var heg = new List<Polyline>() { };
                var Half_Hex = new List<Polyline>() { };
                var HP = new List<Polyline>() { };
                var CenH = new List<Point3d>() { };
                var Cen = new List<Point3d>() { };
                // Vertices run (i+1,j), then row i+2 at j+1 and j+2, then (i+1,j+3), then row i at
                // j+2 and j+1, and repeat the first point to close; each hexagon spans three rows
                // and four columns. With vcount 4 and hcount 7 this pass makes hexagons at (i,j) =
                // (0,0), (0,4), (2,0) and (2,4).
                for (int i = 0; i <= vcount - 2; i += 2)
                {
                    for (int j = 0; j <= hcount - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i + 1][j]);
                        Pont1.Add(D2[i + 2][j + 1]);
                        Pont1.Add(D2[i + 2][j + 2]);
                        Pont1.Add(D2[i + 1][j + 3]);
                        Pont1.Add(D2[i][j + 2]);
                        Pont1.Add(D2[i][j + 1]);
                        Pont1.Add(D2[i + 1][j]);
                        Polyline p1 = new Polyline(Pont1);
                        heg.Add(p1);

                        // The centre is the midpoint of the two middle-row vertices, so Cen[k]
                        // belongs to heg[k].
                        var ce1 = new Point3d(
                            (D2[i + 1][j].X + D2[i + 1][j + 3].X) / 2,
                            (D2[i + 1][j].Y + D2[i + 1][j + 3].Y) / 2,
                            (D2[i + 1][j].Z + D2[i + 1][j + 3].Z) / 2
                            );
                        Cen.Add(ce1);
                    }
                }
                // Odd rows shifted two columns fill the gaps; in the 4 by 7 example only (1,2)
                // fits, and its edges (1,3)-(2,2) and (1,4)-(2,5) are shared with the hexagons at
                // (0,0) and (0,4).
                for (int i = 1; i <= vcount - 2; i += 2)
                {
                    for (int j = 2; j <= hcount - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i + 1][j]);
                        Pont1.Add(D2[i + 2][j + 1]);
                        Pont1.Add(D2[i + 2][j + 2]);
                        Pont1.Add(D2[i + 1][j + 3]);
                        Pont1.Add(D2[i][j + 2]);
                        Pont1.Add(D2[i][j + 1]);
                        Pont1.Add(D2[i + 1][j]);
                        Polyline p1 = new Polyline(Pont1);
                        heg.Add(p1);

                        var ce1 = new Point3d(
                            (D2[i + 1][j].X + D2[i + 1][j + 3].X) / 2,
                            (D2[i + 1][j].Y + D2[i + 1][j + 3].Y) / 2,
                            (D2[i + 1][j].Z + D2[i + 1][j + 3].Z) / 2
                            );
                        Cen.Add(ce1);
                    }
                }
                // vcount - vcount + 1 equals 1, so this loop runs once with i = 0. It builds open
                // four-point half-hexagons on rows 0 and 1 at the staggered columns, each centred
                // at the midpoint of its two points on row 0.
                for (int i = 0; i <= vcount - vcount + 1; i += 2)
                {
                    // In the 4 by 7 example j = 2 gives one half-hexagon (0,2), (1,3), (1,4),
                    // (0,5), which closes the gap between the two row-0 hexagons.
                    for (int j = 2; j <= hcount - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i][j]);
                        Pont1.Add(D2[i + 1][j + 1]);
                        Pont1.Add(D2[i + 1][j + 2]);
                        Pont1.Add(D2[i][j + 3]);
                        Polyline p1 = new Polyline(Pont1);
                        Half_Hex.Add(p1);
                        CenH.Add((D2[i][j] + D2[i][j + 3]) / 2);
                        
                    }
                }
                // The range vcount - 2 to vcount - 1 in steps of 2 runs once, with i = vcount - 2,
                // so these halves use the last row vcount and the row above it, mirroring the
                // first-row ones.
                for (int i = vcount - 2; i <= vcount - 1; i += 2)
                {
                    for (int j = 2; j <= hcount - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i + 2][j]);
                        Pont1.Add(D2[i + 1][j + 1]);
                        Pont1.Add(D2[i + 1][j + 2]);
                        Pont1.Add(D2[i + 2][j + 3]);
                        Polyline p1 = new Polyline(Pont1);
                        Half_Hex.Add(p1);
                        // The centre is the midpoint of the two last-row endpoints, e.g. (4,2) and
                        // (4,5) in the 4 by 7 example.
                        var ce1 = new Point3d(
                            (D2[i + 2][j].X + D2[i + 2][j + 3].X) / 2,
                            (D2[i + 2][j].Y + D2[i + 2][j + 3].Y) / 2,
                            (D2[i + 2][j].Z + D2[i + 2][j + 3].Z) / 2
                            );
                        CenH.Add(ce1);
                    }
                }


                var heg1 = heg;
                var Half_Hex1 = Half_Hex;
                var Cen1 = Cen;
                var CenH1 = CenH;
                DA.SetDataList(0, heg1);
                // Half_Hex lists first-row halves before last-row ones, and CenH[k] is the centre
                // of Half_Hex[k].
                DA.SetDataList(1, Half_Hex1);
                // Cen follows heg's order: all even-row hexagons first, then the odd-row ones.
                DA.SetDataList(2, Cen1);
                DA.SetDataList(3, CenH1);
            }
            
        }
        protected override System.Drawing.Bitmap Icon 
        {
            
            get { return Properties.Resources.heg; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it must
            // stay fixed.
            get { return new Guid("{46524b80-b1c9-4653-8cc1-a1f6fdd3bb1c}"); }
        }

        /// <summary>
        /// rows and columns play the roles of vcount and hcount, with the same requirement of at
        /// least (rows+1)·(columns+1) points in row order; all results are computed in the
        /// constructor.
        /// </summary>
        public class HexagonSolver
        {
            public HexagonSolver(int rows, int columns, List<Point3d> pointsAr)
            {
                int count = 0;
                List<List<Point3d>> D2 = new List<List<Point3d>>() { };

                for (int i = 0; i <= rows; i++)
                {
                    List<Point3d> temp = new List<Point3d>() { };
                    for (int j = 0; j <= columns; j++)
                    {
                        Point3d p = new Point3d(pointsAr[count]);
                        temp.Add(p);
                        count++;
                    }
                    D2.Add(temp);
                }
                var heg = new List<Polyline>() { };
                var Half_Hex = new List<Polyline>() { };
                var CenH = new List<Point3d>() { };
                var Cen = new List<Point3d>() { };
                for (int i = 0; i <= rows - 2; i += 2)
                {
                    for (int j = 0; j <= columns - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i + 1][j]);
                        Pont1.Add(D2[i + 2][j + 1]);
                        Pont1.Add(D2[i + 2][j + 2]);
                        Pont1.Add(D2[i + 1][j + 3]);
                        Pont1.Add(D2[i][j + 2]);
                        Pont1.Add(D2[i][j + 1]);
                        Pont1.Add(D2[i + 1][j]);
                        Polyline p1 = new Polyline(Pont1);
                        heg.Add(p1);

                        var ce1 = new Point3d(
                            (D2[i + 1][j].X + D2[i + 1][j + 3].X) / 2,
                            (D2[i + 1][j].Y + D2[i + 1][j + 3].Y) / 2,
                            (D2[i + 1][j].Z + D2[i + 1][j + 3].Z) / 2
                            );
                        Cen.Add(ce1);
                    }
                }
                for (int i = 1; i <= rows - 2; i += 2)
                {
                    for (int j = 2; j <= columns - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i + 1][j]);
                        Pont1.Add(D2[i + 2][j + 1]);
                        Pont1.Add(D2[i + 2][j + 2]);
                        Pont1.Add(D2[i + 1][j + 3]);
                        Pont1.Add(D2[i][j + 2]);
                        Pont1.Add(D2[i][j + 1]);
                        Pont1.Add(D2[i + 1][j]);
                        Polyline p1 = new Polyline(Pont1);
                        heg.Add(p1);

                        var ce1 = new Point3d(
                            (D2[i + 1][j].X + D2[i + 1][j + 3].X) / 2,
                            (D2[i + 1][j].Y + D2[i + 1][j + 3].Y) / 2,
                            (D2[i + 1][j].Z + D2[i + 1][j + 3].Z) / 2
                            );
                        Cen.Add(ce1);
                    }
                }
                // Runs once with i = 0, as the matching first-row loop in SolveInstance does.
                for (int i = 0; i <= rows - rows + 1; i += 2)
                {
                    for (int j = 2; j <= columns - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i][j]);
                        Pont1.Add(D2[i + 1][j + 1]);
                        Pont1.Add(D2[i + 1][j + 2]);
                        Pont1.Add(D2[i][j + 3]);
                        Polyline p1 = new Polyline(Pont1);
                        Half_Hex.Add(p1);
                        CenH.Add((D2[i][j] + D2[i][j + 3]) / 2);

                    }
                }
                // Runs once with i = rows - 2, so the last-row halves follow the first-row ones in
                // Half_Hex.
                for (int i = rows - 2; i <= rows - 1; i += 2)
                {
                    for (int j = 2; j <= columns - 3; j += 4)
                    {
                        List<Point3d> Pont1 = new List<Point3d>() { };
                        Pont1.Add(D2[i + 2][j]);
                        Pont1.Add(D2[i + 1][j + 1]);
                        Pont1.Add(D2[i + 1][j + 2]);
                        Pont1.Add(D2[i + 2][j + 3]);
                        Polyline p1 = new Polyline(Pont1);
                        Half_Hex.Add(p1);
                        var ce1 = new Point3d(
                            (D2[i + 2][j].X + D2[i + 2][j + 3].X) / 2,
                            (D2[i + 2][j].Y + D2[i + 2][j + 3].Y) / 2,
                            (D2[i + 2][j].Z + D2[i + 2][j + 3].Z) / 2
                            );
                        CenH.Add(ce1);
                    }
                }
                // Results are set only here; the private setters stop outside code from replacing
                // the lists.
                this.HexCurves = heg;
                this.Half_Hex = Half_Hex;
                this.CenPoints = Cen;
                this.CenH = CenH;

            }
            /// <summary>
            /// CenPoints[k] is the centre of HexCurves[k], and CenH[k] is the centre of
            /// Half_Hex[k].
            /// </summary>
            public List<Polyline> HexCurves { get; private set; }
            public List<Polyline> Half_Hex { get; private set; }
            public List<Point3d> CenPoints { get; private set; }
            public List<Point3d> CenH { get; private set; }

        }
     }
}
