// Stand-in for RhinoCommon's display (Rhino.Display), which Rhino3dm lacks: a pipeline that
// records what is drawn into it, so a preview can be read back.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>One thing drawn: its kind, the geometry, colour and thickness.</summary>
    public class DrawnItem
    {
        public string Kind; public object Geometry; public Color Colour; public int Thickness;
        public override string ToString() => $"{Kind} {Geometry} {Colour.R},{Colour.G},{Colour.B} w{Thickness}";
    }

    public class DisplayPipeline
    {
        public List<DrawnItem> Drawn { get; } = new List<DrawnItem>();
        public RhinoViewport Viewport { get; } = new RhinoViewport();
        private void Add(string kind, object g, Color c, int t) => Drawn.Add(new DrawnItem { Kind = kind, Geometry = g, Colour = c, Thickness = t });
        public void DrawCurve(Curve curve, Color color, int thickness) => Add("Curve", curve, color, thickness);
        public void DrawCurve(Curve curve, Color color) => Add("Curve", curve, color, 1);
        public void DrawPoint(Point3d point, Color color) => Add("Point", point, color, 1);
        public void DrawLine(Line line, Color color, int thickness) => Add("Line", line, color, thickness);
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Add("Mesh", mesh, material.Diffuse, 0);
    }

    public class RhinoViewport
    {
        public string Name { get; set; } = "Perspective";
    }

    /// <summary>A view of the document: its name and its one viewport.</summary>
    public class RhinoView
    {
        public RhinoView(string name) { MainViewport = new RhinoViewport { Name = name }; }
        public RhinoViewport MainViewport { get; }
        public RhinoViewport ActiveViewport => MainViewport;
        public int RedrawCount { get; private set; }
        public void Redraw() => RedrawCount++;
    }

    public class DisplayMaterial
    {
        public DisplayMaterial() { }
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; Transparency = transparency; }
        public Color Diffuse { get; set; } = Color.White;
        public double Transparency { get; set; }
    }
}
