// Stand-in for the Grasshopper SDK: the document that solves its objects, the component server
// that loads a plug-in assembly, and Grasshopper.Instances.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;

namespace Grasshopper.Kernel
{
    /// <summary>A definition: its objects, solved in order, sources before recipients.</summary>
    public class GH_Document
    {
        /// <summary>The Rhino document this one works in: the active one.</summary>
        public Rhino.RhinoDoc RhinoDocument => Rhino.RhinoDoc.ActiveDoc;
        private readonly Queue<GH_ScheduleDelegate> _scheduled = new Queue<GH_ScheduleDelegate>();
        private bool _solving;
        public delegate void GH_ScheduleDelegate(GH_Document doc);
        public List<IGH_DocumentObject> Objects { get; } = new List<IGH_DocumentObject>();
        public List<string> UndoRecords { get; } = new List<string>();
        public int ObjectCount => Objects.Count;
        public bool Enabled { get; set; } = true;
        public string FilePath { get; set; }
        public int SolutionCount { get; private set; }

        public bool AddObject(IGH_DocumentObject obj, bool update, int index = -1)
        {
            if (obj is GH_DocumentObject d) d.Document = this;
            if (obj is GH_Component c) foreach (var p in c.Params) ((GH_DocumentObject)p).Document = this;
            // As in Grasshopper, an object has its attributes once it is in a document.
            _ = obj.Attributes;
            if (index < 0 || index > Objects.Count) Objects.Add(obj); else Objects.Insert(index, obj);
            if (update) NewSolution(false);
            return true;
        }
        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            bool removed = Objects.Remove(obj);
            if (update) NewSolution(false);
            return removed;
        }
        /// <summary>
        /// The topLevelOnly flag is ignored, so only the document's own objects are searched.
        /// Grasshopper also looks through component parameters when the flag is false.
        /// </summary>
        public IGH_DocumentObject FindObject(Guid instanceId, bool topLevelOnly) => Objects.FirstOrDefault(o => o.InstanceGuid == instanceId);

        /// <summary>The objects whose attributes are selected.</summary>
        public List<IGH_DocumentObject> SelectedObjects() => Objects.Where(o => o.Attributes.Selected).ToList();
        public bool RemoveObjects(IEnumerable<IGH_DocumentObject> objects, bool update)
        {
            var gone = objects.ToList();
            UndoUtil.RecordRemoveObjectEvent("Remove", gone);
            foreach (var o in gone) Objects.Remove(o);
            if (update) NewSolution(false);
            return gone.Count > 0;
        }
        public void RemoveSelection(bool update) => RemoveObjects(SelectedObjects(), update);
        public void ToggleEnabledFlags() { foreach (var o in SelectedObjects().OfType<IGH_ActiveObject>()) o.Locked = !o.Locked; NewSolution(false); }
        public void TogglePreviewFlags() { foreach (var o in SelectedObjects().OfType<IGH_PreviewObject>()) o.Hidden = !o.Hidden; }

        /// <summary>Removals are recorded; Undo puts the last ones back, Redo takes them away again.</summary>
        public GH_UndoUtil UndoUtil => _undo ?? (_undo = new GH_UndoUtil(this));
        private GH_UndoUtil _undo;
        public void Undo() => UndoUtil.Undo();
        public void Redo() => UndoUtil.Redo();

