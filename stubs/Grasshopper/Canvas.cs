// Stand-in for the Grasshopper SDK: object attributes (layout and rendering on the canvas) and a
// canvas that draws a document with GDI+ on a bitmap.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper.Kernel
{
    public interface IGH_Attributes
    {
        IGH_DocumentObject DocObject { get; }
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);
        /// <summary>The attributes this one belongs to: a component's, for its parameters.</summary>
        IGH_Attributes Parent { get; set; }
        IGH_Attributes GetTopLevel { get; }
        Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDown(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.Canvas.GH_CanvasMouseEvent e);
    }
}

namespace Grasshopper.Kernel.Attributes
{

    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }
        public T Owner { get; }
        public IGH_DocumentObject DocObject => Owner;
        public RectangleF Bounds { get; set; }
        public PointF Pivot { get; set; }
        public bool Selected { get; set; }
        public IGH_Attributes Parent { get; set; }
        public IGH_Attributes GetTopLevel => Parent == null ? this : Parent.GetTopLevel;
        public virtual void ExpireLayout() { }
        public void PerformLayout() => Layout();
        protected virtual void Layout() => Bounds = new RectangleF(Pivot.X, Pivot.Y, 120, 60);
        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel) => Render(canvas, canvas.Graphics, channel);
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }

    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner)
        {
            foreach (var p in owner.Params.Input.Concat(owner.Params.Output)) p.Attributes.Parent = this;
        }
        /// <summary>The component's own box, without the parameter grips either side.</summary>
        protected RectangleF m_innerBounds;
        protected override void Layout()
        {
            int rows = Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count);
            Bounds = new RectangleF(Pivot.X, Pivot.Y, 120, Math.Max(40, rows * 20));
            m_innerBounds = RectangleF.Inflate(Bounds, -20, 0);
        }
        /// <summary>Draws the component's box, its nickname and message.</summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) return;
            using (var fill = new SolidBrush(Selected ? Color.LightGreen : Color.Gainsboro))
                graphics.FillRectangle(fill, Bounds);
            graphics.DrawRectangle(Pens.Black, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            using (var font = new Font(FontFamily.GenericSansSerif, 8f))
            {
                graphics.DrawString(Owner.NickName ?? "", font, Brushes.Black, Bounds.X + 4, Bounds.Y + 4);
                if (!string.IsNullOrEmpty(Owner.Message)) graphics.DrawString(Owner.Message, font, Brushes.DimGray, Bounds.X + 4, Bounds.Bottom + 2);
            }
        }
    }

    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { Groups, Wires, Objects, Overlay, First = Groups, Last = Overlay }
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
    public enum GH_Palette { Normal, Hidden, Locked, Warning, Error, White, Black, Grey, Pink, Blue, Brown, Transparent }

    /// <summary>A mouse event on the canvas: the button and where it happened.</summary>
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(System.Windows.Forms.MouseButtons button, PointF canvasLocation, int clicks) { Button = button; CanvasLocation = canvasLocation; Clicks = clicks; }
        public System.Windows.Forms.MouseButtons Button { get; }
        public PointF CanvasLocation { get; }
        public int Clicks { get; }
    }

    /// <summary>A rounded box with text, drawn on the canvas.</summary>
    public class GH_Capsule : IDisposable
    {
        private readonly RectangleF _box; private readonly string _text; private readonly GH_Palette _palette;
        private GH_Capsule(RectangleF box, string text, GH_Palette palette) { _box = box; _text = text; _palette = palette; }
        /// <summary>
        /// Unlike the SDK's capsule, which is rounded and places its text inside the given text
        /// box, this stub ignores the text box (and the radius and highlight of the other overload)
        /// and keeps only the outer box, the palette and the text.
        /// </summary>
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text) => new GH_Capsule(box, text, palette);
        public static GH_Capsule CreateTextCapsule(RectangleF box, RectangleF textbox, GH_Palette palette, string text, int radius, int highlight) => new GH_Capsule(box, text, palette);
        /// <summary>
        /// The locked and hidden flags are ignored here, and the only palette given its own colour
        /// is Warning, whereas the SDK's capsule picks colours from its palette and these flags.
        /// </summary>
        public void Render(Graphics graphics, bool selected, bool locked, bool hidden)
        {
            using (var fill = new SolidBrush(_palette == GH_Palette.Warning ? Color.Orange : selected ? Color.LightGreen : Color.Gainsboro)) graphics.FillRectangle(fill, _box);
            graphics.DrawRectangle(Pens.Black, _box.X, _box.Y, _box.Width, _box.Height);
            graphics.DrawString(_text ?? "", GH_FontServer.Standard, Brushes.Black, _box.X + 2, _box.Y + 2);
        }
        /// <summary>
        /// Dispose does nothing in this stub; the SDK's capsule releases the GDI+ resources it
        /// builds for its shape here.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>The canvas colours.</summary>
    public static class GH_Skin
    {
        public static Color canvas_back { get; set; } = Color.FromArgb(212, 208, 200);
        public static Color canvas_grid { get; set; } = Color.FromArgb(30, 0, 0, 0);
        public static int canvas_grid_col { get; set; } = 150;
        public static int canvas_grid_row { get; set; } = 50;
        public static Color canvas_edge { get; set; } = Color.Black;
        public static Color canvas_shade { get; set; } = Color.FromArgb(80, 0, 0, 0);
    }

    public static class GH_FontServer
    {
        public static Font Standard { get; } = new Font(FontFamily.GenericSansSerif, 8f);
        public static Font NewFont(Font font, FontStyle style) => new Font(font, style);
    }

    public class GH_Viewport
    {
        public float Zoom { get; set; } = 1f;
    }

    /// <summary>Draws a document's objects, channel by channel, with GDI+ on a bitmap.</summary>
    public class GH_Canvas
    {
        public GH_Document Document { get; set; }
        public GH_Viewport Viewport { get; } = new GH_Viewport();
        public Graphics Graphics { get; private set; }
        public int RefreshCount { get; private set; }
        /// <summary>
        /// Refresh only counts its calls here; the SDK's canvas is a Windows Forms control, and its
        /// Refresh repaints it.
        /// </summary>
        public void Refresh() => RefreshCount++;

        public Bitmap Render(int width, int height)
        {
            var bmp = new Bitmap(width, height);
            using (Graphics = Graphics.FromImage(bmp))
            {
                Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                Graphics.Clear(GH_Skin.canvas_back);
                using (var grid = new Pen(GH_Skin.canvas_grid))
                {
                    for (int x = 0; GH_Skin.canvas_grid_col > 0 && x < width; x += GH_Skin.canvas_grid_col) Graphics.DrawLine(grid, x, 0, x, height);
                    for (int row = 0; GH_Skin.canvas_grid_row > 0 && row < height; row += GH_Skin.canvas_grid_row) Graphics.DrawLine(grid, 0, row, width, row);
                }
                var objects = Document?.Objects ?? Enumerable.Empty<IGH_DocumentObject>();
                float y = 10;
                foreach (var o in objects) { o.Attributes.Pivot = new PointF(10, y); o.Attributes.PerformLayout(); y = o.Attributes.Bounds.Bottom + 40; }
                foreach (GH_CanvasChannel ch in new[] { GH_CanvasChannel.Groups, GH_CanvasChannel.Wires, GH_CanvasChannel.Objects, GH_CanvasChannel.Overlay })
                    foreach (var o in objects) o.Attributes.RenderToCanvas(this, ch);
            }
            Graphics = null;
            return bmp;
        }
    }
}

