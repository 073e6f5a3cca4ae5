using System.Linq;
using Xunit;

namespace Flexibility.Tests
{
    public class SurfaceTests
    {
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
            var c = Run.Component("ShrinkTrimmedSrf", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})");
            Assert.Equal(new object[] { false }, c.Values(2));
            Assert.Equal(100, ((Rhino.Geometry.Brep)c.Values(0).Single()).GetBoundingBox(true).Diagonal.X * 10, 6);
        }
    }
}
