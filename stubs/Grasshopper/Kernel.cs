// Stand-in for the Grasshopper SDK: document objects, components and their solve loop,
// runtime messages and menus. It does the plain, real thing each member's name says.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }
    public enum GH_LoadingInstruction { Continue, Abort }
    public enum GH_ParameterSide { Input, Output }
    public enum GH_SolutionPhase { Blank, Collecting, Collected, Computing, Computed, Failed }
    public enum GH_DataMapping { None, Flatten, Graft }
    [Flags]
    public enum GH_Exposure
    {
        hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32,
        senary = 64, septenary = 128, octonary = 256, obscure = 65536, dropdown = 131072
    }

    /// <summary>What a plug-in assembly tells the host about itself.</summary>
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => "";
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
        public virtual string Version => AssemblyVersion;
        public virtual string AssemblyVersion => GetType().Assembly.GetName().Version.ToString();
        /// <summary>Whether the library is one of Grasshopper's own.</summary>
        public bool IsCoreLibrary => GetType().Assembly == typeof(GH_AssemblyInfo).Assembly;
    }

    /// <summary>Runs when the plug-in loads, before its components are listed.</summary>
    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription
    {
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        bool Obsolete { get; }
        Bitmap Icon_24x24 { get; }
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        void ExpirePreview(bool redraw);
        event EventHandler PreviewExpired;
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
        bool AppendMenuItems(ToolStripDropDown menu);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        GH_SolutionPhase Phase { get; set; }
        bool Locked { get; set; }
        void CollectData();
        void ComputeData();
        void ClearData();
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        GH_RuntimeMessageLevel RuntimeMessageLevel { get; }
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public interface IGH_PreviewArgs
    {
        Rhino.Display.DisplayPipeline Display { get; }
        Rhino.Display.RhinoViewport Viewport { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
        Rhino.Display.DisplayMaterial ShadeMaterial { get; }
        Rhino.Display.DisplayMaterial ShadeMaterial_Selected { get; }
        int DefaultCurveThickness { get; }
        MeshingParameters MeshingParameters { get; }
    }

    /// <summary>The arguments a document hands to each preview object when it draws.</summary>
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(Rhino.Display.DisplayPipeline display) { Display = display; }
        public Rhino.Display.DisplayPipeline Display { get; }
        public Rhino.Display.RhinoViewport Viewport => Display.Viewport;
        public Color WireColour => Color.FromArgb(150, 0, 0);
        public Color WireColour_Selected => Color.FromArgb(0, 150, 0);
        public Rhino.Display.DisplayMaterial ShadeMaterial { get; } = new Rhino.Display.DisplayMaterial(Color.FromArgb(150, 0, 0));
        public Rhino.Display.DisplayMaterial ShadeMaterial_Selected { get; } = new Rhino.Display.DisplayMaterial(Color.FromArgb(0, 150, 0));
        public int DefaultCurveThickness => 2;
        public MeshingParameters MeshingParameters => MeshingParameters.Default;
    }

    public abstract class GH_InstanceDescription : IGH_InstanceDescription
    {
        protected GH_InstanceDescription() { }
        protected GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; private set; } = Guid.NewGuid();
        public void NewInstanceGuid() => InstanceGuid = Guid.NewGuid();
    }

    /// <summary>Anything that sits in a document: a component or a parameter.</summary>
    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document Document;
        protected GH_DocumentObject() { }
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public virtual bool Obsolete => GetType().Name.ToUpperInvariant().Contains("OBSOLETE");
        protected virtual Bitmap Icon => Internal_Icon_24x24;
        /// <summary>A blank 24x24 placeholder where an object has no art of its own.</summary>
        protected virtual Bitmap Internal_Icon_24x24 => new Bitmap(24, 24);
        public Bitmap Icon_24x24 => Icon;
        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
            set => m_attributes = value;
        }
        public abstract void CreateAttributes();
        public virtual GH_Document OnPingDocument() => Document;
        /// <summary>
        /// Only this object is cleared, and its recipients are not expired, unlike Grasshopper,
        /// which expires downstream objects too. Because NewSolution only solves objects in the
        /// Blank phase, recipients keep their old results here.
        /// </summary>
        public virtual void ExpireSolution(bool recompute)
        {
            var doc = OnPingDocument();
            ClearExpired();
            if (recompute) doc?.NewSolution(false);
        }
        internal virtual void ClearExpired() { }
        /// <summary>
        /// The redraw flag is ignored and only PreviewExpired is raised, whereas Grasshopper also
        /// redraws the viewports when the flag is true.
        /// </summary>
        public virtual void ExpirePreview(bool redraw) => PreviewExpired?.Invoke(this, EventArgs.Empty);
        public event EventHandler PreviewExpired;
        public event EventHandler DisplayExpired;
        /// <summary>Tells the display that this object's preview is out of date.</summary>
        public void OnDisplayExpired(bool redraw) => DisplayExpired?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Only the name is logged in UndoRecords, and nothing here can be undone. Grasshopper
        /// stores the object's state so that Undo can restore it.
        /// </summary>
        public virtual void RecordUndoEvent(string name) => OnPingDocument()?.UndoRecords.Add(name);
        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("Name", Name ?? "");
            writer.SetString("NickName", NickName ?? "");
            writer.SetGuid("InstanceGuid", InstanceGuid);
            return true;
        }
        /// <summary>
        /// Only NickName is read back. The Name and InstanceGuid that Write stores are not restored
        /// here, unlike in Grasshopper, which reads them as well.
        /// </summary>
        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("NickName")) NickName = reader.GetString("NickName");
            return true;
        }

        /// <summary>Builds the object's context menu.</summary>
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, NickName);
            AppendAdditionalMenuItems(menu);
            return true;
        }
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, enabled, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon) => Menu_AppendItem(menu, text, click, icon, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked) => Menu_AppendItem(menu, text, click, null, enabled, @checked);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text, icon, click) { Enabled = enabled, Checked = @checked };
            menu.Items.Add(item);
            return item;
        }
        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var sep = new ToolStripSeparator();
            menu.Items.Add(sep);
            return sep;
        }
        public override string ToString() => $"{Name} ({NickName})";
    }

    /// <summary>A document object that solves: it keeps runtime messages and a solution phase.</summary>
    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> _messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        protected GH_ActiveObject() { }
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        public GH_SolutionPhase Phase { get; set; } = GH_SolutionPhase.Blank;
        public bool Locked { get; set; }
        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => _messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) => _messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        public GH_RuntimeMessageLevel RuntimeMessageLevel => _messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : _messages.Max(m => m.Key);
        public virtual void ClearRuntimeMessages() => _messages.Clear();
        public abstract void CollectData();
        public abstract void ComputeData();
        public virtual void ClearData() { ClearRuntimeMessages(); Phase = GH_SolutionPhase.Blank; }
        internal override void ClearExpired() => ClearData();
    }

    public interface IGH_Component : IGH_ActiveObject, IGH_PreviewObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
    }

    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }
}
