/*
 * xUnit facts that run the plugin's mesh components by name through the Run helper and check their
 * outputs by index. Inputs are given as "input=expression" strings, and outputs are read back as
 * values, texts or numbers. Each test feeds small literal geometry such as unit boxes, spheres,
 * planar squares and line sets, so the expected face counts, areas and bounding boxes can be
 * worked out by hand. Where a mesh cannot be written as an expression, the test builds it in
 * RhinoCommon and hands it in as a one-branch tree through Run.Tree and Run.WithTree. The outlines
 * test changes the active viewport's camera, which stays changed for any later test.
 */
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class MeshTests
    {
        [Fact]
        public void Hexagon_mesh_fans_the_polyline_around_its_centre()
        {
            // The six corners trace a hexagon of unit edges and return to the origin to close it.
            // A fan around the centre needs at least one triangle per side, hence at least 6
            // faces.
            var mesh = (Mesh)Run.Component("hexagonMesh", "pl=polyline({0,0,0},{1,0,0},{1.5,0.866,0},{1,1.732,0},{0,1.732,0},{-0.5,0.866,0},{0,0,0})").Values(0).Single();
            Assert.True(mesh.Faces.Count >= 6);
            Assert.True(mesh.IsValid);
        }

        /// <summary>
        /// Unit cube reused below: six planar faces and twelve edges, which is where the counts of
        /// 6 and 12 in several tests come from.
        /// </summary>
        private const string Box = "box({0,0,0},{1,1,1})";

        [Fact]
        public void Brep_to_mesh_gives_a_mesh_per_face_finer_where_the_face_curves()
        {
            // Each of the box's six brep faces comes out as a mesh of its own, so the list has 6
            // items.
            Assert.Equal(6, Run.Component("Brep_To_Mesh", "B =" + Box).Values(0).Count);
            var sphere = (Mesh)Run.Component("Brep_To_Mesh", "B =sphere({0,0,0},1)", "dens=0", "minL=0.01").Values(0).Single();
            // 20 degrees a cell at density 0: 18 cells round, 9 from pole to pole; closed at the seam and poles.
            Assert.Equal(18 * 9, sphere.Faces.Count);
            // IsClosed holds only if the seam and pole vertices are shared rather than duplicated.
            Assert.True(sphere.IsValid && sphere.IsClosed);
            // Denser at density 1; the minimum edge length holds it back.
            int Faces(string density, string minimum) => ((Mesh)Run.Component("Brep_To_Mesh", "B =sphere({0,0,0},2)", "dens=" + density, "minL=" + minimum).Values(0).Single()).Faces.Count;
            // Same minimum, higher density: more faces.
            Assert.True(Faces("1", "0.01") > Faces("0", "0.01"));
            // Same density, minimum raised from 0.01 to 1: the refinement is capped and fewer
            // faces result.
            Assert.True(Faces("1", "1") < Faces("1", "0.01"));
        }

        [Fact]
        public void Mesh_explode_fast_gives_one_mesh_per_face()
        {
            // The Cast throws if any output item is not a Mesh, so the count also checks the type.
            var pieces = Run.Component("MeshExplode_Fast", "Mesh=" + Box).Values(0).Cast<Mesh>().ToList();
            Assert.Equal(6, pieces.Count);
            Assert.All(pieces, p => Assert.Equal(1, p.Faces.Count));
        }

        [Fact]
        public void Mesh_explode_info_gives_the_normal_centre_and_corners_of_a_face()
        {
            // indx=0 picks the first face, which for this box lies in the y=0 plane. That gives a
            // normal of -Y and a centre at (0.5, 0, 0.5).
            var c = Run.Component("Mesh_ExplodeInfo", "M=" + Box, "indx=0");
            // Texts compares the formatted point, so the normal must come out exactly, not just
            // nearly.
            Assert.Equal("{0, -1, 0}", c.Texts(0).Single());
            Assert.Equal("{0.5, 0, 0.5}", c.Texts(1).Single());
            // Output 2 holds the quad's four corners.
            Assert.Equal(4, c.Values(2).Count);
        }

        [Fact]
        public void Mesh_explode_plus_lists_faces_edges_and_no_naked_edges_of_a_closed_box()
        {
            // Six faces and twelve edges on outputs 2 and 3. Output 4 is empty because every edge
            // of the closed box is shared by two faces.
            var c = Run.Component("Mesh_Explode_", "M=" + Box);
            Assert.Equal(6, c.Values(2).Count);
            Assert.Equal(12, c.Values(3).Count);
            Assert.Empty(c.Values(4));
            Assert.Equal(6, c.Values(5).Count);
        }

        [Fact]
        public void Rebuild_normal_mesh_points_the_normals_out_of_a_closed_box()
        {
            // UN?=true asks for the normals to be unified.
            var mesh = (Mesh)Run.Component("RebuildNormalMesh", "M=" + Box, "UN?=true").Values(0).Single();
            var centre = new Point3d(0.5, 0.5, 0.5);
            // A positive dot product of a face normal with the vector from the cube's centre to
            // that face's centre means the normal points outward, for every face.
            Assert.All(Enumerable.Range(0, mesh.Faces.Count), f => Assert.True(mesh.FaceNormals[f] * (mesh.Faces.GetFaceCenter(f) - centre) > 0));
            // Two quads wound against each other: the turned face's vertices point up as well.
            var strip = new Mesh();
            // Six vertices in the z=0 plane: square 0-1-2-3 on the left and square 1-4-5-2 on the
            // right, sharing edge 1-2.
            foreach (var (x, y) in new[] { (0, 0), (1, 0), (1, 1), (0, 1), (2, 0), (2, 1) }) strip.Vertices.Add(x, y, 0);
            strip.Faces.AddFace(0, 1, 2, 3);
            // This face runs the shared edge 1 to 2 in the same direction as the first face, so
            // the two are wound against each other. Seen from above it turns clockwise, with its
            // normal down.
            strip.Faces.AddFace(1, 2, 5, 4);
            // The strip is wrapped as one branch at path {0} and fed into input 0, since no text
            // expression describes it.
            var tree = Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { strip }));
            var unified = (Mesh)Run.WithTree("RebuildNormalMesh", 0, tree, "UN?=true").Values(0).Single();
            // Every vertex normal having Z equal to 1 to six places shows the clockwise face was
            // turned to agree with the first.
            Assert.All(Enumerable.Range(0, unified.Normals.Count), v => Assert.Equal(1, unified.Normals[v].Z, 6));
        }

        [Fact]
        public void Unweld_mesh_splits_at_edges_sharper_than_the_angle()
        {
            // The box's creases are 90 degrees, sharper than 30, so every face separates into 6
            // pieces. Neighbouring faces of the sphere differ by less, so it stays one piece.
            Assert.Equal(6, Run.Component("Unweld_Mesh_", "M=" + Box, "AngleD=30", "Exp?=true").Values(0).Count);
            Assert.Single(Run.Component("Unweld_Mesh_", "M=sphere({0,0,0},1)", "AngleD=30", "Exp?=true").Values(0));
        }

        [Fact]
        public void Mesh_from_surface_control_net_has_a_face_per_control_cell()
        {
            // The test expects this four-corner surface to have a 2 by 2 control net. That is one
            // cell, hence one quad on 4 vertices.
            var mesh = (Mesh)Run.Component("MeshFromSurfaceControlNet", "Srf=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})").Values(0).Single();
            Assert.Equal(1, mesh.Faces.Count);
            Assert.Equal(4, mesh.Vertices.Count);
        }

        [Fact]
        public void Mesh_fill_holes_closes_the_open_boundary()
        {
            var mesh = (Mesh)Run.Component("Mesh_FillHoles", "M=surface({0,0,0},{1,0,0},{1,1,0},{0,1,0})").Values(0).Single();
            // The square's whole boundary is the hole: two triangles cap it.
            Assert.Equal(1 + 2, mesh.Faces.Count);
            // The vertex count stays 4, so the cap reuses the boundary vertices instead of adding
            // new ones.
            Assert.Equal(4, mesh.Vertices.Count);
        }

        [Fact]
        public void Unweld_mesh_edge_unwelds_a_share_of_the_edges_and_explodes()
        {
            // p=0.5 unwelds a share of the edges, and Exp?=true splits the result into separate
            // meshes.
            var pieces = Run.Component("Unweld_Mesh_Edge", "M=" + Box, "p=0.5", "Exp?=true").Values(0).Cast<Mesh>().ToList();
            Assert.True(pieces.Count > 1);
            // No piece can have more faces than the box's six.
            Assert.All(pieces, p => Assert.True(p.Faces.Count <= 6));
        }

        [Fact]
        public void Patch_mesh_fills_the_outer_boundary()
        {
            // A closed 2 by 2 square with trimb=true. Its patch must have exactly the square's
            // area of 4.
            var mesh = (Mesh)Run.Component("patch_Mesh", "out=polyline({0,0,0},{2,0,0},{2,2,0},{0,2,0},{0,0,0})", "trimb=true", "div=4").Values(0).Single();
            Assert.Equal(4, AreaOf(mesh), 6);
            // A hole is left open, within its division's polygon of the circle.
            var holed = (Mesh)Run.Component("patch_Mesh", "out=rectangle({0,0,0},6,4)", "Holes=circle({3,2,0},1)", "div=4").Values(0).Single();
            // The hole is a polygon inscribed in the radius-1 circle, so it removes less than pi.
            // The upper bound needs it to remove more than 2.5 from the 24 of the 6 by 4
            // rectangle.
            Assert.InRange(AreaOf(holed), 24 - System.Math.PI, 24 - 2.5);
            // Inner points are taken in.
            var lifted = (Mesh)Run.Component("patch_Mesh", "out=rectangle({0,0,0},6,4)", "Pts={3,2,1}").Values(0).Single();
            // The point at z=1 is taken in as a vertex, so the mesh's highest Z is exactly 1.
            Assert.Equal(1, lifted.GetBoundingBox(true).Max.Z, 6);
        }

        /// <summary>
        /// Sums face areas. Each triangle is half the length of the cross product of two edge
        /// vectors, and a quad is split along its A to C diagonal into ABC and ACD. A unit square
        /// quad gives 0.5 + 0.5 = 1.
        /// </summary>
        private static double AreaOf(Mesh m) => Enumerable.Range(0, m.Faces.Count).Sum(i =>
        {
            var f = m.Faces[i];
            Point3d a = m.Vertices[f.A], b = m.Vertices[f.B], c = m.Vertices[f.C];
            double s = Vector3d.CrossProduct(b - a, c - a).Length / 2;
            if (f.IsQuad) { Point3d d = m.Vertices[f.D]; s += Vector3d.CrossProduct(c - a, d - a).Length / 2; }
            return s;
        });

        [Fact]
        public void Offset_polyline_mesh_gives_the_frame_around_the_inset_panel()
        {
            // A 2 by 2 square inset by 0.3: the frame mesh is one trapezoid per side, giving 4
            // faces, and output 1 carries a single item.
            var c = Run.Component("OffsetPolylineMesh", "Poly=polyline({0,0,0},{2,0,0},{2,2,0},{0,2,0},{0,0,0})", "d?=0.3", "j?=true", "tol=0.01", "m?=0");
            Assert.Equal(4, ((Mesh)c.Values(0).Single()).Faces.Count);
            Assert.Single(c.Values(1));
        }

        [Fact]
        public void Mesh_colors_blends_the_colours_at_the_range()
        {
            // Red to blue over the range 0, 0.5, 1. The middle colour's red and blue channels are
            // each halfway between 255 and 0, which is 127.5 and expected as 128.
            var colours = Run.Component("Mesh_Colors", "Colors=255,0,0|0,0,255", "Range=0|0.5|1", "m=true").Values(0).Cast<System.Drawing.Color>().ToList();
            Assert.Equal(128, colours[1].R);
            Assert.Equal(128, colours[1].B);
        }

        [Fact]
        public void Mesh_explode_lists_vertices_faces_and_edges()
        {
            // Vmode=false. The vertex count depends on it; see the note on the next line.
            var c = Run.Component("Meshexplode", "Mesh=" + Box, "Vmode=false");
            Assert.Equal(24, c.Values(0).Count);  // unwelding at the box's creases merges nothing
            Assert.Equal(6, c.Values(1).Count);
        }

        [Fact]
        public void Offset_mesh_moves_the_mesh_along_the_vector_and_closes_it_as_a_solid()
        {
            // D=1 along +Z with S=true closes the offset into a solid: top, bottom and four sides
            // make 6 faces, and the height is 1.
            var mesh = (Mesh)Run.Component("Offset_Mesh", "M=surface({0,0,0},{1,0,0},{1,1,0},{0,1,0})", "D=1", "V={0,0,1}", "S=true", "B=false").Values(0).Single();
            Assert.Equal(6, mesh.Faces.Count);
            Assert.Equal(1, mesh.GetBoundingBox(true).Diagonal.Z, 6);
        }

        [Fact]
        public void Mesh_pipe_rings_the_curve_and_caps_its_ends()
        {
            // Seg=8 around and Ac=10 along give 80 side faces. Each end is capped with 8 more, and
            // the diameter is 2R = 2.
            var capped = (Mesh)Run.Component("Mesh Pipe", "crv=line({0,0,0},{0,0,10})", "R=1", "Ac=10", "Seg=8").Values(0).Single();
            Assert.Equal(8 * 10 + 2 * 8, capped.Faces.Count);
            Assert.Equal(2, capped.GetBoundingBox(true).Diagonal.X, 6);
            // C?=0 leaves the ends open. With Lseg=2 the test expects twice the 80 side faces,
            // 160.
            var open = (Mesh)Run.Component("Mesh Pipe", "crv=line({0,0,0},{0,0,10})", "R=1", "Ac=10", "Seg=8", "C?=0", "Lseg=2").Values(0).Single();
            Assert.Equal(2 * 8 * 10, open.Faces.Count);
        }

        [Fact]
        public void Populate_mesh_relaxed_points_stay_on_the_mesh()
        {
            // Method=3 is the relaxed placement. The test checks that it returns all 10 points.
            var points = Run.Component("Populate Mesh", "M=box({0,0,0},{4,4,2})", "N=10", "Method=3").Values(0).Cast<Point3d>().ToList();
            Assert.Equal(10, points.Count);
            // A point lies on the 4 by 4 by 2 box when its smallest distance to the six face
            // planes is under 1e-6.
            Assert.All(points, p => Assert.True(new[] { p.X, 4 - p.X, p.Y, 4 - p.Y, p.Z, 2 - p.Z }.Min() < 1e-6));
        }

        [Fact]
        public void Subdivide_mesh_splits_each_quad_in_four_as_many_times_as_asked()
        {
            // One pass turns each of the box's 6 quads into 4, giving 24. N=0 leaves the 6 faces
            // untouched.
            var mesh = (Mesh)Run.Component("Subdivide Mesh", "M=box({0,0,0},{2,2,2})", "N=1").Values(0).Single();
            Assert.Equal(6 * 4, mesh.Faces.Count);
            Assert.Equal(6, ((Mesh)Run.Component("Subdivide Mesh", "M=box({0,0,0},{2,2,2})", "N=0").Values(0).Single()).Faces.Count);
            // An unchanged bounding box means the box's corners stay where they were.
            Assert.Equal(new BoundingBox(new Point3d(0, 0, 0), new Point3d(2, 2, 2)), mesh.GetBoundingBox(true));
        }

        [Fact]
        public void Smooth_mesh_moves_vertices_only_along_the_chosen_axes()
        {
            // Only Z is enabled, so the X extent stays exactly 2 while smoothing pulls the Z
            // extent below 1.9.
            var box = ((Mesh)Run.Component("SmoothMesh", "M=box({0,0,0},{2,2,2})", "fact=0.5", "X=false", "Y=false", "Z=true", "FixEdge=false", "cSys=0", "pln={0,0,0}", "Step=1", "loop=1", "SubDiv=0").Values(0).Single()).GetBoundingBox(true);
            Assert.Equal(2, box.Max.X - box.Min.X, 9);
            Assert.True(box.Max.Z - box.Min.Z < 1.9);
            // Two passes, each subdividing once.
            var twice = (Mesh)Run.Component("SmoothMesh", "M=box({0,0,0},{2,2,2})", "loop=2", "SubDiv=1").Values(0).Single();
            // Two loops that each split every quad in four: 6 x 4 x 4 = 96 faces.
            Assert.Equal(6 * 16, twice.Faces.Count);
        }

        [Fact]
        public void Mesh_to_nurbs_merges_the_faces_of_a_flat_mesh_into_one_unless_told_not_to()
        {
            var grid = new Mesh();
            // A 3 by 3 vertex grid at spacing 2, covering 0 to 4 in X and Y. Vertex (x, y) gets
            // index 3y + x.
            for (int y = 0; y <= 2; y++) for (int x = 0; x <= 2; x++) grid.Vertices.Add(2 * x, 2 * y, 0);
            // Each cell's quad goes bottom-left, bottom-right, top-right, top-left. For the cell
            // at x=1, y=1 that is vertices 4, 5, 8, 7.
            for (int y = 0; y < 2; y++) for (int x = 0; x < 2; x++) grid.Faces.AddFace(3 * y + x, 3 * y + x + 1, 3 * y + x + 4, 3 * y + x + 3);
            // Each call passes a fresh duplicate of the grid as a one-branch tree into input 0.
            Brep Nurbs(bool merge) => (Brep)Run.WithTree("MeshToNurbs", 0, Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { grid.DuplicateMesh() })), "MergeF?=" + merge).Values(0).Single();
            Assert.Equal(4, Nurbs(false).Faces.Count);
            var merged = Nurbs(true);
            // Merged, the four coplanar quads become one face spanning the whole 4 by 4 grid.
            Assert.Equal(1, merged.Faces.Count);
            Assert.Equal(new BoundingBox(0, 0, 0, 4, 4, 0), merged.GetBoundingBox(true));
        }

        [Fact]
        public void Mesh_from_lines_finds_the_faces_the_lines_bound_and_its_brep_merges_them()
        {
            // Two 2 by 2 squares side by side, plus a triangle (2,2)-(3,3)-(4,2) on top of the
            // right square. They bound one triangle and two quads.
            const string lines = "lines=line({0,0,0},{2,0,0})|line({2,0,0},{4,0,0})|line({0,2,0},{2,2,0})|line({2,2,0},{4,2,0})|line({0,0,0},{0,2,0})|line({2,0,0},{2,2,0})|line({4,0,0},{4,2,0})|line({2,2,0},{3,3,0})|line({3,3,0},{4,2,0})";
            var c = Run.Component("Mesh_from_polyLine", lines, "mode=0", "MToB?=true", "merge?=3");
            var mesh = (Mesh)c.Values(0).Single();
            Assert.Equal(new[] { 3, 4, 4 }, mesh.Faces.Select(f => f.IsQuad ? 4 : 3).OrderBy(n => n));
            // merge?=3 keeps the three faces apart within one brep.
            Assert.Equal(3, ((Brep)c.Values(1).Single()).Faces.Count);
            // Faces that do not touch come out as breps of their own.
            const string apart = "lines=line({0,0,0},{1,0,0})|line({1,0,0},{1,1,0})|line({1,1,0},{0,1,0})|line({0,1,0},{0,0,0})|line({5,0,0},{6,0,0})|line({6,0,0},{6,1,0})|line({6,1,0},{5,1,0})|line({5,1,0},{5,0,0})";
            // Two squares four units apart share nothing, so they become two breps.
            Assert.Equal(2, Run.Component("Mesh_from_polyLine", apart, "mode=0", "MToB?=true", "merge?=3").Values(1).Count);
            // merge?=1 merges everything into one face. Its outline is the two bottom segments,
            // the right side, the triangle's two edges, the top-left segment and the left side: 7
            // edges.
            var merged = (Brep)Run.Component("Mesh_from_polyLine", lines, "mode=0", "MToB?=true", "merge?=1").Values(1).Single();
            Assert.Equal(1, merged.Faces.Count);
            Assert.Equal(7, merged.Edges.Count);
        }

        [Fact]
        public void Reduce_mesh_collapses_edges_down_to_the_polygon_count_keeping_the_shape()
        {
            // A target of 100 polygons. The result may undershoot slightly but must stay between
            // 90 and 100.
            var mesh = (Mesh)Run.Component("Reduce_Mesh", "M=sphere({0,0,0},5)", "Count=100", "Unw??=false").Values(0).Single();
            Assert.InRange(mesh.Faces.Count, 90, 100);
            // Every remaining vertex stays between radius 4 and just over 5, close to the original
            // sphere.
            Assert.All(mesh.Vertices.Select(v => ((Point3d)v).DistanceTo(Point3d.Origin)), d => Assert.InRange(d, 4, 5.001));
        }

        [Fact]
        public void Mesh_outlines_trace_the_mesh_seen_along_the_plane_or_the_view()
        {
            // Seen along the plane given at the origin, the 4 by 2 box outlines as a closed
            // rectangle of perimeter 12.
            var top = (Curve)Run.Component("MeshOutlines", "M=box({0,0,0},{4,2,1})", "P={0,0,0}").Values(0).Single();
            Assert.Equal(12, top.GetLength(), 6);
            Assert.True(top.IsClosed);
            var viewport = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
            // With no plane given, the outline follows the active view. The camera is set 50 above
            // the origin, looking down with Y up.
            viewport.CameraLocation = new Point3d(0, 0, 50); viewport.CameraTarget = Point3d.Origin; viewport.CameraUp = Vector3d.YAxis;
            var seen = (Curve)Run.Component("MeshOutlines", "M=sphere({0,0,0},5)").Values(0).Single();
            Assert.True(seen.IsClosed);
            // From above, the radius-5 sphere's silhouette is a circle about 10 across, whose
            // bounding box diagonal is near 14.1.
            Assert.InRange(seen.GetBoundingBox(true).Diagonal.Length, 12, 16);
        }

        [Fact]
        public void Quad_remesh_gives_all_quads_nearest_the_count_the_edge_length_asks()
        {
            var coarse = (Mesh)Run.Component("Quad_Remesh", "M=sphere({0,0,0},5)", "edgeL=1").Values(0).Single();
            var fine = (Mesh)Run.Component("Quad_Remesh", "M=sphere({0,0,0},5)", "edgeL=0.5").Values(0).Single();
            Assert.All(new[] { coarse, fine }, m => Assert.True(m.Faces.All(f => f.IsQuad)));
            // Halving the target edge length from 1 to 0.5 should quadruple the number of quads.
            Assert.Equal(4 * coarse.Faces.Count, fine.Faces.Count);
        }

        [Fact]
        public void Mesh_split_cuts_by_a_plane_and_by_a_curve_projected_onto_the_mesh()
        {
            // Cutting at the plane through (0,0,4) gives two halves, sorted by their lowest Z.
            // They must meet at exactly z=4 to nine places.
            var halves = Run.Component("MeshSplit", "m=box({0,0,0},{10,10,10})", "pl={0,0,4}", "t=0.01").Values(0).Cast<Mesh>().Select(m => m.GetBoundingBox(true)).OrderBy(b => b.Min.Z).ToList();
            Assert.Equal((4.0, 4.0), (System.Math.Round(halves[0].Max.Z, 9), System.Math.Round(halves[1].Min.Z, 9)));
            // The radius-3 circle is projected down onto the 10 by 10 square, and f=true takes the
            // fast path.
            var pieces = Run.Component("MeshSplitCrv", "m=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "c=circle({5,5,5},3)", "d={0,0,-1}", "t=0.01", "f=true").Values(0).Cast<Mesh>().ToList();
            Assert.Equal(2, pieces.Count);
            var disc = pieces.OrderBy(m => AreaMassProperties.Compute(m).Area).First();
            // The smaller piece is the disc. Its area is near 9 pi, about 28.3, a little less
            // where it is polygonal.
            Assert.InRange(AreaMassProperties.Compute(disc).Area, 26, 29);
            Assert.InRange(disc.GetBoundingBox(true).Diagonal.X, 5.7, 6.01);
            // Without fast the split is kept too.
            var square = Run.Component("MeshSplitCrv", "m=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "c=polyline({1,1,0},{3,1,0},{3,3,0},{1,3,0},{1,1,0})", "f=false").Values(0).Cast<Mesh>();
            // A 2 by 2 square cut out of a 4 by 4 square gives pieces of area 4 and 12.
            Assert.Equal(new[] { 4.0, 12 }, square.Select(m => System.Math.Round(AreaMassProperties.Compute(m).Area, 6)).OrderBy(a => a));
            // With two meshes every cutter over a mesh cuts it once: four quarters and the untouched mesh.
            var quarters = Run.Component("MeshSplitCrv", "m=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})|surface({20,0,0},{30,0,0},{30,10,0},{20,10,0})", "c=line({5,-1,1},{5,11,1})|line({-1,5,1},{11,5,1})", "d={0,0,-1}", "f=false").Values(0).Cast<Mesh>();
            // The lines at x=5 and y=5 lie over the first square only. They quarter it into four
            // 25s and leave the second square whole at 100.
            Assert.Equal(new[] { 25.0, 25, 25, 25, 100 }, quarters.Select(m => System.Math.Round(AreaMassProperties.Compute(m).Area, 6)).OrderBy(a => a));
        }

        [Fact]
        public void Mesh_boolean_split_cuts_the_mesh_where_the_splitter_passes_through_it()
        {
            // The splitter starts at x=5 and passes through the cube, so it yields two parts
            // meeting at x=5.
            var parts = Run.Component("Mesh_Boolean_split", "Mesh=box({0,0,0},{10,10,10})", "Splite=box({5,-1,-1},{15,11,11})").Values(0).Cast<Mesh>().Select(m => m.GetBoundingBox(true)).OrderBy(b => b.Min.X).ToList();
            Assert.Equal(2, parts.Count);
            Assert.Equal((5.0, 5.0), (System.Math.Round(parts[0].Max.X, 9), System.Math.Round(parts[1].Min.X, 9)));
        }
    }
}
