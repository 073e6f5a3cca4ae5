using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Flexibility.DiamondS
{
    /// <summary>
    /// Holds a point grid indexed [u, v]. The methods read up to index countU along u and countV
    /// along v, so the array must be at least (countU+1) x (countV+1).
    /// </summary>
    public class GridFromPoints
    {
        private readonly Point3d[,] pts;

        /// <summary>
        /// Keeps the caller's array reference, so later changes to that array show up in these
        /// faces.
        /// </summary>
        public GridFromPoints(Point3d[,] points)
        {
            pts = points;
        }

        /// <summary>
        /// Creates diamond faces from the array of points
        /// </summary>
        /// <param name="countU">Number of rows</param>
        /// <param name="countV">Number of columns</param>
        /// <param name="flip">Flip the starting configuration</param>
        /// <param name="interior">Do we want interior cells</param>
        /// <param name="edges">Do we want edges</param>
        /// <param name="facets">List of facets where we want to store the faces</param>
        /// <param name="curves">List of curves where we want to store the face outlines</param>
        public void SetDiamondQuads(int countU, int countV, bool flip,
            bool interior, bool edges, List<Brep> facets, List<Curve> curves)
        {
            // The column and row count in the markers: (u+1) * (v+1)
            int flipped = Convert.ToInt32(flip);
            // The marker grid is one larger than the cell count in each direction. For example,
            // countV = 4 gives column indices 0..4.
            int uDimension = countU + 1;
            int vDimension = countV + 1;

            int hasGaps = 0;
            // The interior
            if (interior)
            {
                for (int r = 0; r < countU - 1; r++)
                {
                    // Alternates 0/1 per row so the diamonds stagger like a checkerboard. With
                    // flip false, row 0 starts at column 0 and row 1 starts one column later. flip
                    // swaps this.
                    hasGaps = (r + flipped) % 2;
                    // A diamond spans columns c+hasGaps .. c+hasGaps+2 and rows r .. r+2, which
                    // keeps every index in range. For example, countV = 4 with hasGaps 0 gives c =
                    // 0 and 2, so diamonds are centred on columns 1 and 3.
                    for (int c = 0; c < vDimension - 2 - hasGaps; c += 2)
                    {
                        // The corners are taken in cyclic order around the centre point pts[r+1,
                        // c+hasGaps+1]. Reordering them would give a self-crossing outline.
                        Point3d A = pts[r, c + hasGaps + 1];
                        Point3d B = pts[r + 1, c + hasGaps + 2];
                        Point3d C = pts[r + 2, c + hasGaps + 1];
                        Point3d D = pts[r + 1, c + hasGaps];
                        // Add quad to facets and curves
                        AddFace(facets, curves, new[] { A, B, C, D });
                    }
                }
            }
            if (edges)
            {
                // Edge triangles use the opposite parity to interior row 0, so they fill the
                // half-diamonds cut off at the boundary.
                hasGaps = 1 - flipped;
                // Left-UPPER corner
                if (!flip) AddFace(facets, curves, new[] { pts[0, 0], pts[0, 1], pts[1, 0] });

                // Left edge
                for (int c = 0; c < vDimension - 2 - hasGaps; c += 2)
                {
                    Point3d A = pts[0, c + hasGaps];
                    Point3d B = pts[0, c + hasGaps + 2];
                    Point3d D = pts[1, c + hasGaps + 1];
                    AddFace(facets, curves, new[] { A, B, D });
                }

                // Left-BOTTOM corner
                if ((flipped + countV) % 2 == 0)
                    AddFace(facets, curves, new[] { pts[0, vDimension - 2], pts[0, vDimension - 1], pts[1, vDimension - 1] });

                // Right-BOTTOM corner
                hasGaps = (1 - flipped + countU) % 2;
                // Each corner gets a triangle only when the row/column parity leaves that corner
                // cell uncovered.
                if ((flipped + countU) % 2 == 0)
                    AddFace(facets, curves, new[] { pts[uDimension - 2, 0], pts[uDimension - 1, 1], pts[uDimension - 1, 0] });

                // Right edge
                for (int c = 0; c < vDimension - 2 - hasGaps; c += 2)
                {
                    // Row countU is the last marker row, and the apex at countU-1 points inward.
                    Point3d A = pts[countU, c + hasGaps];
                    Point3d D = pts[countU - 1, c + hasGaps + 1];
                    Point3d B = pts[countU, c + hasGaps + 2];
                    AddFace(facets, curves, new[] { A, D, B });
                }

                // Right-UPPER corner 
                if ((flipped + countU + countV) % 2 == 0)
                    AddFace(facets, curves, new[] { pts[uDimension - 2, vDimension - 1], pts[uDimension - 1, vDimension - 1], pts[uDimension - 1, vDimension - 2] });


                // Bottom edge: (r, 0)
                hasGaps = 1 - flipped;
                // Bottom-edge triangles run along u at column 0, with their apex at column 1.
                for (int r = 0; r < countU - 1 - hasGaps; r += 2)
                {
                    Point3d A = pts[r + hasGaps, 0];
                    Point3d B = pts[r + hasGaps + 1, 1];
                    Point3d C = pts[r + hasGaps + 2, 0];
                    AddFace(facets, curves, new[] { A, B, C });
                }

                // Top edge: (r, v-1)
                hasGaps = (1 - flipped + countV) % 2;
                for (int r = 0; r < countU - 1 - hasGaps; r += 2)
                {
                    Point3d A = pts[r + hasGaps, vDimension - 1];
                    Point3d C = pts[r + hasGaps + 2, vDimension - 1];
                    Point3d B = pts[r + hasGaps + 1, vDimension - 2];
                    AddFace(facets, curves, new Point3d[] { A, C, B });
                }
            }
        }

        /// <summary>
        /// Internal utility method to add a closed face to facets and curves
        /// </summary>
        private void AddFace(List<Brep> facets, List<Curve> curves, params Point3d[] points)
        {
            // Fewer than three points cannot enclose a face, so nothing is added to either list.
            if (points == null || points.Length < 3) return;
            var pointList = new List<Point3d>(points);
            // Repeating the first point closes the polyline, which a planar Brep needs.
            pointList.Add(points[0]);
            // Create a polyline through the points (closed)
            Polyline polyline = new Polyline(pointList);
            var curve = polyline.ToNurbsCurve();
            // The outline is added even if no planar Brep results, so curves can outnumber facets
            // and the two lists are not index-aligned.
            curves.Add(curve);

            // Create a planar Brep using the curve
            var planarBreps = Brep.CreatePlanarBreps(curve, 0.001);
            if (planarBreps != null && planarBreps.Length > 0)
            {
                facets.Add(planarBreps[0]);
            }
        }

        /// <summary>
        /// Splits each grid cell into four triangles meeting at its center
        /// </summary>
        public void SetStellatedQuadPattern(int uCount, int vCount, bool flip, List<Brep> facets, List<Curve> curves)
        {
            // Reads pts[i+1, j+1], so the grid must be at least (uCount+1) x (vCount+1).
            for (int j = 0; j < vCount; j++)
            {
                for (int i = 0; i < uCount; i++)
                {
                    Point3d A = pts[i, j];
                    Point3d B = pts[i + 1, j];
                    Point3d C = pts[i + 1, j + 1];
                    Point3d D = pts[i, j + 1];
                    // M is the corner average. For example, corners (0,0), (2,0), (2,2), (0,2)
                    // give M = (1,1,0).
                    Point3d M = 0.25 * (A + B + C + D);

                    // Define the four triangles for each quad
                    var triangles = new[]
                    {
                        new Polyline(new[] { A, B, M, A }).ToNurbsCurve(),
                        new Polyline(new[] { B, C, M, B }).ToNurbsCurve(),
                        new Polyline(new[] { C, D, M, C }).ToNurbsCurve(),
                        new Polyline(new[] { D, A, M, D }).ToNurbsCurve()
                    };

                    foreach (var tri in triangles)
                    {
                        // A null result from CreatePlanarBreps adds no facet, but the outline is
                        // still added. Each cell always adds four curves.
                        var brep = Brep.CreatePlanarBreps(tri, 0.001)?[0];
                        if (brep != null) facets.Add(brep);
                        curves.Add(tri);
                    }
                }
            }
        }
    }
}
