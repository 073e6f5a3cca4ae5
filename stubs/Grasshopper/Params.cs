// Stand-in for the Grasshopper SDK: parameters, with persistent data (set by hand) and volatile
// data (collected from sources or persistent data, then simplified, flattened or grafted).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        bool Simplify { get; set; }
        bool Reverse { get; set; }
        bool MutableNickName { get; set; }
        GH_DataMapping DataMapping { get; set; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        Type Type { get; }
        string TypeName { get; }
        void AddSource(IGH_Param source);
        void RemoveAllSources();
        void AddVolatileData(GH_Path path, int index, object data);
        void AddVolatileDataList(GH_Path path, IEnumerable list);
        void AddVolatileDataTree(IGH_Structure tree);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> _sources = new List<IGH_Param>();
        private readonly List<IGH_Param> _recipients = new List<IGH_Param>();
        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory) { Access = access; }
        protected GH_Param(IGH_InstanceDescription tag) : this(tag, GH_ParamAccess.item) { }
        /// <summary>The box round the geometry the parameter holds.</summary>
        protected BoundingBox Preview_ComputeClippingBox() => VolatileData.AllData(true).OfType<IGH_GeometricGoo>().Aggregate(BoundingBox.Empty, (b, g) => BoundingBox.Union(b, g.Boundingbox));
        protected GH_Param(IGH_InstanceDescription tag, GH_ParamAccess access) : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory, access) { }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public bool Simplify { get; set; }
        public bool Reverse { get; set; }
        public bool MutableNickName { get; set; } = true;
        public GH_DataMapping DataMapping { get; set; }
        public IGH_Structure VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;
        public GH_Structure<T> VolatileDataTree => m_data;
        public IList<IGH_Param> Sources => _sources;
        public IList<IGH_Param> Recipients => _recipients;
        public int SourceCount => _sources.Count;
        public Type Type => typeof(T);
        public virtual string TypeName => typeof(T).Name.Replace("GH_", "");
        public void AddSource(IGH_Param source) { _sources.Add(source); source.Recipients.Add(this); }
        public void RemoveAllSources() { foreach (var s in _sources) s.Recipients.Remove(this); _sources.Clear(); }
        public override void CreateAttributes() => m_attributes = new GH_FloatingParamAttributes(this);
        public override void ClearData() { base.ClearData(); m_data = new GH_Structure<T>(); }
        public override void ComputeData() { }

        /// <summary>Turns any value into this parameter's goo, or reports that it can't.</summary>
        protected virtual T Convert(object data)
        {
            if (data == null) return null;
            if (data is T t) return t;
            if (GH_Convert.TryConvert(data, out T goo)) return goo;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {(data as IGH_Goo)?.TypeName ?? data.GetType().Name} to {TypeName}");
            return null;
        }
        public void AddVolatileData(GH_Path path, int index, object data)
        {
            var branch = m_data.EnsurePath(path);
            var goo = Convert(data);
            if (index < 0 || index >= branch.Count) branch.Add(goo); else branch.Insert(index, goo);
        }
        public void AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            var branch = m_data.EnsurePath(path);
            foreach (var item in list) branch.Add(Convert(item));
        }
        public void AddVolatileDataTree(IGH_Structure tree)
        {
            foreach (var path in tree.Paths) AddVolatileDataList(path, tree.get_Branch(path));
        }

        protected virtual void CollectVolatileData_Custom() { }
        protected virtual void OnVolatileDataCollected() { }
        public override void CollectData()
        {
            m_data = new GH_Structure<T>();
            if (SourceCount > 0)
            {
                foreach (var s in _sources)
                {
                    if (s is IGH_ActiveObject a && a.Phase == GH_SolutionPhase.Blank) a.ComputeData();
                    foreach (var path in s.VolatileData.Paths) AddVolatileDataList(path, s.VolatileData.get_Branch(path));
                }
            }
            else CollectVolatileData_Custom();
            OnVolatileDataCollected();
            if (Simplify) m_data.Simplify(GH_SimplificationMode.CollapseAllOverlaps);
            if (DataMapping == GH_DataMapping.Flatten) m_data.Flatten();
            if (DataMapping == GH_DataMapping.Graft) m_data.Graft(GH_GraftMode.GraftAll);
            if (Reverse) foreach (var b in m_data.Branches) b.Reverse();
            Phase = GH_SolutionPhase.Collected;
        }
    }

    /// <summary>A parameter that can hold data of its own when nothing is connected.</summary>
    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item) { }
        public GH_Structure<T> PersistentData { get; private set; } = new GH_Structure<T>();
        public void SetPersistentData(params object[] values)
        {
            PersistentData = new GH_Structure<T>();
            foreach (var v in values) { var g = Convert(v); if (g != null) PersistentData.Append(g, new GH_Path(0)); }
        }
        public void SetPersistentData(GH_Structure<T> tree) => PersistentData = tree.Duplicate();
        protected override void CollectVolatileData_Custom()
        {
            foreach (var path in PersistentData.Paths) m_data.AppendRange(PersistentData.get_Branch(path), path);
        }
        /// <summary>
        /// This stub stores persistent data as each value's display text and reads it back by
        /// casting that text through Convert, so only values whose text casts back come through a
        /// save, such as numbers, text, points and domains. Grasshopper instead has each goo write
        /// its own value to the file.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            var all = PersistentData.AllData(true).ToList();
            writer.SetInt32("PersistentCount", all.Count);
            for (int i = 0; i < all.Count; i++) writer.SetString("Persistent_" + i, all[i].ToString());
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            if (!reader.ItemExists("PersistentCount")) return true;
            var values = new List<object>();
            for (int i = 0; i < reader.GetInt32("PersistentCount"); i++) values.Add(reader.GetString("Persistent_" + i));
            SetPersistentData(values.ToArray());
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public abstract class GH_StandInParam<T> : GH_PersistentParam<T> where T : class, IGH_Goo
    {
        private readonly Guid _id;
        protected GH_StandInParam(string name, string nick, string id) : base(name, nick, name, "Params", "Primitive") { _id = new Guid(id); }
        public override Guid ComponentGuid => _id;
        /// <summary>Whether the parameter's own preview is switched off.</summary>
        public bool Hidden { get; set; }
    }

    public class Param_Number : GH_StandInParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "e720ea55-e03c-43f1-aab8-71f347c11052") { }
        public bool AngleParameter { get; set; }
        /// <summary>Degrees are only in use for an angle parameter set to degrees.</summary>
        public bool UseDegrees { get; set; }
    }
    public class Param_Integer : GH_StandInParam<GH_Integer>
    {
        public Param_Integer() : base("Integer", "Int", "d2c3f4df-b813-416f-b7a3-775a57bcdeef") { }
        public Dictionary<int, string> NamedValues { get; } = new Dictionary<int, string>();
        public void AddNamedValue(string name, int value) => NamedValues[value] = name;
        public void ClearNamedValues() => NamedValues.Clear();
    }
    public class Param_Boolean : GH_StandInParam<GH_Boolean> { public Param_Boolean() : base("Boolean", "Bool", "7569f10d-c503-4201-aafe-a5668d1cf61d") { } }
    public class Param_String : GH_StandInParam<GH_String> { public Param_String() : base("Text", "Txt", "a05a1367-64db-4d57-8794-e945bfdcab36") { } }
    public class Param_Interval : GH_StandInParam<GH_Interval> { public Param_Interval() : base("Domain", "Dom", "9d82db3c-ac39-495a-b5a9-d3ffce2e2541") { } }
    public class Param_Colour : GH_StandInParam<GH_Colour> { public Param_Colour() : base("Colour", "Col", "750d6a94-a9c2-46dd-88be-0744500ccde7") { } }
    public class Param_Point : GH_StandInParam<GH_Point> { public Param_Point() : base("Point", "Pt", "6089ceaa-1cf6-4efb-9ecc-ae055624f2df") { } }
    public class Param_Vector : GH_StandInParam<GH_Vector> { public Param_Vector() : base("Vector", "Vec", "3c297910-7ed0-4792-98e6-5d4df995462f") { } }
    public class Param_Plane : GH_StandInParam<GH_Plane> { public Param_Plane() : base("Plane", "Pln", "49a8b6f8-bb65-441c-bbf0-c29a7254e531") { } }
    public class Param_Line : GH_StandInParam<GH_Line> { public Param_Line() : base("Line", "Ln", "24216b3a-7d94-4228-b071-759fc99d8a5a") { } }
    public class Param_Circle : GH_StandInParam<GH_Circle> { public Param_Circle() : base("Circle", "Circ", "70ce1d3b-229c-4349-a188-b6eeb09ae065") { } }
    public class Param_Arc : GH_StandInParam<GH_Arc> { public Param_Arc() : base("Arc", "Arc", "873931cf-71c0-4ba6-9672-6d283e1659a2") { } }
    public class Param_Box : GH_StandInParam<GH_Box> { public Param_Box() : base("Box", "Box", "106588e6-d0a0-4d87-9d2f-72f21f53357e") { } }
    public class Param_Rectangle : GH_StandInParam<GH_Rectangle> { public Param_Rectangle() : base("Rectangle", "Rec", "e9204927-d031-43c5-a6b3-005ff4c3b13a") { } }
    public class Param_Transform : GH_StandInParam<GH_Transform> { public Param_Transform() : base("Transform", "X", "6c3cecab-9371-463d-a640-393b34706cc8") { } }
    public class Param_Curve : GH_StandInParam<GH_Curve> { public Param_Curve() : base("Curve", "Crv", "b6e6a3d3-8131-49a2-a5fd-7de6aa0e394c") { } }
    public class Param_Surface : GH_StandInParam<GH_Surface> { public Param_Surface() : base("Surface", "Srf", "33c12d67-2f44-47fa-b7c3-4355a4257274") { } }
    public class Param_Brep : GH_StandInParam<GH_Brep> { public Param_Brep() : base("Brep", "Brep", "802e883c-2749-4e16-8d94-85b89ad4f81f") { } }
    public class Param_Mesh : GH_StandInParam<GH_Mesh> { public Param_Mesh() : base("Mesh", "Mesh", "6eee6a55-1118-43e3-b07a-076bf023ecad") { } }
    public class Param_SubD : GH_StandInParam<GH_SubD> { public Param_SubD() : base("SubD", "SubD", "70293db5-8ec3-4e10-b2a3-5f72522d71aa") { } }
    public class Param_Extrusion : GH_StandInParam<GH_Extrusion> { public Param_Extrusion() : base("Extrusion", "Ext", "8a7c0c1f-2b6e-4d9a-9c3e-5f1d2a4b6c80") { } }
    public class Param_Hatch : GH_StandInParam<GH_Hatch> { public Param_Hatch() : base("Hatch", "Hatch", "3b9d5e7f-4c2a-4e1b-8d6f-0a2c4e6b8d91") { } }
    public class Param_TextEntity : GH_StandInParam<GH_GeometryGoo> { public Param_TextEntity() : base("Text Entity", "Text", "6e1f3a5c-7b9d-4f2e-a4c6-1d3f5b7e9a02") { } }
    public class Param_MeshFace : GH_StandInParam<GH_MeshFace> { public Param_MeshFace() : base("Mesh Face", "Face", "5c1b7e3a-9d2f-4b6e-8a0c-3e5f7a9b1d24") { } }
    public class Param_Guid : GH_StandInParam<GH_Guid> { public Param_Guid() : base("Guid", "ID", "9d4e1c2a-6f8b-4a3e-b5d7-2c1f0e9a8b64") { } }
    public class Param_Interval2D : GH_StandInParam<GH_Interval2D> { public Param_Interval2D() : base("Domain\u00b2", "Dom\u00b2", "7b2f4d6e-1a3c-4e5f-8b9d-0c2e4f6a8b13") { } }
    public class Param_Geometry : GH_StandInParam<IGH_GeometricGoo> { public override string TypeName => "Geometry"; public Param_Geometry() : base("Geometry", "Geo", "ebbdf573-1ef2-4209-8dca-cd01152d0a49") { } }
    public class Param_GenericObject : GH_StandInParam<IGH_Goo> { public override string TypeName => "Generic"; public Param_GenericObject() : base("Generic Data", "Data", "b028da35-464e-4e1c-9144-95de1de19e7f") { } }
}
