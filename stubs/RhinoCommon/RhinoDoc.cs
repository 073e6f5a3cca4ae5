// Stand-in for Rhino's document (Rhino.RhinoDoc) and its tables: the objects, layers, materials,
// groups, dimension styles and linetypes are kept in a Rhino3dm File3dm, so what is baked can be
// counted, read back and saved as a real .3dm file. Views are plain records of a name and a
// viewport (Rhino's display is not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        /// <summary>
        /// RhinoCommon gives RhinoDoc no public constructor; documents come from calls such as
        /// RhinoDoc.Create or CreateHeadless. Here any number of documents can be made this way,
        /// and ActiveDoc is one fixed instance that is never null.
        /// </summary>
        public RhinoDoc()
        {
            Objects = new ObjectTable(this); Layers = new LayerTable(this); Materials = new MaterialTable(this);
            Groups = new GroupTable(this); DimStyles = new DimStyleTable(this); Linetypes = new LinetypeTable(this);
            Views = new ViewTable(); NamedViews = new NamedViewTable(this);
            Model.AllLayers.AddLayer("Default", Color.Black);
            // The linetypes a new model has: solid and gap lengths (a zero-length solid is a dot).
            foreach (var (name, pattern) in new[] { ("Continuous", new double[0]), ("Dashed", new[] { 1.0, 0.5 }), ("Dots", new[] { 0, 0.25 }), ("DashDot", new[] { 1.0, 0.25, 0, 0.25 }),
                ("Hidden", new[] { 0.5, 0.25 }), ("Center", new[] { 2.0, 0.5, 0.5, 0.5 }), ("Border", new[] { 1.0, 0.5, 1, 0.5, 0, 0.5 }) })
            {
                var linetype = new Linetype { Name = name };
                for (int k = 0; k < pattern.Length; k++) linetype.AppendSegment(pattern[k], k % 2 == 0);
                Model.AllLinetypes.Add(linetype);
            }
        }
        public File3dm Model { get; } = new File3dm();
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public MaterialTable Materials { get; }
        public GroupTable Groups { get; }
        public DimStyleTable DimStyles { get; }
        public LinetypeTable Linetypes { get; }
        public ViewTable Views { get; }
        public NamedViewTable NamedViews { get; }
        public string Path { get; set; } = "";
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;
        public double ModelAngleToleranceDegrees => ModelAngleToleranceRadians * 180 / Math.PI;
        public List<string> UndoRecords { get; } = new List<string>();
        /// <summary>
        /// Only the description is kept; nothing is undone as in Rhino. The serial number is the
        /// count of records so far, and EndUndoRecord accepts any number from 1 to that count,
        /// however often it is ended.
        /// </summary>
        public uint BeginUndoRecord(string description) { UndoRecords.Add(description); return (uint)UndoRecords.Count; }
        public bool EndUndoRecord(uint undoRecordSerialNumber) => undoRecordSerialNumber > 0 && undoRecordSerialNumber <= UndoRecords.Count;

        /// <summary>Writes the document to its path as a Rhino 8 .3dm file.</summary>
        public bool Save() => !string.IsNullOrEmpty(Path) && Model.Write(Path, 8);
    }
}

namespace Rhino.DocObjects
{
    /// <summary>An object of the document: its id, geometry and attributes.</summary>
    public class RhinoObject
    {
        internal RhinoObject(File3dmObject o, GeometryBase kept = null) { Source = o; _kept = kept; }
        private readonly GeometryBase _kept;
        internal File3dmObject Source { get; }
        public Guid Id => Source.Id;
        public GeometryBase Geometry => _kept ?? Source.Geometry;
        public ObjectAttributes Attributes => Source.Attributes;
        public bool IsLocked => Attributes.Mode == ObjectMode.Locked;
        public string Name => Attributes.Name;
        /// <summary>The object as the kind its geometry makes it.</summary>
        internal static RhinoObject Of(File3dmObject o, GeometryBase kept) => o.Geometry is Hatch ? new HatchObject(o) : new RhinoObject(o, kept);
    }

