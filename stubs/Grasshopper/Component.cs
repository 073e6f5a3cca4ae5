// Stand-in for the Grasshopper SDK: GH_Component, its parameter managers and the data access
// that runs SolveInstance once per iteration with longest-list matching.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public abstract class GH_Component : GH_ActiveObject, IGH_Component, IGH_BakeAwareObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }
        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public bool Hidden { get; set; }
        public virtual bool IsPreviewCapable => Params.Output.Any(p => p is IGH_PreviewObject);
        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var g in Params.Output.SelectMany(p => p.VolatileData.AllData(true)).OfType<IGH_GeometricGoo>()) box.Union(g.Boundingbox);
                return box;
            }
        }
        public int RunCount { get; private set; }
        public static double DocumentTolerance() => Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        public static double DocumentAngleTolerance() => Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }
        public override void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params.Output) p.ClearData();
        }

        public override void CollectData()
        {
            foreach (var p in Params.Input) p.CollectData();
            Phase = GH_SolutionPhase.Collected;
        }

        /// <summary>Collects the inputs and runs SolveInstance for every iteration.</summary>
        public override void ComputeData()
        {
            ClearData();
            CollectData();
            foreach (var p in Params.Input.Where(p => !p.Optional && p.VolatileData.IsEmpty))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
            }
            if (RuntimeMessageLevel == GH_RuntimeMessageLevel.Warning) { Phase = GH_SolutionPhase.Failed; return; }
            Phase = GH_SolutionPhase.Computing;
            RunCount = 0;
            try
            {
                BeforeSolveInstance();
                var access = new GH_DataAccess(this);
                while (access.Next())
                {
                    RunCount++;
                    SolveInstance(access);
                }
                AfterSolveInstance();
                Phase = GH_SolutionPhase.Computed;
            }
            catch (Exception ex)
            {
                if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + ex.Message);
                Phase = GH_SolutionPhase.Failed;
            }
        }

        /// <summary>
        /// Only Preview and Enabled are added in this stub; the SDK's component menu has more
        /// standard items, such as Bake and Help.
        /// </summary>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Preview", (s, e) => { Hidden = !Hidden; ExpirePreview(true); }, true, !Hidden);
            Menu_AppendItem(menu, "Enabled", (s, e) => { Locked = !Locked; ExpireSolution(true); }, true, !Locked);
            AppendAdditionalMenuItems(menu);
            return true;
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (var goo in Params.Output.SelectMany(p => p.VolatileData.AllData(true)))
            {
                var v = goo.ScriptVariable();
                if (v is Point3d pt) args.Display.DrawPoint(pt, args.WireColour);
                else if (GH_Convert.ToCurve(v) is Curve c) args.Display.DrawCurve(c, args.WireColour, args.DefaultCurveThickness);
            }
        }
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (var m in Params.Output.SelectMany(p => p.VolatileData.AllData(true)).Select(g => g.ScriptVariable()).OfType<Mesh>())
                args.Display.DrawMeshShaded(m, args.ShadeMaterial);
        }

        public virtual bool IsBakeCapable => Params.Output.Any(p => !p.VolatileData.IsEmpty && p.VolatileData.AllData(true).Any(g => g is IGH_BakeAwareData));
        public virtual void BakeGeometry(Rhino.RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);

        /// <summary>Bakes every bakeable item of every output into the document.</summary>
        public virtual void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var goo in Params.Output.SelectMany(p => p.VolatileData.AllData(true)).OfType<IGH_BakeAwareData>())
                if (goo.BakeGeometry(doc, att?.Duplicate() ?? new Rhino.DocObjects.ObjectAttributes(), out Guid id)) obj_ids.Add(id);
        }

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            for (int i = 0; i < Params.Input.Count; i++) Params.Input[i].Write(writer.CreateChunk("param_input_" + i));
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            for (int i = 0; i < Params.Input.Count; i++) { var c = reader.FindChunk("param_input_" + i); if (c != null) Params.Input[i].Read(c); }
            return true;
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            public GH_InputParamManager(GH_Component owner) : base(owner, GH_ParameterSide.Input) { }
        }
        public class GH_OutputParamManager : GH_ParamManager
        {
            public GH_OutputParamManager(GH_Component owner) : base(owner, GH_ParameterSide.Output) { }
        }
    }

    /// <summary>Registers a component's parameters; each Add method returns the new index.</summary>
    public class GH_ParamManager
    {
        private readonly GH_Component _owner;
        private readonly GH_ParameterSide _side;
        protected GH_ParamManager(GH_Component owner, GH_ParameterSide side) { _owner = owner; _side = side; }
        private List<IGH_Param> List => _side == GH_ParameterSide.Input ? _owner.Params.Input : _owner.Params.Output;
        public IGH_Param this[int index] => List[index];
        public int ParamCount => List.Count;
        public void HideParameter(int index) { if (List[index] is IGH_PreviewObject p) p.Hidden = true; }

        public int AddParameter(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access)
        {
            p.Name = name; p.NickName = nickname; p.Description = description; p.Access = access;
            if (_side == GH_ParameterSide.Input) _owner.Params.RegisterInputParam(p); else _owner.Params.RegisterOutputParam(p);
            return List.Count - 1;
        }
        public void AddParameter(IGH_Param p) { if (_side == GH_ParameterSide.Input) _owner.Params.RegisterInputParam(p); else _owner.Params.RegisterOutputParam(p); }
        private int Add<T>(GH_PersistentParam<T> p, string n, string nn, string d, GH_ParamAccess a, IEnumerable<object> defaults) where T : class, IGH_Goo
        {
            int i = AddParameter(p, n, nn, d, a);
            if (defaults != null) p.SetPersistentData(defaults.ToArray());
            return i;
        }
        private static IEnumerable<object> One(object v) => new[] { v };
        private static IEnumerable<object> Many<T>(IEnumerable<T> v) => v?.Cast<object>();

        /// <summary>A number input for an angle in radians.</summary>
        public int AddAngleParameter(string name, string nickname, string description, GH_ParamAccess access) => AddNumberParameter(name, nickname, description, access);
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Number(), name, nickname, description, access, null);
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Add(new Param_Number(), name, nickname, description, access, One(@default));
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<double> @default) => Add(new Param_Number(), name, nickname, description, access, Many(@default));
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Integer(), name, nickname, description, access, null);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add(new Param_Integer(), name, nickname, description, access, One(@default));
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<int> @default) => Add(new Param_Integer(), name, nickname, description, access, Many(@default));
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Boolean(), name, nickname, description, access, null);
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool defaultValue) => Add(new Param_Boolean(), name, nickname, description, access, One(defaultValue));
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<bool> @default) => Add(new Param_Boolean(), name, nickname, description, access, Many(@default));
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_String(), name, nickname, description, access, null);
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) => Add(new Param_String(), name, nickname, description, access, One(@default));
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<string> @default) => Add(new Param_String(), name, nickname, description, access, Many(@default));
        public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Interval(), name, nickname, description, access, null);
        public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, Interval @default) => Add(new Param_Interval(), name, nickname, description, access, One(@default));
        public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<Interval> @default) => Add(new Param_Interval(), name, nickname, description, access, Many(@default));
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Point(), name, nickname, description, access, null);
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Point3d @default) => Add(new Param_Point(), name, nickname, description, access, One(@default));
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<Point3d> @default) => Add(new Param_Point(), name, nickname, description, access, Many(@default));
        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Vector(), name, nickname, description, access, null);
        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d @default) => Add(new Param_Vector(), name, nickname, description, access, One(@default));
        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Plane(), name, nickname, description, access, null);
        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) => Add(new Param_Plane(), name, nickname, description, access, One(@default));
        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Colour(), name, nickname, description, access, null);
        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color @default) => Add(new Param_Colour(), name, nickname, description, access, One(@default));
        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<Color> @default) => Add(new Param_Colour(), name, nickname, description, access, Many(@default));
        public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Line(), name, nickname, description, access, null);
        public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access, Line @default) => Add(new Param_Line(), name, nickname, description, access, One(@default));
        public int AddCircleParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Circle(), name, nickname, description, access, null);
        public int AddArcParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Arc(), name, nickname, description, access, null);
        public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Box(), name, nickname, description, access, null);
        public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Rectangle(), name, nickname, description, access, null);
        public int AddTransformParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Transform(), name, nickname, description, access, null);
        public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Curve(), name, nickname, description, access, null);
        public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Surface(), name, nickname, description, access, null);
        public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Brep(), name, nickname, description, access, null);
        public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Mesh(), name, nickname, description, access, null);
        public int AddSubDParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_SubD(), name, nickname, description, access, null);
        public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Geometry(), name, nickname, description, access, null);
        public int AddMeshFaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_MeshFace(), name, nickname, description, access, null);
        public int AddInterval2DParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Interval2D(), name, nickname, description, access, null);
        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nickname, description, access, null);
    }

    /// <summary>A component's input and output parameters.</summary>
    public class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        private readonly GH_Component _owner;
        public GH_ComponentParamServer(GH_Component owner) { _owner = owner; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
        public bool RegisterInputParam(IGH_Param p) { return RegisterInputParam(p, Input.Count); }
        public bool RegisterInputParam(IGH_Param p, int index) { Input.Insert(Math.Min(index, Input.Count), p); ((GH_DocumentObject)p).Document = _owner.OnPingDocument(); return true; }
        public bool RegisterOutputParam(IGH_Param p) { return RegisterOutputParam(p, Output.Count); }
        public bool RegisterOutputParam(IGH_Param p, int index) { Output.Insert(Math.Min(index, Output.Count), p); return true; }
        public bool UnregisterInputParameter(IGH_Param p) => Input.Remove(p);
        public bool UnregisterOutputParameter(IGH_Param p) => Output.Remove(p);
        public void OnParametersChanged() { }
        public IGH_Param this[int index] => index < Input.Count ? Input[index] : Output[index - Input.Count];

        /// <summary>The first letter of the given set that no parameter uses as nickname.</summary>
        public static string InventUniqueNickname(string characters, IEnumerable<IGH_Param> existing)
        {
            var used = new HashSet<string>(existing.Select(p => p.NickName));
            foreach (var c in characters) if (!used.Contains(c.ToString())) return c.ToString();
            for (int i = 1; ; i++) foreach (var c in characters) if (!used.Contains(c.ToString() + i)) return c.ToString() + i;
        }
        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetData(string name, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataList(string name, IEnumerable data);
        bool SetDataTree(int index, IGH_DataTree tree);
        bool SetDataTree(int index, IGH_Structure tree);
        void AbortComponentSolution();
        void DisableGapLogic();
    }

    /// <summary>
    /// Walks the iterations of one solve: one per branch of the list and item inputs (the input
    /// with most branches sets the count and the output paths), and within a branch one per item
    /// of the longest item input; shorter inputs repeat their last item.
    /// </summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component _c;
        private readonly int _branchCount;
        private int _branch = -1, _item, _itemCount;
        private GH_Path _basePath;
        private readonly bool _manyIterations;
        private bool _aborted;

        public GH_DataAccess(GH_Component c)
        {
            _c = c;
            var matched = c.Params.Input.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            _branchCount = matched.Count == 0 ? 1 : Math.Max(1, matched.Max(p => p.VolatileData.PathCount));
            int total = 0;
            for (int b = 0; b < _branchCount; b++) total += ItemCount(b);
            _manyIterations = total > 1;
        }

        public int Iteration { get; private set; } = -1;

        private int ItemCount(int branch)
        {
            var items = _c.Params.Input.Where(p => p.Access == GH_ParamAccess.item).ToList();
            if (items.Count == 0) return 1;
            return Math.Max(1, items.Max(p => BranchOf(p, branch)?.Count ?? 0));
        }

        private static IList BranchOf(IGH_Param p, int branch)
        {
            var paths = p.VolatileData.Paths;
            if (paths.Count == 0) return null;
            return p.VolatileData.get_Branch(paths[Math.Min(branch, paths.Count - 1)]);
        }

        public bool Next()
        {
            if (_aborted) return false;
            if (_branch >= 0 && ++_item < _itemCount) { Iteration++; return true; }
            if (++_branch >= _branchCount) return false;
            _item = 0;
            _itemCount = ItemCount(_branch);
            var widest = _c.Params.Input.Where(p => p.Access != GH_ParamAccess.tree).OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
            var paths = widest?.VolatileData.Paths;
            _basePath = paths == null || paths.Count == 0 ? new GH_Path(0) : paths[Math.Min(_branch, paths.Count - 1)];
            Iteration++;
            return true;
        }

        private int IndexOf(string name) => _c.Params.Input.FindIndex(p => p.Name == name || p.NickName == name);
        private int OutIndexOf(string name) => _c.Params.Output.FindIndex(p => p.Name == name || p.NickName == name);

        public bool GetData<T>(int index, ref T destination)
        {
            var p = _c.Params.Input[index];
            var list = BranchOf(p, _branch);
            if (list == null || list.Count == 0) return false;
            var goo = (IGH_Goo)list[p.Access == GH_ParamAccess.item ? Math.Min(_item, list.Count - 1) : 0];
            if (goo == null) return false;
            if (!Cast(goo, out T value)) return false;
            destination = value;
            return true;
        }
        public bool GetData<T>(string name, ref T destination) => GetData(IndexOf(name), ref destination);

        private bool Cast<T>(IGH_Goo goo, out T value)
        {
            if (goo is T direct) { value = direct; return true; }
            if (goo.CastTo(out value) || GH_Convert.TryConvert(goo, out value)) return true;
            _c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
            return false;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            var p = _c.Params.Input[index];
            var branch = p.Access == GH_ParamAccess.tree ? p.VolatileData.AllData(false).ToList() : BranchOf(p, _branch);
            if (branch == null || branch.Count == 0) return false;
            foreach (IGH_Goo goo in branch)
            {
                if (goo == null) { if (default(T) == null) list.Add(default); continue; }
                if (Cast(goo, out T v)) list.Add(v);
            }
            return true;
        }
        public bool GetDataList<T>(string name, List<T> list) => GetDataList(IndexOf(name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            var p = _c.Params.Input[index];
            tree = new GH_Structure<T>();
            foreach (var path in p.VolatileData.Paths)
            {
                var branch = tree.EnsurePath(path);
                foreach (IGH_Goo goo in p.VolatileData.get_Branch(path))
                {
                    if (goo == null) branch.Add(default);
                    else if (Cast(goo, out T v)) branch.Add(v);
                }
            }
            return true;
        }
        public bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo => GetDataTree(IndexOf(name), out tree);

        private GH_Path OutPath(IGH_Param p) =>
            p.Access == GH_ParamAccess.item || !_manyIterations || _itemCount <= 1 ? _basePath : _basePath.AppendElement(_item);

        public bool SetData(int index, object data)
        {
            var p = _c.Params.Output[index];
            p.AddVolatileData(OutPath(p), -1, data);
            return true;
        }
        public bool SetData(string name, object data) => SetData(OutIndexOf(name), data);
        public bool SetDataList(int index, IEnumerable data)
        {
            var p = _c.Params.Output[index];
            var path = OutPath(p);
            p.AddVolatileDataList(path, data ?? new object[0]);
            return true;
        }
        public bool SetDataList(string name, IEnumerable data) => SetDataList(OutIndexOf(name), data);
        private GH_Path TreePath(GH_Path path) => _manyIterations ? new GH_Path(_basePath.Indices.Concat(_itemCount > 1 ? new[] { _item } : new int[0]).Concat(path.Indices).ToArray()) : path;
        public bool SetDataTree(int index, IGH_DataTree tree)
        {
            var p = _c.Params.Output[index];
            foreach (var path in tree.Paths) p.AddVolatileDataList(TreePath(path), tree.BranchOf(path));
            return true;
        }
        public bool SetDataTree(int index, IGH_Structure tree)
        {
            var p = _c.Params.Output[index];
            foreach (var path in tree.Paths) p.AddVolatileDataList(TreePath(path), tree.get_Branch(path));
            return true;
        }
        public void AbortComponentSolution() => _aborted = true;
        /// <summary>Outputs an iteration leaves unset are not filled with empty items here, so there is nothing to turn off.</summary>
        public void DisableGapLogic() { }
    }
}

namespace Grasshopper.Kernel.Components
{
    /// <summary>What a document holds in place of a component whose plug-in is missing: its name, no parameters, an error when solved.</summary>
    public class GH_PlaceholderComponent : GH_Component
    {
        public GH_PlaceholderComponent() : this("Placeholder") { }
        public GH_PlaceholderComponent(string name) : base(name, name, "A component whose plug-in is missing", "Params", "Util") { }
        public override Guid ComponentGuid => new Guid("5e0b22ab-f3aa-4cc2-8329-2bd1c5a8ed2c");
        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess DA) => AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"The plug-in of '{Name}' is missing");
    }
}
