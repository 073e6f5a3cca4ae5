/*
 * Tests a set of surface and brep components: each test builds one component by name through
 * Run.Component, passing its inputs as "Name=value" strings (or through Run.WithTree when an input
 * has no string form), then checks the numbered outputs against geometry worked out from the input
 * coordinates. Checks are bounding boxes, face and edge counts, areas, normals, sampled points and
 * the component's Message. EdgeBox, Outline, BoxOf and Span reduce a result to one box so expected
 * extents can be compared, and Span also turns it into a rounded string. The tests share no state
 * apart from the constants Network, Floor and Wall, which several tests reuse.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class SurfaceTests
    {
        /// <summary>The box round a brep's edges (a trimmed face's own box is its surface's).</summary>
        private static BoundingBox EdgeBox(Brep b) => b.Edges.Aggregate(BoundingBox.Empty, (box, e) => BoundingBox.Union(box, e.GetBoundingBox(true)));

        /// <summary>
        /// The square spans 0 to 10 in x and y, so (5,5,0) lies inside it and (15,5,0) lies 5
        /// beyond the x = 10 edge, far past the 0.01 tolerance. Each call must put exactly one
        /// boolean in output 0.
        /// </summary>
        [Fact]
        public void Point_in_surface_tells_whether_the_point_falls_within_the_surface_edges()
        {
            const string square = "Surface=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})";
            Assert.Equal(new object[] { true }, Run.Component("Point_in_Surface", square, "Pt={5,5,0}", "tol=0.01").Values(0));
            Assert.Equal(new object[] { false }, Run.Component("Point_in_Surface", square, "Pt={15,5,0}", "tol=0.01").Values(0));
        }

        [Fact]
        public void Shrink_trimmed_srf_reports_nothing_to_shrink_on_an_untrimmed_surface()
        {
            // An untrimmed square has no trim to shrink to, so output 2 must report false.
            var c = Run.Component("ShrinkTrimmedSrf", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})");
            Assert.Equal(new object[] { false }, c.Values(2));
            // The returned brep keeps the square's full width: Diagonal.X is 10, and times 10
            // gives the 100 checked to six decimals.
            Assert.Equal(100, ((Rhino.Geometry.Brep)c.Values(0).Single()).GetBoundingBox(true).Diagonal.X * 10, 6);
        }

        [Fact]
        public void Flip_reverses_the_surface_normal()
        {
            // Run=true makes the component act. The test expects the normal at the face's
            // mid-domain to point down and the message to read "Flipped".
            var c = Run.Component("Flip", "Srf=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "Run=true", "S=1");
            var face = ((Rhino.Geometry.Brep)c.Values(0).Single()).Faces[0];
            Assert.True(face.NormalAt(face.Domain(0).Mid, face.Domain(1).Mid).Z < 0);
            Assert.Equal("Flipped", c.Message);
        }

        [Fact]
        public void Flip_direction_reverses_the_chosen_direction()
        {
            // With dir=1 and Flp?=true, exactly one brep comes out and the message must begin with
            // "Revers U".
            var c = Run.Component("Flip_direction", "Brp=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "dir=1", "Flp?=true", "Den=2");
            Assert.Single(c.Values(0));
            Assert.StartsWith("Revers U", c.Message);
        }

        [Fact]
        public void Revolve_turns_the_profile_round_the_axis()
        {
            // The profile is a vertical segment 1 from the z axis and 2 long, turned a full 2π
            // about that axis, so it gives a cylinder of radius 1. The box is 2 wide in x and 2
            // tall in z.
            var brep = (Rhino.Geometry.Brep)Run.Component("Revolve", "P=line({1,0,0},{1,0,2})", "Axis=line({0,0,0},{0,0,1})", "D=0 To 6.283185307179586", "SplitF?=false", "deg?=3").Values(0).Single();
            var box = brep.GetBoundingBox(true);
            // Checked to three decimals only, because the box round a revolved arc is allowed to
            // be slightly loose.
            Assert.Equal(2, box.Diagonal.X, 3);
            Assert.Equal(2, box.Diagonal.Z, 6);
        }

        [Fact]
        public void Split_kinky_surface_splits_a_surface_at_its_kinks()
        {
            // A ruled surface between two L-shaped polylines at z = 0 and z = 1. Both turn at
            // (1,0), so the surface has one crease line running up from that corner.
            var kinked = Rhino.Geometry.NurbsSurface.CreateRuledSurface(new Rhino.Geometry.PolylineCurve(new[] { new Rhino.Geometry.Point3d(0, 0, 0), new Rhino.Geometry.Point3d(1, 0, 0), new Rhino.Geometry.Point3d(1, 1, 0) }), new Rhino.Geometry.PolylineCurve(new[] { new Rhino.Geometry.Point3d(0, 0, 1), new Rhino.Geometry.Point3d(1, 0, 1), new Rhino.Geometry.Point3d(1, 1, 1) }));
            // A NurbsSurface has no string form, so it is passed through a data tree at path {0}
            // into input 0. The single kink must yield one brep with two faces.
            var c = Run.WithTree("Split_Kinky_Surface", 0, Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { kinked })));
            Assert.Equal(2, ((Rhino.Geometry.Brep)c.Values(0).Single()).Faces.Count);
            // A flat square has no kink, so the same component must leave it as a single face.
            Assert.Single(Run.Component("Split_Kinky_Surface", "Srf=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})").Values(0).Cast<Rhino.Geometry.Brep>().Single().Faces);
        }

        [Fact]
        public void Surface_from_point_uv_takes_the_points_as_its_control_grid()
        {
            // Nine points in three rows of three (u=2 and V=2), with the middle row raised to z =
            // 1. The points act as control points, so the x extent stays 2. A degree-2 surface is
            // pulled towards the raised row without having to pass through it, which is why Max.Z
            // may lie anywhere above 0 up to 1.
            var c = Run.Component("Surface_From_Point_u_v_", "pts={0,0,0}|{1,0,0}|{2,0,0}|{0,1,1}|{1,1,1}|{2,1,1}|{0,2,0}|{1,2,0}|{2,2,0}", "u=2", "V=2", "Udeg =2", "mode=2");
            var box = ((Rhino.Geometry.Brep)c.Values(0).Single()).GetBoundingBox(true);
            Assert.Equal(2, box.Diagonal.X, 6);
            Assert.True(box.Max.Z > 0 && box.Max.Z <= 1);
            // Diamonds read the points in the same rows: 3 rows of 5 tile the 4 by 2 grid.
            var rows = string.Join("|", Enumerable.Range(0, 15).Select(i => "{" + i % 5 + "," + i / 5 + ",0}"));
            // i % 5 gives x from 0 to 4 and i / 5 gives y from 0 to 2, so the points cover a 4 by
            // 2 grid of area 8. With mode=8 the areas of all returned breps must add up to that 8.
            var diamonds = Run.Component("Surface_From_Point_u_v_", "pts=" + rows, "u=2", "V=4", "mode=8").Values(0).Cast<Rhino.Geometry.Brep>();
            Assert.Equal(8, diamonds.Sum(b => Rhino.Geometry.AreaMassProperties.Compute(b).Area), 6);
        }

        [Fact]
        public void Unify_uvn_turns_the_surfaces_to_the_guide()
        {
            // The second square lists its corners in the opposite turning order to the first. With
            // Auto=true, both returned faces must have a normal with positive Z at (0.5, 0.5).
            var c = Run.Component("Unify_UVN", "Srf=surface({0,0,0},{1,0,0},{1,1,0},{0,1,0})|surface({2,0,0},{2,1,0},{3,1,0},{3,0,0})", "Guide=surface({0,0,0},{1,0,0},{1,1,0},{0,1,0})", "Auto=true");
            var normals = c.Values(0).Cast<Rhino.Geometry.Brep>().Select(b => b.Faces[0].NormalAt(0.5, 0.5)).ToList();
            Assert.Equal(2, normals.Count);
            Assert.All(normals, n => Assert.True(n.Z > 0));
        }

        [Fact]
        public void Plane_surface_gives_a_surface_and_its_control_net_mesh()
        {
            // X=0 To 2 gives a surface 2 wide, and 2 × 3 is the 6 checked. Four by four control
            // points span a net of 3 × 3 = 9 quads, which is the mesh in output 1.
            var c = Run.Component("Plane_Surface", "Pln={0,0,0}", "X=0 To 2", "Y=0 To 3", "Udeg=2", "Vdeg=2", "Upt=4", "Vpt=4");
            Assert.Equal(6, ((Rhino.Geometry.Brep)c.Values(0).Single()).GetBoundingBox(true).Diagonal.X * 3, 6);
            Assert.Equal(9, ((Rhino.Geometry.Mesh)c.Values(1).Single()).Faces.Count);
        }

        [Fact]
        public void Brep_domain_gives_the_face_and_edge_domains()
        {
            // For the unit box, each output must hold exactly one text: the face domain as "0 To 1
            // x 0 To 1" and the edge domain as "0 To 1".
            var c = Run.Component("Brep_Domain", "B=box({0,0,0},{1,1,1})");
            Assert.Equal("0 To 1 x 0 To 1", c.Texts(0).Single());
            Assert.Equal("0 To 1", c.Texts(1).Single());
        }

        [Fact]
        public void Surface_from_point_uv_obsolete_flattens_the_points_into_one_grid()
        {
            // The same nine points as the newer component, under that component's own input names,
            // must give one brep.
            var c = Run.Component("Surface_From_Point_u_v__OBSOLETE", "Points={0,0,0}|{1,0,0}|{2,0,0}|{0,1,1}|{1,1,1}|{2,1,1}|{0,2,0}|{1,2,0}|{2,2,0}", "U=2", "V=2", "Udegree=2", "mode=2");
            Assert.IsType<Rhino.Geometry.Brep>(c.Values(0).Single());
        }

        /// <summary>
        /// Casts the single item of output 0 to GeometryBase, so this works for a brep, mesh or
        /// curve result. It throws unless output 0 holds exactly one item.
        /// </summary>
        private static Rhino.Geometry.BoundingBox BoxOf(Grasshopper.Kernel.GH_Component c) => Rhino.Geometry.BoundingBox.Union(Rhino.Geometry.BoundingBox.Empty, ((Rhino.Geometry.GeometryBase)c.Values(0).Single()).GetBoundingBox(true));

        [Fact]
        public void Loft_points_lofts_through_the_sections()
        {
            // Three 4-long sections at y = 0, 2 and 4, with the middle one raised to z = 1. The
            // loft must cover 4 in x and 4 in y.
            var c = Run.Component("LoftPoints", "Crv=line({0,0,0},{4,0,0})|line({0,2,1},{4,2,1})|line({0,4,0},{4,4,0})", "C?=false", "Spltf?=false", "LType=0", "AlignP=false");
            var box = BoxOf(c);
            Assert.Equal(4, box.Diagonal.X, 6);
            Assert.Equal(4, box.Diagonal.Y, 6);
            // A straight loft is ruled between the sections; a normal one curves through them.
            double QuarterHeight(string type)
            {
                // Lofts the same three sections with the given LType and returns the height a
                // quarter of the way across domain 0 (which runs from section to section), at the
                // middle of domain 1.
                var face = ((Brep)Run.Component("LoftPoints", "Crv=line({0,0,0},{4,0,0})|line({0,2,1},{4,2,1})|line({0,4,0},{4,4,0})", "LType=" + type, "AlignP=false").Values(0).Single()).Faces[0];
                // ParameterAt(0.25) maps a fraction onto the face's real interval, so the result
                // does not depend on how the loft parameterises the face.
                return face.PointAt(face.Domain(0).ParameterAt(0.25), face.Domain(1).Mid).Z;
            }
            // A ruled loft is straight from z = 0 to z = 1 over the first half, so at the quarter
            // point it is halfway: 0.5.
            Assert.Equal(0.5, QuarterHeight("4"), 6);
            // A smooth loft through heights 0, 1, 0 follows 4t(1−t), which gives 0.75 at t = 0.25.
            Assert.Equal(0.75, QuarterHeight("0"), 6);
            // A start point closes the loft to it.
            var capped = (Brep)Run.Component("LoftPoints", "Crv=circle({0,0,0},1)|circle({0,0,2},1.5)|circle({0,0,4},1)", "S={0,0,-1}").Values(0).Single();
            // The face's start edge in domain 0 must sit at the start point's height, z = -1.
            Assert.Equal(-1, capped.Faces[0].PointAt(capped.Faces[0].Domain(0).T0, capped.Faces[0].Domain(1).Mid).Z, 6);
        }

        [Fact]
        public void Sweep_1_2_sweeps_the_shape_along_the_rail()
        {
            // A unit circle swept up a 5-long vertical rail gives a height of 5. With only one
            // rail, the message reads "Sweep1".
            var c = Run.Component("Sweep1_2", "R1=line({0,0,0},{0,0,5})", "S=circle({0,0,0},1)", "c?=false", "SpF?=false");
            Assert.Equal(5, BoxOf(c).Diagonal.Z, 6);
            Assert.Equal("Sweep1", c.Message);
            // The surface passes through each section, flat at the first; the last's peak stays a kink, split when asked.
            const string sections = "S=line({0,0,0},{4,0,0})|polyline({0,10,0},{2,10,2},{4,10,0})";
            // Runs the same check on a one-rail sweep and on a two-rail sweep whose rails are at x
            // = 0 and x = 4. Sweep2 names its section input "sec", so the string is renamed.
            foreach (var swept in new[] { Run.Component("Sweep1_2", "R1=line({0,0,0},{0,10,0})", sections, "SpF?=true"), Run.Component("Sweep2", "r1=line({0,0,0},{0,10,0})", "r2=line({4,0,0},{4,10,0})", sections.Replace("S=", "sec="), "Splitf?=true") })
            {
                var brep = (Brep)swept.Values(0).Single();
                // With split turned on, the crease at the tent's peak divides the result into two
                // faces.
                Assert.Equal(2, brep.Faces.Count);
                // Both the tent peak and the midpoint of the first section must lie on the surface
                // to six decimals.
                foreach (var p in new[] { new Point3d(2, 10, 2), new Point3d(2, 0, 0) }) Assert.Equal(0, brep.ClosestPoint(p).DistanceTo(p), 6);
            }
            // Round a rail's corner a flat band is mitred: no fold, its area its width times the rail's length.
            Assert.Equal(40, AreaMassProperties.Compute((Brep)Run.Component("Sweep1_2", "R1=polyline({0,0,0},{10,0,0},{10,10,0})", "S=line({0,-1,0},{0,1,0})").Values(0).Single()).Area, 6);
        }

        [Fact]
        public void Rail_revolve_turns_the_profile_round_the_axis_along_the_rail()
        {
            // A vertical profile 2 tall at x = 2, carried round a radius-2 circle about the z
            // axis. The result is 2 tall, and its x extent must exceed 3.
            var c = Run.Component("RailRevolve", "Profile=line({2,0,0},{2,0,2})", "Rail=circle({0,0,0},2)", "Axis=line({0,0,0},{0,0,1})", "h=false", "SplitF?=false");
            var box = BoxOf(c);
            Assert.Equal(2, box.Diagonal.Z, 6);
            Assert.True(box.Diagonal.X > 3);
            // Round a closed rail the surface closes: a tube of radius 2 and height 2.
            var tube = (Brep)c.Values(0).Single();
            // Going round a closed rail must close the face in one of its two directions.
            Assert.True(tube.Faces[0].IsClosed(0) || tube.Faces[0].IsClosed(1));
            // The side area of a tube of radius 2 and height 2 is 2π · 2 · 2 = 8π, checked to one
            // decimal.
            Assert.Equal(8 * System.Math.PI, AreaMassProperties.Compute(tube).Area, 1);
        }

        [Fact]
        public void Created_solide_and_periodic_surface_keep_the_shape()
        {
            // The unit box must come back with all six faces.
            Assert.Equal(6, ((Rhino.Geometry.Brep)Run.Component("CreatedSolide", "Br=box({0,0,0},{1,1,1})").Values(0).Single()).Faces.Count);
            var periodic = Run.Component("Make_periodic_Surface", "Srf=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "direction=0", "smooth=true", "Cap?=false");
            // direction=0 is reported as "U direction" in the message.
            Assert.Equal("U direction", periodic.Message);
            Assert.True(AreaMassProperties.Compute((Brep)periodic.Values(0).Single()).Area > 10);  // wrapped round, not collapsed
            // A sphere made periodic round its seam stays the sphere.
            var sphere = (Brep)Run.Component("Make_periodic_Surface", "Srf=sphere({0,0,0},2)", "direction=0").Values(0).Single();
            Assert.True(sphere.IsSolid);
            Assert.Equal(16 * System.Math.PI, AreaMassProperties.Compute(sphere).Area, 1);
        }

        [Fact]
        public void Edge_surface_spans_the_four_edges()
        {
            // Four lines form a closed loop with one corner raised to z = 1. The surface must span
            // 4 in x and 1 in z.
            var c = Run.Component("EdgeSurface", "Crv=line({0,0,0},{4,0,0})|line({4,0,0},{4,4,1})|line({4,4,1},{0,4,0})|line({0,4,0},{0,0,0})", "SplitF?=false");
            var box = BoxOf(c);
            Assert.Equal(4, box.Diagonal.X, 6);
            Assert.Equal(1, box.Diagonal.Z, 6);
        }

        [Fact]
        public void Extrude_2_side_extrudes_both_ways_and_caps()
        {
            // A 2 × 2 rectangle is extruded by a vector 1 long with B?=true, so it goes half each
            // way, from -0.5 to 0.5 in z.
            var c = Run.Component("Extrude2Side", "Base=rectangle({0,0,0},2,2)", "dir={0,0,1}", "B?=true", "Splt?=false", "bak?=false", "cap?=true");
            Assert.Equal(-0.5, BoxOf(c).Min.Z, 6);  // half of dir to each side
            Assert.Equal(0.5, BoxOf(c).Max.Z, 6);
            Assert.StartsWith("Bothside", c.Message);
            Assert.EndsWith("Cap on", c.Message);
            var solid = (Brep)c.Values(0).Single();
            Assert.True(solid.IsSolid);
            // With Splt?=false the side wall stays one face. Together with the two caps that makes
            // three faces, and the edges are the two cap loops plus the side wall's one seam:
            // three edges.
            Assert.Equal((3, 3), (solid.Faces.Count, solid.Edges.Count));
        }

        [Fact]
        public void Ramp_lofts_its_sample_rails_through_the_sections()
        {
            // Ramp runs with only d=5 set. Output 0 must be a single brep and output 1 must hold
            // six items.
            var c = Run.Component("Ramp", "d=5");
            Assert.IsType<Rhino.Geometry.Brep>(c.Values(0).Single());
            Assert.Equal(6, c.Values(1).Count);
        }

        [Fact]
        public void Sweep_2point_sweeps_the_sections_along_one_or_two_rails()
        {
            // Each section rises from (0,y,0) to (4,y,2), at y = 0 and y = 10.
            const string sections = "sec=line({0,0,0},{4,0,2})|line({0,10,0},{4,10,2})";
            var two = (Rhino.Geometry.Brep)Run.Component("Sweep 2point", "r1=line({0,0,0},{0,10,0})", "r2=line({4,0,0},{4,10,0})", sections).Values(0).Single();
            var one = (Rhino.Geometry.Brep)Run.Component("Sweep 2point", "r1=line({0,0,0},{0,10,0})", sections).Values(0).Single();
            // Whether one rail or two is given, the result's box must have the diagonal (4,10,2)
            // exactly.
            foreach (var brep in new[] { two, one })
                Assert.Equal(0, (new Rhino.Geometry.Vector3d(4, 10, 2) - brep.GetBoundingBox(true).Diagonal).Length, 6);
        }

        [Fact]
        public void Sweep_segmented_sweeps_the_shape_along_the_rail()
        {
            // A unit circle swept 10 up the z axis must span 10 in z.
            var brep = (Rhino.Geometry.Brep)Run.Component("Sweep Segmented", "r=line({0,0,0},{0,0,10})", "sh?=circle({0,0,0},1)").Values(0).Single();
            Assert.Equal(10, brep.GetBoundingBox(true).Diagonal.Z, 6);
            // Along an L each segment is swept on its own: two upright walls.
            var walls = (Brep)Run.Component("Sweep Segmented", "r=polyline({0,0,0},{10,0,0},{10,10,0})", "sh?=line({0,0,0},{0,0,3})").Values(0).Single();
            Assert.Equal(2, walls.Faces.Count);
            Assert.Equal(60, AreaMassProperties.Compute(walls).Area, 3);
            // The walls' edges must reach exactly the section's height of 3.
            Assert.Equal(3, EdgeBox(walls).Diagonal.Z, 6);
        }

        [Fact]
        public void Sweep1_roadlike_top_keeps_the_section_level_as_the_rail_climbs()
        {
            // The rail climbs 5 over 10 in y while the section lies along x and is 2 wide. The box
            // must be 5 tall and keep exactly 2 in x, so the section is not tilted along the
            // climb.
            var brep = (Rhino.Geometry.Brep)Run.Component("Sweep1Roadlike", "R=polyline({0,0,0},{0,10,5})", "S=line({-1,0,0},{1,0,0})", "RM=1").Values(0).Single();
            var box = brep.GetBoundingBox(true);
            Assert.Equal(5, box.Diagonal.Z, 6);
            Assert.Equal(2, box.Diagonal.X, 6);
            // Along an L the edge follows the rail round its corner, which stays a kink.
            var wall = (Brep)Run.Component("Sweep1Roadlike", "R=polyline({0,0,0},{10,0,0},{10,10,0})", "S=line({0,0,0},{0,0,3})|line({10,10,0},{10,10,5})", "AlS=false").Values(0).Single();
            // The corner point (10,0,0) must lie on the surface, so the edge follows the rail's
            // corner and does not cut across it.
            Assert.Equal(0, wall.ClosestPoint(new Point3d(10, 0, 0)).DistanceTo(new Point3d(10, 0, 0)), 6);
            // The corner is only a crease, so splitting at kinks must give exactly two faces.
            wall.Faces.SplitKinkyFaces();
            Assert.Equal(2, wall.Faces.Count);
        }

        /// <summary>
        /// Three straight curves along x (at y = 0, y = 10 and the raised y = 5, z = 3) and two
        /// tent curves across at x = 0 and x = 10. The tents pass through every end point of those
        /// three curves, so the five curves form a closed grid.
        /// </summary>
        private const string Network = "Crv=line({0,0,0},{10,0,0})|line({0,10,0},{10,10,0})|line({0,5,3},{10,5,3})|polyline({0,0,0},{0,5,3},{0,10,0})|polyline({10,0,0},{10,5,3},{10,10,0})";

        [Fact]
        public void Network_surface_spans_the_curve_network()
        {
            // Output 1 must read 0 for this network.
            var c = Run.Component("NetworkCrv", Network);
            Assert.Equal(0, c.Numbers(1).Single());
            var brep = (Rhino.Geometry.Brep)c.Values(0).Single();
            var box = brep.GetBoundingBox(true);
            Assert.Equal(new Rhino.Geometry.Point3d(0, 0, 0), box.Min);
            // The peak height is compared to whole units only. The centre check below allows 0.3,
            // because the network surface only has to come close to (5,5,3).
            Assert.Equal(3, box.Max.Z, 0);
            Assert.True(brep.ClosestPoint(new Rhino.Geometry.Point3d(5, 5, 3)).DistanceTo(new Rhino.Geometry.Point3d(5, 5, 3)) < 0.3);
        }

        [Fact]
        public void Subd_network_rebuilds_the_network_surface_into_divisions()
        {
            // The same network, under this component's input name "Crvs", must give a SubD of 12 ×
            // 12 faces.
            var subd = (Rhino.Geometry.SubD)Run.Component("SubDNetwork", Network.Replace("Crv=", "Crvs=")).Values(0).Single();
            Assert.Equal(12 * 12, subd.Faces.Count);
        }

        [Fact]
        public void Surface_merge_merges_the_breps_pairwise_into_one()
        {
            // Three 5 × 5 squares side by side cover x from 0 to 15. Merging must give one face
            // with four edges whose box is 15 by 5.
            var merged = (Brep)Run.Component("Surface Merge", "B=surface({0,0,0},{5,0,0},{5,5,0},{0,5,0})|surface({5,0,0},{10,0,0},{10,5,0},{5,5,0})|surface({10,0,0},{15,0,0},{15,5,0},{10,5,0})").Values(0).Single();
            Assert.Equal(new Vector3d(15, 5, 0), EdgeBox(merged).Diagonal);
            Assert.Equal((1, 4), (merged.Faces.Count, merged.Edges.Count));
        }

        [Fact]
        public void Patch_spans_the_boundary_and_rises_towards_the_point()
        {
            // The geometry list mixes a 10 × 10 boundary rectangle at z = 0 with a point raised to
            // z = 3.
            var patch = (Brep)Run.Component("Patch", "Geo=rectangle({0,0,0},10,10)|{5,5,3}").Values(0).Single();
            var box = patch.GetBoundingBox(true);
            Assert.Equal(10, box.Diagonal.X, 6);
            Assert.Equal(10, box.Diagonal.Y, 6);
            // The patch must rise above 1 without passing the point's height of 3, while its
            // lowest point stays on the boundary at z = 0.
            Assert.True(box.Max.Z > 1 && box.Max.Z <= 3);
            Assert.Equal(0, box.Min.Z, 6);
        }

        [Fact]
        public void Retrim_pulls_the_trims_onto_the_target_or_copies_them_across_its_domain()
        {
            // A unit circle centred at (2,2), with a target surface that rises from z = 0 at y = 0
            // to z = 1 at y = 4.
            var c = Run.Component("Retrim", "S=circle({2,2,0},1)", "T=surface({0,0,0},{4,0,0},{4,4,1},{0,4,1})");
            var pulled = (Brep)c.Values(0).Single();
            var copied = (Brep)c.Values(1).Single();
            Assert.True(pulled.IsValid && copied.IsValid);
            var box = pulled.Edges.Single().GetBoundingBox(true);
            // The pulled trim keeps the circle's span of 1 to 3 in x. The Y bounds are checked as
            // ranges rather than exact values.
            Assert.Equal(1, box.Min.X, 2); Assert.Equal(3, box.Max.X, 2); Assert.InRange(box.Min.Y, 0.8, 1); Assert.InRange(box.Max.Y, 2.8, 3);
            box = copied.Edges.Single().GetBoundingBox(true);
            // The copied trim's edge instead covers the whole square from 0 to 4 in both x and y.
            Assert.Equal(0, box.Min.X, 2); Assert.Equal(4, box.Max.X, 2); Assert.Equal(0, box.Min.Y, 2); Assert.Equal(4, box.Max.Y, 2);
        }

        [Fact]
        public void Rebuild_surface_gives_the_point_counts_asked_or_square_spans_in_quad_mode()
        {
            // Rebuilds an 8 × 4 square at degree 3 with 6 by 5 points and tolerance 0.01, adds any
            // extra input strings after those, and returns the first surface as a NurbsSurface.
            NurbsSurface Rebuilt(params string[] more) => (NurbsSurface)((Brep)Run.Component("RebuildSurface", new[] { "Srf=surface({0,0,0},{8,0,0},{8,4,0},{0,4,0})", "uDeg=3", "vDeg=3", "uCount=6", "vCount=5", "t=0.01" }.Concat(more).ToArray()).Values(0).Single()).Surfaces[0];
            var plain = Rebuilt("Quad=false", "met?=true");
            // With quad mode off, the point counts are exactly the 6 and 5 asked for.
            Assert.Equal((6, 5), (plain.Points.CountU, plain.Points.CountV));
            var quad = Rebuilt("Quad=true", "met?=false");
            // With quad mode on, v keeps its 5 points and u, along the 8-long side, gets 10.
            Assert.Equal((10, 5), (quad.Points.CountU, quad.Points.CountV));
            // A surface narrower than it is high still gets the fewest points its degree allows across.
            var narrow = (Brep)Run.Component("RebuildSurface", "Srf=surface({0,0,0},{2,0,0},{2,10,0},{0,10,0})", "uDeg=3", "vCount=5", "Quad=true").Values(0).Single();
            // For a 2 × 10 surface, u gets 4 points, which is degree 3 plus one and the fewest a
            // degree-3 direction can have.
            Assert.Equal(4, ((NurbsSurface)narrow.Surfaces[0]).Points.CountU);
        }

        [Fact]
        public void Soft_edit_surface_lifts_the_point_by_the_vector_and_leaves_the_far_corners()
        {
            // A 20 × 20 square, edited at the normalised point (0.5, 0.5) by (0,0,5), with a reach
            // of 8 in each direction.
            var c = Run.Component("SoftEditSurface", "Srf=surface({0,0,0},{20,0,0},{20,20,0},{0,20,0})", "uvpt={0.5,0.5,0}", "D-Vec={0,0,5}", "uLen=8", "vLen=8");
            var edited = ((Brep)c.Values(0).Single()).Surfaces[0];
            // The square's centre (10,10) must rise by exactly 5, while the corner at (0,0), more
            // than 8 away, stays at the origin.
            Assert.Equal(0, edited.PointAt(0.5, 0.5).DistanceTo(new Point3d(10, 10, 5)), 6);
            Assert.Equal(0, edited.PointAt(0, 0).DistanceTo(Point3d.Origin), 6);
            Assert.True(((Brep)c.Values(1).Single()).IsValid);
        }

        [Fact]
        public void Remove_holes_lists_the_holes_and_fills_all_or_the_chosen_ones()
        {
            // A 10 × 10 plate with two unit-radius holes, one at (3,3) and one at (7,7).
            var outer = new Rectangle3d(Plane.WorldXY, 10, 10).ToNurbsCurve();
            var holes = new Curve[] { new ArcCurve(new Circle(new Point3d(3, 3, 0), 1)), new ArcCurve(new Circle(new Point3d(7, 7, 0), 1)) };
            var plate = Brep.CreatePlanarBreps(new[] { outer }.Concat(holes), 0.001).Single();
            var tree = Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { plate }));
            // With no indices given, both holes are listed in output 1 and all of them are filled,
            // which leaves only the outer loop.
            var all = Run.WithTree("RemoveHoles", 0, tree);
            Assert.Equal(2, all.Values(1).Count);
            Assert.Equal(1, ((Brep)all.Values(0).Single()).Loops.Count);
            var one = (Brep)Run.WithTree("RemoveHoles", 0, tree, "ixs=1").Values(0).Single();
            Assert.True(one.IsValid);
            // With ixs=1 the remaining inner loop's box starts at (2,2), so the hole at (3,3)
            // stays and the one at (7,7) is filled.
            Assert.Equal(0, one.Loops.Single(l => l.LoopType == BrepLoopType.Inner).To3dCurve().GetBoundingBox(true).Min.DistanceTo(new Point3d(2, 2, 0)), 3);
            // The area is 100 minus the one remaining hole of area π.
            Assert.Equal(100 - System.Math.PI, AreaMassProperties.Compute(one).Area, 2);  // the hole left is not counted
            // Faces laid again are sewn again: a box stays a closed box.
            var box = (Brep)Run.Component("RemoveHoles", "B=box({0,0,0},{2,2,2})").Values(0).Single();
            Assert.True(box.IsSolid);
            Assert.Equal(12, box.Edges.Count);
        }

        [Fact]
        public void Brep_split_face_cuts_the_chosen_face_along_the_curves()
        {
            // The face slopes from z = 0 to z = 2 along y. Two crossing lines at z = 1 cut it into
            // four pieces, each 5 wide in x.
            var split = (Brep)Run.Component("BrepSplitFace", "B=surface({0,0,0},{10,0,0},{10,10,2},{0,10,2})", "I=0", "C=line({5,-1,1},{5,11,1})|line({-1,5,1},{11,5,1})").Values(0).Single();
            Assert.True(split.IsValid);
            Assert.Equal(4, split.Faces.Count);
            var boxes = split.Faces.Select(f => EdgeBox(f.DuplicateFace(false))).ToList();
            Assert.All(boxes, b => Assert.Equal(5, b.Max.X - b.Min.X, 3));
            // One of the pieces must start at the origin corner.
            Assert.Contains(boxes, b => b.Min.X < 1e-3 && b.Min.Y < 1e-3);
            // Two faces of a box split: one closed brep, the edges the cuts end on split too.
            var box = (Brep)Run.Component("BrepSplitFace", "B=box({0,0,0},{2,2,2})", "I=1|0", "C=line({1,0,-1},{1,0,3})|line({2,1,-1},{2,1,3})").Values(0).Single();
            Assert.True(box.IsSolid);
            // Each cut adds one edge and splits the two box edges it ends on, so 12 + 2 × 3 = 18
            // edges. The two extra faces make 8, and the area stays 6 × 4 = 24.
            Assert.Equal((8, 18), (box.Faces.Count, box.Edges.Count));
            Assert.Equal(24, AreaMassProperties.Compute(box).Area, 6);
        }

        [Fact]
        public void Extend_surface_grows_the_surface_past_the_chosen_edge_by_the_distance()
        {
            // Extends the 10 × 10 square by 5 past each of its four edges in turn, so each result
            // covers 10 × 15 = 150.
            var boxes = Enumerable.Range(0, 4).Select(ix => ((Brep)Run.Component("Extend_Surface", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "Ix=" + ix, "Dist=5", "S=true").Values(0).Single()).GetBoundingBox(true)).ToList();
            Assert.All(boxes, b => Assert.Equal(150, (b.Max.X - b.Min.X) * (b.Max.Y - b.Min.Y), 3));
            var all = boxes.Aggregate(BoundingBox.Empty, BoundingBox.Union);
            // The union of the four results reaches from -5 to 15 on both axes, so each index grew
            // a different side.
            Assert.True(all.Min.DistanceTo(new Point3d(-5, -5, 0)) < 1e-6 && all.Max.DistanceTo(new Point3d(15, 15, 0)) < 1e-6);
        }

        [Fact]
        public void Unroller_lays_a_box_flat_with_its_faces_unfolded_about_shared_edges()
        {
            // A 2 × 3 × 4 box unrolls into six flat pieces.
            var pieces = Run.Component("Unroller", "B=box({0,0,0},{2,3,4})", "E=true").Values(0).Cast<Brep>().ToList();
            Assert.Equal(6, pieces.Count);
            var box = pieces.Aggregate(BoundingBox.Empty, (b, p) => BoundingBox.Union(b, p.GetBoundingBox(true)));
            Assert.Equal(0, box.Max.Z - box.Min.Z, 6);
            // The pieces' areas add up to the box's surface area, 2(6 + 8 + 12) = 52.
            Assert.Equal(52, pieces.Sum(p => p.GetBoundingBox(true).Diagonal.X * p.GetBoundingBox(true).Diagonal.Y), 6);
            var centres = pieces.Select(p => p.GetBoundingBox(true).Center).ToList();
            // Six distinct centres means no two pieces were laid on the same spot.
            Assert.Equal(6, centres.Distinct().Count());
        }

        [Fact]
        public void Brep_edges_split_at_parameters_and_merge_back_where_they_run_on_straight()
        {
            // Edge 0 of the square gets three parameters, but output 2 reports 2 splits and the
            // edge count goes from 4 to 6.
            var split = Run.Component("BrepSplitEdge", "Br=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "indx=0", "p=0.25|0.5|20", "T=1");
            var cut = (Brep)split.Values(1).Single();
            Assert.Equal((2, 6), ((int)split.Numbers(2).Single(), cut.Edges.Count));
            Assert.True(cut.IsValid);
            // Merging the split brep must report 2 merges and restore the 4 edges.
            var merge = Run.WithTree("Brep_Merge_Edge", 0, Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { cut })));
            Assert.Equal((2, 4), ((int)merge.Numbers(0).Single(), ((Brep)merge.Values(1).Single()).Edges.Count));
            // On a box the faces stay joined: an edge split in three, and a box's edges merged back.
            var box = (Brep)Run.Component("BrepSplitEdge", "Br=box({0,0,0},{2,2,2})", "indx=0", "p=0.5|1.5").Values(1).Single();
            Assert.True(box.IsSolid);
            Assert.Equal(14, box.Edges.Count);
            // A plain box has nothing to merge, so it keeps its 12 edges.
            var merged = (Brep)Run.Component("Brep_Merge_Edge", "Br=box({0,0,0},{2,2,2})").Values(1).Single();
            Assert.True(merged.IsSolid);
            Assert.Equal(12, merged.Edges.Count);
        }

        [Fact]
        public void Split_brep_cuts_into_pieces_along_curves_or_returns_the_brep_when_nothing_cuts()
        {
            // Two crossing lines cut the square into four 5-wide pieces.
            var pieces = Run.Component("SplitBrep", "B=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "cutters=line({5,-1,0},{5,11,0})|line({-1,5,0},{11,5,0})").Values(0).Cast<Brep>().ToList();
            Assert.Equal(4, pieces.Count);
            Assert.All(pieces, p => Assert.Equal(5, EdgeBox(p).Diagonal.X, 3));
            // A cutter at x = 20 misses the square, so the square comes back whole with its 4
            // edges.
            var whole = (Brep)Run.Component("SplitBrep", "B=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "cutters=line({20,-1,0},{20,11,0})").Values(0).Single();
            Assert.Equal(4, whole.Edges.Count);
        }

        [Fact]
        public void Baseball_gives_a_sphere_of_two_faces_round_the_point()
        {
            // A radius-5 ball centred at (1,2,3) must be made of two faces.
            var ball = (Brep)Run.Component("Baseball", "Pt={1,2,3}", "R=5").Values(0).Single();
            Assert.Equal(2, ball.Faces.Count);
            foreach (var face in ball.Faces)
                for (int i = 0; i <= 4; i++)
                    for (int j = 0; j <= 4; j++)
                        Assert.InRange(face.PointAt(face.Domain(0).ParameterAt(i / 4.0), face.Domain(1).ParameterAt(j / 4.0)).DistanceTo(new Point3d(1, 2, 3)), 4.6, 5.001);
            var box = ball.GetBoundingBox(true);
            Assert.InRange(box.Diagonal.X, 9.5, 10.001);
        }

        [Fact]
        public void Shell_hollows_a_box_leaving_walls_of_the_thickness_and_an_opening_where_a_face_was()
        {
            // Removing face 0 of a 10-unit cube and shelling with thickness 1 leaves 5 outer
            // faces, 5 inner faces and 4 rim faces, 14 in all.
            var shell = (Brep)Run.Component("Shell", "B=box({0,0,0},{10,10,10})", "index=0", "T=1").Values(0).Single();
            Assert.Equal(5 + 5 + 4, shell.Faces.Count);
            Assert.True(shell.IsSolid);
            var boxes = shell.Faces.Select(f => f.DuplicateFace(false).GetBoundingBox(true)).ToList();
            // The four rim faces lie in the plane y = 0, so the opening is where the face at y = 0
            // was.
            Assert.Equal(4, boxes.Count(b => b.Max.Y < 1e-9));
            // The inner back wall sits 1 in from each side: from (1,9,1) to (9,9,9).
            Assert.Contains(boxes, b => b.Min.DistanceTo(new Point3d(1, 9, 1)) < 1e-6 && b.Max.DistanceTo(new Point3d(9, 9, 9)) < 1e-6);
        }

        /// <summary>
        /// Floor lies at z = 0 and Wall lies in the plane y = 0; they meet along the x axis from 0
        /// to 10.
        /// </summary>
        private const string Floor = "surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", Wall = "surface({0,0,0},{10,0,0},{10,0,10},{0,0,10})";
        private static BoundingBox Outline(Brep b) => b.Edges.Aggregate(BoundingBox.Empty, (box, e) => BoundingBox.Union(box, e.GetBoundingBox(true)));

        [Fact]
        public void Chamfer_surface_cuts_across_the_corner_at_each_distance_and_trims_both_faces_back()
        {
            // The chamfer runs from y = 2 on the floor to z = 3 on the wall. The floor is trimmed
            // to y from 2 to 10 and the wall to z from 3 to 10, and the outputs come in the order
            // chamfer, floor, wall.
            var parts = Run.Component("ChamferSurface", "SrfA=" + Floor, "SrfB=" + Wall, "uvA={0.5,0.5,0}", "uvB={0.5,0.5,0}", "R-A=2", "R-B=3", "trim=true", "ext?=true", "tol=0.001", "j?=false").Values(0).Cast<Brep>().Select(Outline).ToList();
            Assert.Equal(new[] { "0,0,0 - 10,2,3", "0,2,0 - 10,10,0", "0,0,3 - 10,0,10" }, parts.Select(b => b.ToString()));
        }

        [Fact]
        public void Fillet_surface_rounds_the_corner_with_an_arc_touching_both_faces_it_trims()
        {
            // A fillet of radius 2 between Floor and Wall, trimmed and joined into one brep of
            // three faces.
            var joined = (Brep)Run.Component("FilletSurface", "SurfaceA=" + Floor, "SurfaceB=" + Wall, "uvA={0.5,0.5,0}", "uvB={0.5,0.5,0}", "radius=2", "trim=true", "extend=true", "tolerance=0.001").Values(0).Single();
            Assert.Equal(3, joined.Faces.Count);
            // The single non-planar face is the fillet.
            var round = joined.Faces.Select(f => f.DuplicateFace(false)).Single(f => !f.Faces[0].IsPlanar(1e-6));
            for (int k = 0; k <= 4; k++)
            {
                var p = round.Faces[0].PointAt(round.Faces[0].Domain(0).ParameterAt(k / 4.0), round.Faces[0].Domain(1).Mid);
                // Across the fillet, every point must be 2 from the line y = 2, z = 2, which is
                // the centre of an arc that touches both z = 0 and y = 0.
                Assert.Equal(2, new Point3d(0, 2, 2).DistanceTo(new Point3d(0, p.Y, p.Z)), 6);
            }
            // A second wall is filleted to the floor as the first pass left it trimmed: the floor extended to meet its fillet.
            var second = (Brep)Run.Component("FilletSurface", "SurfaceA=" + Floor, "SurfaceB=" + Wall + "|surface({10,0,0},{10,10,0},{10,10,10},{10,0,10})", "uvA={5,0.5,0}", "uvB={5,0.5,0}", "radius=2").Values(0).Single();
            // The floor filleted to both walls must end with 3 faces and 10 edges, and its edges
            // must stay within the 10-unit cube.
            Assert.Equal((3, 10), (second.Faces.Count, second.Edges.Count));
            Assert.Equal(new BoundingBox(0, 0, 0, 10, 10, 10), EdgeBox(second));
        }

        [Fact]
        public void Blend_surface_joins_the_two_edges_leaving_each_face_along_its_plane()
        {
            // Face A lies at z = 0 with y from 0 to 5, and face B at z = 5 with y from 10 to 15.
            // The blend joins A's edge 2 to B's edge 0, with continuity 1 on both ends.
            var blend = ((Brep)Run.Component("BlendSurface", "SrfA=surface({0,0,0},{10,0,0},{10,5,0},{0,5,0})", "SrfB=surface({0,10,5},{10,10,5},{10,15,5},{0,15,5})", "Eg-A=2", "Eg-B=0", "d-A=0 To 1", "d-B=0 To 1", "revA=true", "revB=false", "C-A=1", "C-B=1", "full?=true").Values(0).Single()).Faces[0];
            Interval u = blend.Domain(0), v = blend.Domain(1);
            // At the blend's start and end, the middle point must lie on the midpoints of the
            // edges at y = 5 and y = 10.
            Assert.Equal(0, blend.PointAt(u.Mid, v.T0).DistanceTo(new Point3d(5, 5, 0)), 6);
            Assert.Equal(0, blend.PointAt(u.Mid, v.T1).DistanceTo(new Point3d(5, 10, 5)), 6);
            var leaving = blend.PointAt(u.Mid, v.ParameterAt(0.01)) - blend.PointAt(u.Mid, v.T0);
            // Just after its start, the blend must move mostly in +y with very little z, so it
            // leaves A along A's plane.
            Assert.True(System.Math.Abs(leaving.Z) < 0.1 * leaving.Length && leaving.Y > 0);
            // Each edge's domain goes out as a 2D domain, the interval both ways.
            var domains = Run.Component("BlendSurface", "SrfA=surface({0,0,0},{10,0,0},{10,5,0},{0,5,0})", "SrfB=surface({0,10,5},{10,10,5},{10,15,5},{0,15,5})", "Eg-A=2", "Eg-B=0");
            // With only the edges given, output 1 holds a single UVInterval whose U and V are
            // equal.
            var a = (Grasshopper.Kernel.Types.UVInterval)domains.Values(1).Single();
            Assert.Equal(a.U, a.V);
        }

        [Fact]
        public void Push_pull_moves_a_face_and_stretches_the_faces_round_it()
        {
            var box = new Box(new BoundingBox(0, 0, 0, 10, 10, 10)).ToBrep();
            // Finds the index of the face whose mid-point is highest. This relies on a box built
            // this way ordering its faces the same as the component's box.
            int top = box.Faces.Select((f, k) => (k, z: f.PointAt(f.Domain(0).Mid, f.Domain(1).Mid).Z)).OrderBy(x => x.z).Last().k;
            var pushed = (Brep)Run.Component("PushPull", "B=box({0,0,0},{10,10,10})", "Ix=" + top, "Tr=move(0,0,5)").Values(0).Single();
            Assert.Equal(6, pushed.Faces.Count);
            // Pushing the top face up 5 must stretch the overall extent from 10 to 15 in z without
            // adding faces.
            Assert.Equal(new BoundingBox(0, 0, 0, 10, 10, 15).ToString(), pushed.Faces.Select(f => f.DuplicateFace(false)).Aggregate(BoundingBox.Empty, (b, f) => BoundingBox.Union(b, f.GetBoundingBox(true))).ToString());
            // The four side faces must each now be about 15 tall.
            Assert.Equal(4, pushed.Faces.Count(f => f.DuplicateFace(false).GetBoundingBox(true).Diagonal.Z > 14.9));
        }

        [Fact]
        public void Inset_face_edges_replace_a_face_with_an_inset_face_and_a_ring()
        {
            // Face 0 is replaced by an inset face and four ring faces, giving 5 + 1 + 4 = 10.
            var inset = (Brep)Run.Component("Inset_face_edges", "B=box({0,0,0},{10,10,10})", "FaceIx=0", "Dist=1", "Creas=false", "Loose=false", "NoSeams=false").Values(0).Single();
            Assert.Equal(5 + 1 + 4, inset.Faces.Count);
            var boxes = inset.Faces.Select(f => f.DuplicateFace(false).GetBoundingBox(true)).ToList();
            // Insetting a 10 × 10 face by 1 leaves an 8 × 8 face, whose diagonal is 8√2.
            Assert.Contains(boxes, b => System.Math.Round(b.Diagonal.Length, 6) == System.Math.Round(8 * System.Math.Sqrt(2), 6));
            // Each ring face is 10 long and 1 wide, so its diagonal is √101 ≈ 10.05.
            Assert.Equal(4, boxes.Count(b => b.Diagonal.Length < 10.1 && b.Diagonal.Length > 10));
        }

        [Fact]
        public void Connect_surface_stretches_both_faces_from_the_chosen_edges_until_they_meet()
        {
            // The floor ends at y = 5, z = 0. The wall lies in the plane y = 10 with z from 2 to
            // 8.
            const string floor = "surface({0,0,0},{10,0,0},{10,5,0},{0,5,0})", wall = "surface({0,10,2},{10,10,2},{10,10,8},{0,10,8})";
            var byIndex = Run.Component("Connect_Surface", "A=" + floor, "Fac-A=0", "Edg-A=2", "B=" + wall, "Fac-B=0", "Edg-B=0");
            // The points pick the same edges as the indices do: (5,5,0) lies on the floor's far
            // edge and (5,10,2) on the wall's lower edge.
            var byPoint = Run.Component("Connect_Surface_Points", "A=" + floor, "P0={5,5,0}", "B=" + wall, "P1={5,10,2}");
            foreach (var c in new[] { byIndex, byPoint })
            {
                // Both ways, the floor must stretch to y = 10 and the wall down to z = 0, so they
                // meet along the line y = 10, z = 0.
                Assert.Equal("0,0,0 - 10,10,0", ((Brep)c.Values(0).Single()).GetBoundingBox(true).ToString());
                Assert.Equal("0,10,0 - 10,10,8", ((Brep)c.Values(1).Single()).GetBoundingBox(true).ToString());
            }
        }

        [Fact]
        public void Merge_all_coplanar_faces_joins_a_subd_cylinders_flat_faces_and_keeps_its_creases()
        {
            // A cylinder given as a SubD merges into 8 side faces plus 2 caps.
            var merged = (SubD)Run.Component("MergeAllCoplanarFaces", "Geo=cylinder({0,0,0},5,10)").Values(0).Single();
            Assert.Equal(8 + 2, merged.Faces.Count);
            // Each cap rim keeps its 8 crease edges, 16 in all.
            Assert.Equal(2 * 8, merged.Edges.Count(e => e.Tag == SubDEdgeTag.Crease));
        }

        [Fact]
        public void RefitTrim_lays_the_surface_again_so_the_trim_edge_is_its_own_edge()
        {
            // A trapezoid outline, where Index=1 picks the slanted side from (10,0,0) to (8,5,0).
            var c = Run.Component("RefitTrim", "Srf=polyline({0,0,0},{10,0,0},{8,5,0},{2,5,0},{0,0,0})", "Index=1");
            var refit = (Brep)c.Values(0).Single();
            Assert.Equal("0,0,0 - 10,5,0", refit.GetBoundingBox(true).ToString());
            // After the refit, the slanted side must be an edge of its own, running from (8,5,0)
            // to (10,0,0).
            Assert.Contains(refit.Edges, e => e.PointAtStart.DistanceTo(new Point3d(8, 5, 0)) < 1e-6 && e.PointAtEnd.DistanceTo(new Point3d(10, 0, 0)) < 1e-6);
            // Output 1 must be a number below 1e-6.
            Assert.True(c.Numbers(1).Single() < 1e-6);
        }

        [Fact]
        public void Refit_split_cuts_along_each_projected_curve_and_divides_the_pieces_at_the_knots()
        {
            const string square = "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})";
            // The line is projected down along Vec onto the square. It runs from x = 4 to x = 6,
            // so the two pieces overlap in x from 4 to 6.
            var once = Run.Component("Refit_Split", square, "Crv=line({4,0,5},{6,10,5})", "Knots=0.5", "Meet=true", "Divide=false", "Vec={0,0,1}");
            Assert.Equal(new[] { "0,0,0 - 6,10,0", "4,0,0 - 10,10,0" }, once.Values(0).Select(b => ((Brep)b).GetBoundingBox(true).ToString()));
            // Output 1 holds only the right-hand piece.
            Assert.Equal("4,0,0 - 10,10,0", ((Brep)once.Values(1).Single()).GetBoundingBox(true).ToString());
            // The second line at y = 7 crosses the slanted one at x = 4 + 2 × 0.7 = 5.4, the
            // corner seen in the fifth box. With Divide=true the pieces are also divided at the
            // knots, giving six in all.
            var twice = Run.Component("Refit_Split", square, "Crv=line({4,0,5},{6,10,5})|line({0,7,3},{10,7,3})", "Knots=0.5", "Meet=true", "Divide=true", "Vec={0,0,1}");
            Assert.Equal(new[] { "0,0,0 - 5,5,0", "0,5,0 - 6,10,0", "4,0,0 - 7.7,7,0", "7,0,0 - 10,7,0", "5.4,7,0 - 8,10,0", "7.7,7,0 - 10,10,0" },
                twice.Values(0).Select(b => ((Brep)b).GetBoundingBox(true).ToString()));
        }

        [Fact]
        public void Fillet_chamfer_edge_rounds_each_edge_from_its_start_radius_to_its_end_radius()
        {
            // Edge 0 gets a constant radius of 2, and edge 6 varies from 1 to 3. Two blend faces
            // make 6 + 2 = 8 faces.
            var b = (Brep)Run.Component("Fillet_chamfer_EdgeVarible", "Brep=box({0,0,0},{10,10,10})", "EdgeIndeces=0|6", "StartRadii=2|1", "EndRadii=2|3", "blendType=1", "railType=0").Values(0).Single();
            Assert.True(b.IsSolid);
            Assert.Equal(8, b.Faces.Count);
            // The fillet on edge 0 meets its faces at 2 from the edge at both ends. On edge 6 the
            // offsets are 1 at one end and 3 at the other.
            Assert.Superset(new HashSet<string> { "0,0,2", "0,2,0", "10,2,0", "10,0,2", "10,10,9", "10,9,10", "0,7,10", "0,10,7" }, new HashSet<string>(b.Vertices.Select(v => v.Location.ToString())));
            // The lowest non-planar face is the fillet on edge 0.
            var round = b.Faces.Where(f => !f.IsPlanar(1e-6)).OrderBy(f => f.PointAt(f.Domain(0).Mid, f.Domain(1).Mid).Z).First();
            for (int k = 0; k <= 4; k++)
            {
                var p = round.PointAt(round.Domain(0).Mid, round.Domain(1).ParameterAt(k / 4.0));
                // Each of its points must be 2 from the axis that runs along x at y = 2, z = 2.
                Assert.Equal(2, new Point3d(p.X, 2, 2).DistanceTo(p), 6);
            }
        }

        [Fact]
        public void Fillet_chamfer_edge_2_cuts_the_given_edges_of_the_input_one_after_another()
        {
            // Edge 0 runs along x at the origin and edge 8 up z from it.
            var b = (Brep)Run.Component("Fillet_chamfer_EdgeVarible2", "Brep=box({0,0,0},{10,10,10})", "EdgeIndeces=0|8", "StartRadii=2|1", "EndRadii=2|1", "blendType=0", "railType=0").Values(0).Single();
            // blendType=0 makes chamfers, so every face stays planar.
            Assert.True(b.IsSolid);
            Assert.All(b.Faces, f => Assert.True(f.IsPlanar(1e-6)));
            Assert.Superset(new HashSet<string> { "0,2,0", "10,2,0", "10,0,2", "1,0,10", "0,1,10", "0,1,1", "1,0,2" }, new HashSet<string>(b.Vertices.Select(v => v.Location.ToString())));
            // A chamfer after a fillet: only the faces at the chamfered edge's ends need be flat.
            var mixed = (Brep)Run.Component("Fillet_chamfer_EdgeVarible2", "Brep=box({0,0,0},{10,10,10})", "EdgeIndeces=0|5", "StartRadii=1|2", "EndRadii=1|2", "blendType=1|0", "railType=0").Values(0).Single();
            Assert.True(mixed.IsSolid);
            Assert.Equal(8, mixed.Faces.Count);
        }

        /// <summary>The box round the brep's edges, rounded.</summary>
        private static string Span(object brep)
        {
            // Measures a brep by its edges and then turns the box into a string of rounded
            // numbers.
            var box = ((Brep)brep).Edges.Aggregate(BoundingBox.Empty, (b, e) => BoundingBox.Union(b, e.GetBoundingBox(true)));
            // Rounding to six places removes floating-point noise. Adding 0.0 turns -0 into 0, so
            // a corner never prints as "-0".
            string Corner(Point3d p) => string.Join(",", new[] { p.X, p.Y, p.Z }.Select(x => System.Math.Round(x, 6) + 0.0));
            return Corner(box.Min) + " - " + Corner(box.Max);
        }

        [Fact]
        public void Boolean_split_cuts_a_box_into_its_part_outside_the_cutter_and_its_part_inside_each_closed()
        {
            // The cutter overlaps the box's corner from 5 to 10 on each axis. The outer piece
            // keeps the full outline and has 9 faces: 3 untouched, 3 notched and 3 cut. The inner
            // piece is a 5-unit cube with 6 faces.
            var pieces = Run.Component("BooleanSplit", "Br=box({0,0,0},{10,10,10})", "C=box({5,5,5},{15,15,15})").Values(0).Cast<Brep>().ToList();
            Assert.Equal(new[] { "0,0,0 - 10,10,10", "5,5,5 - 10,10,10" }, pieces.Select(Span));
            Assert.Equal(new[] { 9, 6 }, pieces.Select(b => b.Faces.Count));
            Assert.All(pieces, b => Assert.True(b.IsSolid));
        }

        [Fact]
        public void Brep_split_plan_slices_a_solid_at_each_plane_into_closed_slabs()
        {
            // Planes at z = 4 and z = 7 cut the cube into three closed slabs, listed from the top
            // down.
            var slabs = Run.Component("BrepSplitPlan_solid_", "brep=box({0,0,0},{10,10,10})", "Pl={0,0,4}|{0,0,7}", "Union=false").Values(0);
            Assert.Equal(new[] { "0,0,7 - 10,10,10", "0,0,4 - 10,10,7", "0,0,0 - 10,10,4" }, slabs.Select(Span));
            Assert.All(slabs, b => Assert.True(((Brep)b).IsSolid));
        }

        [Fact]
        public void Brep_split_plan_first_joins_overlapping_breps_when_union_is_on()
        {
            const string boxes = "brep=box({0,0,0},{10,10,10})|box({5,5,5},{15,15,15})";
            // With Union=true the overlapping boxes are joined before the cut, which leaves two
            // pieces. Without it the first box is cut in two and the second, lying wholly above z
            // = 4, stays whole, so there are three.
            Assert.Equal(new[] { "0,0,4 - 15,15,15", "0,0,0 - 10,10,4" }, Run.Component("BrepSplitPlan_solid_", boxes, "Pl={0,0,4}", "Union=true").Values(0).Select(Span));
            Assert.Equal(3, Run.Component("BrepSplitPlan_solid_", boxes, "Pl={0,0,4}", "Union=false").Values(0).Count);
            // Each box is cut once by each plane through it: three closed slabs each.
            var slabs = Run.Component("BrepSplitPlan_solid_", "brep=box({0,0,0},{2,2,4})|box({5,0,0},{7,2,4})", "Pl={0,0,1}|{0,0,3}").Values(0).Cast<Brep>().ToList();
            Assert.Equal(6, slabs.Count);
            Assert.All(slabs, s => Assert.True(s.IsSolid));
        }

        [Fact]
        public void Fillet_surface_to_rail_rolls_a_ball_from_the_rail_to_the_other_face_and_trims_both()
        {
            // The rail lies on the floor at y = 7, which is 3 from the wall at y = 10. A ball of
            // radius 3 centred at (x,7,3) touches the floor at the rail and the wall at z = 3.
            var c = Run.Component("FilletSurfaceToRail", "A=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "B=surface({0,10,0},{10,10,0},{10,10,10},{0,10,10})", "Crv=line({0,7,0},{10,7,0})");
            var fillet = ((Brep)c.Values(0).Single()).Faces[0];
            for (int i = 0; i <= 4; i++)
                for (int j = 0; j <= 4; j++)
                {
                    var p = fillet.PointAt(fillet.Domain(0).ParameterAt(i / 4.0), fillet.Domain(1).ParameterAt(j / 4.0));
                    // A 5 × 5 grid of fillet samples must all lie 3 from that centre line, checked
                    // to two decimals.
                    Assert.Equal(3, new Point3d(p.X, 7, 3).DistanceTo(p), 2);
                }
            // The floor is trimmed back to the rail at y = 7, and the wall up to the contact
            // height of z = 3.
            Assert.Equal("0,0,0 - 10,7,0", Span(c.Values(1).Single()));
            Assert.Equal("0,10,3 - 10,10,10", Span(c.Values(2).Single()));
        }
    }
}
