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
            var c = Run.Component("Isotrim_Random", "Srf=surface({0,0,0},{10,0,0},{10,10,0},{0,10,0})", "U=2", "V=2", "D=1 To 3", "n=1");
            var patches = c.Values(0).Cast<Brep>().ToList();
            Assert.True(patches.Count >= 4);
            Assert.Equal(100, patches.Sum(b => { var box = b.GetBoundingBox(true); return box.Diagonal.X * box.Diagonal.Y; }), 6);
        }
    }
}
