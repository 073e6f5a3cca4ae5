/*
 * Tests for the view, canvas and display components. They check Rhino document and Grasshopper
 * editor state directly after each run. Several tests change that shared state: the skin's grid,
 * the editor's opacity, the camera of the active and Top views, the named views and the document's
 * objects. The Make2d tests set the active camera first because their edge counts depend on the
 * view direction.
 */
using System.IO;
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Flexibility.Tests
{
    public class ViewTests
    {
        [Fact]
        public void Extract_icon_saves_the_icon_of_each_document_object()
        {
            // A new folder per run, so the file check cannot pass on a file left by an earlier
            // run.
            var dir = Path.Combine(Path.GetTempPath(), "flexibility-icons-" + System.Guid.NewGuid());
            var c = Run.Component("ExtractIconComponent", "P=" + dir, "R=true");
            // The component and the two inputs' sources, whose built-in icons are blank placeholders.
            Assert.Equal(3, System.Convert.ToInt32(c.Values(0).Single()));
            // The saved icon file is named after the component, with a .png extension.
            Assert.True(File.Exists(Path.Combine(dir, "Extract Icon.png")));
            // Without P nothing is written and the component reports an error instead.
            Assert.Contains("Save path is empty.", Run.Component("ExtractIconComponent", "R=true").Errors());
        }

        [Fact]
        public void Color_canvas_sets_the_canvas_grid_and_the_editor_look()
        {
            // Grid colour 10,20,30, editor fade 0.8, grid columns 40 pixels and rows 20.
            Run.Component("ColorCanvas", "run=true", "Grid?=10,20,30", "fade=0.8", "Column=40", "Row=20", "Reset=false", "RunTab=false", "ClrTab?=255,0,0");
            // Column sets the skin's static grid column width, and fade becomes the editor
            // opacity, compared to six decimals.
            Assert.Equal(40, Grasshopper.GUI.Canvas.GH_Skin.canvas_grid_col);
            Assert.Equal(0.8, Grasshopper.Instances.DocumentEditor.Opacity, 6);
            // The canvas draws its grid in the skin's colour every 40 pixels across and 20 down.
            var canvas = Grasshopper.Instances.ActiveCanvas.Render(400, 300);
            // x=360 is 9×40, so this pixel lies on a column line.
            Assert.Equal(System.Drawing.Color.FromArgb(10, 20, 30).ToArgb(), canvas.GetPixel(360, 290).ToArgb());
            // y=280 is 14×20, so this pixel lies on a row line.
            Assert.Equal(System.Drawing.Color.FromArgb(10, 20, 30).ToArgb(), canvas.GetPixel(370, 280).ToArgb());
            // (370, 290) is on neither kind of line, so it shows the background.
            Assert.Equal(Grasshopper.GUI.Canvas.GH_Skin.canvas_back.ToArgb(), canvas.GetPixel(370, 290).ToArgb());
        }

        [Fact]
        public void Named_views_lists_the_views_and_the_active_one()
        {
            var c = Run.Component("Named_Views", "U=true");
            // The four default views come out in this order, and output 2 holds the one active
            // view.
            Assert.Equal(new[] { "Perspective", "Top", "Front", "Right" }, c.Texts(1));
            Assert.Single(c.Texts(2));
        }

        [Fact]
        public void Change_viewport_runs_the_view_command_for_the_chosen_view()
        {
            // ix=1 picks the second name, Front. Output 2 reports it, and the last script sent is
            // that name.
            var c = Run.Component("ChangeViewport_Names", "Run=true", "ix=1");
            Assert.Equal("Front", c.Texts(2).Single());
            Assert.Equal("Front", Rhino.RhinoApp.Scripts.Last());
            // Top is a parallel view looking down.
            var top = Rhino.RhinoDoc.ActiveDoc.Views.Find("Top", true).ActiveViewport;
            Assert.True(top.IsParallelProjection && top.CameraDirection.IsParallelTo(-Vector3d.ZAxis) == 1);
            // Scripts sent so far, compared after a run with Run off.
            int sent = Rhino.RhinoApp.Scripts.Count;
            Run.Component("ChangeViewport_Names", "Run=false", "ix=2");
            Assert.Equal(sent, Rhino.RhinoApp.Scripts.Count);  // nothing is sent while Run is off
        }

        [Fact]
        public void Color_interpolate_blends_the_colours_at_the_range_values()
        {
            // Two colours blended over the range. Only three colours come out, so the value 2,
            // past 1, gives none.
            var colours = Run.Component("ColorInterpolate", "Colors=255,0,0|0,0,255", "R=0|0.5|1|2").Values(0).Cast<System.Drawing.Color>().ToList();
            // At 0.5 each channel is halfway: 127.5 comes out as 128 for red and blue.
            Assert.Equal(new[] { "255,0,0", "128,0,128", "0,0,255" }, colours.Select(c => $"{c.R},{c.G},{c.B}"));
        }

        [Fact]
        public void Save_named_views_adds_the_view_under_its_name()
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            var viewport = doc.Views.ActiveView.ActiveViewport;
            // Kept to check that the saved named view brings this camera back.
            var saved = viewport.CameraLocation;
            Run.Component("Save_Named_Views", "VName=Mine", "SView=true");
            Assert.Contains(doc.NamedViews, v => v.Name == "Mine");
            // The camera is kept: selecting the named view puts it back.
            viewport.CameraLocation = saved + new Vector3d(5, 0, 0);
            // The new view is the last in the list. Selecting it onto the moved viewport restores
            // the saved camera location.
            Assert.True(doc.NamedViews.Select(doc.NamedViews.Count() - 1, viewport));
            Assert.Equal(saved, viewport.CameraLocation);
        }

        [Fact]
        public void Hatch_boundary_gives_the_outer_and_inner_loops_of_each_hatch()
        {
            // A hatch referenced from Rhino, and an id that is no object.
            var c = Run.Component("hatch boundary", "guid=ref(hatch(rectangle({0,0,0},6,4),circle({1.5,2,0},1),rectangle({4,1.5,0},1,1)))|" + System.Guid.NewGuid());
            // The outer loop is the 6×4 rectangle, so its length is 20. There is only one, so the
            // id that is no object adds nothing.
            Assert.Equal(20, ((Rhino.Geometry.Curve)c.Values(0).Single()).GetLength(), 6);
            // The inner loops are the unit-radius circle (2π) and the 1×1 square (4), rounded to
            // six places and in the order given.
            Assert.Equal(new[] { System.Math.Round(2 * System.Math.PI, 6), 4 }, c.Values(1).Cast<Rhino.Geometry.Curve>().Select(k => System.Math.Round(k.GetLength(), 6)));
        }

        [Fact]
        public void Modify_input_hides_and_colours_the_referenced_objects_then_restores_them()
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            // A point that no input references, showing that only referenced objects change.
            var alone = doc.Objects.AddPoint(new Rhino.Geometry.Point3d(9, 9, 9));  // referenced by nothing
            // The count before the run, so the objects the run adds can be found by skipping this
            // many.
            int before = doc.Objects.Count;
            // Each input takes an object referenced from Rhino; the show input an internal line too.
            var c = Run.Component("Modify Input Persistent", "IShow=ref({1,2,3})|line({0,0,0},{1,0,0})", "ILock=ref(line({0,0,0},{0,1,0}))", "IColor=ref(circle({0,0,0},1))", "Hide?=true", "Lock?=true", "SetColor=true", "Color=255,0,0");
            // The run adds the referenced objects in input order: the shown point, the locked
            // line, then the coloured circle.
            var (shown, locked, coloured) = (doc.Objects.Skip(before).ElementAt(0).Id, doc.Objects.Skip(before).ElementAt(1).Id, doc.Objects.Skip(before).ElementAt(2).Id);
            Assert.Equal(Rhino.DocObjects.ObjectMode.Hidden, doc.Objects.Find(shown).Attributes.Mode);
            Assert.Equal(Rhino.DocObjects.ObjectMode.Locked, doc.Objects.Find(locked).Attributes.Mode);
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), doc.Objects.Find(coloured).Attributes.ObjectColor.ToArgb());
            // The unreferenced point keeps its normal mode and colour.
            Assert.Equal(Rhino.DocObjects.ObjectMode.Normal, doc.Objects.Find(alone).Attributes.Mode);
            Assert.NotEqual(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), doc.Objects.Find(alone).Attributes.ObjectColor.ToArgb());
            // The message names the three actions that were switched on.
            Assert.Equal("Hide / Lock / Color", c.Message);
            // Disconnecting inputs 0 and 5 and recomputing puts the shown point back to normal and
            // takes the red off the circle.
            foreach (int input in new[] { 0, 5 }) c.Params.Input[input].RemoveAllSources();
            c.ExpireSolution(true);
            Assert.Equal(Rhino.DocObjects.ObjectMode.Normal, doc.Objects.Find(shown).Attributes.Mode);
            Assert.NotEqual(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), doc.Objects.Find(coloured).Attributes.ObjectColor.ToArgb());
        }

        [Fact]
        public void Zoom_select_fits_the_named_view_to_the_geometry_then_magnifies_about_its_centre()
        {
            // The box runs from (10,0,0) to (12,2,2), so its centre is (11,1,1) and its diagonal
            // 2√3.
            Run.Component("ZoomSelect", "Geo=box({10,0,0},{12,2,2})", "Reset=true", "Zoom=2", "ViewNames=Top", "Lens=24");
            var viewport = Rhino.RhinoDoc.ActiveDoc.Views.Find("Top", true).ActiveViewport;
            // The camera targets the box centre, and with Zoom 2 the direction has length √3, half
            // the diagonal.
            Assert.Equal(new Rhino.Geometry.Point3d(11, 1, 1), viewport.CameraTarget);
            Assert.Equal(System.Math.Sqrt(3), viewport.CameraDirection.Length, 6);
            // With Lens 24 the Top view ends in perspective yet keeps its name.
            Assert.False(viewport.IsParallelProjection);
            Assert.Equal("Top", viewport.Name);
            // Without a name the active view is zoomed and keeps its name.
            var active = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
            string name = active.Name;
            Run.Component("ZoomSelect", "Geo=box({10,0,0},{12,2,2})", "Reset=true", "Zoom=2");
            Assert.Equal(name, active.Name);
        }

        [Fact]
        public void Capture_saves_each_named_view_scaled_and_tinted_and_reports_missing_ones()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "capture-" + System.Guid.NewGuid());
            // 200×100 scaled by 0.5 gives a 100×50 image. Top exists, Nope does not, and MC tints
            // the image.
            var c = Run.Component("Capture", "R=true", "FP=" + folder, "F=1", "W=200", "H=100", "S=0.5", "VN=Top|Nope", "MC=255,0,0");
            string file = System.IO.Path.Combine(folder, "Capture_Top.png");
            // The text is the saved path followed straight by the message for the missing view,
            // with no separator.
            Assert.Equal(file + "View 'Nope' not found", c.Texts(0).Single());
            using (var image = new System.Drawing.Bitmap(file))
            {
                Assert.Equal((100, 50), (image.Width, image.Height));
                var pixel = image.GetPixel(10, 10);
                // The tint leaves this pixel's red at 159 and its green and blue at 0.
                Assert.Equal((159, 0, 0), (pixel.R, pixel.G, pixel.B));
            }
        }

        [Fact]
        public void Make2d_splits_a_box_into_the_edges_seen_and_those_behind_it_flat_on_the_plane()
        {
            var viewport = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
            // A fixed camera from (-20,-20,15) toward the box centre (1,1,1) fixes which edges are
            // seen.
            viewport.CameraLocation = new Rhino.Geometry.Point3d(-20, -20, 15); viewport.CameraTarget = new Rhino.Geometry.Point3d(1, 1, 1); viewport.CameraUp = Rhino.Geometry.Vector3d.ZAxis;
            var c = Run.Component("Make2d_OBSOLETE", "Run?=true", "Geo=box({0,0,0},{2,2,2})", "TangentEdges=false", "TangentSeams=false", "Vcolor=0,0,0", "hcolor=200,200,200", "Scolor=255,0,0");
            var visible = c.Values(0).Cast<Rhino.Geometry.Curve>().ToList();
            // Of the box's 12 edges, 9 are seen and 3 hidden. Output 1 holds the hidden ones.
            Assert.Equal((9, 3), (visible.Count, c.Values(1).Count));
            // Every seen curve starts at z=0, flattened onto the plane.
            Assert.All(visible, v => Assert.Equal(0, v.PointAtStart.Z, 9));
            // With tangent edges and seams off, every edge type reported is Crease.
            Assert.All(c.Texts(2), t => Assert.Equal("Crease", t));
            // Clipped at z=1: the section, seen in part over the kept top half's edges.
            var clipped = Run.Component("Make2d_OBSOLETE", "Run?=true", "Geo=box({0,0,0},{2,2,2})", "ClippingPl={0,0,1}", "TangentEdges=false", "TangentSeams=false", "Vcolor=0,0,0", "hcolor=200,200,200", "Scolor=255,0,0");
            // Clipping adds two section-cut curves among the types. Output 3 is a single closed
            // section curve, and 7 seen and 2 hidden edges remain.
            Assert.Equal(new[] { "SectionCut", "SectionCut" }, clipped.Texts(2).Where(t => t != "Crease"));
            Assert.True(((Rhino.Geometry.Curve)clipped.Values(3).Single()).IsClosed);
            Assert.Equal((7, 2), (clipped.Values(0).Count, clipped.Values(1).Count));
        }

        [Fact]
        public void Make2d_waits_in_manual_mode_until_its_compute_button_is_clicked()
        {
            var viewport = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
            viewport.CameraLocation = new Rhino.Geometry.Point3d(-20, -20, 15); viewport.CameraTarget = new Rhino.Geometry.Point3d(1, 1, 1); viewport.CameraUp = Rhino.Geometry.Vector3d.ZAxis;
            // In manual mode the first run leaves output 0 empty.
            var c = (Flexibility.View.Make2dC)Run.Component("Make2dC", "Geo=box({0,0,0},{2,2,2})", "T-Edges=false", "T-Seams=false", "V-Cl=0,0,0", "h-Cl=200,200,200", "S-Cl=255,0,0", "Intersect=false", "thick=1", "ClipM=false");
            Assert.Empty(c.Values(0));
            // Recomputing still computes nothing; the component waits for its button.
            c.ExpireSolution(true);
            Assert.True(c.AwaitingTrigger);
            // Layout first sets the bounds. The button is clicked just inside their bottom-left
            // corner.
            c.Attributes.PerformLayout();
            var button = new System.Drawing.PointF(c.Attributes.Bounds.X + 5, c.Attributes.Bounds.Bottom - 5);
            Assert.Equal(Grasshopper.GUI.Canvas.GH_ObjectResponse.Handled, c.Attributes.RespondToMouseDown(null, new Grasshopper.GUI.Canvas.GH_CanvasMouseEvent(System.Windows.Forms.MouseButtons.Left, button, 1)));
            // The click computes the same 9 seen and 3 hidden edges as Make2d_OBSOLETE.
            Assert.Equal((9, 3), (c.Values(0).Count, c.Values(1).Count));
            Assert.False(c.AwaitingTrigger);
            // Automatic, clicked in its menu, computes at once.
            var auto = Run.Component("Make2dC", "Geo=box({0,0,0},{2,2,2})", "T-Edges=false", "T-Seams=false", "V-Cl=0,0,0", "h-Cl=200,200,200", "S-Cl=255,0,0", "Intersect=false", "thick=1", "ClipM=false", "menu=Automatic");
            // Set to Automatic, the same box gives 9 and 3 without a click.
            Assert.Equal((9, 3), (auto.Values(0).Count, auto.Values(1).Count));
        }
    }
}
