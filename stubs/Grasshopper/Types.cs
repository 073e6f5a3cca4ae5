// Stand-in for the Grasshopper SDK: the Goo types that wrap values in parameters, the casts
// between them (GH_Convert), and the previews geometric goo draws of itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Color = System.Drawing.Color;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(out Q target);
        object ScriptVariable();
    }

    public interface IGH_GeometricGoo : IGH_Goo, IGH_PreviewData
    {
        BoundingBox Boundingbox { get; }
        /// <summary>The id of the Rhino object the value was referenced from, or empty.</summary>
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        IGH_GeometricGoo DuplicateGeometry();
        /// <summary>The value morphed, or null for a kind the morph can't move.</summary>
        IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual bool IsValid => m_value != null;
        public virtual string IsValidWhyNot => IsValid ? string.Empty : "No value";
        public virtual string TypeName => typeof(T).Name;
        public virtual string TypeDescription => TypeName;
        /// <summary>
        /// The copy here is made by member-wise cloning, so a copied GH_Curve, GH_Brep or GH_Mesh
        /// holds the same geometry object as the original. In Grasshopper, geometric goo duplicates
        /// its geometry when it is duplicated.
        /// </summary>
        public virtual IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();
        public virtual bool CastFrom(object source)
        {
            if (GH_Convert.TryConvert(source, out T value)) { m_value = value; return true; }
            return false;
        }
        /// <summary>Goo is cast through the interface's out form; types override this ref form.</summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (!GH_Convert.TryConvert(m_value, out Q value)) return false;
            target = value; return true;
        }
        bool IGH_Goo.CastTo<Q>(out Q target) { target = default; return CastTo(ref target); }
        public virtual object ScriptVariable() => m_value;
        public override string ToString() => GH_Convert.ToText(m_value);
        /// <summary>Stores the value in a file (this form keeps nothing) and reads it back.</summary>
        public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;
        public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo, IGH_BakeAwareData
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }
        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public virtual IGH_GeometricGoo DuplicateGeometry()
        {
            var copy = (GH_GeometricGoo<T>)MemberwiseClone();
            if (m_value is GeometryBase g) copy.m_value = (T)(object)g.Duplicate();
            return copy;
        }
        /// <summary>The box of the value as the transform would move it.</summary>
        public virtual BoundingBox GetBoundingBox(Rhino.Geometry.Transform xform) => GH_Convert.ToGeometry(m_value)?.GetBoundingBox(xform) ?? BoundingBox.Empty;
        /// <summary>The value moved by the transform, or null for a kind that can't move.</summary>
        public virtual IGH_GeometricGoo Transform(Rhino.Geometry.Transform xform)
        {
            var g = GH_Convert.ToGeometry(m_value)?.Duplicate();
            return g != null && g.Transform(xform) ? Wrapped(g) : null;
        }
        /// <summary>Geometry as goo again, a point as the point goo holds.</summary>
        private static IGH_GeometricGoo Wrapped(GeometryBase g) => GH_Convert.ToGeometricGoo(g is Point p ? (object)p.Location : g);
        public virtual IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            var g = GH_Convert.ToGeometry(m_value);
            if (g == null || !xmorph.Morph(g)) return null;
            return g == (object)m_value ? this : Wrapped(g);
        }
        public virtual BoundingBox Boundingbox => (m_value as GeometryBase ?? GH_Convert.ToGeometry(m_value))?.GetBoundingBox(true) ?? BoundingBox.Empty;
        public BoundingBox ClippingBox => Boundingbox;

        /// <summary>Points, curves and the wires of breps, meshes and SubDs, in the colour and thickness given.</summary>
        public virtual void DrawViewportWires(GH_PreviewWireArgs args)
        {
            var v = ScriptVariable();
            if (v is Point3d pt) args.Pipeline.DrawPoint(pt, args.Color);
            else if (v is Brep brep) args.Pipeline.DrawBrepWires(brep, args.Color, 1);
            else if (v is Mesh mesh) args.Pipeline.DrawMeshWires(mesh, args.Color, args.Thickness);
            else if (v is SubD subd) args.Pipeline.DrawSubDWires(subd, args.Color, args.Thickness);
            else if (GH_Convert.ToCurve(v) is Curve c) args.Pipeline.DrawCurve(c, args.Color, args.Thickness);
        }

        /// <summary>Breps, meshes and SubDs shaded in the material given.</summary>
        public virtual void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            var v = ScriptVariable();
            if (v is Brep brep) args.Pipeline.DrawBrepShaded(brep, args.Material);
            else if (v is Mesh mesh) args.Pipeline.DrawMeshShaded(mesh, args.Material);
            else if (v is SubD subd) args.Pipeline.DrawSubDShaded(subd, args.Material);
        }

        /// <summary>Adds a copy of the geometry to the document with the attributes.</summary>
        public virtual bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, ref Guid obj_guid)
        {
            var g = GH_Convert.ToGeometry(m_value);
            if (doc == null || g == null) return false;
            obj_guid = doc.Objects.Add(g.Duplicate(), att);
            return obj_guid != Guid.Empty;
        }
        bool IGH_BakeAwareData.BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            return BakeGeometry(doc, att, ref obj_guid);
        }
    }

    /// <summary>
    /// None of the value goo types in this stub override Write or Read, so a GH_Number, GH_String
    /// or any other of them stores nothing in a file. Grasshopper's own value types write and read
    /// their values.
    /// </summary>
    public class GH_Number : GH_Goo<double> { public GH_Number() { } public GH_Number(double v) : base(v) { } }
    public class GH_Integer : GH_Goo<int> { public GH_Integer() { } public GH_Integer(int v) : base(v) { } }
    public class GH_Boolean : GH_Goo<bool> { public GH_Boolean() { } public GH_Boolean(bool v) : base(v) { } }
    public class GH_String : GH_Goo<string> { public GH_String() { } public GH_String(string v) : base(v) { } }
    public class GH_Interval : GH_Goo<Interval> { public GH_Interval() { } public GH_Interval(Interval v) : base(v) { } }
    /// <summary>A pair of intervals: a domain in two directions.</summary>
    public struct UVInterval
    {
        public UVInterval(Interval u, Interval v) { U = u; V = v; }
        public Interval U { get; set; }
        public Interval V { get; set; }
        public override string ToString() => $"{GH_Convert.ToText(U)} x {GH_Convert.ToText(V)}";
    }

    public class GH_Interval2D : GH_Goo<UVInterval> { public GH_Interval2D() { } public GH_Interval2D(UVInterval v) : base(v) { } }
    public class GH_Colour : GH_Goo<Color> { public GH_Colour() { } public GH_Colour(Color v) : base(v) { } }
    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { } public GH_Point(Point3d v) : base(v) { }
        public override BoundingBox Boundingbox => new BoundingBox(m_value, m_value);
    }
    public class GH_Vector : GH_GeometricGoo<Vector3d> { public GH_Vector() { } public GH_Vector(Vector3d v) : base(v) { } }
    public class GH_Plane : GH_GeometricGoo<Plane> { public GH_Plane() { } public GH_Plane(Plane v) : base(v) { } }
    public class GH_Line : GH_GeometricGoo<Line> { public GH_Line() { } public GH_Line(Line v) : base(v) { } }
    public class GH_Circle : GH_GeometricGoo<Circle> { public GH_Circle() { } public GH_Circle(Circle v) : base(v) { } }
    public class GH_Arc : GH_GeometricGoo<Arc> { public GH_Arc() { } public GH_Arc(Arc v) : base(v) { } }
    public class GH_Box : GH_GeometricGoo<Box> { public GH_Box() { } public GH_Box(Box v) : base(v) { } }
    public class GH_Rectangle : GH_GeometricGoo<Rectangle3d> { public GH_Rectangle() { } public GH_Rectangle(Rectangle3d v) : base(v) { } }
    public class GH_Transform : GH_Goo<Transform> { public GH_Transform() { } public GH_Transform(Transform v) : base(v) { } }
    public class GH_Guid : GH_Goo<Guid> { public GH_Guid() { } public GH_Guid(Guid v) : base(v) { } }
    public class GH_Curve : GH_GeometricGoo<Curve> { public GH_Curve() { } public GH_Curve(Curve v) : base(v) { } }
    public class GH_Surface : GH_GeometricGoo<Brep> { public GH_Surface() { } public GH_Surface(Brep v) : base(v) { } public GH_Surface(Surface v) : base(v?.ToBrep()) { } public GH_Surface(GH_Surface other) : base((Brep)other?.Value?.Duplicate()) { ReferenceID = other?.ReferenceID ?? Guid.Empty; } }
    public class GH_Brep : GH_GeometricGoo<Brep> { public GH_Brep() { } public GH_Brep(Brep v) : base(v) { } }
    /// <summary>A preview material, made from a colour or from a render material (its colours, transparency and textures).</summary>
    public class GH_Material : GH_Goo<Rhino.Display.DisplayMaterial>
    {
        public GH_Material() { }
        public GH_Material(Rhino.Display.DisplayMaterial v) : base(v) { }
        public GH_Material(Color colour) : base(new Rhino.Display.DisplayMaterial(colour)) { }
        public GH_Material(Rhino.Render.RenderMaterial material) : base(material == null ? null : new Rhino.Display.DisplayMaterial(material.Material)) { }
    }
    public class GH_MeshFace : GH_Goo<MeshFace> { public GH_MeshFace() { } public GH_MeshFace(MeshFace v) : base(v) { } public override string ToString() => m_value.IsQuad ? $"Q({m_value.A},{m_value.B},{m_value.C},{m_value.D})" : $"T({m_value.A},{m_value.B},{m_value.C})"; }
    public class GH_Extrusion : GH_GeometricGoo<Extrusion> { public GH_Extrusion() { } public GH_Extrusion(Extrusion v) : base(v) { } }
    public class GH_Hatch : GH_GeometricGoo<Hatch> { public GH_Hatch() { } public GH_Hatch(Hatch v) : base(v) { } }
    public class GH_Mesh : GH_GeometricGoo<Mesh> { public GH_Mesh() { } public GH_Mesh(Mesh v) : base(v) { } }
    public class GH_SubD : GH_GeometricGoo<SubD> { public GH_SubD() { } public GH_SubD(SubD v) : base(v) { } }
    public class GH_PointCloud : GH_GeometricGoo<PointCloud> { public GH_PointCloud() { } public GH_PointCloud(PointCloud v) : base(v) { } }
    public class GH_GeometryGoo : GH_GeometricGoo<GeometryBase> { public GH_GeometryGoo() { } public GH_GeometryGoo(GeometryBase v) : base(v) { } }

    /// <summary>Several geometric items held and moved as one.</summary>
    public class GH_GeometryGroup : IGH_GeometricGoo
    {
        public System.Collections.Generic.List<IGH_GeometricGoo> Objects { get; } = new System.Collections.Generic.List<IGH_GeometricGoo>();
        public int Count => Objects.Count;
        public bool IsValid => Objects.Count > 0 && Objects.All(o => o != null && o.IsValid);
        public string TypeName => "Group";
        public string TypeDescription => "A group of geometry";
        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => false;
        public BoundingBox Boundingbox => Objects.Aggregate(BoundingBox.Empty, (b, o) => BoundingBox.Union(b, o.Boundingbox));
        public IGH_Goo Duplicate() => DuplicateGeometry();
        public IGH_GeometricGoo DuplicateGeometry() { var g = new GH_GeometryGroup(); g.Objects.AddRange(Objects.Select(o => o.DuplicateGeometry())); return g; }
        public IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            for (int i = 0; i < Objects.Count; i++) if ((Objects[i] = Objects[i].Morph(xmorph)) == null) return null;
            return this;
        }
        public bool CastFrom(object source) => false;
        public bool CastTo<Q>(out Q target) { target = default; return false; }
        public object ScriptVariable() => this;
        public override string ToString() => $"Group ({Count} objects)";
        public BoundingBox ClippingBox => Boundingbox;
        public void DrawViewportWires(GH_PreviewWireArgs args) { foreach (var o in Objects) o.DrawViewportWires(args); }
        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { foreach (var o in Objects) o.DrawViewportMeshes(args); }
    }

    /// <summary>Wraps any value that has no goo of its own.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object v) : base(v) { }
        public override bool CastFrom(object source) { m_value = source is IGH_Goo g ? g.ScriptVariable() : source; return true; }
        public override string TypeName => m_value?.GetType().Name ?? "Null";
    }
}

