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
            var c = Run.Component("Arc", "C={0,0,0}", "S={2,0,0}", "E={0,2,0}");
            var arc = (Arc)c.Values(0).Single();
            Assert.Equal(2, arc.Radius, 9);
            Assert.Equal(Math.PI / 2, arc.Angle, 9);
            Assert.Equal(0, arc.EndPoint.DistanceTo(new Point3d(0, 2, 0)), 9);
            var byAngle = Run.Component("Arc", "C={0,0,0}", "S={2,0,0}", "E={0,2,0}", "Ang=90");
            Assert.Equal(0, ((Line)byAngle.Values(1)[1]).To.DistanceTo(new Point3d(0, -2, 0)), 9);
        }

        [Fact]
        public void Curve_orientation_tells_counterclockwise_from_clockwise()
        {
            Assert.Equal(1, Run.Component("CurveOrientation", "Crv=polyline({0,0,0},{1,0,0},{1,1,0},{0,0,0})").Values(1).Single());
            Assert.Equal(-1, Run.Component("CurveOrientation", "Crv=polyline({0,0,0},{1,1,0},{1,0,0},{0,0,0})").Values(1).Single());
        }

        [Fact]
        public void Fractal_tree_starts_with_a_root_of_the_root_height()
        {
            var c = Run.Component("FractalTree_OBSOLETE", "n=2");
            var curves = c.Values(0).Cast<Curve>().ToList();
            Assert.True(curves.Count > 1);
            Assert.Equal(2.5, curves[0].GetLength(), 6);
        }

        [Fact]
        public void Grids_quad_mode_gives_a_cell_per_ring_and_sector()
        {
            var cells = Run.Component("Grids", "Er=2", "Ep=4", "mode=2").Values(0).Cast<Curve>().ToList();
            Assert.Equal(8, cells.Count);
            Assert.All(cells, cell => Assert.True(cell.IsClosed));
            Assert.Equal(2 + 3 * Math.Sqrt(2), cells[0].GetLength(), 6);
            Assert.Equal(2 + 5 * Math.Sqrt(2), cells[7].GetLength(), 6);
        }

        [Fact]
        public void Line_2_side_mirrors_the_start_when_both_sides_are_on()
        {
            var both = (Curve)Run.Component("Line2side", "St={0,0,0}", "End={1,0,0}").Values(0).Single();
            Assert.Equal(new Point3d(-1, 0, 0), both.PointAtStart);
            Assert.Equal(1, ((Curve)Run.Component("Line2side", "St={0,0,0}", "End={1,0,0}", "2s⇅=false").Values(0).Single()).GetLength(), 9);
        }

        [Fact]
        public void Random_rectangle_splits_the_rectangle_into_pieces_that_tile_it()
        {
            var c = Run.Component("Random_Rectangle", "Lx=19", "Ly=15", "Ma=1", "Mb=1", "Mc=1", "Md=1");
            var pieces = c.Values(0).Cast<Curve>().ToList();
            Assert.Equal(pieces.Count, Convert.ToInt32(c.Values(1).Single()));
            Assert.Equal(4 * 19 * 15, pieces.Sum(p => { var b = p.GetBoundingBox(true); return b.Diagonal.X * b.Diagonal.Y; }), 6);
        }

        [Fact]
        public void Spiral_ngon_shortens_each_edge_by_the_gap()
        {
            var spiral = (Curve)Run.Component("SpiralNgon", "len=6.85", "n=2", "Seg=4", "gap=0.08").Values(0).Single();
            Assert.Equal(6.77 + 6.69 + 6.61 + 6.53, spiral.GetLength(), 6);
        }
    }
}
