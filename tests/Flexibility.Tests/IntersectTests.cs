/*
 * Checks the collision components by solving each from geometry written as name=value text and
 * asserting on its outputs. In these assertions output 0 holds the touching items, output 1 the
 * apart ones, and output 2 one true/false flag per input. Several tests share the Overlapping set,
 * so the expected flag pattern is true, true, false. The last test checks the mover by pairwise
 * bounding-box overlap.
 */
using System.Linq;
using Xunit;

namespace Flexibility.Tests
{
    public class IntersectTests
    {
        [Fact]
        public void Collision_many_many_curve_sorts_curves_that_touch_another_from_those_that_do_not()
        {
            // The first two lines cross at (1,0,0), and the third lies at y = 5, clear of both, so
            // two touch and one is apart.
            var c = Run.Component("Collision_Many_Many_Curve", "Cr=line({0,0,0},{2,0,0})|line({1,-1,0},{1,1,0})|line({5,5,0},{6,5,0})");
            Assert.Equal(2, c.Values(0).Count);
            Assert.Single(c.Values(1));
            Assert.Equal(new object[] { true, true, false }, c.Values(2));
            // The touching curves come out in their input order.
            Assert.Equal(new[] { 0.0, 1 }, Run.Component("Collision_Many_Many_Curve", "Cr=line({0,0,0},{3,0,0})|line({1,-1,0},{1,1,0})").Values(0).Cast<Rhino.Geometry.Curve>().Select(k => k.PointAtStart.X));
        }

        /// <summary>
        /// The first two boxes share the cube from 1 to 2 on every axis, and the third, from 5 to
        /// 6, is clear of both.
        /// </summary>
        private const string Overlapping = "box({0,0,0},{2,2,2})|box({1,1,1},{3,3,3})|box({5,5,5},{6,6,6})";

        [Fact]
        public void Collision_many_many_brep_and_mesh_find_the_touching_solids()
        {
            Assert.Equal(new object[] { true, true, false }, Run.Component("Collision_Many_Many_Brep", "Br=" + Overlapping).Values(2));
            Assert.Equal(new object[] { true, true, false }, Run.Component("Collision_Many_Many_Mesh", "Ms=" + Overlapping).Values(2));
            // The combined form splits the same set into two touching items in output 0 and one
            // apart in output 1.
            var combined = Run.Component("Collision_Many_Many_Brep_Combined", "Br=" + Overlapping);
            Assert.Equal(2, combined.Values(0).Count);
            Assert.Single(combined.Values(1));
        }

        [Fact]
        public void Collision_intersect_group_branches_the_solids_by_what_they_touch()
        {
            var c = Run.Component("Collision_Intersect_Group", "B=" + Overlapping);
            // The three solids are split over exactly two branches and none is dropped.
            Assert.Equal(new[] { "{0}", "{1}" }, c.Paths(2));
            Assert.Equal(3, c.Values(2).Count);
        }

        [Fact]
        public void Collision_many_many_and_its_custom_forms_sort_touching_from_apart()
        {
            Assert.Equal(new object[] { true, true, false }, Run.Component("Collision_Many_Many", "G=" + Overlapping).Values(2));
            // The line at x = y = 4 passes about 5.66 units (√32) from the sphere's centre, more
            // than its radius 5, so neither is flagged.
            Assert.Equal(new object[] { false, false }, Run.Component("Collision_Many_Many", "G=sphere({0,0,0},5)|line({4,4,-10},{4,4,10})").Values(2));
            // An extrusion in the second list is tested against each of the first.
            var rod = new Grasshopper.Kernel.Types.GH_Extrusion(Rhino.Geometry.Extrusion.Create(new Rhino.Geometry.Circle(new Rhino.Geometry.Point3d(0, 0, -5), 1).ToNurbsCurve(), 10, true));
            var mix = Run.Tree((new Grasshopper.Kernel.Data.GH_Path(0), new object[] { rod }));
            // mix is fed to input 1. The line along the x axis runs through the rod, and the one
            // from x = 20 to 30 does not.
            Assert.Equal(new object[] { true, false }, Run.WithTree("Collision_Many_Many", 1, mix, "G=line({-5,0,0},{5,0,0})|line({20,0,0},{30,0,0})").Values(2));
            Assert.Equal(new object[] { true, true, false }, Run.Component("Collision_Many_Many_Curve_Custom", "Crv=line({0,0,0},{2,0,0})|line({1,-1,0},{1,1,0})|line({5,5,0},{6,5,0})").Values(2));
            Assert.Equal(new object[] { true, true, false }, Run.Component("Collision_Many_Many_Mesh_Custom", "M=" + Overlapping).Values(2));
        }

        [Fact]
        public void Collision_many_many_fast_flags_the_boxes_that_touch_and_the_curve_through_one()
        {
            // The two boxes overlap, and the line from x = -1 to 0.5 enters the first box, so
            // three are flagged. The box at x = 10 is the one apart, hence its minimum corner
            // (10,0,0).
            var c = Run.Component("Collision_Many_Many_OBSOLETE", "G=box({0,0,0},{2,2,2})|box({1,1,1},{3,3,3})|box({10,0,0},{11,1,1})|line({-1,1,1},{0.5,1,1})", "cSe=2", "Mp=1");
            Assert.Equal((3, 1), (c.Values(0).Count, c.Values(1).Count));
            Assert.Equal(new Rhino.Geometry.Point3d(10, 0, 0), ((Rhino.Geometry.Brep)c.Values(1).Single()).GetBoundingBox(true).Min);
        }

        [Fact]
        public void Solved_intersection_move_moves_boxes_apart_until_none_overlap()
        {
            var solved = Run.Component("SolvedIntersectionMove", "G=box({0,0,0},{2,2,2})|box({1,1,1},{3,3,3})|box({10,0,0},{11,1,1})").Values(3).Cast<Rhino.Geometry.Brep>().Select(b => b.GetBoundingBox(true)).ToList();
            Assert.Equal(3, solved.Count);
            for (int i = 0; i < solved.Count; i++)
                for (int j = i + 1; j < solved.Count; j++)
                {
                    var overlap = Rhino.Geometry.BoundingBox.Intersection(solved[i], solved[j]);
                    // Two boxes count as apart if their overlap is invalid or thinner than 1e-6 on
                    // some axis, so boxes left just face to face still pass.
                    Assert.True(!overlap.IsValid || overlap.Diagonal.X < 1e-6 || overlap.Diagonal.Y < 1e-6 || overlap.Diagonal.Z < 1e-6);
                }
        }
    }
}
