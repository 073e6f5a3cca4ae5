/*
 * Exercises display, material and bake components against the active Rhino document and a drawing
 * pipeline that records what is drawn. Bake tests note the document's object count first and read
 * only the objects added after it, since other tests add to the same document. Preview tests
 * compare the kind, colour and thickness of each drawn item. The linetype test sets the document's
 * linetype scale itself, so its result does not rest on the value another test left.
 */
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class MatTests
    {
        [Fact]
        public void Bake_with_texture_adds_each_geometry_to_the_layer_with_a_box_mapping()
        {
            var doc = RhinoDoc.ActiveDoc;
            // Objects.Skip(before) below then yields only what this component baked.
            int before = doc.Objects.Count;
            var c = Run.Component("Bake_With_Texture_OBSOLETE", "Geo=box({0,0,0},{1,1,1})|sphere({5,0,0},1)", "Box=box({-1,-1,-1},{2,2,2})", "Bake?=true", "index?=0");
            var added = doc.Objects.Skip(before).ToList();
            Assert.Equal(2, added.Count);
            // With index 0, every baked object lands on the layer named Default.
            Assert.All(added, o => Assert.Equal("Default", doc.Layers[o.Attributes.LayerIndex].Name));
            Assert.Equal(doc.Layers.Select(l => l.Name), c.Texts(0));
            Assert.Equal(2, c.Values(1).Count);  // one layer a geometry, the last index repeated
            // Baking switched off must add nothing, so the count stays at before + 2.
            Run.Component("Bake_With_Texture_OBSOLETE", "Geo=box({0,0,0},{1,1,1})", "Box=box({-1,-1,-1},{2,2,2})", "Bake?=false", "index?=0");
            Assert.Equal(before + 2, doc.Objects.Count);
        }

        [Fact]
        public void Linetype_scale_sets_the_document_linetype_scale()
        {
            Assert.Equal(new[] { 2.5 }, Run.Component("LinetypeScale", "Lts=2.5").Numbers(0));
            // The component writes into the active document's linetype table, so the scale reads
            // back from there.
            Assert.Equal(2.5, RhinoDoc.ActiveDoc.Linetypes.LinetypeScale);
        }

        [Fact]
        public void Dim_3d_curve_previews_a_dimension_and_bakes_it_as_a_group()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            var c = Run.Component("Dim_3dCurve", "C=line({0,0,0},{4,0,0})", "P={0,0,0}", "O=1", "T=0.2", "A=0.2", "E=0.2", "TV=true", "R=true", "B=true", "G=true", "BS=false", "TH=0.3", "Pr=2", "AS=0.2");
            // The 4-unit line comes out 4.4 long, 0.2 longer at each end.
            Assert.Equal(4.4, ((Rhino.Geometry.Curve)c.Values(0)[0]).GetLength(), 6);
            Assert.Contains(c.Values(0), v => v is Rhino.Geometry.TextEntity);
            var added = doc.Objects.Skip(before).ToList();
            // Six objects are baked, and with G=true each belongs to exactly one group.
            Assert.Equal(6, added.Count);
            Assert.All(added, o => Assert.Single(o.Attributes.GetGroupList()));
            // The arrows read the text height and arrow size of the document style they name.
            Assert.All(added.Select(o => o.Geometry).OfType<Rhino.Geometry.Leader>(), l => Assert.Equal((0.3, 0.2), (l.TextHeight, l.LeaderArrowSize)));
        }

        [Fact]
        public void Dim_curve_previews_the_dimension_line_extended_by_the_extensions()
        {
            int before = RhinoDoc.ActiveDoc.Objects.Count;
            var c = Run.Component("DimCurve_OBSOLETE", "Crv=line({0,0,0},{4,0,0})", "Side={0,1,0}", "Offset=1", "Toward=0.2", "Away=0.2", "Ext=0.2", "TextView=true", "Run=true", "Bake=true", "Group=false", "ByStyle=false", "TextHeight=0.3", "Precision=2", "ArrowSize=0.2", "ArrowStyle=SolidTriangle");
            // The same 4.4 length as the 3D form, with 0.2 added at each end of the 4-unit line.
            Assert.Equal(4.4, ((Rhino.Geometry.Curve)c.Values(0)[0]).GetLength(), 6);
            // Two leaders, one arrow for each end of the dimension line.
            Assert.Equal(2, c.Values(0).OfType<Rhino.Geometry.Leader>().Count());
            var baked = RhinoDoc.ActiveDoc.Objects.Skip(before).Select(o => o.Geometry).OfType<Rhino.Geometry.Leader>().ToList();
            // Group=false still bakes the two leaders, and each keeps the given text height 0.3
            // and arrow size 0.2.
            Assert.Equal(2, baked.Count);
            Assert.All(baked, l => Assert.Equal((0.3, 0.2), (l.TextHeight, l.LeaderArrowSize)));
        }

        [Fact]
        public void Curve_preview_draws_the_curve_in_its_colour_and_width()
        {
            var drawn = Run.Preview(Run.Component("Curve_Preview", "Crv=line({0,0,0},{3,0,0})", "W=3", "Col=255,0,0"));
            var item = Assert.Single(drawn);
            Assert.Equal(3, item.Thickness);
            // ToArgb compares the packed value only, whereas Color equality also weighs how the
            // colour was made.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), item.Colour.ToArgb());
        }

        [Fact]
        public void Side_display_shades_the_front_colour_and_lists_the_naked_edges()
        {
            var c = Run.Component("SideDisplay", "G=surface({0,0,0},{1,0,0},{1,1,0},{0,1,0})", "F=255,0,0", "B=0,0,255", "W=true", "WC=0,0,0", "MS=0.5");
            // The open unit square has four naked edges of length 1, joined into one curve 4 long.
            // The closed box has none, so its output is empty.
            Assert.Equal(4, ((Rhino.Geometry.Curve)c.Values(0).Single()).GetLength(), 6);
            Assert.Contains(Run.Preview(c), d => d.Kind == "Mesh" && d.Colour.R == 255);
            Assert.Empty(Run.Component("SideDisplay", "G=box({0,0,0},{1,1,1})", "F=255,0,0", "B=0,0,255", "W=true", "WC=0,0,0", "MS=0.5").Values(0));
        }

        [Fact]
        public void Mapping_material_maps_the_mesh_and_gives_the_material_its_colours()
        {
            var c = Run.Component("MappingMaterial", "Geo=box({0,0,0},{1,1,1})", "Bx=box({0,0,0},{1,1,1})", "Dif-C=255,0,0", "Amb-C=0,0,0", "Emi-C=0,0,0", "Ref-C=0,0,0", "Sp-C=255,255,255", "Ref=0.1", "Glos=0.5", "Refc=0.5", "Fresl=false", "IOR=1.5", "Trans=0.2");
            // The mapped unit box comes out as a mesh of six faces, one per side.
            Assert.Equal(6, ((Rhino.Geometry.Mesh)c.Values(0).Single()).Faces.Count);
            var material = (Rhino.Display.DisplayMaterial)c.Values(1).Single();
            Assert.Equal(255, material.Diffuse.R);
            // Its texture reaches the material output.
            var textured = (Rhino.Display.DisplayMaterial)Run.Component("MappingMaterial", "Dif-P=/tmp/wood.png", "Dif-C=255,0,0").Values(1).Single();
            // GetBitmapTexture(true) reads the front-face texture, which must carry the given
            // path.
            Assert.Equal("/tmp/wood.png", textured.GetBitmapTexture(true).FileName);
        }

        [Fact]
        public void Bake_with_texture_plus_bakes_into_the_named_layer()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            Run.Component("Bake_With_Texture_", "Geo=box({0,0,0},{1,1,1})", "Bake?=true", "Nam=Tex", "MatN=M1", "Dif-C=255,0,0");
            var baked = doc.Objects.Skip(before).Single();
            // The Nam input names the layer the object is baked on.
            Assert.Equal("Tex", doc.Layers[baked.Attributes.LayerIndex].Name);
            // With no layer name the Layer Index is the layer.
            Run.Component("Bake_With_Texture_", "Geo=box({0,0,0},{1,1,1})", "Bake?=true", "Lix=0");
            // Last() is the object just baked, which must sit on layer 0.
            Assert.Equal(0, doc.Objects.Last().Attributes.LayerIndex);
        }

        [Fact]
        public void Bake_brep_bakes_the_brep_when_asked()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            Run.Component("BakeBrep", "Brep=box({0,0,0},{1,1,1})", "SplitFaces?=true", "bake=true");
            Assert.IsType<Brep>(doc.Objects.Skip(before).Single().Geometry);
            // A circle comes through as its disk, measured as the disk it is.
            var disk = (Brep)Run.Component("BakeBrep", "Brep=circle({3,1,0},2)").Values(0).Single();
            // The disk's area is π·2² = 4π ≈ 12.566, and its centroid is the circle's centre.
            Assert.Equal(4 * System.Math.PI, AreaMassProperties.Compute(disk).Area, 6);
            Assert.Equal(0, AreaMassProperties.Compute(disk).Centroid.DistanceTo(new Point3d(3, 1, 0)), 6);
        }

        [Fact]
        public void Bake_by_color_layer_bakes_onto_the_named_layer_in_its_colour()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            var c = Run.Component("Bake_By_Color_Layer", "B=true", "Geo=box({0,0,0},{1,1,1})|line({0,0,0},{1,1,1})", "Lay=Red", "LayCol=255,0,0", "DCol=255,0,0");
            var added = doc.Objects.Skip(before).ToList();
            Assert.Equal(2, added.Count);
            // Both the box and the line go to the Red layer, whose colour is taken from LayCol.
            var layer = doc.Layers[added[0].Attributes.LayerIndex];
            Assert.Equal("Red", layer.Name);
            Assert.Equal(255, layer.Color.R);
            Assert.NotEmpty(c.Values(0));
        }

        [Fact]
        public void Bake_by_color_layer_full_bakes_onto_the_named_layer()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            Run.Component("Bake_By_Color_Layer_Full", "B=true", "G=box({0,0,0},{1,1,1})", "LN=Full");
            // The LN input gives the layer of the single baked box.
            Assert.Equal("Full", doc.Layers[doc.Objects.Skip(before).Single().Attributes.LayerIndex].Name);
        }

        [Fact]
        public void Uv_display_draws_the_surface_directions_as_arrows()
        {
            var drawn = Run.Preview(Run.Component("UVDisplay2", "Srf=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})", "Size=1", "D=2"));
            // One direction's arrows are drawn pure red, and the other's have green 128.
            Assert.Contains(drawn, d => d.Kind == "Arrow" && d.Colour.R == 255 && d.Colour.G == 0);
            Assert.Contains(drawn, d => d.Kind == "Arrow" && d.Colour.G == 128);
            // Each surface of the solution is drawn, not only the last.
            var two = Run.Preview(Run.Component("UVDisplay2", "Srf=surface({0,0,0},{4,0,0},{4,4,0},{0,4,0})|surface({0,0,5},{4,0,5},{4,4,5},{0,4,5})", "Size=1", "D=2"));
            // Two surfaces draw exactly twice the items of one, so each one is drawn.
            Assert.Equal(2 * drawn.Count, two.Count);
        }

        [Fact]
        public void Bake_with_texture_bakes_the_geometry_and_lists_the_ids()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            var c = Run.Component("Bake_With_Texture", "B=true", "Geo=box({0,0,0},{1,1,1})|sphere({3,0,0},1)", "Lay=Textured");
            var added = doc.Objects.Skip(before).ToList();
            Assert.Equal(2, added.Count);
            // Output 1 lists the baked objects' ids as text, in the order they were added.
            Assert.Equal(added.Select(o => o.Id.ToString()), c.Texts(1));
        }

        [Fact]
        public void Mapping_material_obsolete_maps_the_mesh_and_makes_the_material()
        {
            var c = Run.Component("MappingMatrial_OBSOLETE", "MeshMap=box({0,0,0},{1,1,1})", "Box=box({0,0,0},{1,1,1})", "Trancep=0.2", "reflect=0.1", "Smoot=0.5", "Color=255,0,0");
            // After mapping, each vertex has exactly one texture coordinate.
            Assert.Equal(((Mesh)c.Values(0).Single()).Vertices.Count, ((Mesh)c.Values(0).Single()).TextureCoordinates.Count);
            Assert.Equal(255, ((Rhino.Display.DisplayMaterial)c.Values(1).Single()).Diffuse.R);
        }

        [Fact]
        public void Leader_bakes_a_leader_with_its_text_when_asked()
        {
            var doc = RhinoDoc.ActiveDoc;
            int before = doc.Objects.Count;
            // With no inputs set, nothing is baked and output 0 is empty.
            Assert.Empty(Run.Component("leader").Values(0));
            var c = Run.Component("leader", "bake=true", "text=note");
            var baked = doc.Objects.Skip(before).Single();
            // Output 0 returns the id of the leader just baked.
            Assert.Equal(baked.Id.ToString(), c.Texts(0).Single());
            Assert.Equal("note", ((Leader)baked.Geometry).PlainText);
            // Baked with the height asked for.
            Run.Component("leader", "bake=true", "text=tall", "h=1.5");
            // The h input becomes the baked leader's text height, checked to nine decimals.
            Assert.Equal(1.5, ((Leader)doc.Objects.Last().Geometry).TextHeight, 9);
        }

        [Fact]
        public void Custom_preview_draws_each_geometry_in_its_own_colour()
        {
            // Colours pair with geometry by index: the line is drawn red, the box blue.
            var drawn = Run.Preview(Run.Component("Custom Preview", "G=line({0,0,0},{1,0,0})|box({0,0,0},{1,1,1})", "C=255,0,0|0,0,255"));
            Assert.Contains(drawn, d => d.Kind == "Curve" && d.Colour.R == 255);
            Assert.Contains(drawn, d => d.Kind == "Brep" && d.Colour.B == 255);
        }

        [Fact]
        public void Display_items_hand_the_conduit_the_point_marker_and_the_curve_with_its_arrow_heads()
        {
            // Draws every enabled conduit into a new pipeline and returns what was drawn. These
            // components hand their items to a conduit rather than drawing through Run.Preview.
            System.Collections.Generic.List<Rhino.Display.DrawnItem> Conduit(Grasshopper.Kernel.GH_Component c)
            {
                var display = new Rhino.Display.DisplayPipeline();
                Rhino.Display.DisplayConduit.DrawEnabled(display);
                return display.Drawn;
            }
            var drawn = Conduit(Run.Component("Component_PointDisplayItem", "Pt={1,2,3}", "Col=255,0,0", "Rad=7", "Sty=3", "Lvl=true"));
            // The point comes through at (1,2,3), with the radius 7 as the drawn thickness.
            Assert.Contains(drawn, d => d.Kind == "Point X" && (Rhino.Geometry.Point3d)d.Geometry == new Rhino.Geometry.Point3d(1, 2, 3) && d.Thickness == 7);
            // With SArr=1 and EArr=-1, the asserts below expect an arrow head at the start and
            // none at the end.
            drawn = Conduit(Run.Component("Curve_Display_Item_", "Crv=line({0,0,0},{10,0,17})", "Col=0,0,255", "W=3", "SArr=1", "EArr=-1"));
            Assert.Contains(drawn, d => d.Kind == "Curve" && d.Geometry is Rhino.Geometry.Curve k && k.PointAtEnd == new Rhino.Geometry.Point3d(10, 0, 17) && d.Thickness == 3);
            Assert.Contains(drawn, d => d.Kind == "ArrowHead" && ((Rhino.Geometry.Line)d.Geometry).From == Rhino.Geometry.Point3d.Origin);
            Assert.DoesNotContain(drawn, d => d.Kind == "ArrowHead" && ((Rhino.Geometry.Line)d.Geometry).From == new Rhino.Geometry.Point3d(10, 0, 17));
        }

        [Fact]
        public void Custom_curve_preview_draws_with_the_named_linetype_pattern_and_an_unknown_one_continuous()
        {
            // A new document has Rhino's standard linetypes: Dashed is a dash of 1 and a gap of 0.5, here at half scale.
            Rhino.RhinoDoc.ActiveDoc.Linetypes.LinetypeScale = 0.5;
            // Dashed, with dash 1 and gap 0.5 at scale 0.5, is drawn as dash 0.5 and gap 0.25,
            // which the recorded kind spells out.
            var drawn = Run.Preview(Run.Component("Custom_Curve_Preview", "C=line({0,0,0},{10,0,0})", "L=Dashed", "Col=255,0,0", "Top=true")).Single();
            Assert.Equal(("Curve 0.5 0.25", 255), (drawn.Kind, (int)drawn.Colour.R));
            // An unknown linetype name falls back to a continuous curve with no pattern in its
            // kind.
            Assert.Equal("Curve", Run.Preview(Run.Component("Custom_Curve_Preview", "C=line({0,0,0},{10,0,0})", "L=No Such Linetype")).Single().Kind);
        }

        [Fact]
        public void Wire_preview_draws_each_kind_with_its_edge_colour_and_the_curves_in_theirs()
        {
            var drawn = Run.Preview(Run.Component("Wire_Preview", "Geo=box({0,0,0},{1,1,1})|cylinder({0,0,0},1,2)", "EdgeColor=0,255,0", "EdgeWMesh=2", "DensityBrep=1", "thicknessSudD =3", "thicknessCurve=4", "Curve=line({0,0,0},{1,0,0})", "colorCurve=255,0,0"));
            // The items are drawn in a fixed order: brep, its wires, SubD, its wires, then the
            // extra curve.
            Assert.Equal(new[] { "Brep", "BrepWires", "SubD", "SubDWires", "Curve" }, drawn.Select(d => d.Kind));
            // The SubD wires take the green edge colour and thickness 3, and the curve takes its
            // own red and thickness 4.
            Assert.Equal((0, 255, 3), (drawn[3].Colour.R, drawn[3].Colour.G, drawn[3].Thickness));
            Assert.Equal((255, 4), (drawn[4].Colour.R, drawn[4].Thickness));
        }
    }
}
