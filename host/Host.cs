using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace FlexibilityHost
{
    /// <summary>
    /// Does Grasshopper's part: loads Flexibility.dll as a .gha is loaded, finds a component, gives
    /// its inputs values written as Grasshopper casts text, solves it in a document.
    /// </summary>
    public static class Host
    {
        private static bool _loaded;
        private static readonly object Lock = new object();

        public static GH_ComponentServer Server
        {
            get
            {
                lock (Lock)
                {
                    if (!_loaded)
                    {
                        var dir = Path.GetDirectoryName(typeof(Host).Assembly.Location);
                        Instances.ComponentServer.LoadAssembly(Assembly.LoadFrom(Path.Combine(dir, "Flexibility.dll")));
                        _loaded = true;
                    }
                }
                return Instances.ComponentServer;
            }
        }

        /// <summary>A component by name, nickname, class name or ComponentGuid; an error names the choices.</summary>
        public static IGH_ObjectProxy Find(string key)
        {
            var proxies = Server.ObjectProxies;
            if (Guid.TryParse(key, out var id))
                return proxies.FirstOrDefault(p => p.Guid == id) ?? throw new ArgumentException($"No component has the GUID {key}");
            var hits = proxies.Where(p => p.Type.Name == key).ToList();
            if (hits.Count == 0) hits = proxies.Where(p => Same(p.Desc.Name, key) || Same(p.Desc.NickName, key)).ToList();
            if (hits.Count == 1) return hits[0];
            if (hits.Count == 0) throw new ArgumentException($"No component is named '{key}'");
            throw new ArgumentException($"'{key}' names {hits.Count} components; pick one by class name or GUID: " +
                string.Join(", ", hits.Select(h => $"{h.Type.Name} {h.Guid}")));
        }

        private static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>Creates the component in a new document, sets the named inputs and solves.</summary>
        public static GH_Component Run(string key, params string[] assignments)
        {
            var component = (GH_Component)Find(key).CreateInstance();
            var doc = new GH_Document();
            Grasshopper.Instances.ActiveCanvas.Document = doc;
            doc.AddObject(component, false);
            foreach (var a in assignments)
            {
                int eq = a.IndexOf('=');
                if (eq < 0) throw new ArgumentException($"'{a}' is not Input=value");
                string name = a.Substring(0, eq);
                var param = component.Params.Input.FirstOrDefault(p => Same(p.Name, name)) ?? component.Params.Input.FirstOrDefault(p => Same(p.NickName, name))
                    ?? throw new ArgumentException($"{component.Name} has no input '{name}'; its inputs: " + string.Join(", ", component.Params.Input.Select(p => p.Name)));
                // As values wired in from a panel or from Rhino: a generic parameter holding them
                // becomes the input's source, and the input casts them.
                var source = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                source.SetPersistentData(a.Substring(eq + 1).Split('|').Select(Parse).ToArray());
                doc.AddObject(source, false, 0);
                param.AddSource(source);
            }
            doc.NewSolution(true);
            return component;
        }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly Regex Shape = new Regex(@"^(\w+)\((.*)\)$");

        /// <summary>
        /// A value as Grasshopper casts text: number, true/false, point {x,y,z}, interval "a To b",
        /// or a shape that stands in for drawing in Rhino; anything else stays text.
        /// </summary>
        public static object Parse(string text)
        {
            var t = text.Trim();
            if (double.TryParse(t, NumberStyles.Float, Inv, out var d)) return d;
            if (bool.TryParse(t, out var b)) return b;
            if (t.StartsWith("{") && GH_Convert.TryParseTriple(t, out var x, out var y, out var z)) return new Point3d(x, y, z);
            var m = Shape.Match(t);
            if (!m.Success) return text;
            var pts = Regex.Matches(m.Groups[2].Value, @"\{([^}]*)\}").Cast<Match>()
                .Select(p => { GH_Convert.TryParseTriple(p.Value, out var px, out var py, out var pz); return new Point3d(px, py, pz); }).ToList();
            var nums = Regex.Replace(m.Groups[2].Value, @"\{[^}]*\}", "").Split(',').Where(s => s.Trim().Length > 0)
                .Select(s => double.Parse(s, NumberStyles.Float, Inv)).ToList();
            var origin = pts.Count > 0 ? pts[0] : Point3d.Origin;
            switch (m.Groups[1].Value.ToLowerInvariant())
            {
                case "line": return new LineCurve(pts[0], pts[1]);
                case "polyline": return new PolylineCurve(pts);
                case "circle": return new ArcCurve(new Circle(new Plane(origin, Vector3d.ZAxis), nums[0]));
                case "rectangle": return new Rectangle3d(new Plane(origin, Vector3d.ZAxis), nums[0], nums[1]).ToNurbsCurve();
                case "box": return new Box(new BoundingBox(pts[0], pts[1])).ToBrep();
                case "sphere": return new Sphere(origin, nums[0]).ToBrep();
                case "cylinder": return SubD.CreateFromCylinder(new Cylinder(new Circle(new Plane(origin, Vector3d.ZAxis), nums[0]), nums[1]), 8, 2, SubDEndCapStyle.Quads, SubDEdgeTag.Crease, SubDComponentLocation.Surface);
                case "surface": return NurbsSurface.CreateRuledSurface(new LineCurve(pts[0], pts[1]), new LineCurve(pts[3], pts[2]));
                default: throw new ArgumentException($"Unknown shape '{m.Groups[1].Value}'");
            }
        }

        private static string Access(IGH_Param p) => p.Access.ToString();

        public static string List()
        {
            var sb = new StringBuilder();
            foreach (var lib in Server.Libraries)
                sb.AppendLine($"Assembly: {lib.Name} {lib.Version} (AssemblyVersion {lib.AssemblyVersion}) Id {lib.Id} by {lib.AuthorName}: {lib.Description}");
            foreach (var c in Server.CategorySymbolNames) sb.AppendLine($"Category {c.Key}: symbol '{c.Value}', icon {(Server.CategoryIcons.ContainsKey(c.Key) ? "set" : "none")}");
            foreach (var e in Server.LoadErrors) sb.AppendLine("Load error: " + e);
            sb.AppendLine($"{Server.ObjectProxies.Count} components:");
            foreach (var p in Server.ObjectProxies.OrderBy(p => p.Desc.Category).ThenBy(p => p.Desc.SubCategory).ThenBy(p => p.Desc.Name))
            {
                var c = p.CreateInstance() as GH_Component;
                sb.AppendLine($"{p.Desc.Category} / {p.Desc.SubCategory} / {p.Desc.Name} ({p.Desc.NickName}) [{p.Type.Name} {p.Guid}]{(p.Obsolete ? " obsolete" : "")}");
                if (c == null) continue;
                foreach (var i in c.Params.Input) sb.AppendLine($"    in  {i.Name} ({i.NickName}): {i.TypeName}, {Access(i)}{(i.Optional ? ", optional" : "")}");
                foreach (var o in c.Params.Output) sb.AppendLine($"    out {o.Name} ({o.NickName}): {o.TypeName}, {Access(o)}");
            }
            return sb.ToString();
        }

        /// <summary>Outputs, messages, preview and what the run added to the Rhino document.</summary>
        public static string Report(GH_Component c, int docObjectsBefore)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"{c.Name} [{c.GetType().Name}]");
            foreach (var o in c.Params.Output)
            {
                sb.AppendLine($"{o.Name} ({o.NickName}):");
                foreach (var path in o.VolatileData.Paths)
                {
                    var branch = o.VolatileData.get_Branch(path);
                    sb.AppendLine($"  {path} ({branch.Count})");
                    for (int i = 0; i < branch.Count; i++) sb.AppendLine($"    [{i}] {GH_Convert.ToText(branch[i])}");
                }
            }
            if (!string.IsNullOrEmpty(c.Message)) sb.AppendLine("Message: " + c.Message.Replace("\n", " / "));
            foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Remark, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
                foreach (var obj in c.Params.Input.Cast<IGH_ActiveObject>().Append(c))
                    foreach (var m in obj.RuntimeMessages(level)) sb.AppendLine($"{level}: {m}{(obj == c ? "" : $" (input {obj.NickName})")}");
            var display = new DisplayPipeline();
            c.OnPingDocument().DrawPreviews(display);
            DisplayConduit.DrawEnabled(display);
            sb.AppendLine($"Preview: {display.Drawn.Count} items drawn");
            foreach (var item in display.Drawn.Take(10)) sb.AppendLine("  " + item);
            var added = RhinoDoc.ActiveDoc.Objects.Skip(docObjectsBefore).ToList();
            sb.AppendLine($"Rhino document: {added.Count} objects added");
            foreach (var obj in added) sb.AppendLine($"  {obj.Geometry.ObjectType} {obj.Id} layer {RhinoDoc.ActiveDoc.Layers[obj.Attributes.LayerIndex]?.Name} material {obj.Attributes.MaterialIndex}");
            return sb.ToString();
        }

        public static int Main(string[] args)
        {
            try
            {
                if (args.Length >= 1 && args[0] == "list") { Console.Write(List()); return 0; }
                if (args.Length >= 2 && args[0] == "run")
                {
                    int before = RhinoDoc.ActiveDoc.Objects.Count;
                    Console.Write(Report(Run(args[1], args.Skip(2).ToArray()), before));
                    return 0;
                }
                Console.WriteLine("usage: FlexibilityHost list | run \"<component>\" \"Input=value\" ...");
                return 2;
            }
            catch (ArgumentException ex) { Console.WriteLine(ex.Message); return 2; }
        }
    }
}
