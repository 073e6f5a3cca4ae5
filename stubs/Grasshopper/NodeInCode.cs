// Stand-in for Rhino.NodeInCode, Rhino's way of calling a Grasshopper component as a function.
// It lives beside the Grasshopper stand-in because it runs components through the same solve
// loop: it finds this plug-in's components by name (another plug-in's by its assembly's name too),
// and plain stand-ins of the Grasshopper built-ins that the plug-in calls (BuiltIns.cs).
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Rhino.NodeInCode
{
    public static class Components
    {
        /// <summary>
        /// A component by its name without spaces, nickname or class name, optionally after its
        /// library's name ("Flexibility.SortAlongCurve"); loaded plug-ins first, then built-ins.
        /// </summary>
        public static ComponentFunctionInfo FindComponent(string fullName)
        {
            bool library = fullName.Contains(".");
            string name = library ? fullName.Substring(fullName.LastIndexOf('.') + 1) : fullName;
            bool Match(IGH_ObjectProxy p) => Same(p.Desc.Name, name) || Same(p.Desc.NickName, name) || Same(p.Type.Name, name);
            var builtIn = library ? null : typeof(Components).Assembly.GetTypes().FirstOrDefault(t => t.Namespace == "Grasshopper.Kernel.Components" && !t.IsAbstract
                && (t.Name == name || Same(((GH_Component)Activator.CreateInstance(t)).Name, name)));
            if (builtIn != null) return new ComponentFunctionInfo(builtIn, name);
            var proxy = Instances.ComponentServer.ObjectProxies.Where(p => !p.Obsolete).FirstOrDefault(Match)
                ?? Instances.ComponentServer.ObjectProxies.FirstOrDefault(Match);
            if (proxy != null) return new ComponentFunctionInfo(proxy.Type, proxy.Desc.Name);
            var plugin = library ? PluginComponent(fullName.Substring(0, fullName.LastIndexOf('.')), name) : null;
            return plugin == null ? null : new ComponentFunctionInfo(plugin, name);
        }

        /// <summary>A component class of another plug-in, found by its assembly's name, as Grasshopper has every plug-in loaded.</summary>
        private static Type PluginComponent(string library, string name)
        {
            try { return Assembly.Load(library).GetTypes().FirstOrDefault(t => t.Name == name && typeof(GH_Component).IsAssignableFrom(t)); }
            catch (System.IO.IOException) { return null; }
        }

        private static bool Same(string a, string b) => string.Equals(a?.Replace(" ", "").TrimEnd('_'), b.Replace(" ", "").TrimEnd('_'), StringComparison.OrdinalIgnoreCase);
    }

    public class ComponentFunctionInfo
    {
        private readonly Type _type;
        internal ComponentFunctionInfo(Type type, string name) { _type = type; Name = name; }
        public string Name { get; }

        /// <summary>
        /// Runs the component once: each argument goes to the input at its place (a DataTree as a
        /// tree, a list as a list, anything else as one item); each output comes back as a
        /// DataTree of values (keepTree) or as its plain list.
        /// </summary>
        public object[] Evaluate(IEnumerable args, bool keepTree, out string[] warnings)
        {
            var component = (GH_Component)Activator.CreateInstance(_type);
            var doc = new GH_Document();
            doc.AddObject(component, false);
            int i = 0;
            foreach (var arg in args)
            {
                if (i >= component.Params.Input.Count) break;
                var source = new Param_GenericObject();
                var tree = new GH_Structure<IGH_Goo>();
                if (arg is IGH_DataTree dt) foreach (var path in dt.Paths) tree.AppendRange(dt.BranchOf(path).Cast<object>().Select(GH_Convert.ToGoo), path);
                else if (arg is IGH_Structure st) foreach (var path in st.Paths) tree.AppendRange(st.get_Branch(path).Cast<object>().Select(GH_Convert.ToGoo), path);
                else if (arg is IEnumerable list && !(arg is string)) tree.AppendRange(list.Cast<object>().Select(GH_Convert.ToGoo), new GH_Path(0));
                else if (arg != null) tree.Append(GH_Convert.ToGoo(arg), new GH_Path(0));
                source.SetPersistentData(tree);
                doc.AddObject(source, false, 0);
                component.Params.Input[i++].AddSource(source);
            }
            doc.NewSolution(true);
            warnings = component.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Concat(component.RuntimeMessages(GH_RuntimeMessageLevel.Error)).ToArray();
            return component.Params.Output.Select(o =>
            {
                var values = new DataTree<object>();
                foreach (var path in o.VolatileData.Paths) values.AddRange(o.VolatileData.get_Branch(path).Cast<IGH_Goo>().Select(g => g?.ScriptVariable()), path);
                return keepTree ? (object)values : values.AllData();
            }).ToArray();
        }
    }
}
