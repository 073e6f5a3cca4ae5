/*
 * Builds surfaces, meshes or panel outlines from one flat list of grid points, with the U and V
 * inputs counting spans, so the grid holds (U + 1) by (V + 1) points. SolveInstance reads the
 * inputs, builds one NURBS surface through the points, and then branches on the mode input. Some
 * modes use that surface directly, and others hand the same flat list to a nested solver:
 * rectangular panels, a diagrid of diamonds with edge triangles, or hexagons with half hexagons. A
 * right-click toggle for merging coplanar mesh faces is kept in a field, saved with the document
 * and read back when it loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Flexibility.Properties;
using Grasshopper.Kernel.Data;
using Rhino;

namespace Flexibility.surface
{
    /// <summary>
    /// Grasshopper component whose single list output holds different geometry depending on the
    /// mode. The nested solver classes do the grid indexing for the panel modes.
    /// </summary>
    public class Surface_From_Point_u_v_ : GH_Component
    {
        /// <summary>
        /// Set from the right-click menu and persisted by Read and Write. Only the two mesh modes,
        /// 0 and 4, look at it.
        /// </summary>
        private bool _merge = false;
        private bool _fast = false;
        private Color cor1 = Color.FromArgb(249, 103, 160);
        private Color cor2 = Color.FromArgb(240, 156, 117);
        private Color cor3 = Color.FromArgb(240, 50, 117);
        private Color cor4 = Color.FromArgb(240, 20, 117);
        private Color cor5 = Color.FromArgb(150, 20, 117);
        /// <summary>
        /// The arguments are name, nickname, description, then the tab and panel where the
        /// component is placed.
        /// </summary>
        public Surface_From_Point_u_v_() : base("SurfaceFromPointUV", "Srf FromPt(uv)",
            "Flexibility\n\f Surface From Point(u,v)",
            "Flexibility", "Surface")
        {
        }

        /// <summary>
        /// Restores the merge toggle from the saved document before the base class reads the rest
        /// of the component state.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The key must match the one written in Write, or the toggle is not carried across a
            // save and reload.
            _merge = reader.GetBoolean("MergeMeshes");
            return base.Read(reader);
        }

        /// <summary>
        /// Saves the merge toggle next to the base component data, so a reopened file keeps the
        /// same mesh behaviour.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("MergeMeshes", _merge);

            return base.Write(writer);
        }
        /// <summary>
        /// Adds a checkable "Merge Meshes" item under the standard component menu items.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendSeparator(menu);
            // Clicking flips the toggle and expires the solution, so the output is rebuilt at once
            // with the new setting.
            ToolStripMenuItem mergeItem = new ToolStripMenuItem("Merge Meshes", null, (_sender, _e) => {
                _merge = !_merge;
                ExpireSolution(true);
            }) {
                // The check mark and colour show the state when the menu opens: light green for
                // on, violet red for off.
                Checked = _merge,
                BackColor = _merge ? Color.LightGreen : Color.MediumVioletRed,
            };
            // Hover turns the item orange, and leaving restores the colour for the current toggle
            // state.
            mergeItem.MouseEnter += (sender, e) => mergeItem.BackColor = Color.Orange;
            mergeItem.MouseLeave += (sender, e) => mergeItem.BackColor = _merge ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(mergeItem);
        }

        /// <summary>
        /// Parameter order sets the indices that SolveInstance reads, 0 to 5. Adding or moving a
        /// parameter shifts every index below it.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access, so the whole flattened set of points reaches one solve as a single
            // list.
            pManager.AddPointParameter("Points**", "pts", "##Points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U", "u", "U Count Of Points", GH_ParamAccess.item);
            pManager.AddIntegerParameter("V", "V", "V Count Of Points", GH_ParamAccess.item);
            // Both degrees default to 5. A NURBS surface of degree d needs at least d + 1 control
            // points in that direction, so with the defaults U and V should be at least 5.
            pManager.AddIntegerParameter("Udegree ", "Udeg ", " U degree ", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Vdegree ", "Udeg ", " V degree ", GH_ParamAccess.item, 5);
            // Flattening makes the points arrive as one list even when a tree is connected. The
            // row indexing in the solvers then counts through it from the start.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            // Mode defaults to 2, which outputs the single NURBS surface.
            pManager.AddIntegerParameter("mode", "mode", "0=mesh\n 1= Surface Panel\n2= Surface\n3= PolylinePanel\n4= MeshPanel\n" +
                "5=Diagrid Panel\n" +
                "6=Diagrid Polyline\n" +
                "7=Hexagon Polylinen\n" +
                "8=Diamond\n" +
                "9=Diamond+", GH_ParamAccess.item, 2);
            // Index 5 is the mode parameter registered just above. The cast adds named values that
            // show up as a pick list on the input.
            var mode_param = (Param_Integer)pManager[5];
            mode_param.AddNamedValue("Mesh", 0);
            mode_param.AddNamedValue("Surface Panel", 1);
            mode_param.AddNamedValue("Surface", 2);
            mode_param.AddNamedValue("Polyline Panel", 3);
            mode_param.AddNamedValue("Mesh Panel", 4);
            mode_param.AddNamedValue("Diagrid Panel", 5);
            mode_param.AddNamedValue("Diagrid Polyline", 6);
            mode_param.AddNamedValue("Hexagon Polyline", 7);
            mode_param.AddNamedValue("Diamond ", 8);
            mode_param.AddNamedValue("Diamond+", 9);


        }

        /// <summary>
        /// Generic list output, because the mode decides whether it holds a surface, breps, meshes
        /// or polylines, or a tree of polylines for modes 6 and 7.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("geometry", "geo", "Surface(Brep)  Or Mesh", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads all six inputs, builds the surface, then fills the one output according to mode
        /// and sets the component message to name the result.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var PointsInput = new List<Point3d>();
            // These defaults stay in place when GetData does not supply a value.
            int u = 5;
            int v = 5;
            int u_degree = 5;
            int v_degree = 5;
            int mode = 2;
            da.GetDataList(0, PointsInput);
            da.GetData(1, ref u);
            da.GetData(2, ref v);
            da.GetData(3, ref u_degree);
            da.GetData(4, ref v_degree);
            da.GetData(5, ref mode);
            List<Brep> Breplist = new List<Brep>();
            // U and V count spans, so the point counts per direction are one more. For example, U
            // = 3 and V = 4 ask for a 4 by 5 grid of 20 points. The surface is built for every
            // mode, but only modes 0 and 2 use it.
            var surface = NurbsSurface.CreateFromPoints(PointsInput, u+ 1, v + 1, u_degree, v_degree);
            List<Polyline> polylinePanel = new List<Polyline>();
            List<Point3d> panelPts = new List<Point3d>();
            List<Surface> surfaces = new List<Surface>();
            // True for modes 0, 1, 3 and 4, and for any negative mode. All of these read the grid
            // as rectangular panels, even though mode 0 outputs none of the panel lists.
            if (mode != 2 && mode < 5)
            {
                var panel = new RectangularPanels(u, v, PointsInput.ToArray());
                polylinePanel = panel.Panel_Frames;
                panelPts = panel.CenPoints;
                surfaces = panel.Surfaces;
            }

            

            // Mode 2 writes the one surface as the single item of the list output.
            if (mode == 2)
            {
                da.SetData(0, surface);
                Message = "NurbsSurface";
            }
            else if (mode == 1)
            {
                da.SetDataList(0, surfaces);
                Message = "SurfacePanel";
            }
            else if (mode == 3)
            {
                da.SetDataList(0, polylinePanel);
                Message = "PolylinePanel";
            }
            else if (mode == 0)
            {
                // The mesh vertices follow the control net of the surface built above, so in this
                // mode the degree inputs affect the mesh only through that surface.
                var mesh = Mesh.CreateFromSurfaceControlNet(surface);
                // Merging uses the absolute tolerance of the active Rhino document, so this line
                // needs a document to be open.
                if (_merge) mesh.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                Message = "Mesh\n➔ Merge meshes: right-click component";
                da.SetData(0, mesh);
            }
            else if (mode == 4)
            {
                // One mesh per rectangular panel outline, built from the closed five-point
                // polylines of RectangularPanels.
                var meshPaneles = new List<Mesh>();
                foreach (var frame in polylinePanel)
                {
                    var mesh = Mesh.CreateFromClosedPolyline(frame);
                    if (_merge)
                    {
                        mesh.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    }
                    Message = "MeshPanel\n➔ Merge meshes: right-click component";
                    meshPaneles.Add(mesh);
                }
                da.SetDataList(0, meshPaneles);
                // This assignment runs after the loop, so the message shown for mode 4 is
                // "MeshPanel" whatever was set inside the loop.
                Message = "MeshPanel";
            }
            else if (mode == 5 || mode == 6)
            {
                // PanelSolver reads the grid with U as rows and V as columns. Mode 6 uses its
                // outlines and mode 5 its surfaces.
                var diagrid = new PanelSolver(u, v, PointsInput);
                if (mode == 6)
                {
                    var polylineDiagridPanel = diagrid.Panel_Frames;
                    var polylineDiagridEdge = diagrid.Edge_Frames;
                    var polyLineDataTree = new DataTree<Polyline>();
                    // Branch {0} holds the full diamond outlines and branch {1} the triangles
                    // along the border, so they can be picked apart downstream.
                    polyLineDataTree.AddRange(polylineDiagridPanel, new GH_Path(0));
                    polyLineDataTree.AddRange(polylineDiagridEdge, new GH_Path(1));
                    da.SetDataTree(0, polyLineDataTree);
                    Message = "DiagridPolyLine";
                }
                if (mode == 5)
                {
                    // The surfaces list holds the diamonds first and then the edge triangles, in
                    // the order PanelSolver adds them, all in one flat list.
                    da.SetDataList(0, diagrid.Surfaces);
                    Message = "DiagridSurface";
                }
                
            }
            else if (mode == 7)
            {
                // HexagonSolver reads the grid with U as rows and V as columns, like the other
                // solvers.
                var hexSolver = new HexagonSolver(u, v, PointsInput);
                List<Polyline> HexPoints = hexSolver.HexCurves;
                List<Polyline> Half = hexSolver.Half_Hex;
                var PolylineHexProduct = new DataTree<Polyline>();
                // Branch {0} holds the closed hexagons and branch {1} the open half hexagons from
                // the top and bottom borders.
                PolylineHexProduct.AddRange(HexPoints, new GH_Path(0));
                PolylineHexProduct.AddRange(Half, new GH_Path(1));
                da.SetDataTree(0, PolylineHexProduct);
                Message = "Hexagon";
            }
            else if (mode == 8 || mode == 9)
            {
                // The counts are kept in n and m because u and v are reused below as loop
                // counters. m counts rows of the grid, so its row index is the first array index.
                int n = v;
                int m = u;
                List<Point3d> pointList = PointsInput;

                // From here on u and v are only loop indices. Nothing after the loops reads them
                // as counts.
                v = 0;
                u = 0;
                var gridpoints = new Point3d[m + 1, n + 1];
                v = 0;
                while (v <= n)
                {
                    u = 0;
                    while (u <= m)
                    {
                        // Here v moves fastest along the flat list, so a row holds (n + 1) points.
                        // For example, with n = 4 the point gridpoints[2, 1] is pointList[2 * 5 +
                        // 1], which is pointList[11]. This matches the row reading in the panel
                        // classes. If the list has fewer than (m + 1) * (n + 1) points, this line
                        // throws.
                        gridpoints[u, v] = pointList[u * (n + 1) + v];
                        u++;
                    }
                    v++;
                }

                List<Brep> quadBreps = new List<Brep>();       // Diamond quad breps  
                List<Curve> diagonals = new List<Curve>();     // Diamond diags
                // The two lists are handed to the pattern call below. Only quadBreps is written to
                // the output afterwards, so the curves in diagonals are never output.
                Flexibility.DiamondS.GridFromPoints gridNetwork = new Flexibility.DiamondS.GridFromPoints(gridpoints);

                if (mode == 8)
                {
                    // Mode 8 passes the span counts and three flags, false, true and true. What
                    // the flags choose is decided inside GridFromPoints.
                    gridNetwork.SetDiamondQuads(m, n, false, true, true, quadBreps, diagonals);

                    Message = "Diamond";
                }
                else
                {
                    // Mode 9 uses the stellated quad call with a single false flag and the same
                    // two lists.
                    gridNetwork.SetStellatedQuadPattern(m, n, false, quadBreps, diagonals);

                    Message = "Diamond+";
                }

                da.SetDataList(0, quadBreps);
            }
            else
            {
                // Any mode outside 0 to 9 lands here. It posts the list of modes as a blank-level
                // message and sets no output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "0=mesh\n\f 1= Surface Panel\n\f2= Surface\n\f3= PolylinePanel\n\f4= MeshPanel\n\f" +
                "5=Diagrid Panel\n\f" +
                "6=Diagrid Polyline\n\f" +
                "7=Hexagon Polylinen\n\f" +
                "8=Diamond\n\f" +
                "7=Hexagon Polylinen\n\f" +
                "9=Diamond+");
            }

        }

        protected override Bitmap Icon => Resources.Srf_From_pt_uv_;

        /// <summary>
        /// Tertiary places the component in the third group of its panel on the ribbon.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Grasshopper finds this component in saved files by this id, so changing it breaks
        /// existing definitions that use it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("BD021AB3-1D08-48AB-9215-971437668357");
        
        #region Class
        /// <summary>
        /// Splits the point grid into quad cells. For each cell it keeps a closed outline, a centre
        /// point and a four-corner surface.
        /// </summary>
        public class RectangularPanels
        {
            /// <summary>
            /// Running index into the flat point array while the rows are filled.
            /// </summary>
            int n;
            public List<Polyline> Panel_Frames { get; private set; }
            

            public List<Point3d> CenPoints { get; private set; }

            public List<Surface> Surfaces { get; private set; }

            /// <summary>
            /// Grid of points, indexed [row][column], with rows + 1 lists of columns + 1 points
            /// each.
            /// </summary>
            List<List<Point3d>> PointArray;

            /// <summary>
            /// Reads (rows + 1) * (columns + 1) points with the column index moving fastest, so
            /// PointArray[i][j] is PointArr[i * (columns + 1) + j]. A shorter array throws on
            /// indexing, and extra points are ignored.
            /// </summary>
            public RectangularPanels(int rows, int columns, Point3d[] PointArr)
            {
                n = 0;
                PointArray = new List<List<Point3d>>();
                // The bounds are inclusive because rows and columns count spans, and each span has
                // a point on both sides.
                for (int i = 0; i <= rows; i++)
                {
                    var rowpts = new List<Point3d>();
                    for (int j = 0; j <= columns; j++)
                    {
                        var pt = new Point3d(PointArr[n]);
                        rowpts.Add(pt);
                        n++;
                    }
                    PointArray.Add(rowpts);
                }

                var polylinePanel = new List<Polyline>();
                var surfacePanel = new List<Surface>();
                var cenpt = new List<Point3d>();
                // Cells run over spans, one fewer than points per direction. rows = 2 and columns
                // = 3 give 6 panels.
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < columns; col++)
                    {
                        // Corners in order (r,c), (r+1,c), (r+1,c+1), (r,c+1), with the first
                        // repeated at the end, so the polyline is closed.
                        var Panelpts = new List<Point3d>() {
                            PointArray[row][col], PointArray[row + 1][col], PointArray[row + 1][col + 1], PointArray[row][col + 1], PointArray[row][col]
                        };
                        var panel = new Polyline(Panelpts);
                        polylinePanel.Add(panel);
                        // The centre is the midpoint of the one diagonal from (r,c) to (r+1,c+1),
                        // not the average of all four corners. On a warped cell the two can
                        // differ.
                        var pp = new Point3d(
                            (PointArray[row][col].X + PointArray[row + 1][col + 1].X) / 2,
                            (PointArray[row][col].Y + PointArray[row + 1][col + 1].Y) / 2,
                            (PointArray[row][col].Z + PointArray[row + 1][col + 1].Z) / 2
                        );
                        cenpt.Add(pp);

                        Point3d pt0 = new Point3d(PointArray[row][col]);
                        Point3d pt1 = new Point3d(PointArray[row + 1][col]);
                        Point3d pt2 = new Point3d(PointArray[row + 1][col + 1]);
                        Point3d pt3 = new Point3d(PointArray[row][col + 1]);
                        // The corners go in the same order as the outline, so each surface and its
                        // outline share the same boundary.
                        surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                    }
                }
                Panel_Frames = polylinePanel;
                CenPoints = cenpt;
                Surfaces = surfacePanel;

            }

        }

        /// <summary>
        /// Turns the point grid into a diagrid: diamonds centred on alternate grid points, plus the
        /// triangles that fill the gaps along the four borders and at the four corners. Diamonds go
        /// to Panel_Frames and CenPoints, triangles to Edge_Frames and CenPoints_Edge, and the
        /// surfaces of both go to Surfaces.
        /// </summary>
        public class PanelSolver
        {
            public List<Polyline> Panel_Frames { get; private set; }
            public List<Polyline> Edge_Frames { get; private set; }

            public List<Point3d> CenPoints { get; private set; }
            public List<Point3d> CenPoints_Edge { get; private set; }
            public List<Surface> Surfaces { get; private set; }

            /// <summary>
            /// Fills the grid in the same row-major order as RectangularPanels. The loops that
            /// follow build the diamonds first, then the border triangles.
            /// </summary>
            public PanelSolver(int rows, int columns, List<Point3d> pointsAr )
            {
                // With an empty list nothing is built, and every property stays null.
                if (pointsAr.Count != 0)
                {
                    int n = 0;
                    var PointArray = new List<List<Point3d>>();
                    for (int i = 0; i <= rows; i++)
                    {
                        var rowpts = new List<Point3d>();
                        for (int j = 0; j <= columns; j++)
                        {
                            var pt = new Point3d(pointsAr[n]);
                            rowpts.Add(pt);
                            n++;
                        }
                        PointArray.Add(rowpts);
                    }

                    var polylinePanel = new List<Polyline>();
                    var polylineEdge = new List<Polyline>();
                    var surfacePanel = new List<Surface>();
                    var cenpt = new List<Point3d>();
                    var cenpt_edge = new List<Point3d>();
                    // The first family of diamonds, centred on odd rows and odd columns of the
                    // grid. With rows = 4 and columns = 4, row and col each take 0 and 2, giving
                    // diamonds centred on (1,1), (1,3), (3,1) and (3,3).
                    for (int row = 0; row < rows - 1; row += 2)
                    {
                        for (int col = 0; col < columns - 1; col += 2)
                        {
                            // Vertices left, bottom, right and top of the centre (r+1,c+1):
                            // (r+1,c), (r+2,c+1), (r+1,c+2), (r,c+1), then the first again to
                            // close the outline.
                            var Panelpts = new List<Point3d>() {
                            PointArray[row + 1][col], PointArray[row + 2][col + 1], PointArray[row + 1][col + 2], PointArray[row][col + 1], PointArray[row + 1][col]
                        };
                            var panel = new Polyline(Panelpts);
                            polylinePanel.Add(panel);
                            // The centre is the midpoint of the left and right vertices, which are
                            // two columns apart on the same row.
                            var pp = new Point3d(
                                (PointArray[row + 1][col].X + PointArray[row + 1][col + 2].X) / 2,
                                (PointArray[row + 1][col].Y + PointArray[row + 1][col + 2].Y) / 2,
                                (PointArray[row + 1][col].Z + PointArray[row + 1][col + 2].Z) / 2
                            );
                            cenpt.Add(pp);

                            Point3d pt0 = new Point3d(PointArray[row + 1][col]);
                            Point3d pt1 = new Point3d(PointArray[row + 2][col + 1]);
                            Point3d pt2 = new Point3d(PointArray[row + 1][col + 2]);
                            Point3d pt3 = new Point3d(PointArray[row][col + 1]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // The second family sits on the gaps between the first, centred on (r+1,c+2)
                    // with r odd. With rows = 4 and columns = 4 only row 1 and col 0 pass, giving
                    // one diamond centred on (2,2).
                    for (int row = 1; row < rows - 2; row += 2)
                    {
                        for (int col = 0; col < columns - 3; col += 2)
                        {
                            var Panelpts = new List<Point3d>() {
                            PointArray[row+1][col + 1], PointArray[row + 2][col + 2], PointArray[row+1][col + 3], PointArray[row][col + 2], PointArray[row+1][col + 1]
                        };
                            var panel = new Polyline(Panelpts);
                            polylinePanel.Add(panel);
                            var pp = new Point3d(
                                (PointArray[row + 1][col + 1].X + PointArray[row + 1][col + 3].X) / 2,
                                (PointArray[row + 1][col + 1].Y + PointArray[row + 1][col + 3].Y) / 2,
                                (PointArray[row + 1][col + 1].Z + PointArray[row + 1][col + 3].Z) / 2
                            );
                            cenpt.Add(pp);

                            Point3d pt0 = new Point3d(PointArray[row + 1][col + 1]);
                            Point3d pt1 = new Point3d(PointArray[row + 2][col + 2]);
                            Point3d pt2 = new Point3d(PointArray[row + 1][col + 3]);
                            Point3d pt3 = new Point3d(PointArray[row][col + 2]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // Runs only for row 0: the triangles on the top border, between the tips of
                    // the first-family diamonds, at columns 1, 3 and so on.
                    for (int row = 0; row < 1; row += 2)
                    {
                        for (int col = 1; col < columns - 1; col += 2)
                        {
                            var Panelpts = new List<Point3d>() {
                            PointArray[row ][col], PointArray[row+1][col + 1], PointArray[row][col + 2], PointArray[row][col]
                        };
                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            // ppp is the midpoint of the two vertices that are not the start
                            // point.
                            var ppp = new Point3d(
                              (PointArray[row + 1][col + 1].X + PointArray[row][col + 2].X) / 2,
                              (PointArray[row + 1][col + 1].Y + PointArray[row][col + 2].Y) / 2,
                              (PointArray[row + 1][col + 1].Z + PointArray[row][col + 2].Z) / 2
                            );
                            // Two thirds of ppp plus one third of the start point is the centroid
                            // of the triangle, since (A + 2 * (B + C) / 2) / 3 = (A + B + C) / 3.
                            // Every edge triangle below gets its centre this way.
                            var pp = new Point3d(
                                (2 * ppp.X + PointArray[row][col].X) / 3,
                                (2 * ppp.Y + PointArray[row][col].Y) / 3,
                                (2 * ppp.Z + PointArray[row][col].Z) / 3
                            );
                            cenpt_edge.Add(pp);


                            Point3d pt0 = new Point3d(PointArray[row][col]);
                            Point3d pt1 = new Point3d(PointArray[row + 1][col + 1]);
                            Point3d pt2 = new Point3d(PointArray[row][col + 2]);
                            Point3d pt3 = new Point3d(PointArray[row][col]);
                            // The fourth corner repeats the first, so the surface is built from
                            // three distinct points.
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));

                        }
                    }

                    // Runs only for row = rows - 2. It builds bottom-border triangles with their
                    // base on the last row, index rows, and apex at (rows-1,c+2).
                    for (int row = rows - 2; row < rows - 1; row += 2)
                    {
                        for (int col = 0; col < columns - 2; col += 2)
                        {
                            var Panelpts = new List<Point3d>() {
                            PointArray[row + 2][col + 1], PointArray[row + 2][col + 3], PointArray[row+1][col + 2], PointArray[row+2][col +1]
                        };
                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            var ppp = new Point3d(
                                (PointArray[row + 2][col + 3].X + PointArray[row + 1][col + 2].X) / 2,
                                (PointArray[row + 2][col + 3].Y + PointArray[row + 1][col + 2].Y) / 2,
                                (PointArray[row + 2][col + 3].Z + PointArray[row + 1][col + 2].Z) / 2
                              );
                            var pp = new Point3d(
                            (2 * ppp.X + PointArray[row + 2][col + 1].X) / 3,
                            (2 * ppp.Y + PointArray[row + 2][col + 1].Y) / 3,
                            (2 * ppp.Z + PointArray[row + 2][col + 1].Z) / 3
                          );
                            cenpt_edge.Add(pp);


                            Point3d pt0 = new Point3d(PointArray[row + 2][col + 1]);
                            Point3d pt1 = new Point3d(PointArray[row + 2][col + 3]);
                            Point3d pt2 = new Point3d(PointArray[row + 1][col + 2]);
                            Point3d pt3 = new Point3d(PointArray[row + 2][col + 1]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // Left border: col is always 0, and each triangle joins (r,0) and (r+2,0) with
                    // apex at (r+1,1), for odd r.
                    for (int row = 1; row < rows - 1; row += 2)
                    {
                        for (int col = 0; col < 1; col += 2)
                        {
                            var Panelpts = new List<Point3d>() {
                           PointArray[row ][col], PointArray[row + 2][col ], PointArray[row+1][col + 1], PointArray[row][col]
                        };
                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            var ppp = new Point3d(
                              (PointArray[row + 2][col ].X + PointArray[row + 1][col + 1].X) / 2,
                              (PointArray[row + 2][col ].Y + PointArray[row + 1][col + 1].Y) / 2,
                              (PointArray[row + 2][col ].Z + PointArray[row + 1][col + 1].Z) / 2
                            );
                            var pp = new Point3d(
                                (2 * ppp.X + PointArray[row][col ].X) / 3,
                                (2 * ppp.Y + PointArray[row][col ].Y) / 3,
                                (2 * ppp.Z + PointArray[row][col ].Z) / 3
                            );
                            cenpt_edge.Add(pp);


                            Point3d pt0 = new Point3d(PointArray[row][col ]);
                            Point3d pt1 = new Point3d(PointArray[row + 2][col ]);
                            Point3d pt2 = new Point3d(PointArray[row + 1][col + 1]);
                            Point3d pt3 = new Point3d(PointArray[row][col ]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    for (int row = 1; row < rows - 1; row += 2)
                    {
                        // The step of 3 means the loop body runs once, with col = columns - 3. So
                        // col + 3 is the last column, and this loop builds the right-border
                        // triangles with apex at column columns - 1.
                        for (int col = columns - 3; col < columns - 1; col += 3)
                        {
                            var Panelpts = new List<Point3d>() {
                            PointArray[row][col + 3], PointArray[row + 2][col + 3], PointArray[row + 1][col + 2], PointArray[row][col + 3]
                        };
                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            var ppp = new Point3d(
                              (PointArray[row + 2][col + 3].X + PointArray[row + 1][col + 2].X) / 2,
                              (PointArray[row + 2][col + 3].Y + PointArray[row + 1][col + 2].Y) / 2,
                              (PointArray[row + 2][col + 3].Z + PointArray[row + 1][col + 2].Z) / 2
                            );
                            var pp = new Point3d(
                                (2 * ppp.X + PointArray[row][col + 3].X) / 3,
                                (2 * ppp.Y + PointArray[row][col + 3].Y) / 3,
                                (2 * ppp.Z + PointArray[row][col + 3].Z) / 3
                            );
                            cenpt_edge.Add(pp);


                            Point3d pt0 = new Point3d(PointArray[row][col + 3]);
                            Point3d pt1 = new Point3d(PointArray[row + 2][col + 3]);
                            Point3d pt2 = new Point3d(PointArray[row + 1][col + 2]);
                            Point3d pt3 = new Point3d(PointArray[row][col + 3]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // Runs once, for row 0 and col 0: the top-left corner triangle (0,0), (1,0),
                    // (0,1).
                    for (int row = 0; row < 1; row += 2)
                    {
                        for (int col = 0; col < 1; col += 2)
                        {
                            var Panelpts = new List<Point3d>() {
                            PointArray[row][col], PointArray[row + 1][col], PointArray[row][col + 1], PointArray[row][col]
                        };
                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            var ppp = new Point3d(
                              (PointArray[row + 1][col].X + PointArray[row][col + 1].X) / 2,
                              (PointArray[row + 1][col].Y + PointArray[row][col + 1].Y) / 2,
                              (PointArray[row + 1][col].Z + PointArray[row][col + 1].Z) / 2
                            );
                            var pp = new Point3d(
                                (2 * ppp.X + PointArray[row][col].X) / 3,
                                (2 * ppp.Y + PointArray[row][col].Y) / 3,
                                (2 * ppp.Z + PointArray[row][col].Z) / 3
                            );
                            cenpt_edge.Add(pp);


                            Point3d pt0 = new Point3d(PointArray[row][col]);
                            Point3d pt1 = new Point3d(PointArray[row + 1][col]);
                            Point3d pt2 = new Point3d(PointArray[row][col + 1]);
                            Point3d pt3 = new Point3d(PointArray[row][col]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // Runs once, for row = rows - 2: the bottom-left corner triangle (rows-1,0),
                    // (rows,0), (rows,1).
                    for (int row = rows - 2; row < rows; row += 2)
                    {
                        for (int col = 0; col < 1; col += 2)
                        {
                            var Panelpts = new List<Point3d>() {
                            PointArray[row + 1] [col], PointArray[row + 2] [col ], PointArray[row+2][col +1] , PointArray[row+1] [col]
                        };
                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            var ppp = new Point3d(
                              (PointArray[row + 2] [col ].X + PointArray[row + 2][col + 1].X) / 2,
                              (PointArray[row + 2] [col ].Y + PointArray[row + 2][col + 1].Y) / 2,
                              (PointArray[row + 2] [col ].Z + PointArray[row + 2][col + 1].Z) / 2
                            );
                            var pp = new Point3d(
                                (2 * ppp.X + PointArray[row + 1] [col ].X) / 3,
                                (2 * ppp.Y + PointArray[row + 1] [col ].Y) / 3,
                                (2 * ppp.Z + PointArray[row + 1] [col ].Z) / 3
                            );
                            cenpt_edge.Add(pp);


                            Point3d pt0 = new Point3d(PointArray[row + 1] [col ]);
                            Point3d pt1 = new Point3d(PointArray[row + 2][col ]);
                            Point3d pt2 = new Point3d(PointArray[row + 2][col + 1]);
                            Point3d pt3 = new Point3d(PointArray[row + 1] [col ]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // Runs once, for row = rows - 2 and col = columns - 2: the bottom-right corner
                    // triangle with vertices in the last row and last column.
                    for (int row = rows - 2; row < rows; row += 2)
                    {
                        for (int col = columns - 2; col < columns; col += 2)
                        {
                            var Panelpts = new List<Point3d>() {
                            PointArray[row + 1][col + 2], PointArray[row + 2][col + 2 ], PointArray[row+2][col +1] , PointArray[row+1][col + 2]
                        };
                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            var ppp = new Point3d(
                              (PointArray[row + 2][col + 2].X + PointArray[row + 2][col + 1].X) / 2,
                              (PointArray[row + 2][col + 2].Y + PointArray[row + 2][col + 1].Y) / 2,
                              (PointArray[row + 2][col + 2].Z + PointArray[row + 2][col + 1].Z) / 2
                            );
                            var pp = new Point3d(
                                (2 * ppp.X + PointArray[row + 1][col + 2].X) / 3,
                                (2 * ppp.Y + PointArray[row + 1][col + 2].Y) / 3,
                                (2 * ppp.Z + PointArray[row + 1][col + 2].Z) / 3
                            );
                            cenpt_edge.Add(pp);
                            Point3d pt0 = new Point3d(PointArray[row + 1][col + 2]);
                            Point3d pt1 = new Point3d(PointArray[row + 2][col + 2]);
                            Point3d pt2 = new Point3d(PointArray[row + 2][col + 1]);
                            Point3d pt3 = new Point3d(PointArray[row + 1][col + 2]);
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // The bound rows - (rows - 1) is always 1, so only row 0 runs. The column loop
                    // likewise runs only for columns - 2, which gives the top-right corner
                    // triangle (0,columns-1), (1,columns), (0,columns).
                    for (int row = 0; row <= rows - (rows - 1); row += 2)
                    {
                        for (int col = columns - 2; col <= columns - 1; col += 2)
                        {
                            var Panelpts = new List<Point3d>();


                            Panelpts.Add(PointArray[row][col + 1]);
                            Panelpts.Add(PointArray[row + 1][col + 2]);
                            Panelpts.Add(PointArray[row][col + 2]);
                            Panelpts.Add(PointArray[row][col + 1]);

                            var panel = new Polyline(Panelpts);
                            polylineEdge.Add(panel);
                            var ppp = new Point3d(
                              (PointArray[row + 1][col + 2].X + PointArray[row][col + 2].X) / 2,
                              (PointArray[row + 1][col + 2].Y + PointArray[row][col + 2].Y) / 2,
                              (PointArray[row + 1][col + 2].Z + PointArray[row][col + 2].Z) / 2
                            );
                            var pp = new Point3d(
                                (2 * ppp.X + PointArray[row][col + 1].X) / 3,
                                (2 * ppp.Y + PointArray[row][col + 1].Y) / 3,
                                (2 * ppp.Z + PointArray[row][col + 1].Z) / 3
                            );
                            cenpt_edge.Add(pp);


                            // Point3d is a struct, so plain assignment copies the value just as
                            // the new Point3d calls above do.
                            Point3d pt0 = PointArray[row][col + 1];
                            Point3d pt1 = PointArray[row + 1][col + 2];
                            Point3d pt2 = PointArray[row][col + 2];
                            Point3d pt3 = PointArray[row][col + 1];
                            surfacePanel.Add(NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3));
                        }
                    }

                    // The properties are set only here, after every loop has finished, so they are
                    // either null or fully built.
                    Panel_Frames = polylinePanel;
                    Edge_Frames = polylineEdge;
                    CenPoints = cenpt;
                    CenPoints_Edge = cenpt_edge;
                    Surfaces = surfacePanel;


                }
            }

           


        }

        /// <summary>
        /// Tiles the point grid with hexagons, each spanning three columns and two rows. Open half
        /// hexagons cover the top and bottom borders. Centres of the full hexagons go to CenPoints,
        /// and centres of the bottom halves only go to CenH.
        /// </summary>
        public class HexagonSolver
        {
            public List<Polyline> HexCurves { get; private set; }
            public List<Polyline> Half_Hex { get; private set; }

            public List<Point3d> CenPoints { get; private set; }
            public List<Point3d> CenH { get; private set; }

            /// <summary>
            /// Reads (rows + 1) * (columns + 1) points row by row, like the other solvers. There is
            /// no check for an empty list here, so an empty or short list throws.
            /// </summary>
            public HexagonSolver(int rows, int columns, List<Point3d> pointsAr)
            {
                int n = 0;
                var PointArray = new List<List<Point3d>>();
                for (int i = 0; i <= rows; i++)
                {
                    var rowpts = new List<Point3d>();
                    for (int j = 0; j <= columns; j++)
                    {
                        var pt = new Point3d(pointsAr[n]);
                        rowpts.Add(pt);
                        n++;
                    }
                    PointArray.Add(rowpts);
                }

                var polylinePanel = new List<Polyline>();
                var polylineHalf = new List<Polyline>();
                
                var cenpt = new List<Point3d>();
                var cenh = new List<Point3d>();
                // First family on even rows, stepping 4 columns. With rows = 4 and columns = 7,
                // row takes 0 and 2 and col takes 0 and 4, giving four hexagons.
                for (int row = 0; row <= rows - 2; row += 2)
                {
                    for (int col = 0; col <= columns - 3; col += 4)
                    {
                        var Panelpts = new List<Point3d>();
                        // Seven points, starting and ending at (r+1,c): left tip, two lower
                        // points, right tip at c+3, two upper points, then back to close.
                        Panelpts.Add(PointArray[row + 1][col]);
                        Panelpts.Add(PointArray[row + 2][col + 1]);
                        Panelpts.Add(PointArray[row + 2][col + 2]);
                        Panelpts.Add(PointArray[row + 1][col + 3]);
                        Panelpts.Add(PointArray[row][col + 2]);
                        Panelpts.Add(PointArray[row][col + 1]);
                        Panelpts.Add(PointArray[row + 1][col]);
                        var panel = new Polyline(Panelpts);
                        polylinePanel.Add(panel);
                        // The centre is the midpoint of the left and right tips, three columns
                        // apart on row r+1.
                        var pp = new Point3d(
                            (PointArray[row + 1][col].X + PointArray[row + 1][col + 3].X) / 2,
                            (PointArray[row + 1][col].Y + PointArray[row + 1][col + 3].Y) / 2,
                            (PointArray[row + 1][col].Z + PointArray[row + 1][col + 3].Z) / 2
                        );
                        cenpt.Add(pp);
                    }
                }
                // Second family on odd rows, shifted 2 columns, so each one shares slanted edges
                // with its first-family neighbours. With rows = 4 and columns = 7 only row 1 and
                // col 2 fit.
                for (int row = 1; row <= rows - 2; row += 2)
                {
                    for (int col = 2; col <= columns - 3; col += 4)
                    {
                        var Panelpts = new List<Point3d>();
                        Panelpts.Add(PointArray[row + 1][col]);
                        Panelpts.Add(PointArray[row + 2][col + 1]);
                        Panelpts.Add(PointArray[row + 2][col + 2]);
                        Panelpts.Add(PointArray[row + 1][col + 3]);
                        Panelpts.Add(PointArray[row][col + 2]);
                        Panelpts.Add(PointArray[row][col + 1]);
                        Panelpts.Add(PointArray[row + 1][col]);
                        var panel = new Polyline(Panelpts);
                        polylinePanel.Add(panel);
                        var pp = new Point3d(
                            (PointArray[row + 1][col].X + PointArray[row + 1][col + 3].X) / 2,
                            (PointArray[row + 1][col].Y + PointArray[row + 1][col + 3].Y) / 2,
                            (PointArray[row + 1][col].Z + PointArray[row + 1][col + 3].Z) / 2
                        );
                        cenpt.Add(pp);
                    }
                }
                // The bound evaluates to 1, so only row 0 runs. It builds open four-point half
                // hexagons along the top border at the columns of the second family, and records
                // no centre for them.
                for (int row = 0; row <= rows - (rows - 1); row += 2)
                {
                    for (int col = 2; col <= columns - 3; col += 4)
                    {
                        var Panelpts = new List<Point3d>();
                        Panelpts.Add(PointArray[row][col]);
                        Panelpts.Add(PointArray[row + 1][col + 1]);
                        Panelpts.Add(PointArray[row + 1][col + 2]);
                        Panelpts.Add(PointArray[row][col + 3]);
                        var panel = new Polyline(Panelpts);
                        polylineHalf.Add(panel);
                    }
                }
                // Only row = rows - 2 runs. It builds the bottom-border half hexagons, with both
                // ends on the last row and the middle two points on the row above.
                for (int row = rows - 2; row <= rows - 1; row += 2)
                {
                    for (int col = 2; col <= columns - 3; col += 4)
                    {
                        var Panelpts = new List<Point3d>();
                        Panelpts.Add(PointArray[row + 2][col]);
                        Panelpts.Add(PointArray[row + 1][col + 1]);
                        Panelpts.Add(PointArray[row + 1][col + 2]);
                        Panelpts.Add(PointArray[row + 2][col + 3]);
                        var panel = new Polyline(Panelpts);
                        polylineHalf.Add(panel);
                        // The centre of a bottom half is the midpoint of its two ends on the last
                        // row, so it lies on the border rather than inside the shape.
                        var pp = new Point3d(
                            (PointArray[row + 2][col].X + PointArray[row + 2][col + 3].X) / 2,
                            (PointArray[row + 2][col].Y + PointArray[row + 2][col + 3].Y) / 2,
                            (PointArray[row + 2][col].Z + PointArray[row + 2][col + 3].Z) / 2
                        );
                        cenh.Add(pp);
                    }
                }
                // CenPoints and CenH are filled here but only the two polyline lists are read by
                // the component.
                HexCurves = polylinePanel;
                Half_Hex = polylineHalf;
                CenPoints = cenpt;
                CenH = cenh;
            }
        }
        #endregion
    }
}
