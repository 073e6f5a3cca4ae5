/*
 * Grasshopper component that turns a flat list of points into a diagrid pattern: diamond panels
 * across the interior and triangular panels along the boundary and at the four corners.
 * SolveInstance reads the points and the two division counts and passes them to the nested
 * PanelSolver. It then copies the solver's five result lists to the outputs by position.
 * PanelSolver does all its work in its constructor. It first regroups the flat list into a grid of
 * (rows+1) by (columns+1) points, then walks that grid with a fixed sequence of loops, one for
 * each kind of panel. Lists that describe the same panels are filled in lockstep, so a frame, its
 * centre point and its surface can be matched by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Grasshopper Namespaces
using Grasshopper.Kernel;

// Computational Geometry and Algorithms
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Geometry.Collections;

using Grasshopper;

using System.Windows.Forms;

namespace Flexibility.panel
{
    /// <summary>
    /// Holds no state between solutions: every SolveInstance call builds a new PanelSolver, so
    /// nothing from a previous run carries over.
    /// </summary>
    public class DiagridPanels : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the DiagridPanels class.
        /// </summary>
        public DiagridPanels()
          : base("Diagrid Panel", "Diagrid Panel",
              "Flexibility\n\u000C Diagrid Panel",
              "Flexibility", "Panel")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // PanelSolver reads these points row by row, columns+1 points per row, so the list
            // needs at least (rows+1)*(columns+1) points; any extra points at the end are ignored.
            pManager.AddPointParameter("Points", "pts", "Ponts from divide  Surface", GH_ParamAccess.list);
            // Stored as rows in SolveInstance and counted as intervals, so the grid has U+1 rows
            // of points.
            pManager.AddIntegerParameter("U", "U", "U divide", GH_ParamAccess.item);
            // Stored as columns in SolveInstance; each grid row holds V+1 points.
            pManager.AddIntegerParameter("V", "V", "V divide", GH_ParamAccess.item);


            // If you want to change properties of certain parameters, 
            // you can use the pManager instance to access them by index:
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            // With the flattening above, the component sees one plain list of points whatever tree
            // structure feeds it, and branches are joined in order.
            pManager[0].Simplify = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 receives the closed diamond polylines of the interior panels.
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH_ParamAccess.list);

            // Output 1 receives the closed triangle polylines along the boundary; it shares its
            // name with output 0, so the two are told apart only by position.
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH_ParamAccess.list);
            // One centre per entry of output 0, in the same order.
            pManager.AddPointParameter("Center", "Cen", "Center Point of Panels", GH_ParamAccess.list);
            // One centroid per entry of output 1, in the same order.
            pManager.AddPointParameter("Center2", "Cen2", "Center2 Point of Panels", GH_ParamAccess.list);
            // Diamond surfaces come first, then triangle surfaces. The first entries match output
            // 0 one for one, and the rest match output 1.
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>


        protected override void SolveInstance(IGH_DataAccess da)
        {

            List<Point3d> pointsAr = new List<Point3d>();
            // Both counts start at 2; the ref calls below replace them when the inputs supply
            // values.
            int rows = 2;
            int columns = 2;


            da.GetDataList(0, pointsAr);
            da.GetData(1, ref rows);
            da.GetData(2, ref columns);

            // When the point list is empty, the constructor assigns none of its lists, so every
            // property read below is null.
            PanelSolver solver = new PanelSolver(rows, columns, pointsAr);

            // These indices must follow the order in RegisterOutputParams; changing either side
            // alone sends data to the wrong output.
            da.SetDataList(0, solver.Panel_Frames);

            da.SetDataList(1, solver.Edge_Frames);
            da.SetDataList(2, solver.CenPoints);

            da.SetDataList(3, solver.CenPoints_Edge);
            da.SetDataList(4, solver.Surfaces);

        }



        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.dig;
            }
        }


        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("46524B80-B1C9-4655-8CC1-A1F6FDD3BB1C");
            }
        }

        /// <summary>
        /// Computes one whole layout in its constructor. The five lists are assigned together only
        /// at the end and are read-only from outside.
        /// </summary>
        public class PanelSolver
        {
            /// <summary>
            /// Interior diamonds, each a five-point polyline whose last point repeats the first to
            /// close it.
            /// </summary>
            public List<Polyline> Panel_Frames { get; private set; }

            /// <summary>
            /// Boundary and corner triangles, each a four-point polyline closed the same way.
            /// </summary>
            public List<Polyline> Edge_Frames { get; private set; }

            /// <summary>
            /// Midpoint of each diamond's two vertices on its middle row, parallel to Panel_Frames.
            /// </summary>
            public List<Point3d> CenPoints { get; private set; }

            /// <summary>
            /// Centroid of each triangle in Edge_Frames, in the same order.
            /// </summary>
            public List<Point3d> CenPoints_Edge { get; private set; }

            /// <summary>
            /// Diamond surfaces in Panel_Frames order, followed by triangle surfaces in Edge_Frames
            /// order.
            /// </summary>
            public List<Surface> Surfaces { get; private set; }

            public PanelSolver(int rows, int columns, List<Point3d> pointsAr)
            {

                // A non-empty list shorter than (rows+1)*(columns+1) makes the List indexer below
                // throw ArgumentOutOfRangeException.
                if (pointsAr.Count != 0)
                {
                    // Running index into the flat list; it advances once per grid point, so the
                    // grid is filled row-major.
                    int count = 0;
                    List<List<Point3d>> pointList = new List<List<Point3d>>();

                    //Write grid point

                    for (int i = 0; i <= rows; i++)
                    {
                        // With rows = columns = 4 the grid is 5 by 5, and pointList[2][3] is
                        // pointsAr[2*5+3] = pointsAr[13].
                        List<Point3d> rowList = new List<Point3d>();

                        for (int j = 0; j <= columns; j++)
                        {
                            Point3d thePt = new Point3d(pointsAr[count]);
                            rowList.Add(thePt);
                            count++;
                        }
                        pointList.Add(rowList);
                    }

                    // Each frame list is appended in step with its centre list, so equal indices
                    // describe the same panel.
                    List<Polyline> polylines = new List<Polyline>();
                    List<Polyline> polylines_Edge = new List<Polyline>();

                    List<Surface> surfaces = new List<Surface>();
                    List<Point3d> geoPoints = new List<Point3d>();
                    List<Point3d> ptsEdge = new List<Point3d>();

                    #region 부재 polyline

                    //Write Polyline
                    for (int i = 0; i < rows - 1; i = i + 2)
                    {
                        // First interior pass: diamonds whose left and right tips lie on row i+1
                        // at columns j and j+2. For rows = columns = 4 it runs i = 0, 2 and j = 0,
                        // 2, giving four diamonds; the first has vertices (1,0), (2,1), (1,2),
                        // (0,1).
                        for (int j = 0; j < columns - 1; j = j + 2)
                        {
                            // Vertex order is (i+1,j), (i+2,j+1), (i+1,j+2), (i,j+1), then the
                            // first vertex again to close the polyline.
                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i + 1][j],  pointList[i + 2][j + 1], pointList[i + 1][j + 2], pointList[i][j + 1], pointList[i + 1][j]
                            };

                            Polyline polyline = new Polyline(pts);


                            polylines.Add(polyline);

                            // For the first 4 by 4 diamond this is the midpoint of grid points
                            // (1,0) and (1,2).
                            Point3d geoPoint = new Point3d((pointList[i + 1][j].X + pointList[i + 1][j + 2].X) / 2, (pointList[i + 1][j].Y + pointList[i + 1][j + 2].Y) / 2, (pointList[i + 1][j].Z + pointList[i + 1][j + 2].Z) / 2);
                            geoPoints.Add(geoPoint);


                            Point3d cornerPoint1 = new Point3d(pointList[i + 1][j]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 2][j + 1]);
                            Point3d cornerPoint3 = new Point3d(pointList[i + 1][j + 2]);
                            Point3d cornerPoint4 = new Point3d(pointList[i][j + 1]);


                            // The four distinct vertices, in polyline order, span the panel
                            // surface.
                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);

                            surfaces.Add((surface));
                        }
                    }

                    // Second interior pass fills the diamonds staggered between those of the first
                    // pass. For rows = columns = 4 the bounds i < 2 and j < 1 allow only i = 1, j
                    // = 0, giving the diamond (2,1), (3,2), (2,3), (1,2).
                    for (int i = 1; i < rows - 2; i = i + 2)
                    {
                        for (int j = 0; j < columns - 3; j = j + 2)
                        {
                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i + 1][j+ 1],  pointList[i + 2][j + 2], pointList[i + 1][j + 3], pointList[i][j + 2], pointList[i + 1][j+ 1]
                            };

                            Polyline polyline = new Polyline(pts);


                            polylines.Add(polyline);

                            // Same midpoint rule as the first pass, using the tips (i+1,j+1) and
                            // (i+1,j+3).
                            Point3d geoPoint = new Point3d((pointList[i + 1][j+1].X + pointList[i + 1][j + 3].X) / 2, (pointList[i + 1][j+1].Y + pointList[i + 1][j + 3].Y) / 2, (pointList[i + 1][j+1].Z + pointList[i + 1][j + 3].Z) / 2);
                            geoPoints.Add(geoPoint);


                            Point3d cornerPoint1 = new Point3d(pointList[i + 1][j + 1]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 2][j + 2]);
                            Point3d cornerPoint3 = new Point3d(pointList[i + 1][j + 3]);
                            Point3d cornerPoint4 = new Point3d(pointList[i][j + 2]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);

                            surfaces.Add((surface));
                        }
                    }
                    #endregion

                    #region Edg 상부 Polyline
                    //Bound#1                    
                    for (int i = 0; i < 1; i = i + 2)
                    {
                        // Top boundary: the i loop runs once with i = 0, and j = 1, 3, ... below
                        // columns-1 picks the triangles between row-0 tips of neighbouring
                        // diamonds. For columns = 4 only j = 1 runs, giving (0,1), (1,2), (0,3).
                        for (int j = 1; j < columns - 1; j = j + 2)
                        {
                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i][j], pointList[i + 1][j + 1], pointList[i][j + 2], pointList[i][j]
                            };

                            Polyline polyline = new Polyline(pts);
                            polylines_Edge.Add(polyline);

                            Point3d geoPoint = new Point3d((pointList[i + 1][j + 1].X + pointList[i][j + 2].X) / 2, (pointList[i + 1][j + 1].Y + pointList[i][j + 2].Y) / 2, (pointList[i + 1][j + 1].Z + pointList[i][j + 2].Z) / 2);
                            // Going two thirds of the way from the first vertex A to the midpoint
                            // M of the other two gives (A+B+C)/3, the centroid. For example,
                            // A=(0,0,0), B=(3,3,0) and C=(6,0,0) give M=(4.5,1.5,0) and then
                            // (3,1,0).
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i][j].X) / 3, (2 * geoPoint.Y + pointList[i][j].Y) / 3, (2 * geoPoint.Z + pointList[i][j].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            Point3d cornerPoint1 = new Point3d(pointList[i][j]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 1][j + 1]);
                            Point3d cornerPoint3 = new Point3d(pointList[i][j + 2]);
                            // Repeating the first corner as the fourth gives CreateFromCorners
                            // only three distinct points for a triangular panel; every boundary
                            // and corner pass below does the same.
                            Point3d cornerPoint4 = new Point3d(pointList[i][j]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));


                        }
                    }

                    // Bottom boundary: i starts at rows-2, and the bound rows-1 stops the loop
                    // after one pass, so rows rows-1 and rows are used. For rows = columns = 4
                    // only j = 0 runs, giving (4,1), (4,3), (3,2).
                    for (int i = rows - 2; i < rows - 1; i = i + 2)
                    {
                        for (int j = 0; j < columns - 2; j = j + 2)
                        {
                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i + 2][j + 1], pointList[i + 2][j + 3] ,  pointList[i + 1][j + 2], pointList[i + 2][j + 1]
                            };

                            Polyline polyline2 = new Polyline(pts);
                            polylines_Edge.Add(polyline2);


                            Point3d geoPoint = new Point3d((pointList[i + 2][j + 3].X + pointList[i + 1][j + 2].X) / 2, (pointList[i + 2][j + 3].Y + pointList[i + 1][j + 2].Y) / 2, (pointList[i + 2][j + 3].Z + pointList[i + 1][j + 2].Z) / 2);
                            // Same centroid rule, with (rows, j+1) as the lone vertex.
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i + 2][j + 1].X) / 3, (2 * geoPoint.Y + pointList[i + 2][j + 1].Y) / 3, (2 * geoPoint.Z + pointList[i + 2][j + 1].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            Point3d cornerPoint1 = new Point3d(pointList[i + 2][j + 1]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 2][j + 3]);
                            Point3d cornerPoint3 = new Point3d(pointList[i + 1][j + 2]);
                            Point3d cornerPoint4 = new Point3d(pointList[i + 2][j + 1]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));
                        }
                    }
                    #endregion


                    #region Edg 측면 Polyline
                    //bound#2

                    for (int i = 1; i < rows - 1; i = i + 2)
                    {
                        // Left boundary: the j loop runs once with j = 0, and i = 1, 3, ... below
                        // rows-1. For rows = 4 only i = 1 runs, giving (1,0), (3,0), (2,1).
                        for (int j = 0; j < 1; j = j + 2)
                        {

                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i][j], pointList[i + 2][j], pointList[i+1][j+1], pointList[i][j]
                            };
                            Polyline polyline3 = new Polyline(pts);
                            polylines_Edge.Add(polyline3);

                            Point3d geoPoint = new Point3d((pointList[i + 2][j].X + pointList[i + 1][j + 1].X) / 2, (pointList[i + 2][j].Y + pointList[i + 1][j + 1].Y) / 2, (pointList[i + 2][j].Z + pointList[i + 1][j + 1].Z) / 2);
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i][j].X) / 3, (2 * geoPoint.Y + pointList[i][j].Y) / 3, (2 * geoPoint.Z + pointList[i][j].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            Point3d cornerPoint1 = new Point3d(pointList[i][j]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 2][j]);
                            Point3d cornerPoint3 = new Point3d(pointList[i + 1][j + 1]);
                            Point3d cornerPoint4 = new Point3d(pointList[i][j]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));
                        }
                    }

                    for (int i = 1; i < rows - 1; i = i + 2)
                    {
                        // Right boundary: j starts at columns-3, and the step of 3 ends the loop
                        // after one pass, so j+3 is the last column. For rows = columns = 4 this
                        // gives (1,4), (3,4), (2,3).
                        for (int j = columns - 3; j < columns - 1; j = j + 3)
                        {
                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i][j + 3], pointList[i + 2][j + 3], pointList[i + 1][j + 2], pointList[i][j + 3]
                            };
                            Polyline polyline = new Polyline(pts);
                            polylines_Edge.Add(polyline);

                            Point3d geoPoint = new Point3d((pointList[i + 2][j + 3].X + pointList[i + 1][j + 2].X) / 2, (pointList[i + 2][j + 3].Y + pointList[i + 1][j + 2].Y) / 2, (pointList[i + 2][j + 3].Z + pointList[i + 1][j + 2].Z) / 2);
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i][j + 3].X) / 3, (2 * geoPoint.Y + pointList[i][j + 3].Y) / 3, (2 * geoPoint.Z + pointList[i][j + 3].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            Point3d cornerPoint1 = new Point3d(pointList[i][j + 3]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 2][j + 3]);
                            Point3d cornerPoint3 = new Point3d(pointList[i + 1][j + 2]);
                            Point3d cornerPoint4 = new Point3d(pointList[i][j + 3]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));
                        }
                    }

                    // Top-left corner: both loops run once with i = j = 0, giving (0,0), (1,0),
                    // (0,1).
                    for (int i = 0; i < 1; i = i + 2)
                    {
                        for (int j = 0; j < 1; j = j + 2)
                        {
                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i][j], pointList[i + 1][j], pointList[i][j + 1], pointList[i][j]
                            };
                            Polyline polyline = new Polyline(pts);
                            polylines_Edge.Add(polyline);

                            Point3d geoPoint = new Point3d((pointList[i + 1][j].X + pointList[i][j + 1].X) / 2, (pointList[i + 1][j].Y + pointList[i][j + 1].Y) / 2, (pointList[i + 1][j].Z + pointList[i][j + 1].Z) / 2);
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i][j].X) / 3, (2 * geoPoint.Y + pointList[i][j].Y) / 3, (2 * geoPoint.Z + pointList[i][j].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            Point3d cornerPoint1 = new Point3d(pointList[i][j]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 1][j]);
                            Point3d cornerPoint3 = new Point3d(pointList[i][j + 1]);
                            Point3d cornerPoint4 = new Point3d(pointList[i][j]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));
                        }
                    }

                    // Bottom-left corner: i takes only rows-2, because the next step reaches rows.
                    // The vertices are (rows-1,0), (rows,0), (rows,1).
                    for (int i = rows - 2; i < rows; i = i + 2)
                    {
                        for (int j = 0; j < 1; j = j + 2)
                        {
                            List<Point3d> pts = new List<Point3d>
                            {
                               pointList[i + 1][j], pointList[i + 2][j], pointList[i + 2][j + 1], pointList[i + 1][j]                            };
                            Polyline polyline = new Polyline(pts);
                            polylines_Edge.Add(polyline);


                            Point3d geoPoint = new Point3d((pointList[i + 2][j].X + pointList[i + 2][j + 1].X) / 2, (pointList[i + 2][j].Y + pointList[i + 2][j + 1].Y) / 2, (pointList[i + 2][j].Z + pointList[i + 2][j + 1].Z) / 2);
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i + 1][j].X) / 3, (2 * geoPoint.Y + pointList[i + 1][j].Y) / 3, (2 * geoPoint.Z + pointList[i + 1][j].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            Point3d cornerPoint1 = new Point3d(pointList[i + 1][j]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 2][j]);
                            Point3d cornerPoint3 = new Point3d(pointList[i + 2][j + 1]);
                            Point3d cornerPoint4 = new Point3d(pointList[i + 1][j]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));

                        }
                    }

                    // Bottom-right corner: both loops run once, with i = rows-2 and j = columns-2,
                    // giving (rows-1,columns), (rows,columns), (rows,columns-1).
                    for (int i = rows - 2; i < rows; i = i + 2)
                    {
                        for (int j = columns - 2; j < columns; j = j + 2)
                        {
                            List<Point3d> pts = new List<Point3d>
                            {
                                pointList[i + 1][j + 2], pointList[i + 2][j + 2],  pointList[i + 2][j + 1], pointList[i + 1][j + 2]
                            };
                            Polyline polyline = new Polyline(pts);
                            polylines_Edge.Add(polyline);

                            Point3d geoPoint = new Point3d((pointList[i + 2][j + 2].X + pointList[i + 2][j + 1].X) / 2, (pointList[i + 2][j + 2].Y + pointList[i + 2][j + 1].Y) / 2, (pointList[i + 2][j + 2].Z + pointList[i + 2][j + 1].Z) / 2);
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i + 1][j + 2].X) / 3, (2 * geoPoint.Y + pointList[i + 1][j + 2].Y) / 3, (2 * geoPoint.Z + pointList[i + 1][j + 2].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            Point3d cornerPoint1 = new Point3d(pointList[i + 1][j + 2]);
                            Point3d cornerPoint2 = new Point3d(pointList[i + 2][j + 2]);
                            Point3d cornerPoint3 = new Point3d(pointList[i + 2][j + 1]);
                            Point3d cornerPoint4 = new Point3d(pointList[i + 1][j + 2]);


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));


                        }
                    }
                    // Top-right corner: rows - (rows - 1) reduces to 1, so i takes only 0, and j
                    // takes only columns-2. The vertices are (0,columns-1), (1,columns),
                    // (0,columns).
                    for (int i = 0; i <= rows - (rows - 1); i = i + 2)
                    {
                        for (int j = columns - 2; j <= columns - 1; j = j + 2)
                        {
                            List<Point3d> pts = new List<Point3d>();
                            pts.Add(pointList[i][j + 1]);
                            pts.Add(pointList[i + 1][j + 2]);
                            pts.Add(pointList[i][j + 2]);
                            pts.Add(pointList[i][j + 1]);

                            Polyline polyline = new Polyline(pts);
                            polylines_Edge.Add(polyline);


                            Point3d geoPoint = new Point3d((pointList[i + 1][j + 2].X + pointList[i][j + 2].X) / 2, (pointList[i + 1][j + 2].Y + pointList[i][j + 2].Y) / 2, (pointList[i + 1][j + 2].Z + pointList[i][j + 2].Z) / 2);
                            Point3d edgePoint = new Point3d((2 * geoPoint.X + pointList[i][j + 1].X) / 3, (2 * geoPoint.Y + pointList[i][j + 1].Y) / 3, (2 * geoPoint.Z + pointList[i][j + 1].Z) / 3);
                            ptsEdge.Add(edgePoint);

                            // Point3d is a struct, so these assignments copy the grid entries just
                            // as the explicit constructors in the other passes do.
                            Point3d cornerPoint1 = pointList[i][j + 1];
                            Point3d cornerPoint2 = pointList[i + 1][j + 2];
                            Point3d cornerPoint3 = pointList[i][j + 2];
                            Point3d cornerPoint4 = pointList[i][j + 1];


                            Surface surface = NurbsSurface.CreateFromCorners(cornerPoint1, cornerPoint2, cornerPoint3, cornerPoint4);
                            surfaces.Add((surface));

                        }
                    }
                    #endregion




                    // Edge_Frames, CenPoints_Edge and the tail of Surfaces all share one order:
                    // top, bottom, left and right boundaries, then the top-left, bottom-left,
                    // bottom-right and top-right corners.
                    Panel_Frames = polylines;
                    Edge_Frames = polylines_Edge;
                    CenPoints = geoPoints;
                    CenPoints_Edge = ptsEdge;
                    Surfaces = surfaces;
                }
            }
        }

    }
}