namespace Grasshopper.Kernel
{
    using System.Collections;
    using Grasshopper.Kernel.Types;

    /// <summary>Data that can put itself into the Rhino document.</summary>
    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid);
    }

    /// <summary>An object whose results can be baked into the Rhino document.</summary>
    public interface IGH_BakeAwareObject
    {
        bool IsBakeCapable { get; }
        void BakeGeometry(Rhino.RhinoDoc doc, List<Guid> obj_ids);
        void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids);
    }

    /// <summary>The casts Grasshopper makes between values: numbers, text, geometry.</summary>
    public static class GH_Convert
    {
        public static bool TryConvert<T>(object source, out T target)
        {
            target = default;
            // Geometry referenced from Rhino casts to a Guid as the id of its object.
            if ((typeof(T) == typeof(Guid) || typeof(T) == typeof(GH_Guid)) && source is IGH_GeometricGoo { IsReferencedGeometry: true } reference) source = reference.ReferenceID;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source == null) return false;
            var t = typeof(T);
            if (t.IsInstanceOfType(source)) { target = (T)source; return true; }
            if (typeof(IGH_Goo).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
            {
                var g = (IGH_Goo)Activator.CreateInstance(t);
                if (!g.CastFrom(source)) return false;
                target = (T)g; return true;
            }
            if (t == typeof(IGH_Goo) || t == typeof(IGH_GeometricGoo)) { var g = ToGoo(source); if (g is T tg) { target = tg; return true; } return false; }
            object r = Convert(source, t);
            if (r == null) return false;
            target = (T)r; return true;
        }

        private static object Convert(object s, Type t)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(double) || t == typeof(int) || t == typeof(bool))
            {
                double d;
                if (s is string str)
                {
                    if (t == typeof(bool) && bool.TryParse(str.Trim(), out var b)) return b;
                    if (!double.TryParse(str.Trim(), NumberStyles.Float, inv, out d)) return null;
                }
                else if (s is IConvertible c && !(s is DateTime)) d = c.ToDouble(inv);
                else return null;
                if (t == typeof(double)) return d;
                if (t == typeof(int)) return (int)Math.Round(d);
                return d != 0;
            }
            if (t == typeof(string)) return ToText(s);
            if (t == typeof(Interval))
            {
                if (s is IConvertible && !(s is string)) { double d = ((IConvertible)s).ToDouble(inv); return new Interval(Math.Min(0, d), Math.Max(0, d)); }
                if (s is string str)
                {
                    var parts = str.Split(new[] { " To ", " to " }, StringSplitOptions.None);
                    if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, inv, out var a) && double.TryParse(parts[1], NumberStyles.Float, inv, out var b)) return new Interval(a, b);
                }
                return null;
            }
            // A domain is the 2D domain with the interval both ways.
            if (t == typeof(Types.UVInterval)) return s is Interval i ? (object)new Types.UVInterval(i, i) : null;
            if (t == typeof(Point3d))
            {
                if (s is Point pt) return pt.Location;
                if (s is Point3f pf) return new Point3d(pf);
                if (s is Vector3d v) return new Point3d(v);
                if (s is string str && TryParseTriple(str, out var x, out var y, out var z)) return new Point3d(x, y, z);
                return null;
            }
            if (t == typeof(Vector3d))
            {
                if (s is Point3d p) return new Vector3d(p);
                if (s is Line l) return l.Direction;
                if (s is string str && TryParseTriple(str, out var x, out var y, out var z)) return new Vector3d(x, y, z);
                return null;
            }
            if (t == typeof(Color))
            {
                if (s is string str)
                {
                    var p = str.Split(',');
                    if (p.Length >= 3 && int.TryParse(p[0].Trim(), out var r) && int.TryParse(p[1].Trim(), out var g) && int.TryParse(p[2].Trim(), out var b))
                        return p.Length == 4 && int.TryParse(p[3].Trim(), out var a) ? Color.FromArgb(r, g, b, a) : Color.FromArgb(r, g, b);
                    var named = Color.FromName(str.Trim());
                    return named.IsKnownColor ? (object)named : null;
                }
                return null;
            }
            if (t == typeof(Plane))
            {
                if (s is Point3d p) return new Plane(p, Vector3d.ZAxis);
                if (s is Rectangle3d rc) return rc.Plane;
                if (s is Circle c) return c.Plane;
                return null;
            }
            if (t == typeof(Line))
            {
                if (s is LineCurve lc) return lc.Line;
                if (s is Curve c && c.IsLinear()) return new Line(c.PointAtStart, c.PointAtEnd);
                return null;
            }
            if (t == typeof(Circle)) { if (s is Curve c && c.TryGetCircle(out var ci)) return ci; return null; }
            if (t == typeof(Arc)) { if (s is Curve c && c.TryGetArc(out var a)) return a; if (s is Circle ci) return new Arc(ci, Math.PI * 2); return null; }
            if (t == typeof(Rectangle3d))
            {
                if (s is Curve c && c.TryGetPolyline(out var pl) && pl.Count == 5 && pl.IsClosed)
                {
                    var plane = new Plane(pl[0], pl[1] - pl[0], pl[3] - pl[0]);
                    return new Rectangle3d(plane, pl[0].DistanceTo(pl[1]), pl[0].DistanceTo(pl[3]));
                }
                return null;
            }
            if (t == typeof(Box))
            {
                if (s is BoundingBox bb) return new Box(bb);
                if (s is Brep b && b.Faces.Count == 6 && b.Faces.All(f => f.IsPlanar())) return new Box(b.GetBoundingBox(true));
                return null;
            }
            if (typeof(Curve).IsAssignableFrom(t)) { var c = ToCurve(s); return c != null && t.IsInstanceOfType(c) ? c : (t == typeof(NurbsCurve) ? c?.ToNurbsCurve() : null); }
            if (t == typeof(Brep)) return ToBrep(s);
            if (t == typeof(Surface)) { var b = ToBrep(s); return b != null && b.Faces.Count == 1 ? b.Faces[0].DuplicateSurface() : null; }
            if (t == typeof(Mesh)) return ToMesh(s);
            if (t == typeof(SubD))
            {
                if (s is SubD sd) return sd;
                var m = ToMesh(s)?.DuplicateMesh();
                if (m == null) return null;
                m.Vertices.CombineIdentical(true, true);
                return SubD.CreateFromMesh(m);
            }
            if (t == typeof(GeometryBase)) return ToGeometry(s);
            if (t == typeof(Guid)) { if (s is string str && Guid.TryParse(str, out var g)) return g; return null; }
            return null;
        }

        public static bool TryParseTriple(string text, out double x, out double y, out double z)
        {
            x = y = z = 0;
            var p = text.Trim().TrimStart('{', '(').TrimEnd('}', ')').Split(',');
            var inv = CultureInfo.InvariantCulture;
            return p.Length == 3 && double.TryParse(p[0], NumberStyles.Float, inv, out x) && double.TryParse(p[1], NumberStyles.Float, inv, out y) && double.TryParse(p[2], NumberStyles.Float, inv, out z);
        }

        public static Curve ToCurve(object s)
        {
            switch (s)
            {
                case Curve c: return c;
                case Line l: return new LineCurve(l);
                case Polyline pl: return new PolylineCurve(pl);
                case Circle ci: return new ArcCurve(ci);
                case Arc a: return new ArcCurve(a);
                case Rectangle3d r: return r.ToNurbsCurve();
                case Ellipse e: return e.ToNurbsCurve();
                default: return null;
            }
        }

        public static Brep ToBrep(object s)
        {
            switch (s)
            {
                case Brep b: return b;
                case Surface srf: return srf.ToBrep();
                case Box bx: return bx.ToBrep();
                case BoundingBox bb: return bb.ToBrep();
                case Sphere sp: return sp.ToBrep();
                // A closed planar curve casts to the plane it bounds.
                case Curve c when c.IsClosed && c.IsPlanar(): return Brep.CreatePlanarBreps(c, 1e-6)?.FirstOrDefault();
                default: return null;
            }
        }

        public static Mesh ToMesh(object s)
        {
            if (s is Mesh m) return m;
            var b = ToBrep(s);
            if (b == null) return null;
            var mesh = new Mesh();
            foreach (var part in Mesh.CreateFromBrep(b, MeshingParameters.Default)) mesh.Append(part);
            return mesh;
        }

        public static GeometryBase ToGeometry(object s)
        {
            if (s is GeometryBase g) return g;
            if (s is Point3d p) return new Point(p);
            return (GeometryBase)ToCurve(s) ?? ToBrep(s);
        }

        public static IGH_GeometricGoo ToGeometricGoo(object data) => ToGoo(data) as IGH_GeometricGoo;
        public static GeometryBase ToGeometryBase(object data) => ToGeometry(data is IGH_Goo g ? g.ScriptVariable() : data);

        /// <summary>Wraps a value in the goo Grasshopper would choose for it.</summary>
        public static IGH_Goo ToGoo(object v)
        {
            switch (v)
            {
                case null: return null;
                case IGH_Goo g: return g;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Interval iv: return new GH_Interval(iv);
                case MeshFace mf: return new GH_MeshFace(mf);
                case Types.UVInterval uv: return new GH_Interval2D(uv);
                case Color c: return new GH_Colour(c);
                case Point3d p: return new GH_Point(p);
                case Point3f pf: return new GH_Point(new Point3d(pf));
                case Vector3f vf: return new GH_Vector(new Vector3d(vf));
                case Vector3d vec: return new GH_Vector(vec);
                case Plane pl: return new GH_Plane(pl);
                case Line l: return new GH_Line(l);
                case Circle ci: return new GH_Circle(ci);
                case Arc a: return new GH_Arc(a);
                case Box bx: return new GH_Box(bx);
                case Rectangle3d r: return new GH_Rectangle(r);
                case Transform x: return new GH_Transform(x);
                case Guid id: return new GH_Guid(id);
                case Polyline pl2: return new GH_Curve(new PolylineCurve(pl2));
                case Curve cv: return new GH_Curve(cv);
                case Surface srf: return new GH_Surface(srf);
                case Brep br: return new GH_Brep(br);
                case Mesh m: return new GH_Mesh(m);
                case SubD sd: return new GH_SubD(sd);
                case Hatch h: return new GH_Hatch(h);
                case PointCloud pc: return new GH_PointCloud(pc);
                case Point pt: return new GH_Point(pt.Location);
                case GeometryBase gb: return new GH_GeometryGoo(gb);
                default: return new GH_ObjectWrapper(v);
            }
        }

        /// <summary>The text Grasshopper shows for a value in a panel.</summary>
        public static string ToText(object v)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (v)
            {
                case null: return "<null>";
                case IGH_Goo g: return g.ToString();
                case double d: return d.ToString("0.######", inv);
                case float f: return f.ToString("0.######", inv);
                case bool b: return b ? "True" : "False";
                case string s: return s;
                case Interval iv: return $"{ToText(iv.T0)} To {ToText(iv.T1)}";
                case Point3d p: return $"{{{ToText(p.X)}, {ToText(p.Y)}, {ToText(p.Z)}}}";
                case Vector3d p: return $"{{{ToText(p.X)}, {ToText(p.Y)}, {ToText(p.Z)}}}";
                case Color c: return $"{c.R},{c.G},{c.B}";
                case Line l: return $"Line (L:{ToText(l.Length)})";
                case Arc a: return $"Arc (R:{ToText(a.Radius)} A:{ToText(a.Angle)})";
                case Circle ci: return $"Circle (R:{ToText(ci.Radius)})";
                case Rectangle3d r: return $"Rectangle (W:{ToText(r.Width)} H:{ToText(r.Height)})";
                case Plane pl: return $"O({ToText(pl.Origin)}) Z({ToText(pl.ZAxis)})";
                case Curve c: return $"{c.GetType().Name} (L:{ToText(c.GetLength())})";
                case Brep b: return $"Brep (F:{b.Faces.Count}, E:{b.Edges.Count})";
                case Mesh m: return $"Mesh (V:{m.Vertices.Count} F:{m.Faces.Count})";
                case SubD sd: return $"SubD (F:{sd.Faces.Count})";
                case IEnumerable e when !(v is string): var n = 0; foreach (var _ in e) n++; return $"{v.GetType().Name} ({n} items)";
                default: return v.ToString();
            }
        }
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>Geometry that draws its own preview.</summary>
    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    public class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(Rhino.Display.RhinoViewport viewport, Rhino.Display.DisplayPipeline pipeline, Color color, int thickness) { Viewport = viewport; Pipeline = pipeline; Color = color; Thickness = thickness; }
        public Rhino.Display.RhinoViewport Viewport { get; }
        public Rhino.Display.DisplayPipeline Pipeline { get; }
        public Color Color { get; }
        public int Thickness { get; }
    }

    public class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(Rhino.Display.RhinoViewport viewport, Rhino.Display.DisplayPipeline pipeline, Rhino.Display.DisplayMaterial material, MeshingParameters meshingParameters) { Viewport = viewport; Pipeline = pipeline; Material = material; MeshingParameters = meshingParameters; }
        public Rhino.Display.RhinoViewport Viewport { get; }
        public Rhino.Display.DisplayPipeline Pipeline { get; }
        public Rhino.Display.DisplayMaterial Material { get; }
        public MeshingParameters MeshingParameters { get; }
    }
}

namespace Grasshopper
{
    /// <summary>Grasshopper's display settings.</summary>
    public static class CentralSettings
    {
        public static bool PreviewMeshEdges { get; set; } = true;
    }
}