        /// <summary>Solves every object whose solution is expired (or all, when asked).</summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (_solving || !Enabled) return;
            _solving = true;
            try
            {
                if (expireAllObjects) foreach (var o in Objects.OfType<IGH_ActiveObject>()) o.ClearData();
                foreach (var o in Objects.OfType<IGH_ActiveObject>().ToList()) Solve(o);
                SolutionCount++;
            }
            finally { _solving = false; }
            while (_scheduled.Count > 0) { _scheduled.Dequeue()(this); NewSolution(false); }
        }
        private void Solve(IGH_ActiveObject o)
        {
            if (o.Phase != GH_SolutionPhase.Blank || o.Locked) return;
            o.Phase = GH_SolutionPhase.Collecting;
            var inputs = o is GH_Component c ? c.Params.Input : new List<IGH_Param> { (IGH_Param)o };
            foreach (var source in inputs.SelectMany(p => p.Sources))
            {
                var owner = Objects.OfType<GH_Component>().FirstOrDefault(k => k.Params.Output.Contains(source));
                Solve(owner ?? (IGH_ActiveObject)source);
            }
            if (o is IGH_Param) o.CollectData(); else o.ComputeData();
        }
        /// <summary>
        /// The delay is ignored. Outside a solution, the queued callbacks run and a new solution
        /// starts at once, before this returns, whereas Grasshopper waits the given milliseconds.
        /// During a solution, the callback stays in the queue until NewSolution runs it afterwards.
        /// </summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            if (callback != null) _scheduled.Enqueue(callback);
            if (!_solving) { while (_scheduled.Count > 0) _scheduled.Dequeue()(this); NewSolution(false); }
        }

        /// <summary>Draws every previewable, visible object into the display.</summary>
        public void DrawPreviews(Rhino.Display.DisplayPipeline display)
        {
            var args = new GH_PreviewArgs(display);
            foreach (var p in Objects.OfType<IGH_PreviewObject>().Where(p => !p.Hidden))
            {
                p.DrawViewportMeshes(args);
                p.DrawViewportWires(args);
            }
        }
    }

    public enum GH_ObjectType { CompiledObject, UserObject }

    public class GH_UndoUtil
    {
        private readonly GH_Document _doc;
        private readonly Stack<List<IGH_DocumentObject>> _undo = new Stack<List<IGH_DocumentObject>>(), _redo = new Stack<List<IGH_DocumentObject>>();
        internal GH_UndoUtil(GH_Document doc) { _doc = doc; }
        public void RecordRemoveObjectEvent(string name, IEnumerable<IGH_DocumentObject> objects) { _undo.Push(objects.ToList()); _redo.Clear(); _doc.UndoRecords.Add(name); }
        internal void Undo() { if (_undo.Count == 0) return; var back = _undo.Pop(); foreach (var o in back) if (!_doc.Objects.Contains(o)) _doc.Objects.Add(o); _redo.Push(back); _doc.NewSolution(false); }
        internal void Redo() { if (_redo.Count == 0) return; var gone = _redo.Pop(); foreach (var o in gone) _doc.Objects.Remove(o); _undo.Push(gone); _doc.NewSolution(false); }
    }

    public interface IGH_ObjectProxy
    {
        GH_ObjectType Kind { get; }
        Guid Guid { get; }
        Type Type { get; }
        IGH_InstanceDescription Desc { get; }
        GH_Exposure Exposure { get; }
        bool Obsolete { get; }
        Bitmap Icon { get; }
        IGH_DocumentObject CreateInstance();
    }

    internal class GH_ObjectProxy : IGH_ObjectProxy
    {
        public GH_ObjectProxy(IGH_DocumentObject sample)
        {
            Type = sample.GetType(); Guid = sample.ComponentGuid; Desc = sample; Exposure = sample.Exposure; Obsolete = sample.Obsolete; Icon = sample.Icon_24x24;
        }
        public GH_ObjectType Kind => GH_ObjectType.CompiledObject;
        public Guid Guid { get; }
        public Type Type { get; }
        public IGH_InstanceDescription Desc { get; }
        public GH_Exposure Exposure { get; }
        public bool Obsolete { get; }
        public Bitmap Icon { get; }
        public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type);
    }

    /// <summary>Loads plug-in assemblies and creates their objects.</summary>
    public class GH_ComponentServer
    {
        public List<GH_AssemblyInfo> Libraries { get; } = new List<GH_AssemblyInfo>();
        public List<IGH_ObjectProxy> ObjectProxies { get; } = new List<IGH_ObjectProxy>();
        public Dictionary<string, Bitmap> CategoryIcons { get; } = new Dictionary<string, Bitmap>();
        public Dictionary<string, char> CategorySymbolNames { get; } = new Dictionary<string, char>();
        public List<string> LoadErrors { get; } = new List<string>();

        public void AddCategoryIcon(string category, Bitmap icon) => CategoryIcons[category] = icon;
        public void AddCategorySymbolName(string category, char symbol) => CategorySymbolNames[category] = symbol;

        /// <summary>
        /// Loads an assembly as a .gha is loaded: its assembly info, then each priority loader
        /// (an Abort stops the load), then one proxy for every document object it can create.
        /// </summary>
        public bool LoadAssembly(Assembly assembly)
        {
            var types = assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            // One library per assembly, named by the first assembly info that gives the library an Id.
            var infos = types.Where(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)).Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)).ToList();
            var library = infos.FirstOrDefault(i => i.Id != Guid.Empty) ?? infos.FirstOrDefault();
            if (library != null) Libraries.Add(library);
            foreach (var t in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
                if (((GH_AssemblyPriority)Activator.CreateInstance(t)).PriorityLoad() == GH_LoadingInstruction.Abort) return false;
            foreach (var t in types.Where(t => typeof(IGH_DocumentObject).IsAssignableFrom(t)))
            {
                try
                {
                    var sample = (IGH_DocumentObject)Activator.CreateInstance(t);
                    if (ObjectProxies.Any(p => p.Guid == sample.ComponentGuid)) LoadErrors.Add($"{t.FullName}: duplicate ComponentGuid {sample.ComponentGuid}");
                    else ObjectProxies.Add(new GH_ObjectProxy(sample));
                }
                catch (Exception ex) { LoadErrors.Add($"{t.FullName}: {(ex.InnerException ?? ex).Message}"); }
            }
            return true;
        }
        /// <summary>The loaded library whose assembly defines the object.</summary>
        public GH_AssemblyInfo FindAssemblyByObject(IGH_DocumentObject obj) => Libraries.FirstOrDefault(l => l.GetType().Assembly == obj?.GetType().Assembly);
        public IGH_ObjectProxy FindObjectProxy(Guid id) => ObjectProxies.FirstOrDefault(p => p.Guid == id);
        public IGH_DocumentObject EmitObject(Guid id) => FindObjectProxy(id)?.CreateInstance();
        public IGH_ObjectProxy FindObjectByName(string name, bool ignoreCase, bool searchObsolete) =>
            ObjectProxies.FirstOrDefault(p => (searchObsolete || !p.Obsolete) && (string.Equals(p.Desc.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) || string.Equals(p.Desc.NickName, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)));
    }
}

