using System.Linq;
using Rhino;
using Xunit;

namespace Flexibility.Tests
{
    public class MatTests
    {
        [Fact]
        public void Bake_with_texture_adds_each_geometry_to_the_layer_with_a_box_mapping()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            var c = Run.Component("Bake_With_Texture_OBSOLETE", "Geo=box({0,0,0},{1,1,1})|sphere({5,0,0},1)", "Box=box({-1,-1,-1},{2,2,2})", "Bake?=true", "index?=0");
            var added = doc.Objects.Skip(before).ToList();
            Assert.Equal(2, added.Count);
            Assert.All(added, o => Assert.Equal("Default", doc.Layers[o.Attributes.LayerIndex].Name));
            Assert.Equal(new[] { "Default" }, c.Texts(0));
            Run.Component("Bake_With_Texture_OBSOLETE", "Geo=box({0,0,0},{1,1,1})", "Box=box({-1,-1,-1},{2,2,2})", "Bake?=false", "index?=0");
            Assert.Equal(before + 2, doc.Objects.Count);
        }

        [Fact]
        public void Linetype_scale_sets_the_document_linetype_scale()
        {
            Assert.Equal(new[] { 2.5 }, Run.Component("LinetypeScale", "Lts=2.5").Numbers(0));
            Assert.Equal(2.5, RhinoDoc.ActiveDoc.Linetypes.LinetypeScale);
        }
    }
}