    public class HatchObject : RhinoObject
    {
        internal HatchObject(File3dmObject o) : base(o) { }
    }

    /// <summary>A reference to a document object by its id.</summary>
    public class ObjRef
    {
        private readonly RhinoDoc _doc;
        public ObjRef(RhinoDoc doc, Guid id) { _doc = doc; ObjectId = id; }
        public Guid ObjectId { get; }
        public RhinoObject Object() => _doc.Objects.FindId(ObjectId);
        public GeometryBase Geometry() => Object()?.Geometry;
        public ClippingPlaneSurface ClippingPlaneSurface() => Geometry() as ClippingPlaneSurface;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly RhinoDoc _doc;
        internal ObjectTable(RhinoDoc doc) { _doc = doc; }
        private File3dmObjectTable Table => _doc.Model.Objects;
        private readonly Dictionary<Guid, GeometryBase> _kept = new Dictionary<Guid, GeometryBase>();
        public int Count => Table.Count;
        private ObjectAttributes Defaults(ObjectAttributes a) { a = a ?? new ObjectAttributes(); if (a.LayerIndex < 0) a.LayerIndex = _doc.Layers.CurrentLayerIndex; return a; }

        public Guid Add(GeometryBase geometry) => Add(geometry, null);
        /// <summary>Adds a copy of the geometry; texts and leaders go in through their own table calls.</summary>
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            switch (geometry)
            {
                case null: return Guid.Empty;
                // The file's leader has only the text, plane and points; the leader itself, with its
                // own dimension style values (text height), is kept for the object, reading those it
                // has not set from the document style it names.
                case Leader l:
                    var id = Table.AddLeader(l.PlainText, l.Plane, l.Points2D, Defaults(attributes));
                    var kept = (Leader)l.Duplicate();
                    var named = _doc.Model.AllDimStyles.FirstOrDefault(s => s.Id == l.DimensionStyleId);
                    if (named != null && !kept.HasPropertyOverrides) kept.ParentDimensionStyle = named;
                    _kept[id] = kept; return id;
                case Hatch h: return Table.AddHatch(h, Defaults(attributes));
                case ClippingPlaneSurface c: return Table.AddClippingPlane(c.Plane, c.Domain(0).Length, c.Domain(1).Length, _doc.Views.GetViewList(true, false).Select(v => v.ActiveViewportID), Defaults(attributes));
                // Only the plain text, plane, height, font family and justification reach the
                // file, with bold and italic always false. RhinoCommon adds the text entity itself
                // with all its settings.
                case TextEntity t: return Table.AddText(t.PlainText, t.Plane, t.TextHeight, t.Font?.FamilyName ?? "Arial", false, false, t.Justification, Defaults(attributes));
                default: return Table.Add(geometry, Defaults(attributes));
            }
        }
        public Guid AddBrep(Brep brep) => Add(brep);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
        public Guid AddCurve(Curve curve) => Add(curve);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddMesh(Mesh mesh) => Add(mesh);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
        public Guid AddPoint(Point3d point) => Add(new Point(point));
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new Point(point), attributes);
        public Guid AddText(TextEntity text, ObjectAttributes attributes) => Add(text, attributes);
        public Guid AddLeader(Leader leader, ObjectAttributes attributes) => Add(leader, attributes);
        public Guid AddLeader(Leader leader) => Add(leader);

        public RhinoObject FindId(Guid id) => Find(id);

        /// <summary>Hidden objects keep their place in the document with their mode set to hidden.</summary>
        public bool Hide(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Hidden);

        public RhinoObject Find(Guid objectId)
        {
            var o = Table.FindId(objectId);
            return o == null ? null : Of(o);
        }

        /// <summary>The file's object as a document object, with the geometry kept for it where there is one.</summary>
        private RhinoObject Of(File3dmObject o) => RhinoObject.Of(o, _kept.TryGetValue(o.Id, out var g) ? g : null);

        /// <summary>Puts new geometry in place of the object's, keeping its id and attributes.</summary>
        public bool Replace(Guid objectId, GeometryBase geometry)
        {
            var o = Table.FindId(objectId);
            if (o == null || geometry == null) return false;
            var attributes = o.Attributes.Duplicate();
            attributes.ObjectId = objectId;
            Table.Delete(objectId);
            _kept.Remove(objectId);
            return Table.Add(geometry, attributes) == objectId;
        }
        /// <summary>
        /// ignoreModes is not used: a locked or hidden object is replaced either way, since Replace
        /// never looks at the mode.
        /// </summary>
        public bool Replace(Guid objectId, Brep brep, bool ignoreModes) => Replace(objectId, (GeometryBase)brep);

        public bool Delete(Guid objectId, bool quiet) { _kept.Remove(objectId); return Table.Delete(objectId); }
        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.Count(id => Delete(id, quiet));

        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
        {
            var o = Table.FindId(objectId);
            if (o == null) return false;
            var a = newAttributes.Duplicate(); a.ObjectId = objectId;
            var geometry = o.Geometry.Duplicate();
            Table.Delete(objectId);
            return Table.Add(geometry, a) == objectId;
        }

        /// <summary>Keeps the mapping on the object's attributes for the channel.</summary>
        public bool ModifyTextureMapping(Guid objectId, int channel, Rhino.Render.TextureMapping mapping)
        {
            var o = Table.FindId(objectId);
            if (o == null || mapping == null) return false;
            o.Attributes.SetUserString("TextureMapping" + channel, mapping.MappingType.ToString());
            return true;
        }

        /// <summary>Unlock acts on locked objects only, Show on hidden ones only.</summary>
        public bool Unlock(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Normal, ObjectMode.Locked);
        public bool Show(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Normal, ObjectMode.Hidden);
        public bool Lock(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Locked);
        private bool SetMode(Guid objectId, ObjectMode mode, ObjectMode? from = null)
        {
            var o = Table.FindId(objectId);
            if (o == null || (from != null && o.Attributes.Mode != from)) return false;
            o.Attributes.Mode = mode;
            return true;
        }

        /// <summary>A transformed copy of the object; the original goes when deleteOriginal is set.</summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var o = Table.FindId(objectId);
            if (o == null) return Guid.Empty;
            var g = o.Geometry.Duplicate();
            g.Transform(xform);
            var a = o.Attributes.Duplicate();
            if (deleteOriginal) { Table.Delete(objectId); a.ObjectId = objectId; } else a.ObjectId = Guid.Empty;
            return Add(g, a);
        }

        public IEnumerator<RhinoObject> GetEnumerator() => Table.Select(Of).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class LayerTable : IEnumerable<Layer>
    {
        private readonly RhinoDoc _doc;
        internal LayerTable(RhinoDoc doc) { _doc = doc; }
        private File3dmLayerTable Table => _doc.Model.AllLayers;
        public int Count => Table.Count;
        public Layer this[int index] => Table.FindIndex(index);
        private int _current = -1;

        /// <summary>The layer new objects go to; a "Default" layer is made when there is none.</summary>
        public int CurrentLayerIndex
        {
            get { if (_current < 0 || _current >= Count) _current = Count > 0 ? 0 : Table.AddLayer("Default", Color.Black); return _current; }
            set => _current = value;
        }
        public int Add(Layer layer) { Table.Add(layer); return Count - 1; }
        /// <summary>
        /// ignoreDeletedLayers is not used by Find. A name matches any layer with that name in any
        /// letter case at any depth, so a name already used by a child layer is refused here too.
        /// </summary>
        public int Add(string layerName, Color layerColor) => Find(layerName, true) >= 0 ? -1 : Table.AddLayer(layerName, layerColor);
        public int Find(string layerName, bool ignoreDeletedLayers)
        {
            for (int i = 0; i < Count; i++) if (string.Equals(Table.FindIndex(i).Name, layerName, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }
        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            for (int i = 0; i < Count; i++) if (string.Equals(Table.FindIndex(i).FullPath, layerPath, StringComparison.OrdinalIgnoreCase)) return i;
            return notFoundReturnValue;
        }
        public IEnumerator<Layer> GetEnumerator() => ((IEnumerable<Layer>)Table).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MaterialTable : IEnumerable<Material>
    {
        private readonly RhinoDoc _doc;
        internal MaterialTable(RhinoDoc doc) { _doc = doc; }
        public int Count => _doc.Model.AllMaterials.Count;
        public Material this[int index] => _doc.Model.AllMaterials.FindIndex(index);
        public int Add(Material material) => _doc.Model.AllMaterials.AddMaterial(material);
        public int Add() => Add(new Material());
        public IEnumerator<Material> GetEnumerator() => ((IEnumerable<Material>)_doc.Model.AllMaterials).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GroupTable
    {
        private readonly RhinoDoc _doc;
        internal GroupTable(RhinoDoc doc) { _doc = doc; }
        public int Count => _doc.Model.AllGroups.Count;
        public int Add() => _doc.Model.AllGroups.AddGroup();
        public int Add(string groupName)
        {
            if (FindName(groupName) != null) return -1;
            int index = Add();
            _doc.Model.AllGroups.FindIndex(index).Name = groupName;
            return index;
        }
        public Group FindName(string groupName) => _doc.Model.AllGroups.FindName(groupName);
        public bool AddToGroup(int groupIndex, Guid objectId)
        {
            var o = _doc.Model.Objects.FindId(objectId);
            if (o == null || groupIndex < 0 || groupIndex >= Count) return false;
            o.Attributes.AddToGroup(groupIndex);
            return true;
        }
        public File3dmObject[] GroupMembers(int groupIndex) => _doc.Model.AllGroups.GroupMembers(groupIndex);
    }

    public class DimStyleTable
    {
        private readonly RhinoDoc _doc;
        internal DimStyleTable(RhinoDoc doc) { _doc = doc; }
        /// <summary>As in Rhino, a document always has a style: a default one is made when there is none.</summary>
        public int Count { get { if (_doc.Model.AllDimStyles.Count == 0) _doc.Model.AllDimStyles.Add(new DimensionStyle { Name = "Default" }); return _doc.Model.AllDimStyles.Count; } }
        public DimensionStyle this[int index] => Count > index ? _doc.Model.AllDimStyles.FindIndex(index) : null;

        /// <summary>
        /// Always the first style. RhinoCommon tracks a current style that can be changed; this
        /// stub has no way to change it.
        /// </summary>
        public DimensionStyle Current => this[0];
        /// <summary>
        /// reference is not used, and a style whose name is already taken is added anyway.
        /// </summary>
        public int Add(DimensionStyle dimstyle, bool reference) { _doc.Model.AllDimStyles.Add(dimstyle); return Count - 1; }
        public bool Modify(DimensionStyle newSettings, int dimstyleIndex, bool quiet)
        {
            var style = this[dimstyleIndex];
            if (style == null) return false;
            // Only the text height and font are copied onto the stored style. RhinoCommon's Modify
            // takes over all of the new settings.
            style.TextHeight = newSettings.TextHeight;
            style.Font = newSettings.Font;
            return true;
        }
        public DimensionStyle FindName(string name) => _doc.Model.AllDimStyles.FindName(name);
    }

    public class LinetypeTable : IEnumerable<Linetype>
    {
        public IEnumerator<Linetype> GetEnumerator() => Enumerable.Range(0, Count).Select(FindIndex).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        private readonly RhinoDoc _doc;
        internal LinetypeTable(RhinoDoc doc) { _doc = doc; }
        public int Count => _doc.Model.AllLinetypes.Count;
        public double LinetypeScale { get; set; } = 1.0;

        /// <summary>The linetype at the index; -1 and any index past the end give the continuous one.</summary>
        public Linetype FindIndex(int index) => index >= 0 && index < Count ? _doc.Model.AllLinetypes.FindIndex(index) : Continuous;
        public Linetype FindName(string name) => _doc.Model.AllLinetypes.FindName(name) ?? (name == Continuous.Name ? Continuous : null);
        private static readonly Linetype Continuous = new Linetype { Name = "Continuous" };
    }

    public class ViewTable : IEnumerable<Rhino.Display.RhinoView>
    {
        private readonly List<Rhino.Display.RhinoView> _views = new List<Rhino.Display.RhinoView>
        {
            new Rhino.Display.RhinoView("Perspective"), Standard("Top", -Vector3d.ZAxis, Vector3d.YAxis), Standard("Front", Vector3d.YAxis, Vector3d.ZAxis), Standard("Right", -Vector3d.XAxis, Vector3d.ZAxis)
        };
        /// <summary>A parallel view looking along the direction at the origin, as Rhino's standard views are.</summary>
        private static Rhino.Display.RhinoView Standard(string name, Vector3d direction, Vector3d up)
        {
            var view = new Rhino.Display.RhinoView(name);
            view.MainViewport.CameraLocation = Point3d.Origin - direction * 100;
            view.MainViewport.CameraUp = up;
            view.MainViewport.ChangeToParallelProjection(true);
            return view;
        }
        public Rhino.Display.RhinoView ActiveView { get; set; }
        internal ViewTable() { ActiveView = _views[0]; }
        public int RedrawCount { get; private set; }
        /// <summary>
        /// Only counts the calls; no view is drawn, unlike Rhino, which redraws its views.
        /// </summary>
        public void Redraw() => RedrawCount++;
        public Rhino.Display.RhinoView Find(string mainViewportName, bool compareCase) =>
            _views.FirstOrDefault(v => string.Equals(v.MainViewport.Name, mainViewportName, compareCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// No page views exist here, so includePageViews changes nothing, and false for standard
        /// views gives an empty list.
        /// </summary>
        public Rhino.Display.RhinoView[] GetViewList(bool includeStandardViews, bool includePageViews) => includeStandardViews ? _views.ToArray() : new Rhino.Display.RhinoView[0];
        public IEnumerator<Rhino.Display.RhinoView> GetEnumerator() => _views.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NamedViewTable : IEnumerable<ViewInfo>
    {
        public IEnumerator<ViewInfo> GetEnumerator() => ((IEnumerable<ViewInfo>)_doc.Model.AllNamedViews).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        private readonly RhinoDoc _doc;
        internal NamedViewTable(RhinoDoc doc) { _doc = doc; }
        public int Count => _doc.Model.AllNamedViews.Count;
        /// <summary>Saves the viewport's camera under the name; -1 when no view has the viewport.</summary>
        public int Add(string name, Guid viewportId)
        {
            var from = _doc.Views.Select(v => v.MainViewport).FirstOrDefault(v => v.Id == viewportId);
            if (from == null) return -1;
            var view = new ViewInfo { Name = name };
            var camera = view.Viewport;
            camera.SetCameraLocation(from.CameraLocation); camera.SetCameraDirection(from.CameraDirection); camera.SetCameraUp(from.CameraUp);
            camera.TargetPoint = from.CameraTarget; camera.IsParallelProjection = from.IsParallelProjection; camera.Camera35mmLensLength = from.Camera35mmLensLength;
            _doc.Model.AllNamedViews.Add(view);
            return Count - 1;
        }
        /// <summary>Puts the saved camera back into the viewport.</summary>
        public bool Select(int index, Rhino.Display.RhinoViewport viewport)
        {
            if (index < 0 || index >= Count || viewport == null) return false;
            var camera = this.ElementAt(index).Viewport;
            viewport.CameraLocation = camera.CameraLocation; viewport.CameraTarget = camera.TargetPoint; viewport.CameraUp = camera.CameraUp;
            if (camera.IsParallelProjection) viewport.ChangeToParallelProjection(true); else viewport.ChangeToPerspectiveProjection(true, camera.Camera35mmLensLength);
            return true;
        }
    }
}
