// Stand-in for RhinoCommon's display (Rhino.Display), which Rhino3dm lacks: a pipeline that
// records what is drawn into it, so a preview can be read back.
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>A display mode of the viewports (the plug-in only names the type).</summary>
    public class DisplayModeDescription { }

    /// <summary>One thing drawn: its kind, the geometry, colour and thickness.</summary>
    public class DrawnItem
    {
        public string Kind; public object Geometry; public Color Colour; public int Thickness;
        public override string ToString() => $"{Kind} {Geometry} {Colour.R},{Colour.G},{Colour.B} w{Thickness}";
    }

    /// <summary>The marker a point is drawn with.</summary>
    public enum PointStyle { Simple, ControlPoint, ActivePoint, X, RoundSimple, RoundControlPoint, RoundActivePoint, Square, Circle, Triangle, Heart, Chevron, Clover, Tag, Asterisk, Pin, ArrowTail, ArrowTip }

    /// <summary>How a curve is drawn: colour, thickness and its dash pattern (lengths, solid first).</summary>
    public class DisplayPen
    {
        public Color Color { get; set; }
        public float Thickness { get; set; } = 1;
        public double[] Pattern { get; set; } = new double[0];

        /// <summary>A pen in the colour that dashes like the linetype, its lengths scaled.</summary>
        public static DisplayPen FromLinetype(Rhino.DocObjects.Linetype linetype, Color color, double patternScale)
        {
            var pattern = new double[linetype?.SegmentCount ?? 0];
            for (int i = 0; i < pattern.Length; i++) { linetype.GetSegment(i, out double length, out bool _); pattern[i] = length * patternScale; }
            return new DisplayPen { Color = color, Pattern = pattern };
        }
    }

    public class DisplayPipeline
    {
        public List<DrawnItem> Drawn { get; } = new List<DrawnItem>();
        public RhinoViewport Viewport { get; } = new RhinoViewport();
        private void Add(string kind, object g, Color c, int t) => Drawn.Add(new DrawnItem { Kind = kind, Geometry = g, Colour = c, Thickness = t });
        public void DrawCurve(Curve curve, Color color, int thickness) => Add("Curve", curve, color, thickness);
        public void DrawCurve(Curve curve, Color color) => Add("Curve", curve, color, 1);
        public void DrawCurve(Curve curve, DisplayPen pen) => Add(pen.Pattern.Length > 0 ? "Curve " + string.Join(" ", pen.Pattern) : "Curve", curve, pen.Color, (int)pen.Thickness);
        public void DrawPoint(Point3d point, Color color) => Add("Point", point, color, 1);
        public void DrawPoint(Point3d point, PointStyle style, float radius, Color color) => Add("Point " + style, point, color, (int)radius);
        public void DrawArrowHead(Point3d tip, Vector3d direction, Color color, double screenSize, double worldSize) => Add("ArrowHead", new Line(tip, -direction * worldSize), color, 1);
        public void DrawLine(Line line, Color color, int thickness) => Add("Line", line, color, thickness);
        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) => DrawLine(new Line(from, to), color, thickness);
        public void DrawDottedLine(Point3d from, Point3d to, Color color) => Add("DottedLine", new Line(from, to), color, 1);
        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, float radius, Color color) { foreach (var p in points) DrawPoint(p, style, radius, color); }
        public void DrawArrow(Line line, Color color, double screenSize, double relativeSize) => DrawArrow(line, color);
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Add("Mesh", mesh, material.Diffuse, 0);
        public void DrawMeshWires(Mesh mesh, Color color) => Add("MeshWires", mesh, color, 1);
        public void DrawMeshWires(Mesh mesh, Color color, int thickness) => Add("MeshWires", mesh, color, thickness);
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Add("Brep", brep, material.Diffuse, 0);
        public void DrawBrepWires(Brep brep, Color color, int wireDensity) => Add("BrepWires", brep, color, 1);
        public void DrawSubDShaded(SubD subd, DisplayMaterial material) => Add("SubD", subd, material.Diffuse, 0);
        public void DrawSubDWires(SubD subd, Color color, float thickness) => Add("SubDWires", subd, color, (int)thickness);
        public void DrawArrow(Line line, Color color) => Add("Arrow", line, color, 1);
        public void DrawDirectionArrow(Point3d location, Vector3d direction, Color color) => Add("Arrow", new Line(location, direction), color, 1);
        public void DrawAnnotation(AnnotationBase annotation, Color color) => Add("Annotation", annotation, color, 1);
        public void Draw3dText(Text3d text, Color color) => Add("Text", text.Text, color, 1);

        /// <summary>Depth testing and writing states, pushed and popped as Rhino's display keeps them.</summary>
        public Stack<bool> DepthTesting { get; } = new Stack<bool>();
        public Stack<bool> DepthWriting { get; } = new Stack<bool>();
        public void PushDepthTesting(bool enable) => DepthTesting.Push(enable);
        public void PopDepthTesting() { if (DepthTesting.Count > 0) DepthTesting.Pop(); }
        public void PushDepthWriting(bool enable) => DepthWriting.Push(enable);
        public void PopDepthWriting() { if (DepthWriting.Count > 0) DepthWriting.Pop(); }
    }

    /// <summary>A viewport's camera: where it stands, what it looks at, which way is up.</summary>
    public class RhinoViewport
    {
        public string Name { get; set; } = "Perspective";
        public RhinoView ParentView { get; internal set; }
        public System.Guid Id { get; } = System.Guid.NewGuid();
        public Point3d CameraLocation { get; set; } = new Point3d(-20, -20, 15);
        public Point3d CameraTarget { get; set; } = Point3d.Origin;
        public Vector3d CameraUp { get; set; } = Vector3d.ZAxis;
        public Vector3d CameraDirection => CameraTarget - CameraLocation;

        /// <summary>Turns the camera about the axis through the centre.</summary>
        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
        {
            var xf = Transform.Rotation(angleRadians, rotationAxis, rotationCenter);
            var loc = CameraLocation; loc.Transform(xf); var target = CameraTarget; target.Transform(xf); var up = CameraUp; up.Transform(xf);
            CameraLocation = loc; CameraTarget = target; CameraUp = up;
            return true;
        }

        /// <summary>Turns the camera round its target: left/right about the up axis, else up/down about the camera's side.</summary>
        public bool KeyboardRotate(bool leftRight, double angleRadians)
        {
            var axis = leftRight ? CameraUp : Vector3d.CrossProduct(CameraDirection, CameraUp);
            return Rotate(angleRadians, axis, CameraTarget);
        }

        /// <summary>The far clipping plane, 1000 units past the camera, facing it.</summary>
        public bool GetFrustumFarPlane(out Plane farPlane)
        {
            var dir = CameraDirection; dir.Unitize();
            farPlane = new Plane(CameraLocation + dir * 1000, Vector3d.CrossProduct(dir, CameraUp), CameraUp);
            return true;
        }

        /// <summary>Pixels per unit at the point for a 600 pixel high view with a 40 degree field.</summary>
        public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
        {
            var dir = CameraDirection; dir.Unitize();
            double depth = (pointInFrustum - CameraLocation) * dir;
            pixelsPerUnit = depth > 0 ? 600 / (2 * depth * System.Math.Tan(System.Math.PI / 9)) : 0;
            return depth > 0;
        }

        public bool IsParallelProjection { get; private set; }
        public double Camera35mmLensLength { get; set; } = 50;
        public System.Drawing.Size Size { get; } = new System.Drawing.Size(800, 600);
        public bool ChangeToParallelProjection(bool symmetricFrustum) { IsParallelProjection = true; return true; }
        public bool ChangeToPerspectiveProjection(bool symmetricFrustum, double lensLength) { IsParallelProjection = false; Camera35mmLensLength = lensLength; return true; }

        /// <summary>Pixels per unit on the target's plane: a 24 mm high frame behind the lens fills the view's height.</summary>
        private double TargetScale => Size.Height / (CameraDirection.Length * 24 / Camera35mmLensLength);

        /// <summary>Aims the camera at the box's centre from as far back as fits its sphere in the view's height.</summary>
        public bool ZoomBoundingBox(BoundingBox box)
        {
            if (!box.IsValid) return false;
            var dir = CameraDirection; dir.Unitize();
            double radius = System.Math.Max(box.Diagonal.Length / 2, 1e-6);
            CameraTarget = box.Center;
            CameraLocation = box.Center - dir * (radius * 2 * Camera35mmLensLength / 24);
            return true;
        }

        /// <summary>The point's pixel position, the target at the centre and y down.</summary>
        public Point2d WorldToClient(Point3d worldPoint)
        {
            var dir = CameraDirection; dir.Unitize();
            var right = Vector3d.CrossProduct(dir, CameraUp); right.Unitize();
            var up = Vector3d.CrossProduct(right, dir);
            var v = worldPoint - CameraTarget;
            double scale = TargetScale;
            if (!IsParallelProjection) scale *= CameraDirection.Length / System.Math.Max((worldPoint - CameraLocation) * dir, 1e-9);
            return new Point2d(Size.Width / 2.0 + v * right * scale, Size.Height / 2.0 - v * up * scale);
        }

        /// <summary>Scales the view by the factor about the world point under the screen point, which stays in place.</summary>
        public bool Magnify(double magnificationFactor, bool mode, System.Drawing.Point fixedScreenPoint)
        {
            if (magnificationFactor <= 0) return false;
            var dir = CameraDirection; dir.Unitize();
            var right = Vector3d.CrossProduct(dir, CameraUp); right.Unitize();
            var up = Vector3d.CrossProduct(right, dir);
            double scale = TargetScale;
            var fixedPoint = CameraTarget + right * ((fixedScreenPoint.X - Size.Width / 2.0) / scale) - up * ((fixedScreenPoint.Y - Size.Height / 2.0) / scale);
            CameraLocation = fixedPoint + (CameraLocation - fixedPoint) / magnificationFactor;
            CameraTarget = fixedPoint + (CameraTarget - fixedPoint) / magnificationFactor;
            return true;
        }
    }

    public class DrawEventArgs
    {
        public DrawEventArgs(DisplayPipeline display, RhinoViewport viewport) { Display = display; Viewport = viewport; }
        public DisplayPipeline Display { get; }
        public RhinoViewport Viewport { get; }
    }

    /// <summary>Draws into every view while enabled; a redraw runs the enabled conduits in the order they were enabled.</summary>
    public class DisplayConduit
    {
        private static readonly List<DisplayConduit> On = new List<DisplayConduit>();
        public bool Enabled
        {
            get => On.Contains(this);
            set { if (!value) On.Remove(this); else if (!On.Contains(this)) On.Add(this); }
        }
        protected virtual void PostDrawObjects(DrawEventArgs e) { }
        protected virtual void DrawForeground(DrawEventArgs e) { }

        /// <summary>Runs the enabled conduits' drawing into the pipeline, as a redraw of its view does.</summary>
        public static void DrawEnabled(DisplayPipeline display)
        {
            var e = new DrawEventArgs(display, display.Viewport);
            foreach (var c in On.ToArray()) { c.PostDrawObjects(e); c.DrawForeground(e); }
        }
    }

    /// <summary>
    /// Captures a view to a bitmap. The renderer is not rebuilt: the bitmap is the view's plain
    /// background at the size asked, transparent when asked.
    /// </summary>
    public class ViewCapture
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public bool ScaleScreenItems { get; set; }
        public bool TransparentBackground { get; set; }

        public Bitmap CaptureToBitmap(RhinoView sourceView)
        {
            if (sourceView == null || Width <= 0 || Height <= 0) return null;
            var bitmap = new Bitmap(Width, Height);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(TransparentBackground ? Color.Transparent : Color.FromArgb(160, 160, 160));
            return bitmap;
        }
    }

    /// <summary>A view of the document: its name and its one viewport.</summary>
    public class RhinoView
    {
        public RhinoView(string name) { MainViewport = new RhinoViewport { Name = name, ParentView = this }; }
        public RhinoDoc Document => RhinoDoc.ActiveDoc;
        public RhinoViewport MainViewport { get; }
        public RhinoViewport ActiveViewport => MainViewport;
        public System.Guid ActiveViewportID => MainViewport.Id;
        public int RedrawCount { get; private set; }
        public void Redraw() => RedrawCount++;
    }

    public class DisplayMaterial
    {
        public DisplayMaterial() { }
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; Transparency = transparency; }
        /// <summary>A display material of the material's colours, transparency and textures.</summary>
        public DisplayMaterial(Rhino.DocObjects.Material material) : this(material.DiffuseColor, material.Transparency) { _material = new Rhino.DocObjects.Material(material); }
        private readonly Rhino.DocObjects.Material _material;
        public Rhino.DocObjects.Texture GetBitmapTexture(bool front) => _material?.GetBitmapTexture();
        public Rhino.DocObjects.Texture GetBumpTexture(bool front) => _material?.GetBumpTexture();
        public Rhino.DocObjects.Texture GetEnvironmentTexture(bool front) => _material?.GetEnvironmentTexture();
        public Color Diffuse { get; set; } = Color.White;
        public Color BackDiffuse { get; set; } = Color.White;
        public bool IsTwoSided { get; set; }
        public double Shine { get; set; }
        public double Transparency { get; set; }
    }

    /// <summary>Text placed on a plane at a height, to draw in a viewport.</summary>
    public class Text3d : System.IDisposable
    {
        public void Dispose() { }
        public Text3d(string text, Plane plane, double height) { Text = text; TextPlane = plane; Height = height; }
        public string Text { get; set; }
        public Plane TextPlane { get; set; }
        public double Height { get; set; }
    }
}
