/*
 * Hides or shows, locks or unlocks and recolours Rhino objects that Grasshopper parameters
 * reference, and can also internalise referenced geometry into new parameters. SolveInstance reads
 * the inputs and builds three GUID sets, either from the params wired into each geometry input or
 * from every referenced object on the canvas. It compares each set with the last-applied state and
 * runs only the operations whose inputs differ. Original colours are captured in originalColors
 * the first time an object is recoloured, used when colour is reset, and saved and loaded with the
 * Grasshopper file through Write and Read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;

namespace Flexibility.View
{
    public class hide_Input : GH_Component
    {
        /// <summary>
        /// GUID sets applied in the previous solution, one per operation; SolveInstance compares
        /// new sets against these with SetEquals to decide whether to act again.
        /// </summary>
        private HashSet<Guid> lastIShow = new HashSet<Guid>();
        private HashSet<Guid> lastILock = new HashSet<Guid>();
        private HashSet<Guid> lastIColor = new HashSet<Guid>();

        /// <summary>
        /// Input values applied in the previous solution; together with the last* sets they gate
        /// the three operations in SolveInstance.
        /// </summary>
        private bool lastHide;
        private bool lastLock;
        private bool lastSetColor;
        private Color lastColor;

        /// <summary>
        /// Current input values; DA.GetData writes into these fields by ref, so a field keeps its
        /// earlier value when no value is returned.
        /// </summary>
        private bool hide;
        private bool lockIt;
        private bool setColor;
        private bool doInternalise;
        private Color color;

        // Persistent storage of original color / name / layer
        private class OriginalColorData
        {
            public string Name;
            public string Layer;
            public Color Color;
            /// <summary>
            /// Defaults to ColorFromObject, which is the value entries rebuilt by Read keep,
            /// because Write stores no source.
            /// </summary>
            public ObjectColorSource Source = ObjectColorSource.ColorFromObject;
        }

        // Key by GUID
        private Dictionary<Guid, OriginalColorData> originalColors
            = new Dictionary<Guid, OriginalColorData>();

        /// <summary>
        /// Registers the component's name, nickname, description, category and subcategory with
        /// Grasshopper.
        /// </summary>
        public hide_Input()
            : base(
                  "Modify Input Persistent",
                  "modify Input Pers",
                  "Flexibility\fHide / Show, Lock / Unlock, Color with persistent original color storage plus name / layer recovery + optional Internalise",
                  "Flexibility",
                  "View")
        { }

        #region Core Utility

        /// <summary>
        /// When hide is false every id is shown, otherwise hidden; the true argument asks Rhino to
        /// act regardless of layer state.
        /// </summary>
        private void HideShow(IEnumerable<Guid> ids, bool hide)
        {
            foreach (var id in ids)
            {
                if (!hide)
                    RhinoDoc.ActiveDoc.Objects.Show(id, true);
                else
                    RhinoDoc.ActiveDoc.Objects.Hide(id, true);
            }
        }

        /// <summary>
        /// Same pattern as HideShow: lockObj true locks each id, false unlocks it, with layer mode
        /// ignored.
        /// </summary>
        private void LockUnlock(IEnumerable<Guid> ids, bool lockObj)
        {
            foreach (var id in ids)
            {
                if (lockObj)
                    RhinoDoc.ActiveDoc.Objects.Lock(id, true);
                else
                    RhinoDoc.ActiveDoc.Objects.Unlock(id, true);
            }
        }

        private void ApplyOriginalColor(Guid id, Color color, ObjectColorSource source)
        {
            // A GUID whose Rhino object has been deleted is skipped without error.
            var obj = RhinoDoc.ActiveDoc.Objects.Find(id);
            if (obj == null) return;

            // Attributes are edited on a copy and committed through ModifyAttributes, which also
            // records the change in the Rhino document.
            var attrs = obj.Attributes.Duplicate();
            // The stored colour source is restored together with ObjectColor, so an object coloured
            // by its layer goes back to its layer colour.
            attrs.ColorSource = source;
            attrs.ObjectColor = color;
            RhinoDoc.ActiveDoc.Objects.ModifyAttributes(id, attrs, true);
        }

        /// <summary>
        /// Applies the target color (storing the original first), or restores the stored original color.
        /// </summary>
        private void ApplyColor(IEnumerable<Guid> ids, bool setColor, Color targetColor)
        {
            // Ids with no matching Rhino object are skipped in both the set and the revert path.
            foreach (var id in ids)
            {
                var obj = RhinoDoc.ActiveDoc.Objects.Find(id);
                if (obj == null) continue;

                if (setColor)
                {
                    // Store original if not already
                    if (!originalColors.ContainsKey(id))
                    {
                        // The original is captured only once per GUID, so later SetColor runs with
                        // other colours never overwrite it. For example, a red object set to white
                        // and then to blue still reverts to red.
                        originalColors[id] = new OriginalColorData
                        {
                            // Object.Name (geometry/instance name)
                            Name = obj.Name ?? "",
                            // If layer index >= 0, store full path; else empty
                            Layer = (obj.Attributes.LayerIndex >= 0)
                                    ? RhinoDoc.ActiveDoc.Layers[obj.Attributes.LayerIndex].FullPath
                                    : "",
                            Color = obj.Attributes.ObjectColor,
                            Source = obj.Attributes.ColorSource
                        };
                    }

                    // Set new color
                    var attrs = obj.Attributes.Duplicate();
                    // The source is forced to ColorFromObject so the new colour shows even on
                    // objects that took their colour from the layer.
                    attrs.ColorSource = ObjectColorSource.ColorFromObject;
                    attrs.ObjectColor = targetColor;
                    RhinoDoc.ActiveDoc.Objects.ModifyAttributes(id, attrs, true);
                }
                else
                {
                    // Revert to stored original
                    if (originalColors.ContainsKey(id))
                    {
                        // The stored entry is not removed after reverting, so a later SetColor
                        // keeps the same original rather than recapturing.
                        ApplyOriginalColor(id, originalColors[id].Color, originalColors[id].Source);
                    }
                    else
                    {
                        // Attempt best-effort by matching
                        string currentName = obj.Name ?? "";
                        // The layer full path is taken the same way as when the original was
                        // stored, so the two strings can match.
                        string currentLayer = (obj.Attributes.LayerIndex >= 0)
                            ? RhinoDoc.ActiveDoc.Layers[obj.Attributes.LayerIndex].FullPath
                            : "";

                        // If the GUID is not stored, the first saved entry whose object name and
                        // layer path both match is used. Unnamed objects are not matched. Two
                        // objects with the same name on the same layer can therefore revert
                        // to the colour of whichever entry Values enumerates first.
                        var foundData = originalColors.Values.FirstOrDefault(c =>
                            currentName.Length > 0 &&
                            c.Name == currentName &&
                            c.Layer == currentLayer
                        );
                        // With neither a GUID nor a name and layer match, the object keeps its
                        // current colour.
                        if (foundData != null)
                            ApplyOriginalColor(id, foundData.Color, foundData.Source);
                    }
                }
            }
        }

        #endregion

        #region New Internalise Logic (Partial)

        /// <summary>
        /// Gathers all GUIDs from an upstream param that references geometry.
        /// </summary>
        private HashSet<Guid> GetReferencedGuids(IGH_Param param)
        {
            // The HashSet removes duplicates when several items point at the same Rhino object.
            HashSet<Guid> set = new HashSet<Guid>();

            // For each data item in the source param's volatile data
            foreach (var datum in param.VolatileData.AllData(true))
            {
                // Only referenced goo contributes; internal geometry has no Rhino object to hide,
                // lock or recolour. AllData(true) skips null items.
                if (datum is IGH_GeometricGoo gooItem && gooItem.IsReferencedGeometry)
                {
                    set.Add(gooItem.ReferenceID);
                }
            }
            return set;
        }

        /// <summary>
        /// Find all referenced GUIDs from the entire doc if no param is plugged in.
        /// </summary>
        private HashSet<Guid> GetAllReferencedGuidsFromDoc()
        {
            var result = new HashSet<Guid>();
            // The document shown on the canvas is scanned, which is not necessarily the document
            // this component sits in.
            var doc = Grasshopper.Instances.ActiveCanvas.Document;

            // Both free-standing params and the input params of components are visited, including
            // this component's own inputs; component outputs are not read.
            foreach (var obj in doc.Objects)
            {
                if (obj is IGH_Param param)
                {
                    // Union each param's set
                    result.UnionWith(GetReferencedGuids(param));
                }
                else if (obj is GH_Component comp)
                {
                    foreach (var input in comp.Params.Input)
                    {
                        result.UnionWith(GetReferencedGuids((IGH_Param)input));
                    }
                }
            }
            return result;
        }

        #endregion

        #region Register

        /// <summary>
        /// SolveInstance reads inputs by index (0 Hide, 2 Lock, 4 Color, 5 SetColor, 7 Internalise,
        /// and 1, 3, 6 for the geometry lists), so inserting or reordering parameters here shifts
        /// those indices.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Hide?", "Hide", "False = Show, True = Hide",
                GH_ParamAccess.item, false);
            pManager.AddGeometryParameter("IncludeShow", "IShow", "Only affect these objects for Show/Hide",
                GH_ParamAccess.list);

            pManager.AddBooleanParameter("Lock?", "Lock", "True = Lock, False = Unlock",
                GH_ParamAccess.item, false);
            pManager.AddGeometryParameter("IncludeLock", "ILock", "Only affect these objects for Lock/Unlock",
                GH_ParamAccess.list);

            pManager.AddColourParameter("Color", "Color", "Target color to apply when SetColor is True",
                GH_ParamAccess.item, Color.White);
            pManager.AddBooleanParameter("SetColor", "SetColor", "If True, set color; if False, revert to original",
                GH_ParamAccess.item, false);
            pManager.AddGeometryParameter("IncludeColor", "IColor", "Only affect these objects for Color change",
                GH_ParamAccess.list);

            // Optional boolean to internalise referenced geometry
            pManager.AddBooleanParameter("Internalise?", "Int",
                "If True, internalise all referenced geometries like INTERNALISE component",
                GH_ParamAccess.item, false);

            // Every input is optional, so leaving a geometry input unconnected still lets the
            // component solve, and that input then falls back to the canvas-wide set.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }

        /// <summary>
        /// No outputs; all effects go straight to the Rhino and Grasshopper documents.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        #endregion

        #region Solve

        /// <summary>
        /// The geometry inputs are never read through DA; their connected source params are
        /// inspected instead, so referenced GUIDs come from upstream data.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Gather data from inputs
            DA.GetData(0, ref hide);
            DA.GetData(2, ref lockIt);
            DA.GetData(4, ref color);
            DA.GetData(5, ref setColor);
            DA.GetData(7, ref doInternalise);

            // Build sets for each of the 3 geometry inputs
            HashSet<Guid> geoShow = (Params.Input[1].Sources.Count > 0)
                ? new HashSet<Guid>(Params.Input[1].Sources.SelectMany(src => GetReferencedGuids(src)))
                : GetAllReferencedGuidsFromDoc();

            // Each unconnected input rescans the whole canvas separately, so up to three full
            // scans can happen per solution.
            HashSet<Guid> geoLock = (Params.Input[3].Sources.Count > 0)
                ? new HashSet<Guid>(Params.Input[3].Sources.SelectMany(src => GetReferencedGuids(src)))
                : GetAllReferencedGuidsFromDoc();

            HashSet<Guid> geoColor = (Params.Input[6].Sources.Count > 0)
                ? new HashSet<Guid>(Params.Input[6].Sources.SelectMany(src => GetReferencedGuids(src)))
                : GetAllReferencedGuidsFromDoc();

            // Check if changes
            bool changedHide = (hide != lastHide || !geoShow.SetEquals(lastIShow));
            // An operation runs again when either its toggle or its GUID set differs. For example,
            // with Hide staying false but a new object added to IShow, HideShow runs on the whole
            // set again. Objects that leave a set are left in their last state.
            bool changedLock = (lockIt != lastLock || !geoLock.SetEquals(lastILock));
            bool changedColor = (setColor != lastSetColor
                              || !geoColor.SetEquals(lastIColor)
                              || color != lastColor);

            // Show / Hide
            if (changedHide)
            {
                // The last* values are updated only after applying, so an unchanged solution does
                // nothing for that operation.
                HideShow(geoShow, hide);
                lastHide = hide;
                lastIShow = geoShow;
            }

            // Lock / Unlock
            if (changedLock)
            {
                LockUnlock(geoLock, lockIt);
                lastLock = lockIt;
                lastILock = geoLock;
            }

            // Color
            if (changedColor)
            {
                // ApplyColor stores originals before recolouring, so this must stay the only place
                // that sets colour.
                ApplyColor(geoColor, setColor, color);
                lastSetColor = setColor;
                lastIColor = geoColor;
                lastColor = color;
            }

            // Internalise
            string internaliseString = "";
            // Not gated by change detection: it runs on every solution while true. Params wired in
            // an earlier run now have a source and are skipped.
            if (doInternalise)
            {
                internaliseString = InternaliseAll();
            }

            // Redraw if anything changed
            if (changedHide || changedLock || changedColor || doInternalise)
                RhinoDoc.ActiveDoc.Views.Redraw();

            // For example, Hide true, Lock false, SetColor true and Internalise false gives "Hide
            // / Unlock / Color".
            Message =
                (hide ? "Hide" : "Show")
              + " / "
              + (lockIt ? "Lock" : "Unlock")
              + " / "
              + (setColor ? "Color" : "ResetColor")
              + (doInternalise ? " / " + internaliseString : "");
        }
         
        #endregion
        #region Internalise Implementation

        /// <summary>
        /// Internalise all "source" params in the doc that don't have any sources
        /// and contain referenced geometry.
        /// Returns info string.
        /// </summary>
        private string InternaliseAll()
        {
            // Unlike the canvas scan, this uses the document that owns the component.
            var doc = OnPingDocument();

            List<IGH_Param> newParams = new List<IGH_Param>();
            List<IGH_Param> oldParams = new List<IGH_Param>();

            // Only top-level params without a source that hold referenced geometry are chosen. New
            // params are collected first and added after the loop because adding objects during
            // the loop would change doc.Objects while it is being enumerated.
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                if (!(obj is IGH_Param param)) continue;
                if (param.SourceCount != 0) continue;

                GH_Structure<IGH_GeometricGoo> ghStruct = new GH_Structure<IGH_GeometricGoo>();
                bool hasReferenced = CollectData(param, ghStruct);
                if (!hasReferenced) continue;

                var newParam = CreateNewParam(param, ghStruct);
                if (newParam != null)
                {
                    newParams.Add(newParam);
                    oldParams.Add(param);
                }
            }
            // Each new param is added to the document and then wired as the source of the old
            // param, which from then on takes the internal copy instead of its references.
            for (int i = 0; i < newParams.Count; i++)
            {
                doc.AddObject(newParams[i], false, doc.ObjectCount);
                oldParams[i].AddSource(newParams[i]);
            }
            string msg = $"Internalised {newParams.Count} parameters.";
            RhinoApp.WriteLine(msg);
            return msg;
        }


        /// <summary>
        /// Gathers geometry data from param. Returns true if a referenced geometry was found.
        /// </summary>
        private bool CollectData(IGH_Param src, GH_Structure<IGH_GeometricGoo> ghStruct)
        {
            // Reads the source's data flattened, so branch paths are not carried over into
            // ghStruct.
            bool anyRef = false;

            foreach (var oBj in src.VolatileData.AllData(true))
            {
                if (!(oBj is IGH_GeometricGoo gooItem)) continue;

                // Non-referenced items are copied unchanged into the structure.
                if (!gooItem.IsReferencedGeometry)
                {
                    ghStruct.Append(gooItem);
                }
                else
                {
                    // Returns true as soon as any referenced item is seen, even if converting it
                    // fails below.
                    anyRef = true;
                    // cast to real geometry
                    GeometryBase geom = GH_Convert.ToGeometryBase(gooItem);
                    if (geom != null)
                    {
                        // Wrapping the plain GeometryBase again yields goo that no longer
                        // references a Rhino object.
                        IGH_GeometricGoo g = GH_Convert.ToGeometricGoo(geom);
                        if (g != null) ghStruct.Append(g);
                    }
                }
            }
            return anyRef;
        }


        /// <summary>
        /// Based on the type of src param, construct a new Param_XXXXX that holds the
        /// same geometry but no source.
        /// </summary>
        private IGH_Param CreateNewParam(IGH_Param src, GH_Structure<IGH_GeometricGoo> data)
        {
            // Stays null for source types not handled below, and InternaliseAll then skips that
            // param.
            IGH_Param param = null;

            // Check for all-surface or all-brep
            bool allSurfaces = data.Branches.All(branch =>
                branch.All(item => item is GH_Surface)
            );
            // On empty data both checks are true; for a Brep source the allSurfaces branch wins,
            // producing an empty Param_Surface.
            bool allBreps = data.Branches.All(branch =>
                branch.All(item => item is GH_Brep)
            );
            bool mixed = !(allSurfaces || allBreps);

            // The big type checks (Param_Brep, etc.)
            if (src is Param_Brep)
            {
                // A Brep source holding only surfaces becomes a Param_Surface, so the replacement
                // type can differ from the source type.
                if (allSurfaces)
                {
                    var p = new Param_Surface();
                    p.CreateAttributes();
                    p.SetPersistentData(data.Branches.SelectMany(branch => branch.OfType<GH_Surface>()).Cast<object>().ToArray());
                    param = p;
                }
                else if (allBreps)
                {
                    var p = new Param_Brep();
                    p.CreateAttributes();
                    p.SetPersistentData(data.Branches.SelectMany(branch => branch.OfType<GH_Brep>()).Cast<object>().ToArray());
                    param = p;
                }
                else if (mixed)
                {
                    // Mixed data keeps breps as they are and converts surfaces with
                    // TryConvertBrep; surfaces that fail conversion and items of any other type
                    // are dropped.
                    var p = new Param_Brep();
                    p.CreateAttributes();
                    var items = new List<object>();
                    foreach (var branch in data.Branches)
                    {
                        foreach (var item in branch)
                        {
                            if (item is GH_Brep brep)
                                items.Add(brep);
                            else if (item is GH_Surface surf)
                            {
                                var conv = Brep.TryConvertBrep((GeometryBase)surf.Value);
                                if (conv != null)
                                    items.Add(new GH_Brep(conv));
                            }
                        }
                    }
                    p.SetPersistentData(items.ToArray());
                    param = p;
                }
            }
            else if (src is Param_Geometry)
            {
                var p = new Param_Geometry();
                p.CreateAttributes();
                // A generic geometry param takes the whole structure directly, with no per-type
                // filtering.
                p.SetPersistentData(data);
                param = p;
            }
            else if (src is Param_Surface)
            {
                var p = new Param_Surface();
                p.CreateAttributes();
                // The typed branches cast each item with "as" to the param's goo type before
                // setting persistent data.
                p.SetPersistentData(data.AllData(true).Select(item => (object)(item as GH_Surface)).ToArray());
                param = p;
            }
            else if (src is Param_Curve)
            {
                var p = new Param_Curve();
                p.CreateAttributes();
                p.SetPersistentData(data.AllData(true).Select(item => (object)(item as GH_Curve)).ToArray());
                param = p;
            }
            else if (src is Param_Point)
            {
                var p = new Param_Point();
                p.CreateAttributes();
                p.SetPersistentData(data.AllData(true).Select(item => (object)(item as GH_Point)).ToArray());
                param = p;
            }
            else if (src is Param_Mesh)
            {
                var p = new Param_Mesh();
                p.CreateAttributes();
                p.SetPersistentData(data.AllData(true).Select(item => (object)(item as GH_Mesh)).ToArray());
                param = p;
            }
            else if (src is Param_SubD)
            {
                var p = new Param_SubD();
                p.CreateAttributes();
                p.SetPersistentData(data.AllData(true).Select(item => (object)(item as GH_SubD)).ToArray());
                param = p;
            }
            else if (src is Param_Extrusion)
            {
                var p = new Param_Extrusion();
                p.CreateAttributes();
                p.SetPersistentData(data.AllData(true).Select(item => (object)(item as GH_Extrusion)).ToArray());
                param = p;
            }
            else if (src is Param_Hatch)
            {
                var p = new Param_Hatch();
                p.CreateAttributes();
                p.SetPersistentData(data.AllData(true).Select(item => (object)(item as GH_Hatch)).ToArray());
                param = p;
            }
            else if (src is Param_TextEntity)
            {
                var p = new Param_TextEntity();
                p.CreateAttributes();
                var items = new List<object>();
                foreach (var item in data)
                {
                    // Text entities are duplicated before wrapping, so the new param holds its own
                    // geometry object.
                    if (GH_Convert.ToGeometryBase(item) is TextEntity textEnt)
                    {
                        var dup = ((GeometryBase)textEnt).Duplicate();
                        var gtxt = GH_Convert.ToGeometricGoo(dup);
                        if (gtxt != null)
                            items.Add(gtxt);
                    }
                }
                p.SetPersistentData(items.ToArray());
                param = p;
            }

            // Position the new param near the old so it doesn't stack in the same spot
            if (param != null)
            {
                // The new param is placed one source-width to the left of the old pivot at the
                // same height, so it sits beside the param it feeds.
                var pivot = src.Attributes.Pivot;
                param.Attributes.Pivot = new PointF(
                    pivot.X - src.Attributes.Bounds.Width,
                    pivot.Y
                );
                // Expiring the layout makes Grasshopper recompute bounds for the moved attributes.
                param.Attributes.ExpireLayout();
            }
            return param;
        }

        #endregion

        #region Persistent Read / Write

        public override bool Write(GH_IWriter writer)
        {
            // Entries are written as a count plus indexed keys (OC_ID_i, OC_Name_i, OC_Layer_i,
            // OC_ARGB_i), and Read must use the same keys. The colour is stored as an ARGB int,
            // and the colour source is not written.
            writer.SetInt32("ColorCount", originalColors.Count);
            int idx = 0;
            foreach (var kvp in originalColors)
            {
                writer.SetGuid($"OC_ID_{idx}", kvp.Key);
                writer.SetString($"OC_Name_{idx}", kvp.Value.Name);
                writer.SetString($"OC_Layer_{idx}", kvp.Value.Layer);
                writer.SetInt32($"OC_ARGB_{idx}", kvp.Value.Color.ToArgb());
                idx++;
            }
            // Component state written by the base class follows the colour entries.
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Clearing before loading replaces any entries built during this session with the
            // file's set.
            int count = reader.GetInt32("ColorCount");
            originalColors.Clear();

            for (int i = 0; i < count; i++)
            {
                Guid gid = reader.GetGuid($"OC_ID_{i}");
                string nm = reader.GetString($"OC_Name_{i}");
                string ly = reader.GetString($"OC_Layer_{i}");
                int argb = reader.GetInt32($"OC_ARGB_{i}");

                // Rebuilt entries keep the default Source, so a restored original is applied with
                // ColorFromObject.
                originalColors[gid] = new OriginalColorData
                {
                    Name = nm,
                    Layer = ly,
                    Color = Color.FromArgb(argb)
                };
            }
            return base.Read(reader);
        }
        #endregion

        protected override Bitmap Icon => Properties.Resources.showhide;
        /// <summary>
        /// Grasshopper identifies this component type in saved files by this GUID, so changing it
        /// stops existing files from finding the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9D9A7E43-A7F7-4F1D-A0C6-7F3001CBF0DE");
    }
}