namespace Grasshopper.GUI
{
    /// <summary>Maps the unit square onto a pixel rectangle for small graphs, values from min to max.</summary>
    public class GH_QuickGraphFrame
    {
        private readonly RectangleF _rect;
        private readonly double _min, _max;
        public GH_QuickGraphFrame(RectangleF rect, float zoom, double min, double max) { _rect = rect; _min = min; _max = max; }
        public float MapX(float x) => _rect.Left + x * _rect.Width;
        public float MapY(float y) => _rect.Bottom - y * _rect.Height;
        public double UnevaluateY(double value) => _max == _min ? 0.5 : (value - _min) / (_max - _min);
    }

    public static class GH_GraphicsUtil
    {
        /// <summary>Draws a grid of square cells of the given size over the rectangle.</summary>
        public static void Grid(Graphics g, RectangleF rect, int size)
        {
            using (var pen = new Pen(Color.FromArgb(40, 0, 0, 0)))
            {
                for (float x = rect.Left; x <= rect.Right; x += size) g.DrawLine(pen, x, rect.Top, x, rect.Bottom);
                for (float y = rect.Top; y <= rect.Bottom; y += size) g.DrawLine(pen, rect.Left, y, rect.Right, y);
            }
        }
    }
}

namespace Grasshopper.Kernel.Special
{
    /// <summary>A text panel on the canvas.</summary>
    public class GH_Panel : GH_PersistentParam<Types.GH_String>
    {
        public GH_Panel() : base("Panel", "Panel", "A panel for text", "Params", "Input") { }
        public override Guid ComponentGuid => new Guid("1f5e4b6a-2c51-4f6b-9d3e-6a1c1e0c7a44");
        public string UserText { get; set; } = "";
        public void SetUserText(string text) { UserText = text; SetPersistentData(text); }
        public GH_PanelProperties Properties { get; } = new GH_PanelProperties();
    }

    /// <summary>How a panel shows its text.</summary>
    public class GH_PanelProperties
    {
        public Color Colour { get; set; } = Color.FromArgb(255, 255, 250, 90);
        public Font Font { get; set; }
        public bool Multiline { get; set; } = true;
    }
}
