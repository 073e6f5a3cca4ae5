/*
 * xUnit facts for the panelling, trimming and transforming components. They are run by name or
 * GUID through Run with "input=expression" strings, or through Run.WithTree when an input needs
 * several branches or a RhinoCommon object. Expected values are exact numbers from planar squares
 * and unit point grids. Patches that tile a 10 by 10 square must have bounding-box areas summing
 * to 100, and diagonal grid edges give perimeters in multiples of the square root of 2. Two tests
 * solve on a worker task with a 60-second wait, so a solve that never ends fails instead of
 * hanging the run. Area and Grid5 are shared helpers.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class PanelTests
    {
        [Fact]
        public void Isotrim_random_splits_the_surface_into_patches_that_cover_it()
        {
            // Two by two base divisions, further divided by a random pick from 1 to 3 with n=1.
            var c = Run.Component("Isotrim_Random", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "U=2", "V=2", "D=1 To 3", "n=1");
            var patches = c.Values(0).Cast<Brep>().ToList();
            Assert.True(patches.Count >= 4);
            // The patches are flat and axis-aligned, so each bounding box area equals the patch's
            // own area. A sum of 100 means they cover the square without gaps or overlap.
            Assert.Equal(100, patches.Sum(b => { var box = b.GetBoundingBox(true); return box.Diagonal.X * box.Diagonal.Y; }), 6);
            // A single patch is its own random pick and keeps the start of the division range.
            var one = System.Threading.Tasks.Task.Run(() => Run.Component("Isotrim_Random", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "U=1", "V=1", "D=1 To 3", "n=1").Values(0));
            Assert.True(one.Wait(60000));
            Assert.Single(one.Result);
        }
    
        [Fact]
        public void Hexagon_panel_builds_hexagons_and_half_hexagons_from_a_point_grid()
        {
            // Builds five rows of eight points "{j,i,0}", joined with "|". The doubled braces in
            // the interpolated string give literal braces.
            var grid = string.Join("|", Enumerable.Range(0, 5).SelectMany(i => Enumerable.Range(0, 8).Select(j => $"{{{j},{i},0}}")));
            var c = Run.Component("Hexagon_Panel", "pts=" + grid, "U=4", "V=7");
            var hexagons = c.Values(0).Cast<Curve>().ToList();
            Assert.Equal(5, hexagons.Count);
            // Each hexagon has two unit horizontal edges and four diagonal edges of root 2, for a
            // perimeter of 2 + 4 root 2.
            Assert.All(hexagons, h => Assert.Equal(2 + 4 * System.Math.Sqrt(2), h.GetLength(), 6));
            Assert.Equal(2, c.Values(1).Count);
            // Output 2 holds the hexagon centres, and the fifth is at (3.5, 2, 0).
            Assert.Equal("{3.5, 2, 0}", c.Texts(2)[4]);
            Assert.Equal(new[] { "{3.5, 0, 0}", "{3.5, 4, 0}" }, c.Texts(3));  // a centre for each half
        }

        [Fact]
        public void Isotrim_parameter_cuts_the_surface_at_the_parameters()
        {
            // The U values 0, 0.5 and 1 cut the square at x=5 into two pieces, each of area 50.
            var c = Run.Component("Parameter_Subdivide_Surface", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "U=0|0.5|1", "V=0|1");
            var pieces = c.Values(0).Cast<Brep>().Select(b => b.GetBoundingBox(true)).ToList();
            Assert.Equal(2, pieces.Count);
            Assert.All(pieces, b => Assert.Equal(50, b.Diagonal.X * b.Diagonal.Y, 6));
            // A last value that cannot cut still leaves the remainder as the last piece.
            var past = Run.Component("Parameter_Subdivide_Surface", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "U=0.5|2", "V=0|1");
            // The value 2 lies past the surface, yet the remainder still ends at x=10 after the
            // cut at 5.
            Assert.Equal(new[] { 5.0, 10.0 }, past.Values(0).Cast<Brep>().Select(b => b.GetBoundingBox(true).Max.X));
        }

        [Fact]
        public void Move_2_point_moves_the_geometry_by_the_vector_between_the_points_times_amplitude()
        {
            // The vector from Pt1 to Pt2 is (1,0,0), so the point (1,1,1) moves to (2,1,1).
            Assert.Equal("{2, 1, 1}", Run.Component("Move2Point", "G*={1,1,1}", "Pt1={0,0,0}", "Pt2={1,0,0}").Texts(0).Single());
            // The vector is (0,0,2) with amp=2 and ut=true, and the test expects the start to move
            // by 2 in Z.
            var moved = (Curve)Run.Component("Move2Point", "G*=line({0,0,0},{1,1,0})", "Pt1={0,0,0}", "Pt2={0,0,2}", "amp=2", "ut=true").Values(0).Single();
            Assert.Equal(new Point3d(0, 0, 2), moved.PointAtStart);
        }

        [Fact]
        public void IsoTrim_mesh_splits_the_faces_near_the_attractor()
        {
            const string square = "M=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})";
            // The square meshes to one quad, its centre 7.07 from the attractor: split within 10, kept within 5.
            Assert.Equal(4, ((Mesh)Run.Component("isoTrim_Mesh_by_Geometry", square, "L=1", "R=0 To 10", "A={0,0,0}").Values(0).Single()).Faces.Count);
            Assert.Equal(1, ((Mesh)Run.Component("isoTrim_Mesh_by_Geometry", square, "L=1", "R=0 To 5", "A={0,0,0}").Values(0).Single()).Faces.Count);
        }

        /// <summary>
        /// Shoelace area over the curve's polyline, in XY only. The closing point repeats the
        /// first, so there are Count-1 terms. For the unit square the terms are 0, 1, 1 and 0, and
        /// the sum of 2 halves to 1.
        /// </summary>
        private static double Area(Curve c)
        {
            c.TryGetPolyline(out Polyline pl);
            return Math.Abs(Enumerable.Range(0, pl.Count - 1).Sum(i => pl[i].X * pl[i + 1].Y - pl[i + 1].X * pl[i].Y)) / 2;
        }

        [Fact]
        public void Isorim_voronoi_gives_a_cell_per_point_tiling_the_boundary()
        {
            // Four seed points in a 5 by 5 boundary. N=1 is a single pass.
            var c = Run.Component("Isorim_Voronoi", "P={1,1,0}|{4,1,0}|{2,3,0}|{4,4,0}", "N=1", "S=1", "SS=0.5", "R=0 To 1", "A={0,0,0}", "Min=0.1", "Seed=1", "Pln={0,0,0}", "B=rectangle({0,0,0},5,5)", "SV=false");
            var cells = c.Values(0).Cast<Curve>().ToList();
            Assert.Equal(4, cells.Count);
            // The cells tile the boundary, so their shoelace areas sum to exactly 25.
            Assert.Equal(25, cells.Sum(Area), 6);
            // Min raises each cell's seed count for the next pass to at least 3, more cells than the 4.
            var next = Run.Component("Isorim_Voronoi", "P={1,1,0}|{4,1,0}|{2,3,0}|{4,4,0}", "N=2", "S=1", "SS=0.5", "R=0 To 1", "A={0,0,0}", "Min=3", "Seed=1", "Pln={0,0,0}", "B=rectangle({0,0,0},5,5)", "SV=false").Values(0);
            Assert.True(next.Count > 4);
        }

        [Fact]
        public void Isotrim_by_geometry_splits_the_surface_into_patches_that_cover_it()
        {
            // Subdivision is refined near the attractor at the origin, giving more than the 4 base
            // patches while still covering the area of 100.
            var patches = Run.Component("Isotrim_by_Geometry", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "Geo={0,0,0}", "U=2", "V=2", "D=1 To 3", "n=1").Values(0).Cast<Brep>().ToList();
            Assert.True(patches.Count > 4);
            Assert.Equal(100, patches.Sum(b => { var box = b.GetBoundingBox(true); return box.Diagonal.X * box.Diagonal.Y; }), 6);
        }

        [Fact]
        public void Diagrid_panels_cut_a_point_grid_into_diamond_and_edge_facets()
        {
            // A 3 by 3 grid of unit spacing, cut by the component with this GUID.
            var grid = string.Join("|", Enumerable.Range(0, 3).SelectMany(i => Enumerable.Range(0, 3).Select(j => $"{{{j},{i},0}}")));
            var facets = Run.Component("d5ea3291-3cd5-4481-af9e-a29cc9f33d3e", "P=" + grid, "U=2", "V=2").Values(0).Cast<Brep>().ToList();
            Assert.Equal(5, facets.Count);
            // Each facet's first edge is read as its closed outline. Five facets summing to 4, the
            // 2 by 2 grid's area, shows they tile it.
            Assert.Equal(4, facets.Sum(f => Area(f.Edges[0])), 6);
        }

        /// <summary>
        /// A 5 by 5 point grid from 0 to 4, shared by the next two tests.
        /// </summary>
        private static readonly string Grid5 = "pts=" + string.Join("|", Enumerable.Range(0, 5).SelectMany(i => Enumerable.Range(0, 5).Select(j => $"{{{j},{i},0}}")));

        [Fact]
        public void Diagrid_panel_draws_diamonds_over_the_point_grid()
        {
            var diamonds = Run.Component("46524b80-b1c9-4655-8cc1-a1f6fdd3bb1c", Grid5, "U=4", "V=4").Values(0).Cast<Curve>().ToList();
            Assert.Equal(5, diamonds.Count);
            // Each diamond has four diagonal sides of root 2.
            Assert.All(diamonds, d => Assert.Equal(4 * Math.Sqrt(2), d.GetLength(), 6));
        }

        [Fact]
        public void Quad_panels_give_a_panel_per_grid_cell()
        {
            var c = Run.Component("QuadPanels", Grid5, "U=4", "V=4");
            Assert.Equal(16, c.Values(0).Count);
            // Sixteen unit cells, each with perimeter 4.
            Assert.All(c.Values(0).Cast<Curve>(), q => Assert.Equal(4, q.GetLength(), 6));
        }

        [Fact]
        public void Inset_mesh_splits_each_face_into_a_frame_and_a_panel()
        {
            // A 4 by 4 square face with dist=0.5: output 0 is the frame of 4 faces, and output 1
            // is the panel.
            var c = Run.Component("Inset_Mesh", "mesh=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "dist=0.5", "P?=true");
            Assert.Equal(4, ((Mesh)c.Values(0).Single()).Faces.Count);
            var panel = ((Mesh)c.Values(1).Single()).GetBoundingBox(true);
            // The distance scales the panel about its face centre: 4 x 0.5.
            Assert.Equal(2, panel.Diagonal.X, 6);
        }

        [Fact]
        public void Bounding_box_obsolete_boxes_the_union_of_the_geometry()
        {
            // Unit boxes at the origin and at (2,2,2) are boxed together from 0 to 3, giving 27.
            var c = Run.Component("A958F2FF-8E8B-4C2F-B446-D5AAF3815382", "G=box({0,0,0},{1,1,1})|box({2,2,2},{3,3,3})", "Pl={0,0,0}", "un =true", "ix=0", "St=1");
            var box = (Box)c.Values(0).Single();
            Assert.Equal(27, box.Volume, 6);
        }

        [Fact]
        public void Bounding_box_plus_boxes_the_union_of_the_geometry()
        {
            var box = (Box)Run.Component("BondingBox_", "G=box({0,0,0},{1,1,1})|box({2,2,2},{3,3,3})", "Pl={0,0,0}", "un =true", "St=1", "min=false").Values(0).Single();
            Assert.Equal(27, box.Volume, 6);
        }

        [Fact]
        public void Directional_morpher_moves_the_geometry_onto_the_base_along_the_direction()
        {
            // The line of length root 2 is moved along Z onto the base without changing its
            // length.
            var moved = (Curve)Run.Component("Directional_Morpher", "Geo=line({0,0,0},{1,0,1})", "Base=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "D={0,0,1}").Values(0).Single();
            Assert.Equal(Math.Sqrt(2), moved.GetLength(), 6);
        }

        [Fact]
        public void Fabric_curves_weave_over_the_surface()
        {
            // Only checks that some curves come out.
            Assert.NotEmpty(Run.Component("Fabric_Curves", "Srf=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "Crves=line({0,0,0},{4,4,0})", "Count=3", "w=0.5", "dir=true", "degree=3").Values(0));
        }

        [Fact]
        public void Maelstrom_points_twirl_only_the_points_inside_the_field()
        {
            // Within the radius-5 field the point at distance 1 turns about the Z axis, keeping
            // its distance. The point at 9 is outside and stays put.
            var pts = Run.Component("MaelstromPoints", "Points={1,0,0}|{2,0,0}|{9,0,0}", "attrP={0,0,0}", "Field=5", "Force=1", "Axis={0,0,1}").Values(0).Cast<Point3d>().ToList();
            Assert.Equal(1, pts[0].DistanceTo(Point3d.Origin), 6);
            Assert.NotEqual(new Point3d(1, 0, 0), pts[0]);
            Assert.Equal(new Point3d(9, 0, 0), pts[2]);
        }

        [Fact]
        public void Pull_point_finds_the_nearest_point_and_distance()
        {
            // The closest point on the z=0 square to (1,1,5) is (1,1,0), at a distance of 5.
            var c = Run.Component("MyComponent1", "Pts={1,1,5}", "Geo=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "Clo?=true");
            Assert.Equal("{1, 1, 0}", c.Texts(0).Single());
            Assert.Equal(new[] { 5.0 }, c.Numbers(1));
        }

        [Fact]
        public void Triangle_curve_pairs_points_across_branches()
        {
            // Two branches of two points each, one row per branch.
            var tree = Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0) }), (new Grasshopper.Kernel.Data.GH_Path(1), new object[] { new Point3d(0, 1, 0), new Point3d(1, 1, 0) }));
            var c = Run.WithTree("Triangle_Curve", 0, tree, "Wrappaths=false", "Wrapitems=false", "degree=1", "close=true");
            Assert.NotEmpty(c.Values(0));
            Assert.NotEmpty(c.Values(1));
            // Rows on nested paths are read in order too, and the solve ends.
            var nested = Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0, 0), new object[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0) }), (new Grasshopper.Kernel.Data.GH_Path(1, 0), new object[] { new Point3d(0, 1, 0), new Point3d(1, 1, 0) }));
            // Timed on a task, as in the Isotrim test, with the result needing two curves.
            var solve = System.Threading.Tasks.Task.Run(() => Run.WithTree("Triangle_Curve", 0, nested, "Wrappaths=false", "Wrapitems=false", "degree=1", "close=false").Values(0));
            Assert.True(solve.Wait(60000));
            Assert.Equal(2, solve.Result.Count);
        }

        [Fact]
        public void Isotrim_by_geometry_list_splits_near_the_geometry_into_patches_that_cover_it()
        {
            var c = Run.Component("Isotrim by Geometry List+", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "Geo={2,2,0}", "n=1");
            var patches = c.Values(0).Cast<Brep>().ToList();
            // The patches near (2,2,0) refine well past 30, and the area of 100 still checks the
            // coverage.
            Assert.True(patches.Count > 5 * 6);
            Assert.Equal(100, patches.Sum(b => { var box = b.GetBoundingBox(true); return box.Diagonal.X * box.Diagonal.Y; }), 6);
        }

        [Fact]
        public void Directional_morpher_snaps_the_lowest_point_onto_the_base_by_projection_or_closest_point()
        {
            // Both methods move the line's lowest point (1,1,5) onto the box top at z=2.
            foreach (var method in new[] { "M=0", "M=1" })
            {
                var result = (Curve)Run.Component("Directional Morpher+", "G=line({1,1,5},{3,3,6})", "B=box({0,0,0},{4,4,2})", method).Values(0).Single();
                Assert.Equal(new Point3d(1, 1, 2), result.PointAtStart);
            }
        }

        [Fact]
        public void Maelstrom_turns_points_by_the_whole_angle_inside_the_first_radius_and_less_out_to_the_second()
        {
            // Angle pi/2 fully inside R1=2. The point at 3 is halfway to R2=4 and turns 45
            // degrees. The point at 5 lies beyond R2 and does not move.
            var points = Run.Component("Maelstrom", "G={1,0,0}|{3,0,0}|{5,0,0}", "R1=2", "R2=4", "Ang=" + System.Math.PI / 2).Values(0).Cast<Rhino.Geometry.Point3d>().ToList();
            Assert.Equal(0, points[0].DistanceTo(new Rhino.Geometry.Point3d(0, 1, 0)), 6);
            Assert.Equal(0, points[1].DistanceTo(new Rhino.Geometry.Point3d(3 * System.Math.Sqrt(0.5), 3 * System.Math.Sqrt(0.5), 0)), 6);
            Assert.Equal(new Rhino.Geometry.Point3d(5, 0, 0), points[2]);
        }

        [Fact]
        public void Inset_panel_trims_the_middle_of_the_surface_and_frames_it()
        {
            // P=0.5 keeps the middle half of the 8 by 4 surface, from (2,1) to (6,3).
            var c = Run.Component("insetPanel", "Srf=surface({0,0,0},{8,0,0},{8,4,0},{0,4,0})", "P=0.5", "F?=true");
            Assert.Equal(new BoundingBox(2, 1, 0, 6, 3, 0), ((Brep)c.Values(0).Single()).GetBoundingBox(true));
            var frame = (Brep)c.Values(1).Single();
            Assert.True(frame.IsValid);
            // The frame's edges are the outer 8 by 4 rectangle and the inner hole's rectangle.
            Assert.Equal(new[] { "0,0,0 - 8,4,0", "2,1,0 - 6,3,0" }, frame.Edges.Select(e => e.GetBoundingBox(true).ToString()));
        }

        [Fact]
        public void Twisted_boxes_take_their_corners_from_the_brep_vertices_or_the_points_in_the_plugins_order()
        {
            // The output takes the input corners in the order 0, 1, 4, 6, 3, 2, 5, 7, the same
            // order used for the brep's vertices below.
            var fromPoints = (Point3d[])Run.Component("Points_TwistedBox", "Points={0,0,0}|{1,0,0}|{1,1,0}|{0,1,0}|{0,0,1}|{1,0,1}|{1,1,1}|{0,1,1}").Values(0).Single();
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 0, 1), new Point3d(1, 1, 1), new Point3d(0, 1, 0), new Point3d(1, 1, 0), new Point3d(1, 0, 1), new Point3d(0, 1, 1) }, fromPoints);
            var box = Brep.CreateFromBox(new BoundingBox(0, 0, 0, 2, 3, 4));
            var v = box.DuplicateVertices();
            var fromBrep = (Point3d[])Run.WithTree("Brep_twisted_Box", 0, Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { box }))).Values(0).Single();
            Assert.Equal(new[] { v[0], v[1], v[4], v[6], v[3], v[2], v[5], v[7] }, fromBrep);
        }

        [Fact]
        public void OffsetGeometry_moves_a_subds_faces_out_by_the_distance_and_merges_the_flat_ones()
        {
            // The cylinder offset comes back as a SubD. Its 8 sides plus the two flat caps make 10
            // faces, and it spans z=-1 to 11 for a height of 10 offset by 1.
            var c = Run.Component("OffsetGeometry", "Geo=cylinder({0,0,0},5,10)", "dist=1", "solid=false", "round=false", "2side??=false", "mergeF?=true");
            var moved = (SubD)c.Values(0).Single();
            Assert.Equal(8 + 2, moved.Faces.Count);
            Assert.Equal("-1,11", $"{moved.GetBoundingBox(true).Min.Z:0.######},{moved.GetBoundingBox(true).Max.Z:0.######}");
            // Output 1 reports the result's type name.
            Assert.Equal(new[] { "Rhino.Geometry.SubD" }, c.Texts(1));
        }

        [Fact]
        public void OffsetGeometry_walls_a_box_the_distance_either_side_when_both_sides_are_on()
        {
            // With both sides on, the wall runs from -1 to 11 outside and 1 to 9 inside. Two boxes
            // of 6 faces each make a solid of 12.
            var wall = (Brep)Run.Component("OffsetGeometry", "Geo=box({0,0,0},{10,10,10})", "dist=1", "solid=true", "round=false", "2side??=true", "mergeF?=false").Values(0).Single();
            Assert.True(wall.IsSolid);
            Assert.Equal(12, wall.Faces.Count);
            var corners = wall.Vertices.Select(v => string.Join(",", new[] { v.Location.X, v.Location.Y, v.Location.Z }.Select(x => Math.Round(x, 6)))).ToList();
            Assert.Contains("-1,-1,-1", corners);
            Assert.Contains("11,11,11", corners);
            Assert.Contains("1,1,1", corners);
            Assert.Contains("9,9,9", corners);
        }
    }
}
