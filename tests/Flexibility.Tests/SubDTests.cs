using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class SubDTests
    {
        private const string Cylinder = "S=cylinder({0,0,0},1,2)";

        [Fact]
        public void Subdivide_splits_every_face_in_four_count_times()
        {
            Assert.Equal(24, ((SubD)Run.Component("Subdivide", Cylinder, "C?=0").Values(0).Single()).Faces.Count);
            Assert.Equal(96, ((SubD)Run.Component("Subdivide", Cylinder, "C?=1").Values(0).Single()).Faces.Count);
        }

        [Fact]
        public void Subdivide_subd_subdivides_chosen_faces_then_the_whole()
        {
            // One quad split in four; then its four neighbours are pentagons, split in five.
            var chosen = (SubD)Run.Component("Subdivide_Subd", Cylinder, "Fac?=2", "Lop=1", "Cont?=0").Values(0).Single();
            Assert.Equal(24 + 3, chosen.Faces.Count);
            var whole = (SubD)Run.Component("Subdivide_Subd", Cylinder, "Fac?=2", "Lop=1", "Cont?=1").Values(0).Single();
            Assert.Equal(4 * 5 + 19 * 4 + 4 * 4, whole.Faces.Count);
        }

        [Fact]
        public void Subd_tag_dispatch_matches_the_tag_of_the_mode()
        {
            Assert.Equal(new object[] { true, false, false }, Run.Component("SubdTagDispatch", "SubdTag=crease|Crease|smooth", "m=0").Values(0));
            Assert.Equal(new object[] { false, false, true }, Run.Component("SubdTagDispatch", "SubdTag=crease|Crease|smooth", "m=7").Values(0));
        }

        [Fact]
        public void Subd_vertex_transform_moves_the_vertex_with_the_id()
        {
            var subd = (SubD)Run.Component("SubD_Vertex_Transform", Cylinder, "Pts={0,0,5}", "indx=1").Values(0).Single();
            Assert.Equal(new Point3d(0, 0, 5), subd.Vertices.Find(1).ControlNetPoint);
        }
    }
}
