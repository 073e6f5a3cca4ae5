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
            var mesh = (Mesh)Run.Component("hexagonMesh", "pl=polyline({0,0,0},{1,0,0},{1.5,0.866,0},{1,1.732,0},{0,1.732,0},{-0.5,0.866,0},{0,0,0})").Values(0).Single();
            Assert.True(mesh.Faces.Count >= 6);
            Assert.True(mesh.IsValid);
        }
    }
}