namespace Grasshopper
{
    public static class Instances
    {
        public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();
        public static GUI.Canvas.GH_Canvas ActiveCanvas { get; set; } = new GUI.Canvas.GH_Canvas();
        private static GUI.GH_DocumentEditor _editor;
        /// <summary>The editor window, made when first asked for (it is not shown).</summary>
        public static GUI.GH_DocumentEditor DocumentEditor => _editor ?? (_editor = new GUI.GH_DocumentEditor());
        public static void RedrawCanvas() => ActiveCanvas?.Refresh();
    }
}

namespace Grasshopper.GUI
{
    public static class GH_WindowsFormUtil
    {
        /// <summary>Puts the form's centre at the mouse cursor, kept on the screen when asked.</summary>
        public static void CenterFormOnCursor(System.Windows.Forms.Form form, bool limitToScreen)
        {
            // The limitToScreen flag is ignored here, so the form can extend past the screen edge.
            // Grasshopper keeps it on screen when the flag is true.
            var p = System.Windows.Forms.Cursor.Position;
            form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(p.X - form.Width / 2, p.Y - form.Height / 2);
        }
    }

    /// <summary>The window that holds the canvas and, above it, the canvas toolbar.</summary>
    public class GH_DocumentEditor : System.Windows.Forms.Form
    {
        public GH_DocumentEditor()
        {
            Text = "Grasshopper";
            Controls.Add(new System.Windows.Forms.ToolStrip { Name = "CanvasToolbar", Dock = System.Windows.Forms.DockStyle.Top });
        }
    }
}
