/*
 * Runs curve components by name through Run.Component and checks their outputs against figures
 * worked out by hand from simple geometry. Inputs are passed as "Name=value" text. Within a value,
 * "|" separates the items of a list and ";" separates branches, as the grid in the force-point
 * test builds them. Outputs are read by index through Values, Numbers and Texts, and most
 * assertions compare a perimeter, a point or a count whose value is traced in the comment above
 * it. Two private helpers are shared by several tests: Distance measures how far a point lies from
 * a curve, and TweenValues reads the field that the tween component stores in its mesh.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class CurveTests
    {
        [Fact]
        public void Arc_from_three_points_and_from_an_angle()
        {
            // Centre at the origin, start (2,0,0) and end (0,2,0) give radius 2 and a quarter
            // turn, so the angle is π/2 and the arc ends on E.
            var c = Run.Component("Arc", "C={0,0,0}", "S={2,0,0}", "E={0,2,0}");
            var arc = (Arc)c.Values(0).Single();
            Assert.Equal(2, arc.Radius, 9);
            Assert.Equal(Math.PI / 2, arc.Angle, 9);
            Assert.Equal(0, arc.EndPoint.DistanceTo(new Point3d(0, 2, 0)), 9);
            // With Ang given, the second line of output 1 ends at (0,-2,0), a quarter turn from S
            // on the side away from E, so the angle input rather than E sets the sweep.
            var byAngle = Run.Component("Arc", "C={0,0,0}", "S={2,0,0}", "E={0,2,0}", "Ang=90");
            Assert.Equal(0, ((Line)byAngle.Values(1)[1]).To.DistanceTo(new Point3d(0, -2, 0)), 9);
        }

        [Fact]
        public void Curve_orientation_tells_counterclockwise_from_clockwise()
        {
            // By the shoelace sum, (0,0)→(1,0)→(1,1) has signed area +0.5 seen from +Z and reads
            // 1; the same points in the other order give -0.5 and read -1.
            Assert.Equal(1, Run.Component("CurveOrientation", "Crv=polyline({0,0,0},{1,0,0},{1,1,0},{0,0,0})").Values(1).Single());
            Assert.Equal(-1, Run.Component("CurveOrientation", "Crv=polyline({0,0,0},{1,1,0},{1,0,0},{0,0,0})").Values(1).Single());
        }

        [Fact]
        public void Fractal_tree_starts_with_a_root_of_the_root_height()
        {
            // Only n is given, so the first curve's length of 2.5 is the root height the component
            // uses when that input is not set.
            var c = Run.Component("FractalTree_OBSOLETE", "n=2");
            var curves = c.Values(0).Cast<Curve>().ToList();
            Assert.True(curves.Count > 1);
            Assert.Equal(2.5, curves[0].GetLength(), 6);
        }

        [Fact]
        public void Grids_quad_mode_gives_a_cell_per_ring_and_sector()
        {
            // The lengths fit quads whose two radial sides are 1 long and whose other two sides
            // are chords of a quarter turn, √2 times their radius. Radii 1 and 2 give 1+1+√2+2√2 =
            // 2+3√2 for the first cell, and radii 2 and 3 give 2+5√2 for the last, so the cells
            // run ring by ring outward.
            var cells = Run.Component("Grids", "Er=2", "Ep=4", "mode=2").Values(0).Cast<Curve>().ToList();
            Assert.Equal(8, cells.Count);
            Assert.All(cells, cell => Assert.True(cell.IsClosed));
            Assert.Equal(2 + 3 * Math.Sqrt(2), cells[0].GetLength(), 6);
            Assert.Equal(2 + 5 * Math.Sqrt(2), cells[7].GetLength(), 6);
        }

        [Fact]
        public void Line_2_side_mirrors_the_start_when_both_sides_are_on()
        {
            // With both sides on, the line is mirrored through St, so it runs from (-1,0,0)
            // through the origin to (1,0,0).
            var both = (Curve)Run.Component("Line2side", "St={0,0,0}", "End={1,0,0}").Values(0).Single();
            Assert.Equal(new Point3d(-1, 0, 0), both.PointAtStart);
            Assert.Equal(1, ((Curve)Run.Component("Line2side", "St={0,0,0}", "End={1,0,0}", "2s⇅=false").Values(0).Single()).GetLength(), 9);
        }

        [Fact]
        public void Random_rectangle_splits_the_rectangle_into_pieces_that_tile_it()
        {
            // Output 1 is the piece count and must match the number of curves in output 0.
            var c = Run.Component("Random_Rectangle", "Lx=19", "Ly=15", "Ma=1", "Mb=1", "Mc=1", "Md=1");
            var pieces = c.Values(0).Cast<Curve>().ToList();
            Assert.Equal(pieces.Count, Convert.ToInt32(c.Values(1).Single()));
            // Summing bounding-box areas gives the covered area only for axis-aligned rectangles
            // that neither overlap nor leave gaps. The total 4·19·15 = 1140 equals 38 by 30, a
            // rectangle twice Lx by twice Ly.
            Assert.Equal(4 * 19 * 15, pieces.Sum(p => { var b = p.GetBoundingBox(true); return b.Diagonal.X * b.Diagonal.Y; }), 6);
            // The seed makes the split repeatable.
            string Split(string seed) => string.Join(" ", Run.Component("Random_Rectangle", seed).Values(0).Cast<Curve>().Select(k => k.GetBoundingBox(true).Min));
            // Equal seeds must give the same corners; a different seed must change at least one of
            // them.
            Assert.Equal(Split("seed=7"), Split("seed=7"));
            Assert.NotEqual(Split("seed=7"), Split("seed=8"));
        }

        [Fact]
        public void Spiral_ngon_shortens_each_edge_by_the_gap()
        {
            // Every edge, the first included, is shorter than the one before by the gap: 6.85-0.08
            // = 6.77, then 6.69, 6.61 and 6.53, which sum to 26.6.
            var spiral = (Curve)Run.Component("SpiralNgon", "len=6.85", "n=1", "Seg=4", "gap=0.08").Values(0).Single();
            Assert.Equal(6.77 + 6.69 + 6.61 + 6.53, spiral.GetLength(), 6);
            // The turn of a heptagon is 360/7 degrees, so seven equal edges close.
            var heptagon = (Curve)Run.Component("SpiralNgon", "len=5", "n=1", "Seg=7", "gap=0").Values(0).Single();
            // With no gap the seven edges are equal, so a closed loop means the end point returns
            // to the start.
            Assert.Equal(0, heptagon.PointAtStart.DistanceTo(heptagon.PointAtEnd), 6);
        }

        [Fact]
        public void Polygon_angle_gives_inner_and_completing_angles_at_each_corner()
        {
            // The triangle (0,0),(1,0),(1,1) has inner angles 45, 90 and 45, listed corner by
            // corner from the first vertex.
            var c = Run.Component("PolygonAngle", "pLine=polyline({0,0,0},{1,0,0},{1,1,0},{0,0,0})");
            Assert.Equal(new[] { 45.0, 90, 45 }, c.Numbers(0).Select(v => Math.Round(v, 6)));
            // Output 1 holds each corner's completing angle, 360 minus the inner one: 315, 270 and
            // 315.
            Assert.Equal(new[] { 315.0, 270, 315 }, c.Numbers(1).Select(v => Math.Round(v, 6)));
            // An L drawn clockwise: its reflex inner corner reads 270.
            var l = Run.Component("PolygonAngle", "pLine=polyline({0,0,0},{0,2,0},{1,2,0},{1,1,0},{2,1,0},{2,0,0},{0,0,0})");
            // The reflex corner is the fourth vertex, (1,1,0), so 270 sits at index 3 and every
            // other corner is 90.
            Assert.Equal(new[] { 90.0, 90, 90, 270, 90, 90 }, l.Numbers(0).Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void Array_along_curve_places_copies_of_the_shape_along_the_path()
        {
            // A count of 3 gives four copies, which fits copies at both ends of the path with
            // three spans between them.
            var copies = Run.Component("Array_along_curve", "S=circle({0,0,0},0.2)", "P=line({0,0,0},{10,0,0})", "n?=3").Values(0).Cast<Curve>().ToList();
            Assert.Equal(4, copies.Count);
            // Each copy keeps the circle's perimeter of 2π·0.2 ≈ 1.2566, so the copies are moved
            // without being scaled.
            Assert.All(copies, k => Assert.Equal(2 * Math.PI * 0.2, k.GetLength(), 3));
        }

        [Fact]
        public void Curve_closest_point_finds_points_and_parameters_on_the_curve()
        {
            // (3,2,0) projects straight down onto the line at (3,0,0), while (11,0,0) lies past
            // the end and is held at (10,0,0).
            var c = Run.Component("Curve_Closest_Point", "C=line({0,0,0},{10,0,0})", "P={3,2,0}|{11,0,0}");
            Assert.Equal(new[] { "{3, 0, 0}", "{10, 0, 0}" }, c.Texts(1));
            // The line's domain runs 0 to 10 along x, so the parameters in output 3 equal the x
            // values, 3 and 10.
            Assert.Equal(new[] { 3.0, 10 }, c.Numbers(3).Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void Curve_region_3_finds_the_regions_closed_by_crossing_curves()
        {
            // Two 4×4 squares offset by (2,2) overlap in a 2×2 square of perimeter 8, which must
            // be among the closed regions.
            var regions = Run.Component("CurveRegion__", "Crves=rectangle({0,0,0},4,4)|rectangle({2,2,0},4,4)").Values(0).Cast<Curve>().ToList();
            Assert.All(regions, r => Assert.True(r.IsClosed));
            Assert.Contains(regions, r => Math.Abs(r.GetLength() - 8) < 1e-6);
            // Arcs that meet within the document tolerance join too.
            var lens = Run.Component("CurveRegion__", "Crves=circle({0,0,0},2)|circle({2,0,0},2)").Values(0).Cast<Curve>().ToList();
            // Two radius-2 circles whose centres are 2 apart close three regions: two crescents
            // and the lens between them.
            Assert.Equal(3, lens.Count);
            Assert.All(lens, r => Assert.True(r.IsClosed));
            // Four strips whose traces run past the curves' count, and a second group whose outer boundary is left out too.
            var strips = Run.Component("CurveRegion__", "Crves=rectangle({0,0,0},4,4)|line({1,-1,0},{1,5,0})|line({2,-1,0},{2,5,0})|line({3,-1,0},{3,5,0})|rectangle({10,0,0},2,2)|line({11,-1,0},{11,3,0})").Values(0).Cast<Curve>();
            // Lines at x=1, 2 and 3 cut the 4×4 square into four 1×4 strips of perimeter 10, and
            // the line at x=11 cuts the 2×2 square into two 1×2 strips of perimeter 6. The
            // outlines of 16 and 8 are not in the list, and the line ends that stick out past the
            // squares close no regions.
            Assert.Equal(new[] { 10.0, 10, 10, 10, 6, 6 }, strips.Select(r => Math.Round(r.GetLength(), 6)));
        }

        [Fact]
        public void Fractal_a_grows_the_polyline_by_one_generation()
        {
            var c = Run.Component("FractalA", "pline=polyline({0,0,0},{3,0,0},{3,3,0},{0,0,0})", "N=1");
            var grown = (Curve)c.Values(0).Single();
            // The triangle's perimeter is 3+3+3√2; one generation must make the curve longer than
            // that.
            Assert.True(grown.GetLength() > 6 + 3 * Math.Sqrt(2));
            Assert.Equal("triangular", c.Message);
            // An equilateral bump over the middle third: four edges of a third each.
            var line = (Curve)Run.Component("FractalA", "pline=line({0,0,0},{9,0,0})", "N=1", "amp=1").Values(0).Single();
            // The 9-long line becomes four edges of 3 each, 3+3+3+3 = 12.
            Assert.Equal(12, line.GetLength(), 6);
        }

        [Fact]
        public void Shape_rotate_needs_its_centre()
        {
            // Without pts the component reports the missing-data error. With a single centre point
            // and n it produces output.
            Assert.Contains("Input parameter pts failed to collect data", Run.Component("ShapeRotate").Errors());
            Assert.NotEmpty(Run.Component("ShapeRotate", "pts={0,0,0}", "n=2").Values(0));
        }

        [Fact]
        public void Split_all_curve_splits_each_curve_where_the_others_cross_it()
        {
            var pieces = Run.Component("SplitAllCrv", "Crv=rectangle({0,0,0},4,4)|rectangle({2,2,0},4,4)").Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 6)).ToList();
            // Each square is crossed by the other at (4,2) and (2,4). Splitting there gives a
            // 4-long piece around the corner inside the other square and a 12-long remainder, for
            // each of the two squares.
            Assert.Equal(new[] { 4.0, 4, 12, 12 }, pieces.OrderBy(v => v));
        }

        [Fact]
        public void Sierpinski_fractal_fills_the_pentagon_with_five_smaller_ones()
        {
            var curves = Run.Component("sierpinski_Fractal", "R=1", "N?=1").Values(0).Cast<Curve>().ToList();
            // The outline is the pentagon of radius 1; the five inner pentagons are equal.
            Assert.Equal(10 * Math.Sin(Math.PI / 5), curves.Last().GetLength(), 6);
            // Counting curves whose length matches the first one checks that the five inner
            // pentagons are the same size.
            Assert.Equal(5, curves.Count(k => Math.Abs(k.GetLength() - curves[0].GetLength()) < 1e-9));
        }

        [Fact]
        public void Flip_and_sort_curves_turns_curves_to_the_guide_and_sorts_them_along_the_other()
        {
            var c = Run.Component("Flip_and_SortCurves", "Crv=line({0,2,0},{5,2,0})|line({5,0,0},{0,0,0})|line({0,1,0},{5,1,0})", "G-F =line({0,0,0},{5,0,0})", "G-S=line({0,0,0},{0,5,0})");
            // Output 1 reports a flip only for the middle line, which runs from x=5 to x=0,
            // against the guide's +x direction.
            Assert.Equal(new object[] { false, true, false }, c.Values(1));
            var sorted = c.Values(0).Cast<Curve>().ToList();
            // Sorted along the second guide, which runs up y, the start points come out at y 0, 1
            // and 2.
            Assert.Equal(new[] { 0.0, 1, 2 }, sorted.Select(k => k.PointAtStart.Y));
            // After the flip every curve starts at x=0, the end of the guide where the first guide
            // begins.
            Assert.All(sorted, k => Assert.Equal(0, k.PointAtStart.X));
        }

        [Fact]
        public void Intersection_difference_gives_the_boolean_regions_of_two_squares()
        {
            var c = Run.Component("Intersection_Difference_Fast", "C=rectangle({0,0,0},4,4)", "R=rectangle({2,2,0},4,4)");
            // Outputs 0 to 3 in turn: the 2×2 overlap has perimeter 8, each square less the
            // overlap is an L of perimeter 16, and the union has 16+16-8 = 24.
            Assert.Equal(new[] { 8.0, 16, 16, 24 }, Enumerable.Range(0, 4).Select(i => Math.Round(((Curve)c.Values(i).Single()).GetLength(), 6)));
        }

        [Fact]
        public void Sort_along_curve_orders_points_by_where_they_fall_along_it()
        {
            var c = Run.Component("Sort_Along_Curve_", "Pts={5,1,0}|{1,1,0}|{3,-1,0}", "Crv=line({0,0,0},{10,0,0})");
            // The points sort by where they fall along the line, which here is their x: 1, 3, 5.
            Assert.Equal(new[] { "{1, 1, 0}", "{3, -1, 0}", "{5, 1, 0}" }, c.Texts(1));
            // Output 2 gives each sorted point's index in the input: {1,1,0} was item 1, {3,-1,0}
            // item 2 and {5,1,0} item 0.
            Assert.Equal(new[] { 1.0, 2, 0 }, c.Numbers(2));
        }

        [Fact]
        public void Split_curve_cuts_each_curve_where_the_cutters_cross()
        {
            var c = Run.Component("SplitCurve", "Crv=line({0,0,0},{4,0,0})", "Cut=line({1,-1,0},{1,1,0})|line({3,-1,0},{3,1,0})");
            // Cutters at x=1 and x=3 split the 4-long line into pieces of 1, 2 and 1, in order
            // along it.
            Assert.Equal(new[] { 1.0, 2, 1 }, c.Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 9)));
        }

        [Fact]
        public void Curve_from_cross_section_profiles_runs_through_where_the_section_cuts_the_profiles()
        {
            var c = Run.Component("Curve_from_cross_section_profiles", "Crves=line({0,0,0},{0,0,5})|line({2,0,0},{2,0,5})|line({4,0,0},{4,0,5})", "SecLine=line({-1,0,2},{5,0,2})", "norm={0,1,0}", "Kn=1", "De=3", "Cl?=false");
            // The section line at z=2 cuts the vertical profiles at x=0, 2 and 4, and the curve is
            // drawn through those three points.
            Assert.Equal(new[] { "{0, 0, 2}", "{2, 0, 2}", "{4, 0, 2}" }, c.Texts(1));
            // The three points lie on one straight line, so the curve through them is 4 long.
            Assert.Equal(4, ((Curve)c.Values(0).Single()).GetLength(), 6);
            Assert.Equal("Open Curve", c.Message);
            // Closed through four profiles: periodic, so smooth at the seam.
            var loop = (Curve)Run.Component("Curve_from_cross_section_profiles", "Crves=line({0,0,0},{0,0,5})|line({4,0,0},{4,0,5})|line({4,4,0},{4,4,5})|line({0,4,0},{0,4,5})", "SecLine=line({-1,0,2},{5,0,2})", "norm={0,1,0}", "Kn=1", "De=3", "Cl?=true").Values(0).Single();
            // Four profiles at the corners of a square with Cl? true must give a curve that is
            // both closed and periodic.
            Assert.True(loop.IsClosed && loop.IsPeriodic);
        }

        [Fact]
        public void Tween_multiple_curves_gives_curves_between_each_pair_at_the_factors()
        {
            var tweens = Run.Component("Tween_multiple_curves", "C=line({0,0,0},{4,0,0})|line({0,4,0},{4,4,0})", "F=0.25|0.5").Values(0).Cast<Curve>().ToList();
            // Between the lines at y=0 and y=4, factors 0.25 and 0.5 put the tweens at y=1 and
            // y=2.
            Assert.Equal(new[] { 1.0, 2 }, tweens.Select(k => Math.Round(k.PointAtStart.Y, 9)));
        }

        [Fact]
        public void Offset_curve_moves_the_curve_toward_the_side_point()
        {
            // Toward the outside point the 4×4 square grows to a 6×6 square with sharp corners,
            // perimeter 24. Toward (2,2,0) inside it shrinks to 2×2, perimeter 8.
            Assert.Equal(24, ((Curve)Run.Component("offsetCruve", "Crv=rectangle({0,0,0},4,4)", "Pt={10,10,0}", "Vec={0,0,1}", "Dist=1").Values(0).Single()).GetLength(), 6);
            Assert.Equal(8, ((Curve)Run.Component("offsetCruve", "Crv=rectangle({0,0,0},4,4)", "Pt={2,2,0}", "Vec={0,0,1}", "Dist=1").Values(0).Single()).GetLength(), 6);
            // Round corners outside, a round-capped slot on both sides of a line.
            Assert.Equal(28 + 2 * Math.PI, ((Curve)Run.Component("offsetCruve", "Crv=rectangle({0,0,0},10,4)", "Pt={20,20,0}", "Dist=1", "Corn=2", "End=0").Values(0).Single()).GetLength(), 6);
            var slot = (Curve)Run.Component("offsetCruve", "Crv=line({0,0,0},{10,0,0})", "Pt={5,5,0}", "Dist=1", "End=2", "2Sid=true").Values(0).Single();
            Assert.True(slot.IsClosed);
            // The slot is two 10-long sides plus two half circles of radius 1, 20+2π in all.
            Assert.Equal(20 + 2 * Math.PI, slot.GetLength(), 6);
            // Loose, a closed curve stays closed: each control point moved once by the distance.
            var loose = ((Curve)Run.Component("offsetCruve", "Point={-5,-5,0}", "Norm={0,0,1}", "Crv=rectangle({0,0,0},10,4)", "Dist=1", "Corn=1", "loose=true").Values(0).Single()).ToNurbsCurve();
            Assert.True(loose.IsClosed);
            var square = new Rectangle3d(Plane.WorldXY, 10, 4).ToNurbsCurve();
            // Each control point of the result lies exactly 1 from its matching control point of
            // the rectangle, even at the corners, where a sharp offset would move the corner by
            // √2.
            for (int i = 0; i < square.Points.Count; i++) Assert.Equal(1, square.Points[i].Location.DistanceTo(loose.Points[i].Location), 6);
        }

        /// <summary>
        /// CrvA runs along x from 0 to 4 and CrvB runs up x=5 from y=1 to 5. They do not touch, but
        /// their extensions meet at (5,0,0), one unit past each end.
        /// </summary>
        private const string Bottom = "CrvA=line({0,0,0},{4,0,0})", Side = "CrvB=line({5,1,0},{5,5,0})";

        [Fact]
        public void Fillet_curve_rounds_the_corner_and_also_gives_the_chamfer_and_the_sharp_join()
        {
            var c = Run.Component("FilletCurve", Bottom, Side, "R=1", "RSide=1");
            // The radius-1 fillet at (5,0,0) leaves straight runs of 4 and 4 plus a quarter circle
            // of π/2. Output 2, the sharp join, runs both curves to the corner, 5+5 = 10.
            Assert.Equal(8 + Math.PI / 2, ((Curve)c.Values(0).Single()).GetLength(), 6);
            Assert.Equal(10, ((Curve)c.Values(2).Single()).GetLength(), 6);
            // The chamfer's pieces meet exactly, so they join with no tolerance.
            var chamfer = (Curve)Run.Component("FilletCurve", "CrvA=line({0,0,0},{10,0,0})", "CrvB=line({10,0,0},{10,10,0})", "R=2").Values(1).Single();
            // A chamfer of 2 on lines meeting at (10,0,0) leaves 8 and 8 plus a diagonal of 2√2.
            Assert.Equal(16 + 2 * Math.Sqrt(2), chamfer.GetLength(), 6);
        }

        [Fact]
        public void Chamfer_curve_cuts_the_corner_at_the_distances()
        {
            var c = Run.Component("ChamferCurve", Bottom, Side, "d-A=1", "d-B=1");
            // Cutting 1 from the corner (5,0,0) on each curve gives (4,0,0) and (5,1,0), so the
            // chamfer line, item 2 of output 0, is √2 long.
            Assert.Equal(Math.Sqrt(2), ((Curve)c.Values(0)[2]).GetLength(), 6);
            // distA cuts curve A and distB curve B.
            var k = Run.Component("ChamferCurve", "CrvA=line({0,0,0},{10,0,0})", "CrvB=line({12,2,0},{12,10,0})", "d-A=2", "d-B=3").Values(0).Cast<Curve>().ToList();
            // The corner is (12,0,0). A is cut 2 short of it at (10,0,0), its own end, so it stays
            // 10 long; B is cut 3 up at (12,3,0), leaving 10-3 = 7.
            Assert.Equal(new[] { 10.0, 7 }, k.Take(2).Select(x => Math.Round(x.GetLength(), 6)));
            Assert.Equal(0, k[2].PointAtStart.DistanceTo(new Point3d(10, 0, 0)), 9);
            Assert.Equal(0, k[2].PointAtEnd.DistanceTo(new Point3d(12, 3, 0)), 9);
        }

        [Fact]
        public void Connect_curve_runs_both_curves_on_to_where_they_meet()
        {
            // Both curves are extended to (5,0,0): A then runs 0 to 5 and B runs from y=0 to 5, 5
            // each, and output 1 joins them into a 10-long curve.
            var c = Run.Component("ConnectCurve", Bottom, Side);
            Assert.Equal(new[] { 5.0, 5 }, c.Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 6)));
            Assert.Equal(10, ((Curve)c.Values(1).Single()).GetLength(), 6);
        }

        [Fact]
        public void Blend_curve_2_joins_the_curves_through_a_blend()
        {
            var blend = (Curve)Run.Component("BlendCurve2", Bottom, Side).Values(0).Single();
            // The joined result starts where CrvA starts and ends where CrvB ends, with the blend
            // in between.
            Assert.Equal(new Point3d(0, 0, 0), blend.PointAtStart);
            Assert.Equal(new Point3d(5, 5, 0), blend.PointAtEnd);
        }

        [Fact]
        public void Divide_distance_steps_the_distances_in_turn_along_the_curve()
        {
            var c = Run.Component("Divide_Distance_multi", "Crve=line({0,0,0},{11,0,0})", "d=2|3");
            // Steps of 2 and 3 in turn along the 11-long line land at 0, 2, 5, 7 and 10. The next
            // step of 3 would reach 13, past the end, so it is dropped.
            Assert.Equal(new[] { 0.0, 2, 5, 7, 10 }, c.Values(0).Cast<Point3d>().Select(p => Math.Round(p.X, 6)));
            var old = Run.Component("Divide_Distance_multiOLD_OBSOLETE", "Crve=line({0,0,0},{11,0,0})", "d=2|3");
            // The _OBSOLETE component also appends the end point at 11.
            Assert.Equal(new[] { 0.0, 2, 5, 7, 10, 11 }, old.Values(0).Cast<Point3d>().Select(p => Math.Round(p.X, 6)));
        }

        [Fact]
        public void Fractal_b_grows_each_edge_of_the_polyline()
        {
            var c = Run.Component("FractalB", "plline=polyline({0,0,0},{3,0,0},{3,3,0},{0,0,0})", "n=1", "seg=3", "amp=0.3");
            // The triangle has three edges and each grows into one curve, for both components.
            Assert.Equal(3, c.Values(0).Count);
            Assert.Equal(3, Run.Component("FractalB_OBSOLETE", "plline=polyline({0,0,0},{3,0,0},{3,3,0},{0,0,0})", "n=1", "seg=3", "amp=0.3").Values(0).Count);
        }

        [Fact]
        public void Offset_point_avg_gives_the_polylines_of_segment_and_vertex_averages()
        {
            var c = Run.Component("OffsetPointAvg", "Ply=polyline({0,0,0},{2,0,0},{2,2,0},{0,2,0},{0,0,0})", "p=0.5");
            // The polyline of segment averages closes like the square it comes from.
            Assert.True(((Curve)c.Values(0).Single()).IsClosed);
            // The vertex-average polyline must be shorter than the square's perimeter of 8.
            Assert.True(((Curve)c.Values(1).Single()).GetLength() < 8);
        }

        [Fact]
        public void Seam_curves_move_the_seam_of_each_closed_curve()
        {
            // A circle's seam starts at (r,0,0); moving it half way round puts it at (-r,0,0), so
            // x is -1 for both circles whatever their height.
            var seams = Run.Component("SeamCurves", "C=circle({0,0,0},1)|circle({0,0,1},1)", "P=0.5").Values(0).Cast<Curve>().ToList();
            Assert.All(seams, k => Assert.Equal(-1, k.PointAtStart.X, 6));
            // Each seam is found from the seam before it, so both sit at the half way point.
            var old = Run.Component("SeamCurves_OBSOLETE", "Curves=circle({0,0,0},5)|circle({0,0,5},5)", "P=0.5").Values(0).Cast<Curve>().ToList();
            // The second radius-5 circle's seam is placed from the first one's at (-5,0,0), so it
            // lands at (-5,0,5).
            Assert.Equal(0, old[1].PointAtStart.DistanceTo(new Point3d(-5, 0, 5)), 6);
            // Loops running the same way from other corners are left running that way.
            var squares = Run.Component("SeamCurves_OBSOLETE", "Curves=polyline({0,0,0},{4,0,0},{4,4,0},{0,4,0},{0,0,0})|polyline({4,4,5},{0,4,5},{0,0,5},{4,0,5},{4,4,5})", "P=0.5").Values(0).Cast<Curve>();
            // Both squares run counterclockwise seen from +Z, the second starting at (4,4,5), and
            // both must still do so after the seam moves.
            Assert.All(squares, k => Assert.Equal(CurveOrientation.CounterClockwise, k.ClosedCurveOrientation(Vector3d.ZAxis)));
        }

        [Fact]
        public void Fractal_tree_grows_branches_from_a_root_of_the_root_height()
        {
            var curves = Run.Component("FractalTree", "n=2", "hR=2", "h=2", "r=1", "c=3", "s=1").Values(0).Cast<Curve>().ToList();
            Assert.True(curves.Count > 1);
            // With hR=2 the first curve is 2 long, so the root takes the given height.
            Assert.Equal(2, curves[0].GetLength(), 6);
        }

        [Fact]
        public void Line_sdl_2side_runs_both_ways_from_the_start()
        {
            var line = (Curve)Run.Component("Line_SDL2side", "st={0,0,0}", "D={1,0,0}", "S-1=2", "S-2=3").Values(0).Single();
            // From st the line runs 2 one way and 3 the other along D, 5 in all.
            Assert.Equal(5, line.GetLength(), 9);
        }

        [Fact]
        public void Make_periodic_curve_turns_a_closed_curve_periodic()
        {
            var c = (Curve)Run.Component("Make_periodic_Curve", "Crv=polyline({0,0,0},{2,0,0},{2,2,0},{0,2,0},{0,0,0})", "s?=true").Values(0).Single();
            // The closed square polyline must come back periodic.
            Assert.True(c.IsPeriodic);
        }

        [Fact]
        public void Polyine_edge_turns_by_the_angles_between_edges()
        {
            var c = Run.Component("PolyineEdge", "Edge?=2|2|2", "indx=0|1|2", "Angle?=90|90|90");
            // Three edges of 2 turned by 90 at each joint give a 6-long polyline.
            Assert.Equal(6, ((Curve)c.Values(0).Single()).GetLength(), 9);
        }

        [Fact]
        public void Spiral_variable_climbs_the_pitch_each_turn()
        {
            var spiral = (Curve)Run.Component("Spiral_Variable", "Pt={0,0,0}", "axisdir={0,0,1}", "RadiiPt={1,0,0}", "pitch=1", "turnCount=2", "r0=1", "r1=2").Values(0).Single();
            // A pitch of 1 over two turns climbs to z=2, and the spiral starts at the radius point
            // (1,0,0).
            Assert.Equal(2, spiral.PointAtEnd.Z, 6);
            Assert.Equal(new Point3d(1, 0, 0), spiral.PointAtStart);
            // Joined within the document tolerance, the varying spiral is one curve.
            Assert.Single(Run.Component("Spiral_Variable", "r1=4|2", "join=true").Values(0));
        }

        [Fact]
        public void Split_self_curve_splits_where_the_curve_crosses_itself()
        {
            var c = Run.Component("Split_Self_Curve", "Crv=polyline({0,0,0},{2,2,0},{2,0,0},{0,2,0})");
            // The first and third segments cross at (1,1,0), so one split gives three pieces, and
            // output 2 lists that point first.
            Assert.Equal(3, c.Values(0).Count);
            Assert.Equal("{1, 1, 0}", c.Texts(2).First());
        }

        [Fact]
        public void Trim_curve_by_curve_cuts_the_curve_at_the_cutters()
        {
            var c = Run.Component("TrimCurveByCurve", "Crv=line({0,0,0},{4,0,0})", "C?=line({1,-1,0},{1,1,0})|line({3,-1,0},{3,1,0})");
            // Trimming at cutters x=1 and x=3 gives the same lengths as splitting there: 1, 2 and
            // 1.
            Assert.Equal(new[] { 1.0, 2, 1 }, c.Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 9)));
        }

        [Fact]
        public void UCut_curves_extends_the_curve_to_the_geometry()
        {
            var c = Run.Component("UCut_Curves", "C=line({1,0,0},{2,0,0})", "Geo=line({0,-1,0},{0,1,0})|line({4,-1,0},{4,1,0})");
            // A curve 2 long fits the 1-long line run back from x=1 to the cutter at x=0; Contains
            // passes if any output has that length.
            Assert.Contains(c.Values(0).Cast<Curve>(), k => Math.Abs(k.GetLength() - 2) < 1e-6);
        }

        [Fact]
        public void Extend_curve_lengthens_the_curve_at_the_side()
        {
            var c = Run.Component("ExtendCurve", "Crv=line({1,0,0},{2,0,0})", "lenght=1", "side=1", "style=0", "mode=0");
            var k = (Curve)c.Values(0).Single();
            // Lengthened by 1 at side 1, the line runs from x=0 to 2: 2 long, with its start moved
            // to the origin.
            Assert.Equal(2, k.GetLength(), 6);
            Assert.Equal(new Point3d(0, 0, 0), k.PointAtStart);
        }

        [Fact]
        public void Curve_region_finds_the_overlap_and_both_remainders_of_two_squares()
        {
            var c = Run.Component("CurveRegion", "Crvs=rectangle({0,0,0},4,4)|rectangle({2,2,0},4,4)", "combineRg=false");
            // Left apart, the regions are the 2×2 overlap of perimeter 8 and the two L-shaped
            // remainders of 16 each.
            Assert.Equal(new[] { 8.0, 16, 16 }, c.Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 6)).OrderBy(v => v));
            // Combined, the regions are one outline.
            var combined = Run.Component("CurveRegion", "Crvs=rectangle({0,0,0},4,4)|rectangle({2,2,0},4,4)", "combineRg=true").Values(0).Cast<Curve>();
            // Combined, the three regions merge into the union outline of 16+16-8 = 24.
            Assert.Equal(new[] { 24.0 }, combined.Select(k => Math.Round(k.GetLength(), 6)));
        }

        [Fact]
        public void Curve_region_2_keeps_the_regions_holding_the_points()
        {
            var c = Run.Component("CurveRegion_", "Crvs=rectangle({0,0,0},4,4)|rectangle({2,2,0},4,4)", "Pl={0,0,0}", "Pts={3,3,0}|{1,1,0}", "comb?=false");
            // (3,3,0) falls in the overlap, of perimeter 8, and (1,1,0) in the first square's
            // remainder, of perimeter 16, so only these two regions are kept.
            Assert.Equal(new[] { 8.0, 16 }, c.Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 6)).OrderBy(v => v));
            // Combined, the two held regions are the first square.
            var combined = Run.Component("CurveRegion_", "Crvs=rectangle({0,0,0},4,4)|rectangle({2,2,0},4,4)", "Pl={0,0,0}", "Pts={3,3,0}|{1,1,0}", "comb?=true").Values(0).Cast<Curve>();
            // The overlap plus the first square's remainder is the first square, perimeter 16.
            Assert.Equal(new[] { 16.0 }, combined.Select(k => Math.Round(k.GetLength(), 6)));
        }

        [Fact]
        public void Extremes_finds_the_highest_and_lowest_points_along_the_vector()
        {
            var c = Run.Component("Extremes+", "Curve=polyline({0,0,0},{2,0,4},{4,0,-1},{6,0,0})", "Vector={0,0,1}");
            // Along +Z the highest vertex is (2,0,4) and the lowest is (4,0,-1); the interior
            // vertices win over the ends.
            Assert.Equal(new Point3d(2, 0, 4), (Point3d)c.Values(0).Single());
            Assert.Equal(new Point3d(4, 0, -1), (Point3d)c.Values(1).Single());
        }

        [Fact]
        public void Curve_from_cross_sections_joins_the_matching_division_points_of_the_profiles()
        {
            var c = Run.Component("Curve cross sec2", "Crv=line({0,0,0},{4,0,0})|line({0,2,1},{4,2,1})|line({0,4,0},{4,4,0})", "C?=4", "Cl?=false", "D=2");
            // C?=4 divides each profile into four spans, giving five points per profile, and one
            // curve is drawn through each matching set, so there are five curves.
            Assert.Equal(5, c.Values(0).Count);
            // Output 1 lists the points division by division, one point per profile, so items 3 to
            // 5 are the second division, x=1 on each of the three profiles.
            Assert.Equal(new[] { new Point3d(1, 0, 0), new Point3d(1, 2, 1), new Point3d(1, 4, 0) }, c.Values(1).Skip(3).Take(3).Cast<Point3d>());
        }

        [Fact]
        public void Lotfollah_draws_one_curve_per_number()
        {
            // Output 0 holds exactly N curves.
            Assert.Equal(5, Run.Component("lotfollah", "N=5").Values(0).Count);
            Assert.Equal(3, Run.Component("lotfollah", "N=3").Values(0).Count);
            // Single sectors joined within the document tolerance close into rings.
            var rings = Run.Component("lotfollah", "dens=4", "comp=2", "N=3", "step=50").Values(0).Cast<Curve>().ToList();
            Assert.All(rings, r => Assert.True(r.IsClosed));
            // The three ring lengths are pinned to three decimals, so any change to the pattern's
            // geometry shows here.
            Assert.Equal(new[] { 25.218, 27.671, 33.337 }, rings.Select(r => Math.Round(r.GetLength(), 3)));
        }

        [Fact]
        public void Force_point_pulls_the_points_inside_the_attractor_out_and_curves_each_row()
        {
            // A 5 x 3 grid, a branch a row; (2,1) is pulled to its nearest outside point, then half way back.
            string rows = string.Join(";", Enumerable.Range(0, 3).Select(r => string.Join("|", Enumerable.Range(0, 5).Select(x => $"{{{x},{r},0}}"))));
            // With five points a row, item 7 of the flattened output is row 1, column 2: the point
            // (2,1,0) at the attractor's centre.
            var c = Run.Component("forcePoint", "Pts=" + rows, "Attr=circle({2,1,0},0.5)", "Amp=0.5");
            Assert.Equal("{2, 0.5, 0}", c.Texts(0)[7]);
            // Output 1 has one curve per row, three, and output 2 has five items.
            Assert.Equal((3, 5), (c.Values(1).Count, c.Values(2).Count));
        }

        [Fact]
        public void Smooth_curve_moves_the_inner_points_towards_their_neighbours_on_the_chosen_axes()
        {
            const string zigzag = "Crv=polyline({0,0,0},{1,2,0},{2,0,0},{3,2,0},{4,0,0})";
            // The inner points move at once, each to the average of its original neighbours:
            // (1,2)→(1,0), (2,0)→(2,2), (3,2)→(3,0). The result 1+√5+√5+1 = 2+2√5 shows the moves
            // use the original positions, not ones already moved.
            Assert.Equal(2 + 2 * Math.Sqrt(5), ((Curve)Run.Component("SmoothCurve", zigzag, "f=1").Values(0).Single()).GetLength(), 6);
            // With Y off only x is averaged, and each inner x already equals its neighbours' mean,
            // so the zigzag keeps its length of 4√5.
            Assert.Equal(4 * Math.Sqrt(5), ((Curve)Run.Component("SmoothCurve", zigzag, "f=1", "Y=false").Values(0).Single()).GetLength(), 6);
        }

        private static double Distance(Curve curve, Point3d point)
        {
            // The bool that ClosestPoint returns is ignored, so a failed search measures from
            // whatever t it leaves.
            curve.ClosestPoint(point, out double t);
            return curve.PointAt(t).DistanceTo(point);
        }

        [Fact]
        public void Soft_edit_curve_moves_the_point_at_t_by_delta_and_leaves_the_far_part()
        {
            var c = Run.Component("Soft Edit Curve", "Crv=line({0,0,0},{10,0,0})", "d={0,2,0}", "len=3");
            var edited = (Curve)c.Values(0).Single();
            // The line's point at x=5 is moved by d to (5,2,0), so the edited curve must pass
            // through that point.
            Assert.Equal(0, Distance(edited, new Point3d(5, 2, 0)), 6);
            Assert.Equal(0, Distance((Curve)c.Preview().Single().Geometry, new Point3d(5, 2, 0)), 6);  // the edited curve is drawn
            // (1,0,0) lies 4 from x=5, more than len=3, so that part of the line is left where it
            // was.
            Assert.Equal(0, Distance(edited, new Point3d(1, 0, 0)), 6);
        }

        [Fact]
        public void Curve_fit_uses_fewer_points_for_a_looser_tolerance_and_stays_within_it()
        {
            const string zigzag = "Crv=polyline({0,0,0},{1,2,0},{2,0,0},{3,2,0},{4,0,0})";
            var tight = ((Curve)Run.Component("Curve Fit", zigzag, "d=3", "fTol=0.05").Values(0).Single()).ToNurbsCurve();
            var loose = ((Curve)Run.Component("Curve Fit", zigzag, "d=3", "fTol=0.5").Values(0).Single()).ToNurbsCurve();
            // The looser tolerance must need fewer control points than the tighter one.
            Assert.True(loose.Points.Count < tight.Points.Count);
            // The tight fit must pass within 0.05 of the zigzag's peak at (1,2,0).
            Assert.True(Distance(tight, new Point3d(1, 2, 0)) <= 0.05);
            // A closed curve is fitted too, as a closed curve within the tolerance.
            var circle = (Curve)Run.Component("Curve Fit", "Crv=circle({0,0,0},5)", "d=3", "fTol=0.01").Values(0).Single();
            Assert.True(circle.IsClosed);
            // The circle's length 10π is checked to one decimal place, as the fit only has to lie
            // within 0.01.
            Assert.Equal(10 * Math.PI, circle.GetLength(), 1);
        }

        [Fact]
        public void Rebuild_curve_split_at_kinks_keeps_the_corner()
        {
            var rebuilt = (Curve)Run.Component("RebuildCurve+", "Crv=polyline({0,0,0},{4,0,0},{4,4,0})", "N=6").Values(0).Single();
            // Splitting at the kink keeps the corner at (4,0,0) on the rebuilt curve.
            Assert.Equal(0, Distance(rebuilt, new Point3d(4, 0, 0)), 6);
            // A length of 8, the two legs of 4, means each leg stays straight after the rebuild.
            Assert.Equal(8, rebuilt.GetLength(), 6);
            // The given degree holds beside another kind of component whose fifth input is empty.
            var c = Run.Component("RebuildCurve+", "Crv=polyline({0,0,0},{4,0,0},{4,4,0},{8,4,0})", "N=6", "Spl=false", "Deg=3");
            // Another component is added to the same document and the solution is run again; the
            // degree must still be 3 afterwards.
            c.OnPingDocument().AddObject(FlexibilityHost.Host.Find("Bake_With_Texture_").CreateInstance(), false);
            c.ExpireSolution(true);
            Assert.Equal(3, ((Curve)c.Values(0).Single()).Degree);
        }

        [Fact]
        public void Fillet_poly_curve_rounds_or_chamfers_the_corner()
        {
            const string corner = "Crv=polyline({0,0,0},{10,0,0},{10,10,0})";
            foreach (var force in new[] { "frc?=true", "frc?=false" })
                Assert.Equal(16 + Math.PI, ((Curve)Run.Component("FilletPolyCurve", corner, "R=2", force).Values(0).Single()).GetLength(), 6);
            // The chamfer replaces that arc with a diagonal of 2√2.
            Assert.Equal(16 + 2 * Math.Sqrt(2), ((Curve)Run.Component("FilletPolyCurve", corner, "R=2", "cha?=true").Values(0).Single()).GetLength(), 6);
        }

        [Fact]
        public void Blend_arc_line_turns_by_arcs_of_the_radius_joined_by_a_tangent_line()
        {
            var blend = (Curve)Run.Component("Blend Arc Line", "PtA={0,0,0}", "VectA={1,0,0}", "PtB={0,10,0}", "VectB={-1,0,0}", "Radius=2").Values(0).Single();
            // A radius-2 arc turns from +x to +y ending at (2,2,0), a line runs to (2,8,0) and a
            // second arc turns to -x, ending at (0,10,0). That is two quarter circles of π each
            // plus a line of 10-2-2 = 6.
            Assert.Equal(6 + 2 * Math.PI, blend.GetLength(), 6);
            // The tangent line runs along x=2, so its midpoint (2,5,0) must lie on the blend.
            Assert.Equal(0, Distance(blend, new Point3d(2, 5, 0)), 6);
        }

        [Fact]
        public void Close_curve_with_a_blend_arc_closes_the_curve()
        {
            var closed = (Curve)Run.Component("Close Curve", "Crv=polyline({0,0,0},{10,0,0},{10,10,0})", "st=3", "R=1").Values(0).Single();
            // The polyline's ends lie apart, and with st=3 and R=1 the result must close.
            Assert.True(closed.IsClosed);
            // Extended as the style says: a line, an arc tangent to the end (a half circle here) or a smooth curve leaving along it.
            const string u = "Crv=polyline({0,5,0},{0,0,0},{10,0,0},{10,5,0})";
            // The U is 5+10+5 = 20 long. A straight line across its 10-wide mouth makes 30.
            Assert.Equal(30, ((Curve)Run.Component("Close Curve", u, "st=0").Values(0).Single()).GetLength(), 6);
            // An arc tangent to both ends spans the 10-wide mouth as a half circle of radius 5,
            // adding 5π.
            Assert.Equal(20 + 5 * Math.PI, ((Curve)Run.Component("Close Curve", u, "st=1").Values(0).Single()).GetLength(), 6);
            var smooth = (Curve)Run.Component("Close Curve", u, "st=2").Values(0).Single();
            Assert.True(smooth.IsClosed);
            // The smooth close must be longer than the straight 30 and no longer than the half
            // circle.
            Assert.InRange(smooth.GetLength(), 30.5, 20 + 5 * Math.PI);
        }

        [Fact]
        public void Blend_curve_runs_from_curve_a_to_curve_b()
        {
            var c = Run.Component("Blend Curve", "CrvA=line({0,0,0},{5,0,0})", "CrvB=line({10,5,0},{10,10,0})", "flA=false", "flB=false", "RevA=false", "RevB=false", "revAB=false", "revBB=false");
            var blend = (Curve)c.Values(1).Single();
            // The blend in output 1 starts on CrvA's line at y=0 and ends on CrvB's line at x=10.
            Assert.Equal(0, blend.PointAtStart.Y, 6);
            Assert.Equal(10, blend.PointAtEnd.X, 6);
            // A flip turns a copy: the wired curve keeps its direction and a new solve gives the same blend.
            var flipped = Run.Component("Blend Curve", "CrvA=line({0,0,0},{5,0,0})", "CrvB=line({10,5,0},{10,10,0})", "flA=true", "flB=false", "RevA=false", "RevB=false", "revAB=false", "revBB=false");
            var first = ((Curve)flipped.Values(1).Single()).PointAtStart;
            flipped.ExpireSolution(true);
            // Solving again must give the same start point, as it would not if the flip were
            // applied to the wired input each time.
            Assert.Equal(first, ((Curve)flipped.Values(1).Single()).PointAtStart);
            // The input's own curve still starts at the origin after the flipped solve.
            Assert.Equal(new Point3d(0, 0, 0), ((Curve)flipped.Params.Input[0].VolatileData.AllData(true).Single().ScriptVariable()).PointAtStart);
        }

        [Fact]
        public void Apply_uv_curves_stretches_the_curve_over_the_surface_domain()
        {
            var mapped = (Curve)Run.Component("Apply UV Curves", "Crv=circle({0,0,0},1)", "Srf=surface({0,0,0},{10,0,0},{10,10,5},{0,10,5})").Values(0).Single();
            // The curve's bounding square is stretched over the surface domain, so the circle's
            // lowest point (0,-1) maps to the middle of the first edge, (5,0,0).
            Assert.True(Distance(mapped, new Point3d(5, 0, 0)) < 1e-3);
            // Its rightmost point (1,0) maps to the middle of the edge from (10,0,0) to (10,10,5),
            // which is (10,5,2.5).
            Assert.True(Distance(mapped, new Point3d(10, 5, 2.5)) < 1e-3);
        }

        [Fact]
        public void Divide_area_slides_the_splitter_to_cut_equal_parcels_by_either_boolean_path()
        {
            // The 20×10 rectangle is 200 in area, so four parcels should be 50 each; the range of
            // ±0.2 allows for the slide tolerance t.
            var c = Run.Component("Divide_Area", "Curve=rectangle({0,0,0},20,10)", "Spilter=line({-5,12,0},{25,12,0})", "div=4", "m?=0", "t=0.01");
            for (int pass = 0; pass < 2; pass++)
            {
                var parcels = c.Values(0).Cast<Curve>().ToList();
                Assert.Equal(4, parcels.Count);
                Assert.All(parcels, p => Assert.InRange(AreaMassProperties.Compute(p).Area, 49.8, 50.2));
                // Clicking " FastItem" switches to the other boolean path, so the second pass
                // checks the same parcels by that path.
                c.Click(" FastItem");
            }
            // The arrow is flowed along frames carried without turning, so it stays flat.
            var arrow = (Curve)Run.Component("Divide_Area", "Curve=rectangle({0,0,0},10,10)", "Spilter=line({-5,12,0},{15,12,0})", "div=3", "m?=0", "t=0.01").Values(1).Single();
            // A bounding box with no depth in z shows the arrow stayed in the XY plane.
            Assert.Equal(0, arrow.GetBoundingBox(true).Diagonal.Z, 6);
        }

        [Fact]
        public void Curve_from_2_views_meets_the_top_and_front_sweeps()
        {
            var curve = (Curve)Run.Component("Curve_from_2_views", "v-A={0,0,1}", "v-B={0,1,0}", "crvA =line({0,0,0},{10,10,0})", "crvB =line({0,0,0},{10,0,5})").Values(0).Single();
            // The top-view sweep along Z and the front-view sweep along Y meet along the line from
            // the origin to (10,10,5).
            Assert.True(curve.PointAtStart.DistanceTo(Point3d.Origin) < 1e-6 && curve.PointAtEnd.DistanceTo(new Point3d(10, 10, 5)) < 1e-6);
            // That line is √(10²+10²+5²) = √225 = 15 long.
            Assert.Equal(15, curve.GetLength(), 6);
        }

        [Fact]
        public void Ribbon_offset_gives_the_offset_its_cross_sections_and_the_strips_between()
        {
            var c = Run.Component("RibbonOffset", "Crv=polyline({0,0,0},{10,0,0},{10,10,0})", "d=2", "dPoint={5,5,0}", "norm={0,0,1}", "B?=false", "t=0.001");
            // Offset 2 toward the inside of the corner, the legs shrink from 10 to 8 each, 16 in
            // all.
            Assert.Equal(16, ((Curve)c.Values(0).Single()).GetLength(), 6);
            // The cross-sections are 2 at each end and 2√2 ≈ 2.828427 across the corner, where the
            // offset sits diagonally from the corner.
            Assert.Equal(new[] { 2, 2.828427, 2 }, c.Values(1).Cast<Curve>().Select(x => System.Math.Round(x.GetLength(), 6)));
            // One strip is made per segment of the two-segment polyline.
            Assert.Equal(2, c.Values(2).Count);
            // Both sides of a straight line: one offset each way.
            var both = Run.Component("RibbonOffset", "Crv=line({0,0,0},{10,0,0})", "d=2", "dPoint={5,5,0}", "norm={0,0,1}", "B?=true", "t=0.001").Values(0).Cast<Curve>();
            // Both sides of the line along x give offsets whose midpoints sit at y=2 and y=-2.
            Assert.Equal(new[] { 2.0, -2 }, both.Select(k => Math.Round(k.PointAt(k.Domain.Mid).Y, 6)));
        }

        [Fact]
        public void Center_line_keeps_the_voronoi_edges_inside_the_outline_joined_along_its_middle()
        {
            var curves = Run.Component("CenterLine", "Crv=rectangle({0,0,0},20,4)", "L=1", "Tol=0.1", "R=32", "J?=true").Values(0).Cast<Curve>().ToList();
            // Every kept edge must lie within the 20×4 outline's box.
            Assert.All(curves, c => Assert.True(new BoundingBox(0, 0, 0, 20, 4, 0).Contains(c.GetBoundingBox(true), false)));
            var middle = curves.Where(c => c.GetBoundingBox(true).Min.Y > 1.99 && c.GetBoundingBox(true).Max.Y < 2.01);
            // The edges lying on y=2, the middle of the strip, must add up to at least 12 along
            // it.
            Assert.True(middle.Sum(c => c.GetLength()) >= 12);
        }

        [Fact]
        public void Evaluate_curve_adds_the_ends_and_mirrored_parameters_once_each_in_order()
        {
            // The t values are read as fractions of the curve: 0.5, 0.2 and 0.2, mirrored to 0.8,
            // plus both ends, sorted and with duplicates removed, give 0, 0.2, 0.5, 0.8 and 1,
            // which are x = 0, 2, 5, 8 and 10 on the 10-long line.
            var points = Run.Component("Evaluate_Curve", "C=line({0,0,0},{10,0,0})", "t=0.5|0.2|0.2", "Sym=true", "SE=true", "Sort=true", "Unique=true").Values(0).Cast<Point3d>();
            Assert.Equal(new[] { 0.0, 2, 5, 8, 10 }, points.Select(p => System.Math.Round(p.X, 9)));
        }

        [Fact]
        public void Point_in_curves_tells_inside_outside_and_on_the_curve()
        {
            // Each call joins output 0's code to output 1's word, so one string checks both
            // outputs.
            string Side(string point) { var c = Run.Component("Point_in_Curves_", "Point=" + point, "Curves=rectangle({0,0,0},10,10)", "Text Size=1", "Color=255,0,0"); return c.Texts(0).Single() + c.Texts(1).Single(); }
            // The codes as the output describes them: 0 outside, 1 coincident, 2 inside.
            Assert.Equal(new[] { "2Inside", "0Outside", "1Coincident" }, new[] { Side("{5,5,0}"), Side("{20,5,0}"), Side("{10,5,0}") });
        }

        [Fact]
        public void Split_join_gives_a_joint_stub_along_each_line_at_each_node_and_the_lines_shortened_by_it()
        {
            var c = Run.Component("Split_join", "L=line({0,0,0},{10,0,0})|line({10,0,0},{10,10,0})|line({0,0,0},{0,10,0})", "Dist=2");
            var joints = c.Values(0).Cast<Line>().ToList();
            // Each of the three lines gets a joint stub at both ends, six in all, each 2 long.
            Assert.Equal(6, joints.Count);
            Assert.All(joints, j => Assert.Equal(2, j.Length, 9));
            // The origin is shared by the first and third lines, so two stubs start there.
            Assert.Equal(2, joints.Count(j => j.From == Point3d.Origin));
            // At (10,0,0) the second line's stub runs 2 up along it.
            Assert.Contains(new Line(new Point3d(10, 0, 0), new Point3d(10, 2, 0)), joints);
            // Output 1 keeps each line with 2 cut from both ends, in input order: 2 to 8 along x,
            // and 2 to 8 up each vertical line.
            Assert.Equal(new[] { new Line(new Point3d(2, 0, 0), new Point3d(8, 0, 0)), new Line(new Point3d(10, 2, 0), new Point3d(10, 8, 0)), new Line(new Point3d(0, 2, 0), new Point3d(0, 8, 0)) }, c.Values(1).Cast<Line>());
        }

        /// <summary>The field value at the remeshed vertices nearest each point (on the outlines).</summary>
        private static double[] TweenValues(string curves, params Point3d[] at)
        {
            // m off=true makes output 1 a mesh that carries the field in its texture coordinates.
            var c = Run.Component("TweenCloseCurves", "Crvs=" + curves, "Length=0.5", "Count=3", "m off=true");
            var mesh = (Mesh)c.Values(1).Single();
            // For each point the nearest vertex is found by ordering every vertex by distance, and
            // its texture Y is taken as the field value.
            return at.Select(p => (double)mesh.TextureCoordinates[Enumerable.Range(0, mesh.Vertices.Count).OrderBy(i => p.DistanceTo(mesh.Vertices[i])).First()].Y).ToArray();
        }

        [Fact]
        public void Tween_close_curves_draws_contours_between_the_outline_and_the_hole()
        {
            var c = Run.Component("TweenCloseCurves", "Crvs=circle({0,0,0},5)|circle({0,0,0},2)", "Length=0.5", "Count=3");
            // Both end points of every contour are measured from the shared centre.
            var radii = c.Values(0).Cast<Curve>().SelectMany(k => new[] { k.PointAtStart, k.PointAtEnd }).Select(p => p.DistanceTo(Point3d.Origin)).ToList();
            Assert.NotEmpty(radii);
            // Contours lie strictly between the hole at radius 2 and the outline at 5, within 0.1
            // of neither.
            Assert.All(radii, r => Assert.InRange(r, 2.1, 4.9));
            // Output 2 holds two items.
            Assert.Equal(2, c.Values(2).Count);
            // The field reads 0 on the outer circle at (5,0,0) and 1 on the hole at (2,0,0).
            Assert.Equal(new[] { 0.0, 1.0 }, TweenValues("circle({0,0,0},5)|circle({0,0,0},2)", new Point3d(5, 0, 0), new Point3d(2, 0, 0)));
            // Each level's pieces join within the document tolerance into one closed loop.
            var loops = Run.Component("TweenCloseCurves", "Crvs=rectangle({0,0,0},10,10)|rectangle({3,3,0},4,4)", "Length=0.5", "Count=3", "m off=true").Values(0).Cast<Curve>().ToList();
            // Count=3 gives three levels, each a single closed loop between the two rectangles.
            Assert.Equal(3, loops.Count);
            Assert.All(loops, k => Assert.True(k.IsClosed));
        }

        [Fact]
        public void Tween_close_curves_holds_the_longest_outline_at_zero_and_every_hole_at_one()
        {
            // The 5-radius circle is the longest outline and reads 0, while points on the two
            // smaller circles, the holes, both read 1.
            Assert.Equal(new[] { 0.0, 1.0, 1.0 }, TweenValues("circle({0,0,0},5)|circle({-2.5,0,0},1)|circle({2.5,0,0},1.5)", new Point3d(0, 5, 0), new Point3d(-2.5, 1, 0), new Point3d(2.5, 1.5, 0)));
        }
    }
}
