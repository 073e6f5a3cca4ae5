/*
 * Builds planar panel Breps and their closed outline curves from a flat list of points that forms
 * a (U+1) by (V+1) grid. The component checks the point count, reshapes the list into a
 * two-dimensional array indexed [u, v], and hands it to GridFromPoints, which appends faces and
 * curves to lists the caller owns. Diamond mode tiles rotated quads over the interior and fills
 * the border with triangles; the other mode splits every grid cell into four triangles meeting at
 * its centre. In both modes an outline is kept even when no planar Brep is made from it, so the
 * two outputs can differ in length.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.Panel
{
    public class DiagridPanels : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the DiagridPanels class.
        /// </summary>
        public DiagridPanels()
          : base("Diagrid Panels+", "Diagrid+",
              "Generate Diamond or Stellated Quad panels from a grid of points.",
              "Flexibility", "Panel")
        {
        }

        public override Guid ComponentGuid => new Guid("d5ea3291-3cd5-4481-af9e-a29cc9f33d3e");
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.dig2;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "List of points in row-major order", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U Count", "U", "Number of divisions in U direction", GH_ParamAccess.item, 4);
            pManager.AddIntegerParameter("V Count", "V", "Number of divisions in V direction", GH_ParamAccess.item, 4);
            pManager.AddBooleanParameter("Flip", "F", "Flip pattern orientation", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Diamond", "D", "True = Diamond pattern, False = Stellated Quad", GH_ParamAccess.item, true);
            // Flattening collects the whole point tree into one list per solve, so the count check
            // below sees every point.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager[0].Simplify = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Facets", "F", "Panel Breps", GH_ParamAccess.list);
            pManager.AddCurveParameter("UV_Curves", "C", "Panel UV curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> points = new List<Point3d>();
            int countU = 4, countV = 4;
            bool flip = false;
            bool isDiamond = true;

            // Without points the solve stops with no output; the other inputs keep their defaults
            // when unset.
            if (!DA.GetDataList(0, points)) return;
            DA.GetData(1, ref countU);
            DA.GetData(2, ref countV);
            DA.GetData(3, ref flip);
            DA.GetData(4, ref isDiamond);

            // The list must hold exactly one point per grid node, e.g. U = 4 and V = 3 need 5 * 4
            // = 20 points; any other count gives an error and no output.
            if (points.Count != (countU + 1) * (countV + 1))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Points count does not match U/V counts.");
                return;
            }

            // Row-major means U varies fastest: with U = 2, list index 4 gives j = 1 and i = 1, so
            // grid[1, 1] = points[4].
            Point3d[,] grid = new Point3d[countU + 1, countV + 1];
            for (int j = 0; j <= countV; j++)
            {
                for (int i = 0; i <= countU; i++)
                    grid[i, j] = points[j * (countU + 1) + i];
            }

            var faces = new List<Brep>();
            var curves = new List<Curve>();

            var gridObj = new GridFromPoints(grid);

            // Diamond mode always asks for both the interior diamonds and the border triangles.
            if (isDiamond)
            {
                gridObj.SetDiamondQuads(countU, countV, flip, true, true, faces, curves);
            }
            else
            {
                // Do NOT call SetDiamondQuads when stellated is true
                gridObj.SetStellatedQuadPattern(countU, countV, flip, faces, curves);
            }

            DA.SetDataList(0, faces);
            DA.SetDataList(1, curves);
        }

    }

    /// <summary>
    /// Holds the array reference it is given, so later changes to that array show up in later
    /// calls.
    /// </summary>
    public class GridFromPoints
    {
        private readonly Point3d[,] pts;

        public GridFromPoints(Point3d[,] points)
        {
            pts = points;
        }

        /// <summary>
        /// Lays diamonds (quads rotated against the grid) centred on alternating nodes, then fills
        /// the saw-tooth border with triangles. flip shifts the parity of every column of diamonds
        /// by one, giving the complementary pattern. The counts must equal the array dimensions
        /// minus one, or indexing throws.
        /// </summary>
        public void SetDiamondQuads(int countU, int countV, bool flip, bool interior, bool edges, List<Brep> facets, List<Curve> curves)
        {
            int f = Convert.ToInt32(flip);
            int nu = countU + 1;
            int nv = countV + 1;
            int m = 0;

            if (interior)
            {
                for (int i = 0; i < countU - 1; i++)
                {
                    // m alternates between 0 and 1 from column to column, so neighbouring columns
                    // are staggered by one node; with flip off, i = 0 centres diamonds at v = 1,
                    // 3, ... and i = 1 at v = 2, 4, ...
                    m = (i + f) % 2;
                    // The bound keeps j + m + 2, the highest v index used, within the last index
                    // nv - 1.
                    for (int j = 0; j < nv - 2 - m; j += 2)
                    {
                        // The four vertices are the neighbours of node (i+1, j+m+1) at u - 1, v +
                        // 1, u + 1 and v - 1, in that order.
                        var A = pts[i, j + m + 1];
                        var B = pts[i + 1, j + m + 2];
                        var C = pts[i + 2, j + m + 1];
                        var D = pts[i + 1, j + m];
                        AddFace(facets, curves, A, B, C, D);
                    }
                }
            }

            if (edges)
            {
                // 1st & 2nd from boundary
                m = 1 - f;
                // Border along u = 0: a corner triangle when not flipped, then triangles whose
                // base spans two edge nodes and whose tip sits in column 1, filling the notches
                // between diamonds.
                if (!flip) AddFace(facets, curves, pts[0, 0], pts[0, 1], pts[1, 0]);
                for (int j = 0; j < nv - 2 - m; j += 2)
                {
                    var A = pts[0, j + m];
                    var B = pts[0, j + m + 2];
                    var C = pts[1, j + m + 1];
                    AddFace(facets, curves, A, B, C);
                }
                // Whether a corner triangle is needed at the far v end depends on the parity of f
                // + countV, which fixes where the stagger ends.
                if ((f + countV) % 2 == 0) AddFace(facets, curves, pts[0, nv - 2], pts[0, nv - 1], pts[1, nv - 1]);

                // opposite edge
                m = (1 - f + countU) % 2;
                // The u = countU border mirrors the u = 0 one; countU enters the parity because
                // the column stagger has shifted that many times by the last column.
                if ((f + countU) % 2 == 0) AddFace(facets, curves, pts[nu - 2, 0], pts[nu - 1, 1], pts[nu - 1, 0]);
                for (int j = 0; j < nv - 2 - m; j += 2)
                {
                    var A = pts[countU, j + m];
                    var B = pts[countU - 1, j + m + 1];
                    var C = pts[countU, j + m + 2];
                    AddFace(facets, curves, A, B, C);
                }
                if ((f + countU + countV) % 2 == 0) AddFace(facets, curves, pts[nu - 2, nv - 1], pts[nu - 1, nv - 1], pts[nu - 1, nv - 2]);

                // lower edges
                m = 1 - f;
                // The v = 0 and v = nv - 1 borders get only these inward triangles; corner
                // triangles are added only in the u-edge sections above.
                for (int i = 0; i < countU - 1 - m; i += 2)
                {
                    var A = pts[i + m, 0];
                    var B = pts[i + m + 1, 1];
                    var C = pts[i + m + 2, 0];
                    AddFace(facets, curves, A, B, C);
                }

                // upper edges
                m = (1 - f + countV) % 2;
                for (int i = 0; i < countU - 1 - m; i += 2)
                {
                    var A = pts[i + m, nv - 1];
                    var B = pts[i + m + 2, nv - 1];
                    var C = pts[i + m + 1, nv - 2];
                    AddFace(facets, curves, A, B, C);
                }
            }
        }

        // create a planar triangle/quad face and UV curve
        private void AddFace(List<Brep> facets, List<Curve> curves, params Point3d[] points)
        {
            // Fewer than three points cannot bound a face, so nothing is added to either list.
            if (points == null || points.Length < 3) return;

            // Close the polyline
            var ptsList = new List<Point3d>(points);
            // Repeating the first point closes the polyline so a planar region can be made from
            // it.
            ptsList.Add(points[0]);

            // Create a closed polyline curve
            var crv = new Polyline(ptsList).ToNurbsCurve();
            // The outline is kept even if the planar Brep below fails, e.g. for a non-planar quad,
            // so curves may outnumber facets.
            curves.Add(crv);

            // Create a planar patch using the closed curve
            var brep = Brep.CreatePlanarBreps(crv, 0.001);
            // Only the first Brep returned is kept.
            if (brep != null && brep.Length > 0)
            {
                facets.Add(brep[0]);
            }
        }
        /// <summary>
        /// Splits each of the uCount by vCount cells into four triangles sharing the average of its
        /// corners; e.g. corners (0,0,0), (2,0,0), (2,2,0) and (0,2,0) give centre (1,1,0).
        /// </summary>
        public void SetStellatedQuadPattern(int uCount, int vCount, bool flip, List<Brep> facets, List<Curve> curves)
        {
            for (int j = 0; j < vCount; j++)
            {
                for (int i = 0; i < uCount; i++)
                {
                    // Extract quad corners
                    Point3d a = pts[i, j];
                    Point3d b = pts[i + 1, j];
                    Point3d c = pts[i + 1, j + 1];
                    Point3d d = pts[i, j + 1];

                    // Compute center via average of the four corners
                    Point3d center = 0.25 * (a + b + c + d);

                    // Make four triangles around the center:
                    // Triangle 1: a-b-center
                    Curve tri1 = new Polyline(new Point3d[] { a, b, center, a }).ToNurbsCurve();
                    // Triangle 2: b-c-center
                    Curve tri2 = new Polyline(new Point3d[] { b, c, center, b }).ToNurbsCurve();
                    // Triangle 3: c-d-center
                    Curve tri3 = new Polyline(new Point3d[] { c, d, center, c }).ToNurbsCurve();
                    // Triangle 4: d-a-center
                    Curve tri4 = new Polyline(new Point3d[] { d, a, center, d }).ToNurbsCurve();

                    // Create Breps from each
                    foreach (var tri in new[] { tri1, tri2, tri3, tri4 })
                    {
                        var brep = Brep.CreatePlanarBreps(tri, 0.001)?[0];
                        if (brep != null)
                            facets.Add(brep);

                        // The curve is recorded whether or not a Brep was produced.
                        curves.Add(tri);
                    }
                }
            }
        }


    }

}
