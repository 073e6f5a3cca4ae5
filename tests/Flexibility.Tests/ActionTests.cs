/*
 * Runs xUnit tests for the Action components. Each test builds a component by name or GUID through
 * Run.Component and passes its inputs as "name=value" strings, with "|" between list items. It
 * then checks the outputs through Texts, Numbers, Values and Paths, and the Message and Errors
 * readers. Several tests share Rhino.RhinoDoc.ActiveDoc, its active viewport, RhinoApp.Scripts and
 * the Grasshopper document editor's toolbar. A test that changes shared state must restore it, as
 * the save test does with the document path.
 */
using System;
using System.Linq;
using FlexibilityHost;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class ActionTests
    {
        [Fact]
        public void Beep_reports_what_it_played_or_that_nothing_was_triggered()
        {
            // With no inputs, the single text is expected to start "No beep triggered". Setting
            // Car=true turns it into a report starting "RunCar:".
            Assert.StartsWith("No beep triggered", Run.Component("Beep").Texts(0).Single());
            Assert.StartsWith("RunCar:", Run.Component("Beep", "Car=true").Texts(0).Single());
        }

        [Fact]
        public void Component_name_lists_the_names_of_the_document_objects()
        {
            var c = Run.Component("Component Name", "Update=true");
            // Output 1 is expected to hold exactly two names, "Generic Data" first and then the
            // component's own name.
            Assert.Equal(new[] { "Generic Data", "Component Name" }, c.Texts(1));
        }

        [Fact]
        public void Find_cluster_adress_describes_the_selected_objects()
        {
            var c = Run.Component("Find_Cluster_Adress");
            // With nothing selected, output 0 is expected to be empty.
            Assert.Empty(c.Texts(0));
            // A second component is created from its proxy and added to the same document. It is
            // selected before ExpireSolution(true) so that the recomputed solution sees the
            // selection.
            var other = (GH_Component)Host.Find("Find_Text").CreateInstance();
            c.OnPingDocument().AddObject(other, false);
            other.Attributes.Selected = true;
            c.ExpireSolution(true);
            Assert.Equal(new[] { "Find Text (Find Text) | Flexibility > Action" }, c.Texts(0));
        }

        [Fact]
        public void Find_text_finds_the_texts_holding_the_search_string()
        {
            // "an" is expected to match only "Banana" by default, so case is ignored. Its index
            // 1.0 is its position in the list: apple 0, Banana 1, cherry 2.
            var c = Run.Component("Find_Text", "T=apple|Banana|cherry", "F=an");
            Assert.Equal(new[] { "Banana" }, c.Texts(0));
            Assert.Equal(new[] { 1.0 }, c.Numbers(1));
            // With IC=false, "AN" no longer matches the lowercase "an" in "Banana", so nothing is
            // found.
            Assert.Empty(Run.Component("Find_Text", "T=apple|Banana|cherry", "F=AN", "IC=false").Texts(0));
        }

        [Fact]
        public void Font_lists_installed_fonts_picks_by_index_and_filters_by_name()
        {
            // The test relies on at least one installed font, so that index 0 exists.
            var c = Run.Component("Font", "index F=0", "Name=a");
            var names = c.Texts(0);
            Assert.NotEmpty(names);
            Assert.Equal(names[0], c.Texts(1).Single());
            // Output 2 is expected to be output 0 filtered by a case-insensitive substring match
            // on the Name input.
            Assert.Equal(names.Where(n => n.IndexOf("a", StringComparison.OrdinalIgnoreCase) >= 0), c.Texts(2));
            // An index far past the font count is expected to raise the error "Index is out of
            // range." rather than return a name.
            Assert.Contains("Index is out of range.", Run.Component("Font", "index F=100000").Errors());
        }

        [Fact]
        public void Remove_duplicate_points_keeps_one_of_each()
        {
            // Three points with one repeat should leave two, kept in their first-seen order.
            var c = Run.Component("RemoveDuplicatrPoints", "Pts={0,0,0}|{1,0,0}|{0,0,0}");
            Assert.Equal(new[] { "{0, 0, 0}", "{1, 0, 0}" }, c.Texts(0));
            // The message is expected to hold the counts before and after, separated by form-feed
            // characters.
            Assert.Equal("\fbefore=3\fAfter=2", c.Message);
        }

        [Fact]
        public void Boolean_toggle_flips_from_its_menu_and_keeps_the_state_in_the_file()
        {
            // The toggle starts false and flips through its "Toggle State" menu item.
            var c = Run.Component("BooleanToggle");
            Assert.Equal(new object[] { false }, c.Values(0));
            c.Click("Toggle State");
            Assert.Equal(new object[] { true }, c.Values(0));
            // Writing into a loose chunk checks that the flipped state is stored under
            // "ToggleState", so it survives a save.
            var chunk = new GH_IO.Serialization.GH_LooseChunk("c");
            c.Write(chunk);
            Assert.True(chunk.GetBoolean("ToggleState"));
        }

        [Fact]
        public void Remove_duplicate_line_drops_repeated_and_with_flip_reversed_lines()
        {
            // The third line runs opposite to the first. With F?=true it counts as a repeat too,
            // so all three collapse to one.
            var c = Run.Component("RemoveDuplicateLine", "L=line({0,0,0},{1,0,0})|line({0,0,0},{1,0,0})|line({1,0,0},{0,0,0})", "F?=true");
            Assert.Single(c.Values(0));
        }

        [Fact]
        public void Point_cloud_holds_the_points()
        {
            // Points keep their input order, so cloud[1] is the second point.
            var cloud = (Rhino.Geometry.PointCloud)Run.Component("PointCloud", "Pts={0,0,0}|{1,2,3}").Values(0).Single();
            Assert.Equal(2, cloud.Count);
            Assert.Equal(new Rhino.Geometry.Point3d(1, 2, 3), cloud[1].Location);
        }

        [Fact]
        public void Sel_duplicate_latches_and_runs_the_macro_when_rhino_is_idle()
        {
            // The host raises Idle once the solution is done, as Rhino does.
            Assert.Equal("Executing... (latched)", Run.Component("selDuplicate", "selDuplicate=true", "D=60").Texts(0).Single());
            // The macro is expected among the queued scripts once the Idle event has run.
            Assert.Contains("SelDup _Pause _Delete _Enter", Rhino.RhinoApp.Scripts);
        }

        [Fact]
        public void Test_component_runs_without_inputs_or_outputs()
        {
            // The component is looked up by its GUID. It should end with a Blank message level and
            // no output parameters.
            var c = Run.Component("7a0aa1a5-fcf2-47dd-a5ce-ea2bd20e0fae");
            Assert.Equal(GH_RuntimeMessageLevel.Blank, c.RuntimeMessageLevel);
            Assert.Empty(c.Params.Output);
        }

        [Fact]
        public void Delete_input_from_rhino_removes_the_objects_from_the_document()
        {
            // A point is added to the active document, and its id is passed as the guid input.
            var doc = Rhino.RhinoDoc.ActiveDoc;
            var id = doc.Objects.AddPoint(new Rhino.Geometry.Point3d(1, 2, 3));
            var c = Run.Component("Delete_inputFromRhino", "guid=" + id, "Del?=true", "delay=1");
            // After the run, the object is expected to be missing from the document.
            Assert.Null(doc.Objects.Find(id));
            Assert.Equal(" Objects Removed!", c.Message);
        }

        [Fact]
        public void Remove_duplicate_curves_keeps_one_of_each_by_hash_or_by_geometry()
        {
            // The first case uses the default check: two identical lines collapse and the longer
            // line stays, leaving 2. With Fast=false, the third line is the same length but one
            // unit up in y, so it still counts as distinct.
            Assert.Equal(2, Run.Component("RemoveDuplicateCurves", "Crvs=line({0,0,0},{1,0,0})|line({0,0,0},{1,0,0})|line({0,0,0},{2,0,0})").Values(0).Count);
            Assert.Equal(2, Run.Component("RemoveDuplicateCurves", "Crvs=line({0,0,0},{1,0,0})|line({0,0,0},{1,0,0})|line({0,1,0},{1,1,0})", "Fast=false").Values(0).Count);
            // The same points in another order make another curve.
            Assert.Equal(2, Run.Component("RemoveDuplicateCurves", "Crvs=polyline({0,0,0},{1,0,0},{1,1,0})|polyline({1,0,0},{0,0,0},{1,1,0})").Values(0).Count);
        }

        /// <summary>
        /// Two unit squares; Square2 is shifted two units along x, so the two never touch.
        /// </summary>
        private const string Square1 = "surface({0,0,0},{1,0,0},{1,1,0},{0,1,0})", Square2 = "surface({2,0,0},{3,0,0},{3,1,0},{2,1,0})";

        [Fact]
        public void Remove_duplicate_brep_keeps_one_of_each_brep()
        {
            // The current and obsolete versions are expected to agree, though their inputs are
            // named Brep and B.
            Assert.Equal(2, Run.Component("RemoveDuplicateBrep", $"Brep={Square1}|{Square1}|{Square2}").Values(0).Count);
            Assert.Equal(2, Run.Component("RemoveDuplicateBrep_OBSOLETE", $"B={Square1}|{Square1}|{Square2}").Values(0).Count);
        }

        [Fact]
        public void Remove_duplicate_geometry_keeps_one_of_each_across_kinds()
        {
            // In interpolated strings, braces are doubled so that the point literals reach the
            // input as single braces.
            var c = Run.Component("RemoveDuplicate_Geometry", $"Geometry={Square1}|{Square1}|line({{0,0,0}},{{1,0,0}})|line({{0,0,0}},{{1,0,0}})");
            // Type names are sorted before comparing, so the output order does not matter.
            Assert.Equal(new[] { "Brep", "LineCurve" }, c.Values(0).Select(v => v.GetType().Name).OrderBy(n => n));
            Assert.Equal(2, Run.Component("RemoveDuplicate_Geometry_OBSOLETE", $"Geometry={Square1}|{Square1}|line({{0,0,0}},{{1,0,0}})").Values(0).Count);
        }

        [Fact]
        public void Reparameterize_surface_curve_sets_the_domains_to_zero_one()
        {
            // A 5 by 5 surface and a line of length 5 should both come back with domains of 0 to
            // 1.
            var c = Run.Component("ReparameterizeSurfaceCurve", "Srf=surface({0,0,0},{5,0,0},{5,5,0},{0,5,0})", "Crv=line({0,0,0},{5,0,0})");
            var face = ((Rhino.Geometry.Brep)c.Values(0).Single()).Faces[0];
            Assert.Equal(new Rhino.Geometry.Interval(0, 1), face.Domain(0));
            Assert.Equal(new Rhino.Geometry.Interval(0, 1), ((Rhino.Geometry.Curve)c.Values(1).Single()).Domain);
        }

        [Fact]
        public void Component_plugins_lists_the_components_of_the_tab()
        {
            var c = Run.Component("Countcomponentplugin", "P.Name?=Flexibility");
            // The expected count is the number of registered proxies whose category is
            // "Flexibility". Output 3 should hold exactly that one number.
            int inTab = Host.Server.ObjectProxies.Count(p => p.Desc.Category == "Flexibility");
            Assert.Equal(new object[] { inTab }, c.Values(3));
            Assert.Contains("Angle Unit", c.Texts(0));
        }

        [Fact]
        public void Rotate_view_and_camera_turn_the_active_camera_round_the_geometry()
        {
            // The box spans 0 to 2, so its centre is at x = 1. A half turn about Z should keep the
            // camera's Z and mirror its X about 1. For example, a camera at x = 10 should end at x
            // = 2 - 10 = -8.
            var viewport = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
            var before = viewport.CameraLocation;
            Run.Component("RotateView", "Geo=box({0,0,0},{2,2,2})", "Run=true", "Angle=3.141592653589793", "vector={0,0,1}");
            var after = viewport.CameraLocation;
            Assert.Equal(before.Z, after.Z, 6);
            Assert.Equal(2 - before.X, after.X, 6);
            Run.Component("RotateCamera", "Geo=box({0,0,0},{2,2,2})", "Run=true", "angleRotation=3.141592653589793", "Top?Left?=true");
            // RotateCamera is only required to move the camera somewhere new.
            Assert.NotEqual(after, viewport.CameraLocation);
        }

        [Fact]
        public void Remove_placeholder_reports_the_removal()
        {
            // Counts the placeholder components left in the component's document.
            static int Left(Grasshopper.Kernel.GH_Component c) => c.OnPingDocument().Objects.Count(o => o is Grasshopper.Kernel.Components.GH_PlaceholderComponent);
            var removing = Run.Component("RemovePlaceholder", "Remove?=true", "placeholder=Missing Component");
            Assert.Equal("Removed", removing.Message);
            Assert.Equal(0, Left(removing));
            // Without Remove?=true, the named placeholder is expected to stay in the document.
            Assert.Equal(1, Left(Run.Component("RemovePlaceholder", "placeholder=Missing Component")));
        }

        [Fact]
        public void Bottom_adds_its_buttons_to_the_toolbar()
        {
            Assert.StartsWith("Add or remove bottom to Canvas Toolbar", Run.Component("bottom").Texts(0).Single());
            // The test expects exactly one ToolStrip among the document editor's controls. It
            // should hold the five buttons in this order.
            var toolbar = Grasshopper.Instances.DocumentEditor.Controls.OfType<System.Windows.Forms.ToolStrip>().Single();
            Assert.Equal(new[] { "Undo", "Redo", "Delete", "Enable/Disable", "Preview On/Off" }, toolbar.Items.Cast<System.Windows.Forms.ToolStripItem>().Select(i => i.Text));
            Run.Component("bottom", "add-B-----=false", "remove-B-----=true");
            // With add off and remove on, the toolbar is expected to be emptied.
            Assert.Empty(toolbar.Items);
        }

        [Fact]
        public void Overkill_drops_duplicates_then_keeps_the_shortest_or_longest_of_overlaps()
        {
            // Two identical lines run 0 to 5, one runs 2 to 8 and overlaps them, and a separate
            // unit line lies at y = 3.
            const string curves = "Crvs=line({0,0,0},{5,0,0})|line({0,0,0},{5,0,0})|line({2,0,0},{8,0,0})|line({0,3,0},{1,3,0})";
            // The duplicate is dropped first. Of the overlapping pair, the default keeps the
            // shorter line (5), and the separate line (1) is kept. Lengths are rounded to six
            // places.
            Assert.Equal(new[] { 5.0, 1.0 }, Run.Component("OverKill", curves, "Union?=false").Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 6)));
            // With min=false, the longer overlap (6, the line from 2 to 8) is kept instead.
            Assert.Equal(new[] { 6.0, 1.0 }, Run.Component("OverKill", curves, "Union?=false", "min=false").Values(0).Cast<Curve>().Select(k => Math.Round(k.GetLength(), 6)));
        }

        [Fact]
        public void Bonding_box_outlines_the_union_of_the_geometry()
        {
            // The circle spans -2 to 2 in both x and y, and the line reaches x = 6. The union box
            // is therefore 8 by 4, and its outline on output 1 measures 2 × (8 + 4) = 24.
            var c = Run.Component("BondingBox+", "G=circle({0,0,0},2)|line({0,0,0},{6,1,0})");
            Assert.Equal(24, ((Curve)c.Values(1).Single()).GetLength(), 6);
        }

        [Fact]
        public void Text_outlines_reshape_persian_letters_into_visual_order_and_outline_them()
        {
            var c = Run.Component("70B0A06F-5EED-4A40-A2C0-F06225083EE7", "text=\u0633\u0644\u0627\u0645", "font=DejaVu Sans");
            // Four input characters are expected to come back as three presentation-form
            // characters in reverse, visual order.
            Assert.Equal("\uFEE1\uFEFC\uFEB3", c.Texts(1).Single());
            Assert.NotEmpty(c.Values(0));
            // Latin text is expected to pass through unchanged.
            Assert.Equal("Hi", Run.Component("70B0A06F-5EED-4A40-A2C0-F06225083EE7", "text=Hi", "font=DejaVu Sans").Texts(1).Single());
        }

        [Fact]
        public void Text_outlines_plus_fills_each_glyph_around_its_hole_and_extrudes_it_by_the_height()
        {
            const string outlinesPlus = "CB1186ED-694D-71F7-A9F2-06815C20956D";
            // The glyph "o" has an outer and an inner contour. At zero height this gives two
            // outlines and a single filled region with a hole.
            var flat = Run.Component(outlinesPlus, "font=DejaVu Sans", "txt=o", "h?=0");
            Assert.Equal(2, flat.Values(0).Count);
            Assert.Single(flat.Values(2));
            var solid = (Brep)Run.Component(outlinesPlus, "font=DejaVu Sans", "txt=o", "h?=2").Values(2).Single();
            // At h?=2, the solid is expected to be exactly 2 tall in Z.
            Assert.Equal(2, solid.GetBoundingBox(true).Diagonal.Z, 6);
            Assert.True(solid.IsSolid);  // sides, bottom and top joined and facing out
        }

        [Fact]
        public void Clipping_planes_are_read_flipped_and_moved_onto_a_plane()
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            // The clipping plane sits at z = 2 and faces +Z. With F?=true it is expected to be
            // read back facing -Z.
            var id = doc.Objects.Add(new ClippingPlaneSurface(new Plane(new Point3d(0, 0, 2), Vector3d.ZAxis)));
            Assert.Equal(-Vector3d.ZAxis, ((Plane)Run.Component("Clipping Plan+", "clip=" + id, "F?=true").Values(0).Single()).ZAxis);
            Run.Component("Clipping Plan", "clip=" + id, "plan={0,0,5}");
            // "Clipping Plan" is expected to move the plane's origin to z = 5 in the document
            // itself.
            Assert.Equal(5, ((ClippingPlaneSurface)doc.Objects.FindId(id).Geometry).Plane.OriginZ, 6);
        }

        [Fact]
        public void Save_r8_queues_the_save_command_for_rhinos_next_idle()
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            string path = doc.Path;
            // The document path points into the temp folder for the run, and the finally block
            // restores it so later tests see the original path.
            doc.Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "saved.3dm");
            try
            {
                Assert.StartsWith("Saving", Run.Component("Save R8", "S=true", "V=7").Texts(0).Single());
                // The last queued script is expected to be a scripted save with the version taken
                // from V.
                Assert.StartsWith("! _-Save _Version=7", Rhino.RhinoApp.Scripts.Last());
            }
            finally { doc.Path = path; }
        }

        [Fact]
        public void Plugin_list_fills_panels_with_the_components_and_plugins_used()
        {
            // Returns the text of the single panel with the given nickname. It throws if there is
            // none or there are several.
            string Panel(GH_Component c, string name) => c.OnPingDocument().Objects.OfType<Grasshopper.Kernel.Special.GH_Panel>().Single(p => p.NickName == name).UserText;
            var c = Run.Component("PluginList", "Run=true", "Expect=false");
            Assert.Contains("Flexibility.Action.PluginList - 1", Panel(c, "All Components Used"));
            Assert.StartsWith("Flexibility ", Panel(c, "PlugIns Used"));
            // When only Run=true is given, the "PlugIns Used" panel is expected to be empty.
            Assert.Equal("", Panel(Run.Component("PluginList", "Run=true"), "PlugIns Used"));
        }

        [Fact]
        public void Explode_object_gives_each_objects_parts_on_its_branch_or_grouped_by_kind_when_sorted()
        {
            // The polyline has two unit segments, and the box has six faces.
            const string objects = "O=polyline({0,0,0},{1,0,0},{1,1,0})|box({0,0,0},{1,1,1})";
            var apart = Run.Component("Explode_Object", objects, "S=false");
            Assert.Equal(new[] { "{0}", "{1}" }, apart.Paths(0));
            var parts = apart.Values(0).Cast<Grasshopper.Rhinoceros.Model.ModelObject>().ToList();
            // Unsorted, the first two parts are the polyline's segments, each of length 1. The
            // next six are single-face breps.
            Assert.Equal(new[] { 1.0, 1.0 }, parts.Take(2).Select(o => ((Curve)o.Geometry).GetLength()));
            Assert.Equal(6, parts.Skip(2).Count(o => ((Brep)o.Geometry).Faces.Count == 1));
            var sorted = Run.Component("Explode_Object", objects, "S=true");
            Assert.Equal(new[] { "{0}", "{1}" }, sorted.Paths(0));
            // Sorted, the parts are listed by kind, with the six breps before the two curves. They
            // still sit on branches {0} and {1}.
            Assert.Equal(Enumerable.Repeat("Brep", 6).Concat(Enumerable.Repeat("Curve", 2)), sorted.Values(0).Select(o => o.ToString()));
        }
    }
}
