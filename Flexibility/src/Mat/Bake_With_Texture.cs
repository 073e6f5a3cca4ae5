/*
 * Bakes geometry into the active Rhino document as a Grasshopper component, giving each object a
 * layer, a display color, a material built from a material input plus optional texture files, and
 * a box texture mapping. SolveInstance reads every input, turns each box into one mapping, and
 * always outputs a preview mesh and render material taken from the first items that yield them.
 * Objects are written to the document only when Bake is true: first the flat Geometry list one
 * object per item, then each GroupGeo entry as a branch with an optional named Rhino group.
 * Per-item values are picked by index through the Get*Value helpers, which reuse the last list
 * entry when a list is shorter. Document materials are matched by name and updated in place, or
 * added when no name matches.
 */
using System.Collections.Generic;
using System.Drawing;
using System;
using System.IO;
using System.Linq;
using Flexibility.Properties;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;

namespace Flexibility.Mat
{
    /// <summary>
    /// Holds no fields: all working state lives in SolveInstance locals and in the Rhino document
    /// tables, so each solve starts from the inputs alone.
    /// </summary>
    public class Bake_With_Texture : GH_Component
    {
        public Bake_With_Texture() : base("Bake With Texture", "Bake With Texture", "Flexibility\n\fBake Geometry With TextureMapping using Material from another component (GH_Material/DisplayMaterial/Material)", "Flexibility", "Mat")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Defaults to false, so a fresh component only previews and never writes to the
            // document until toggled.
            pManager.AddBooleanParameter("Bake", "B", "Bake geometry", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("ByLayer", "BL", "Use layer color/material", GH_ParamAccess.item, true);
            // Each item here is baked as its own object and takes per-item settings from its own
            // index in the other lists; GroupGeo entries are instead baked as branches.
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry to bake", GH_ParamAccess.list);
            pManager.AddGenericParameter("GroupGeo", "Grp", "Grouped geometry (e.g. branches/tree)", GH_ParamAccess.list);
            // Each valid box becomes one box mapping, and the mapping list stays index-aligned
            // with this list.
            pManager.AddBoxParameter("Box", "Box", "Box uvw scale for texture mapping", GH_ParamAccess.list);
            // One flag list serves two uses: the cap argument of the box mapping and the
            // closed-object post-process flag used when meshing the preview.
            pManager.AddBooleanParameter("Cap", "Cap", "Cap closed object meshing and box mapping", GH_ParamAccess.list);
            pManager.AddColourParameter("DisplayColor", "DCol", "Object display colors", GH_ParamAccess.list);
            pManager.AddColourParameter("MatCol", "MCol", "Fallback material colors", GH_ParamAccess.list);
            pManager.AddGenericParameter("Material", "Mat", "Material input (GH_Material / DisplayMaterial / Material)", GH_ParamAccess.list);
            pManager.AddTextParameter("DiffuseTexturePath", "DPath", "File path of the diffuse/bitmap texture", GH_ParamAccess.list);
            pManager.AddNumberParameter("Amount", "Amt", "Blend amount of the diffuse texture", GH_ParamAccess.list);
            pManager.AddTextParameter("BumpTexturePath", "BPath", "File path of the bump texture", GH_ParamAccess.list);
            pManager.AddNumberParameter("BumpAmount", "BAmt", "Blend amount of the bump texture", GH_ParamAccess.list);
            pManager.AddTextParameter("TransparencyTexturePath", "TPath", "File path of the transparency texture", GH_ParamAccess.list);
            pManager.AddNumberParameter("TransparencyAmount", "TAmt", "Blend amount of the transparency texture", GH_ParamAccess.list);
            pManager.AddTextParameter("EnvironmentTexturePath", "EPath", "File path of the environment texture", GH_ParamAccess.list);
            pManager.AddNumberParameter("EnvironmentAmount", "EAmt", "Blend amount of the environment texture", GH_ParamAccess.list);
            pManager.AddTextParameter("LayerName", "Lay", "Layer names", GH_ParamAccess.list);
            pManager.AddColourParameter("LayerColor", "LayCol", "Layer colors", GH_ParamAccess.list);
            pManager.AddBooleanParameter("MakeRhinoGroups", "RG", "Create Rhino groups", GH_ParamAccess.item, true);
            pManager.AddTextParameter("GroupName", "GName", "Rhino group names", GH_ParamAccess.list);

            // Covers indexes 0 through 20, which is all 21 inputs registered above; the upper
            // bound has to move if an input is added.
            for (int i = 0; i <= 20; i++)
                pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // One branch per GroupGeo index, holding only the ids baked from that group; objects
            // from the plain Geometry list appear only in AllIds.
            pManager.AddGenericParameter("GroupedIds", "GI", "Baked ids by branch (tree)", GH_ParamAccess.tree);
            pManager.AddTextParameter("AllIds", "IDs", "All baked object ids", GH_ParamAccess.list);
            // The two preview outputs are set on every solve, whether or not Bake is true.
            pManager.AddMeshParameter("MeshRender", "MR", "Preview render mesh", GH_ParamAccess.item);
            pManager.AddGenericParameter("RenderMat", "RM", "Preview render material", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These match the defaults registered for the three item inputs.
            bool run = false;
            bool byLayer = true;
            bool makeRhinoGroups = true;

            List<IGH_GeometricGoo> geoInputs = new List<IGH_GeometricGoo>();
            List<GeometryBase> bakeGeos = new List<GeometryBase>();
            List<object> groupGeos = new List<object>();
            List<Box> boxes = new List<Box>();
            List<bool> caps = new List<bool>();
            List<Color> displayCols = new List<Color>();
            List<Color> matCols = new List<Color>();
            List<object> matInputs = new List<object>();
            List<string> diffuseTexturePaths = new List<string>();
            List<double> amounts = new List<double>();
            List<string> bumpTexturePaths = new List<string>();
            List<double> bumpAmounts = new List<double>();
            List<string> transparencyTexturePaths = new List<string>();
            List<double> transparencyAmounts = new List<double>();
            List<string> environmentTexturePaths = new List<string>();
            List<double> environmentAmounts = new List<double>();
            List<string> layerNames = new List<string>();
            List<Color> layerCols = new List<Color>();
            List<string> groupNames = new List<string>();

            da.GetData(0, ref run);
            da.GetData(1, ref byLayer);

            // Only goo that casts to GeometryBase is kept, so when items are dropped the remaining
            // geometry shifts down and pairs with earlier entries of the per-item lists.
            if (da.GetDataList(2, geoInputs) && geoInputs != null)
            {
                foreach (IGH_GeometricGoo goo in geoInputs)
                {
                    if (goo == null) continue;
                    if (goo.CastTo(out GeometryBase geo) && geo != null) bakeGeos.Add(geo);
                }
            }

            // Read as plain objects so that groups, nested lists, wrappers or bare geometry can
            // all arrive here; they are flattened into geometry later.
            da.GetDataList(3, groupGeos);
            da.GetDataList(4, boxes);
            da.GetDataList(5, caps);
            da.GetDataList(6, displayCols);
            da.GetDataList(7, matCols);
            da.GetDataList(8, matInputs);
            da.GetDataList(9, diffuseTexturePaths);
            da.GetDataList(10, amounts);
            da.GetDataList(11, bumpTexturePaths);
            da.GetDataList(12, bumpAmounts);
            da.GetDataList(13, transparencyTexturePaths);
            da.GetDataList(14, transparencyAmounts);
            da.GetDataList(15, environmentTexturePaths);
            da.GetDataList(16, environmentAmounts);
            da.GetDataList(17, layerNames);
            da.GetDataList(18, layerCols);
            da.GetData(19, ref makeRhinoGroups);
            da.GetDataList(20, groupNames);

            DataTree<Guid> groupedObjectIds = new DataTree<Guid>();
            List<Guid> allObjectIds = new List<Guid>();
            // Can be null; baking is skipped below in that case, while the preview code still runs
            // with it.
            RhinoDoc doc = RhinoDoc.ActiveDoc;

            List<TextureMapping> mappings = new List<TextureMapping>();
            if (boxes != null)
            {
                for (int i = 0; i < boxes.Count; i++)
                {
                    Box box = boxes[i];
                    // An empty Cap list means capping is on; a shorter list reuses its last flag.
                    bool capValue = GetBoolValue(caps, i, true);

                    // A null slot keeps later mappings at their box index; GetMappingValue can
                    // then hand back null, and that object gets no mapping.
                    if (!box.IsValid)
                    {
                        mappings.Add(null);
                        continue;
                    }

                    // The box intervals are measured in the box's own plane, and the plane is
                    // passed along, so the mapping follows the box orientation rather than world
                    // axes.
                    TextureMapping mapping = TextureMapping.CreateBoxMapping(
                        box.Plane,
                        new Interval(box.X.Min, box.X.Max),
                        new Interval(box.Y.Min, box.Y.Max),
                        new Interval(box.Z.Min, box.Z.Max),
                        capValue);

                    mappings.Add(mapping);
                }
            }

            Mesh previewMesh = null;
            GH_Material previewMaterial = null;

            // Scans items in order until both a preview mesh and a preview material exist, so the
            // two can come from different items: if item 0 is a curve (no mesh) and item 1 a Brep,
            // the mesh comes from item 1 while the material was already built from item 0.
            if (bakeGeos.Count > 0)
            {
                for (int i = 0; i < bakeGeos.Count; i++)
                {
                    GeometryBase geo = bakeGeos[i];
                    if (geo == null) continue;

                    bool cap = GetBoolValue(caps, i, true);
                    TextureMapping mapping = GetMappingValue(mappings, i);

                    if (previewMesh == null)
                        previewMesh = BuildPreviewMesh(geo, cap, mapping);

                    if (previewMaterial == null)
                    {
                        // The layer name only seeds the material name here, giving
                        // "Bake_Layer_mat" when no layer names are supplied.
                        string layerName = GetStringValue(layerNames, i, "Bake_Layer");
                        Color matCol = GetColorValue(matCols, i, Color.White);
                        RenderMaterial renderMaterial = BuildPreviewRenderMaterialFromInput(doc, matInputs, diffuseTexturePaths, amounts, bumpTexturePaths, bumpAmounts, transparencyTexturePaths, transparencyAmounts, environmentTexturePaths, environmentAmounts, matCols, i, layerName, matCol);
                        if (renderMaterial != null)
                            previewMaterial = new GH_Material(renderMaterial);
                    }

                    if (previewMesh != null && previewMaterial != null)
                        break;
                }
            }

            // Groups are searched only for whatever the Geometry list did not provide, using each
            // group's first geometry item.
            if ((previewMesh == null || previewMaterial == null) && groupGeos != null && groupGeos.Count > 0)
            {
                for (int i = 0; i < groupGeos.Count; i++)
                {
                    object rebuiltGroup = RebuildAsGhGeometryGroup(groupGeos[i]);
                    List<GeometryBase> tempGeos = ExtractGroupGeometry(rebuiltGroup);
                    if (tempGeos.Count == 0) continue;

                    if (previewMesh == null)
                    {
                        // The preview takes its cap flag and mapping by branch index, whereas
                        // baking below picks the mapping by the object's position inside its
                        // group.
                        bool cap = GetBoolValue(caps, i, true);
                        TextureMapping mapping = GetMappingValue(mappings, i);
                        previewMesh = BuildPreviewMesh(tempGeos[0], cap, mapping);
                    }

                    if (previewMaterial == null)
                    {
                        string layerName = GetStringValue(layerNames, i, "Group_Layer");
                        Color matCol = GetColorValue(matCols, i, Color.White);
                        RenderMaterial renderMaterial = BuildPreviewRenderMaterialFromInput(doc, matInputs, diffuseTexturePaths, amounts, bumpTexturePaths, bumpAmounts, transparencyTexturePaths, transparencyAmounts, environmentTexturePaths, environmentAmounts, matCols, i, layerName, matCol);
                        if (renderMaterial != null)
                            previewMaterial = new GH_Material(renderMaterial);
                    }

                    if (previewMesh != null && previewMaterial != null)
                        break;
                }
            }

            // Set before the Bake check so the preview stays live while Bake is false.
            da.SetData(2, previewMesh);
            da.SetData(3, previewMaterial);

            // Without Bake or without a document, both id outputs are sent out empty and nothing
            // is added to the document.
            if (!run || doc == null)
            {
                da.SetDataTree(0, groupedObjectIds);
                da.SetDataList(1, allObjectIds.Select(id => id.ToString()).ToList());
                return;
            }

            if (bakeGeos.Count > 0)
            {
                for (int i = 0; i < bakeGeos.Count; i++)
                {
                    GeometryBase geo = bakeGeos[i];
                    if (geo == null) continue;

                    string layerNameItem = GetStringValue(layerNames, i, "Bake_Layer");
                    Color layerColItem = GetColorValue(layerCols, i, Color.White);
                    // Display color falls back to the item's layer color, which itself falls back
                    // to white; with DCol empty and LayCol holding only red, every item displays
                    // red.
                    Color displayColItem = GetColorValue(displayCols, i, layerColItem);
                    Color fallbackMatColor = GetColorValue(matCols, i, Color.White);

                    // Materials are keyed by "<layer>_mat", so items sharing a layer name share
                    // one document material, and each later item overwrites its color and any
                    // texture slot it supplies.
                    int materialIndex = EnsureMaterialFromInput(doc, matInputs, diffuseTexturePaths, amounts, bumpTexturePaths, bumpAmounts, transparencyTexturePaths, transparencyAmounts, environmentTexturePaths, environmentAmounts, matCols, i, layerNameItem, fallbackMatColor);
                    TextureMapping mapping = GetMappingValue(mappings, i);

                    Guid objId = BakeOneWithMapping(doc, geo, byLayer, layerNameItem, layerColItem, displayColItem, materialIndex, mapping);
                    // Guid.Empty marks a failed bake, so such items leave no id in the output.
                    if (objId != Guid.Empty)
                        allObjectIds.Add(objId);
                }
            }

            if (groupGeos != null && groupGeos.Count > 0)
            {
                // The branch index selects this group's layer, colors, material and group name;
                // every object in the group shares them.
                for (int branchIndex = 0; branchIndex < groupGeos.Count; branchIndex++)
                {
                    object rebuiltGroup = RebuildAsGhGeometryGroup(groupGeos[branchIndex]);
                    List<GeometryBase> tempGeos = ExtractGroupGeometry(rebuiltGroup);

                    if (tempGeos.Count == 0)
                        continue;

                    string layerNameItem = GetStringValue(layerNames, branchIndex, "Group_Layer");
                    Color layerColItem = GetColorValue(layerCols, branchIndex, Color.White);
                    Color displayColItem = GetColorValue(displayCols, branchIndex, layerColItem);
                    Color fallbackMatColor = GetColorValue(matCols, branchIndex, Color.White);

                    int materialIndex = EnsureMaterialFromInput(doc, matInputs, diffuseTexturePaths, amounts, bumpTexturePaths, bumpAmounts, transparencyTexturePaths, transparencyAmounts, environmentTexturePaths, environmentAmounts, matCols, branchIndex, layerNameItem, fallbackMatColor);
                    // Unnamed groups default to "Group_0", "Group_1" and so on; CreateNamedGroup
                    // appends a suffix if that name already exists.
                    string branchGroupName = GetStringValue(groupNames, branchIndex, "Group_" + branchIndex.ToString());

                    List<Guid> branchObjectIds = new List<Guid>();

                    for (int k = 0; k < tempGeos.Count; k++)
                    {
                        GeometryBase geo = tempGeos[k];
                        if (geo == null) continue;

                        // The mapping is chosen by position inside the group, so the k-th object
                        // of every group gets the k-th box mapping, with the last mapping reused
                        // beyond the list end.
                        TextureMapping mapping = GetMappingValue(mappings, k);

                        Guid objId = BakeOneWithMapping(doc, geo, byLayer, layerNameItem, layerColItem, displayColItem, materialIndex, mapping);
                        if (objId != Guid.Empty)
                        {
                            branchObjectIds.Add(objId);
                            allObjectIds.Add(objId);
                        }
                    }

                    // Branches that baked nothing get no entries, so the tree can have gaps in its
                    // branch numbers.
                    GH_Path path = new GH_Path(branchIndex);
                    foreach (Guid id in branchObjectIds)
                        groupedObjectIds.Add(id, path);

                    // A group is created only when at least one object of the branch was added.
                    if (makeRhinoGroups && branchObjectIds.Count > 0)
                        CreateNamedGroup(doc, branchObjectIds, branchGroupName);
                }
            }

            da.SetDataTree(0, groupedObjectIds);
            da.SetDataList(1, allObjectIds.Select(id => id.ToString()).ToList());
        }

        /// <summary>
        /// Returns the document material index for one item, or a negative value when adding fails.
        /// It resolves the item's material input, clamped to the last entry, into a template
        /// Material: GH_Material and DisplayMaterial give diffuse color and transparency with fixed
        /// reflectivity 0.20 and glossiness 0.50, a Material input gives its own name and five
        /// properties, a GH_ObjectWrapper is unwrapped by a recursive call, and anything else falls
        /// back to a plain material in the MatCol color. The template's textures are set, then a
        /// document material with the same name is updated or a new one added.
        /// </summary>
        private int EnsureMaterialFromInput(RhinoDoc doc, List<object> matInputs, List<string> diffuseTexturePaths, List<double> amounts, List<string> bumpTexturePaths, List<double> bumpAmounts, List<string> transparencyTexturePaths, List<double> transparencyAmounts, List<string> environmentTexturePaths, List<double> environmentAmounts, List<Color> matCols, int index, string defaultName, Color fallbackMatColor)
        {
            string diffusePath = GetStringValue(diffuseTexturePaths, index, null);
            string bumpPath = GetStringValue(bumpTexturePaths, index, null);
            string transparencyPath = GetStringValue(transparencyTexturePaths, index, null);
            string environmentPath = GetStringValue(environmentTexturePaths, index, null);
            double amount = GetDoubleValue(amounts, index, 1.0);
            double bumpAmount = GetDoubleValue(bumpAmounts, index, 1.0);
            double transparencyAmount = GetDoubleValue(transparencyAmounts, index, 1.0);
            double environmentAmount = GetDoubleValue(environmentAmounts, index, 1.0);

            // Each path becomes a full path to an existing file or null, so a missing file simply
            // leaves that texture slot untouched.
            diffusePath = NormalizeTexturePath(diffusePath);
            bumpPath = NormalizeTexturePath(bumpPath);
            transparencyPath = NormalizeTexturePath(transparencyPath);
            environmentPath = NormalizeTexturePath(environmentPath);

            Material material = null;
            // This name is the lookup key in the document material table below.
            string materialName = defaultName + "_mat";
            // MatCol at this index wins; the fallback is used only when MatCol is empty.
            Color baseColor = GetColorValue(matCols, index, fallbackMatColor);
            double transparency = 0.0;
            double reflectivity = 0.20;
            double refractionGlossiness = 0.50;

            if (matInputs != null && matInputs.Count > 0)
            {
                // Indexes past the end reuse the last material input, so one material can serve
                // every item.
                int matInputIndex = index < matInputs.Count ? index : matInputs.Count - 1;
                object src = matInputs[matInputIndex];

                if (src is GH_Material ghMaterial)
                {
                    DisplayMaterial display = ghMaterial.Value;
                    if (display != null)
                    {
                        baseColor = display.Diffuse;
                        transparency = display.Transparency;
                        material = new Material
                        {
                            Name = materialName,
                            DiffuseColor = baseColor,
                            Transparency = transparency,
                            Reflectivity = reflectivity,
                            RefractionGlossiness = refractionGlossiness
                        };
                    }
                }
                else if (src is DisplayMaterial display)
                {
                    baseColor = display.Diffuse;
                    transparency = display.Transparency;
                    material = new Material
                    {
                        Name = materialName,
                        DiffuseColor = baseColor,
                        Transparency = transparency,
                        Reflectivity = reflectivity,
                        RefractionGlossiness = refractionGlossiness
                    };
                }
                else if (src is Material inputMaterial)
                {
                    // The input material's own name is kept, so every item using the same named
                    // Material input resolves to one shared document material.
                    material = new Material
                    {
                        Name = string.IsNullOrWhiteSpace(inputMaterial.Name) ? materialName : inputMaterial.Name,
                        DiffuseColor = inputMaterial.DiffuseColor,
                        Transparency = inputMaterial.Transparency,
                        Reflectivity = inputMaterial.Reflectivity,
                        RefractionGlossiness = inputMaterial.RefractionGlossiness
                    };
                }
                else if (src is GH_ObjectWrapper wrapper)
                {
                    // The unwrapped value is resolved as a one-item list at index 0, with this
                    // item's already-resolved paths, amounts and color passed in as single-entry
                    // lists, so the recursion sees the same settings.
                    return EnsureMaterialFromInput(doc, new List<object> { wrapper.Value }, new List<string> { diffusePath }, new List<double> { amount }, new List<string> { bumpPath }, new List<double> { bumpAmount }, new List<string> { transparencyPath }, new List<double> { transparencyAmount }, new List<string> { environmentPath }, new List<double> { environmentAmount }, new List<Color> { baseColor }, 0, defaultName, baseColor);
                }
            }

            if (material == null)
            {
                material = new Material
                {
                    Name = materialName,
                    DiffuseColor = baseColor,
                    Transparency = transparency,
                    Reflectivity = reflectivity,
                    RefractionGlossiness = refractionGlossiness
                };
            }

            if (string.IsNullOrWhiteSpace(material.Name))
                material.Name = materialName;

            // Textures go on the template too, but the document copy gets them again below because
            // ApplyMaterialBasic copies only name, colors and scalars.
            ApplyTexturePaths(material, diffusePath, amount, bumpPath, bumpAmount, transparencyPath, transparencyAmount, environmentPath, environmentAmount);

            // Linear search by exact name; the first match is updated in place, committed, and its
            // table index returned, so repeated bakes reuse one entry instead of adding
            // duplicates.
            for (int i = 0; i < doc.Materials.Count; i++)
            {
                Material mat = doc.Materials[i];
                if (mat == null) continue;

                if (mat.Name == material.Name)
                {
                    ApplyMaterialBasic(mat, material);
                    ApplyTexturePaths(mat, diffusePath, amount, bumpPath, bumpAmount, transparencyPath, transparencyAmount, environmentPath, environmentAmount);
                    mat.CommitChanges();
                    return i;
                }
            }

            // A negative index is passed straight back; EnsureLayer and BakeOneWithMapping both
            // check for that and then skip material assignment.
            int matIndex = doc.Materials.Add(material);
            if (matIndex >= 0)
            {
                Material added = doc.Materials[matIndex];
                if (added != null)
                {
                    // Edits are made on the table's material and then committed so they reach the
                    // stored entry.
                    ApplyMaterialBasic(added, material);
                    ApplyTexturePaths(added, diffusePath, amount, bumpPath, bumpAmount, transparencyPath, transparencyAmount, environmentPath, environmentAmount);
                    added.CommitChanges();
                }
            }

            return matIndex;
        }

        /// <summary>
        /// Builds the same template material as EnsureMaterialFromInput, following the same input
        /// rules, but never searches or changes the document material table; it only wraps the
        /// template in a basic RenderMaterial for the preview output.
        /// </summary>
        private RenderMaterial BuildPreviewRenderMaterialFromInput(RhinoDoc doc, List<object> matInputs, List<string> diffuseTexturePaths, List<double> amounts, List<string> bumpTexturePaths, List<double> bumpAmounts, List<string> transparencyTexturePaths, List<double> transparencyAmounts, List<string> environmentTexturePaths, List<double> environmentAmounts, List<Color> matCols, int index, string defaultName, Color fallbackMatColor)
        {
            string diffusePath = NormalizeTexturePath(GetStringValue(diffuseTexturePaths, index, null));
            string bumpPath = NormalizeTexturePath(GetStringValue(bumpTexturePaths, index, null));
            string transparencyPath = NormalizeTexturePath(GetStringValue(transparencyTexturePaths, index, null));
            string environmentPath = NormalizeTexturePath(GetStringValue(environmentTexturePaths, index, null));
            double amount = GetDoubleValue(amounts, index, 1.0);
            double bumpAmount = GetDoubleValue(bumpAmounts, index, 1.0);
            double transparencyAmount = GetDoubleValue(transparencyAmounts, index, 1.0);
            double environmentAmount = GetDoubleValue(environmentAmounts, index, 1.0);

            Material material = null;
            // The name is formed the same way for consistency, though nothing looks it up here.
            string materialName = defaultName + "_mat";
            Color baseColor = GetColorValue(matCols, index, fallbackMatColor);
            double transparency = 0.0;
            double reflectivity = 0.20;
            double refractionGlossiness = 0.50;

            if (matInputs != null && matInputs.Count > 0)
            {
                int matInputIndex = index < matInputs.Count ? index : matInputs.Count - 1;
                object src = matInputs[matInputIndex];

                if (src is GH_Material ghMaterial)
                {
                    DisplayMaterial display = ghMaterial.Value;
                    if (display != null)
                    {
                        baseColor = display.Diffuse;
                        transparency = display.Transparency;
                        material = new Material
                        {
                            Name = materialName,
                            DiffuseColor = baseColor,
                            Transparency = transparency,
                            Reflectivity = reflectivity,
                            RefractionGlossiness = refractionGlossiness
                        };
                    }
                }
                else if (src is DisplayMaterial display)
                {
                    baseColor = display.Diffuse;
                    transparency = display.Transparency;
                    material = new Material
                    {
                        Name = materialName,
                        DiffuseColor = baseColor,
                        Transparency = transparency,
                        Reflectivity = reflectivity,
                        RefractionGlossiness = refractionGlossiness
                    };
                }
                else if (src is Material inputMaterial)
                {
                    material = new Material
                    {
                        Name = string.IsNullOrWhiteSpace(inputMaterial.Name) ? materialName : inputMaterial.Name,
                        DiffuseColor = inputMaterial.DiffuseColor,
                        Transparency = inputMaterial.Transparency,
                        Reflectivity = inputMaterial.Reflectivity,
                        RefractionGlossiness = inputMaterial.RefractionGlossiness
                    };
                }
                else if (src is GH_ObjectWrapper wrapper)
                {
                    // Unwrapped exactly as in EnsureMaterialFromInput, passing this item's
                    // resolved settings as one-item lists at index 0.
                    return BuildPreviewRenderMaterialFromInput(doc, new List<object> { wrapper.Value }, new List<string> { diffusePath }, new List<double> { amount }, new List<string> { bumpPath }, new List<double> { bumpAmount }, new List<string> { transparencyPath }, new List<double> { transparencyAmount }, new List<string> { environmentPath }, new List<double> { environmentAmount }, new List<Color> { baseColor }, 0, defaultName, baseColor);
                }
            }

            if (material == null)
            {
                material = new Material
                {
                    Name = materialName,
                    DiffuseColor = baseColor,
                    Transparency = transparency,
                    Reflectivity = reflectivity,
                    RefractionGlossiness = refractionGlossiness
                };
            }

            ApplyTexturePaths(material, diffusePath, amount, bumpPath, bumpAmount, transparencyPath, transparencyAmount, environmentPath, environmentAmount);
            // Conversion happens on every solve that reaches here, producing a fresh render
            // material each time.
            return RenderMaterial.CreateBasicMaterial(material, doc);
        }

        /// <summary>
        /// Copies only name, diffuse color, transparency, reflectivity and refraction glossiness;
        /// texture slots on the target are left as they were.
        /// </summary>
        private void ApplyMaterialBasic(Material target, Material source)
        {
            if (target == null || source == null) return;

            target.Name = source.Name;
            target.DiffuseColor = source.DiffuseColor;
            target.Transparency = source.Transparency;
            target.Reflectivity = source.Reflectivity;
            target.RefractionGlossiness = source.RefractionGlossiness;
        }

        /// <summary>
        /// Each non-empty path replaces its texture slot; an empty or unresolved path leaves that
        /// slot as it was, so a reused document material keeps textures set by an earlier bake.
        /// </summary>
        private void ApplyTexturePaths(Material material, string diffusePath, double amount, string bumpPath, double bumpAmount, string transparencyPath, double transparencyAmount, string environmentPath, double environmentAmount)
        {
            if (material == null) return;

            if (!string.IsNullOrWhiteSpace(diffusePath))
            {
                Texture diffuseTexture = new Texture
                {
                    FileName = diffusePath,
                    TextureCombineMode = TextureCombineMode.Blend
                };
                // The amount goes in as the first blend value, defaulting to 1.0 when its list is
                // empty; the other four values are the same for every texture slot.
                diffuseTexture.SetAlphaBlendValues(amount, 1.0, 1.0, 0.0, 0.0);
                material.SetBitmapTexture(diffuseTexture);
            }

            if (!string.IsNullOrWhiteSpace(bumpPath))
            {
                Texture bumpTexture = new Texture
                {
                    FileName = bumpPath,
                    TextureCombineMode = TextureCombineMode.Blend
                };
                bumpTexture.SetAlphaBlendValues(bumpAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetBumpTexture(bumpTexture);
            }

            if (!string.IsNullOrWhiteSpace(transparencyPath))
            {
                Texture transparencyTexture = new Texture
                {
                    FileName = transparencyPath,
                    TextureCombineMode = TextureCombineMode.Blend
                };
                transparencyTexture.SetAlphaBlendValues(transparencyAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetTransparencyTexture(transparencyTexture);
            }

            if (!string.IsNullOrWhiteSpace(environmentPath))
            {
                Texture environmentTexture = new Texture
                {
                    FileName = environmentPath,
                    TextureCombineMode = TextureCombineMode.Blend
                };
                environmentTexture.SetAlphaBlendValues(environmentAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetEnvironmentTexture(environmentTexture);
            }
        }

        /// <summary>
        /// Trims whitespace and then surrounding double quotes, as left by copied paths, then
        /// resolves the result to an absolute path; a relative path such as "tex/wood.png" is
        /// resolved against the process's current directory.
        /// </summary>
        private string NormalizeTexturePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;

            try
            {
                string cleaned = path.Trim().Trim('"');
                string full = Path.GetFullPath(cleaned);
                // Returning null for a missing file makes ApplyTexturePaths skip the slot instead
                // of pointing a texture at a file that is not there.
                return File.Exists(full) ? full : null;
            }
            catch
            {
                // Paths that GetFullPath rejects, for example with invalid characters, are treated
                // like missing files.
                return null;
            }
        }

        /// <summary>
        /// Returns the index of the named layer, creating it with the given color when no layer of
        /// that name is found. The color and, when valid, the render material are written onto the
        /// layer on every call, so the last item to use a layer name decides both. Returns -1 if
        /// the layer cannot be added or read.
        /// </summary>
        private int EnsureLayer(RhinoDoc doc, string layerName, Color layerColor, int materialIndex)
        {
            int layerIndex = doc.Layers.Find(layerName, true);
            if (layerIndex == -1)
            {
                Layer newLayer = new Layer { Name = layerName, Color = layerColor };
                layerIndex = doc.Layers.Add(newLayer);
            }

            if (layerIndex < 0)
                return -1;

            Layer layer = doc.Layers[layerIndex];
            if (layer == null)
                return -1;

            // Overwritten every call, so with layer colors red then blue for two items on the same
            // layer, the layer ends up blue.
            if (layer.Color != layerColor)
                layer.Color = layerColor;

            // The range check keeps a failed material add from setting an invalid material index
            // on the layer.
            if (materialIndex >= 0 && materialIndex < doc.Materials.Count)
                layer.RenderMaterialIndex = materialIndex;

            layer.CommitChanges();
            return layerIndex;
        }

        /// <summary>
        /// Adds one object on its ensured layer and returns its id, or Guid.Empty when the layer or
        /// the object cannot be added. With ByLayer, color and material come from the layer, which
        /// EnsureLayer has already given the material; otherwise the object carries its own display
        /// color and, when the index is valid, its own material.
        /// </summary>
        private Guid BakeOneWithMapping(RhinoDoc doc, GeometryBase geo, bool byLayer, string layerName, Color layerColor, Color displayColor, int materialIndex, TextureMapping mapping)
        {
            int layerIndex = EnsureLayer(doc, layerName, layerColor, materialIndex);
            if (layerIndex < 0)
                return Guid.Empty;

            ObjectAttributes attributes = new ObjectAttributes { LayerIndex = layerIndex };

            if (byLayer)
            {
                attributes.ColorSource = ObjectColorSource.ColorFromLayer;
                attributes.MaterialSource = ObjectMaterialSource.MaterialFromLayer;
            }
            else
            {
                attributes.ColorSource = ObjectColorSource.ColorFromObject;
                attributes.ObjectColor = displayColor;

                // If the material index is invalid the material source is left at its default.
                if (materialIndex >= 0)
                {
                    attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                    attributes.MaterialIndex = materialIndex;
                }
            }

            // The mapping is applied only after a successful add, because it is attached by object
            // id.
            Guid id = doc.Objects.Add(geo, attributes);
            if (id != Guid.Empty && mapping != null)
            {
                // Writes the box mapping onto mapping channel 1 of the new object.
                doc.Objects.ModifyTextureMapping(id, 1, mapping);
            }
            return id;
        }

        /// <summary>
        /// Creates a document group with a name not already in use and adds the ids to it,
        /// returning the group index or -1. Taken names get a counter suffix: if "Group_0" and
        /// "Group_0_1" both exist, the group is named "Group_0_2".
        /// </summary>
        private int CreateNamedGroup(RhinoDoc doc, List<Guid> ids, string desiredName)
        {
            if (ids == null || ids.Count == 0) return -1;

            string baseName = string.IsNullOrWhiteSpace(desiredName) ? "Group" : desiredName;
            string usedName = baseName;
            int counter = 1;

            while (doc.Groups.FindName(usedName) != null)
            {
                usedName = baseName + "_" + counter;
                counter++;
            }

            int groupIndex = doc.Groups.Add(usedName);
            if (groupIndex < 0) return -1;

            foreach (Guid id in ids)
                doc.Groups.AddToGroup(groupIndex, id);

            return groupIndex;
        }

        /// <summary>
        /// Normalizes one GroupGeo entry: an existing GH_GeometryGroup passes through, otherwise
        /// every geometry found inside the entry is wrapped into a new group. When nothing
        /// geometric is found the entry is returned unchanged, and ExtractGroupGeometry then finds
        /// nothing in it either, so the branch is skipped.
        /// </summary>
        private object RebuildAsGhGeometryGroup(object input)
        {
            if (input == null) return null;
            if (input is GH_GeometryGroup group) return group;

            List<GeometryBase> innerGeos = new List<GeometryBase>();
            CollectGeometry(input, innerGeos);

            if (innerGeos.Count == 0) return input;

            List<IGH_GeometricGoo> wrappedGeos = new List<IGH_GeometricGoo>();
            foreach (GeometryBase geo in innerGeos)
            {
                // Rewrapped as Grasshopper goo so the group holds the type GH_GeometryGroup
                // expects; geometry that cannot be converted is dropped.
                IGH_GeometricGoo goo = GH_Convert.ToGeometricGoo(geo);
                if (goo != null) wrappedGeos.Add(goo);
            }

            GH_GeometryGroup rebuilt = new GH_GeometryGroup();
            rebuilt.Objects.AddRange(wrappedGeos);
            return rebuilt;
        }

        /// <summary>
        /// Returns the plain geometry of a group, or of any other object by searching it directly;
        /// null input gives an empty list, never null.
        /// </summary>
        private List<GeometryBase> ExtractGroupGeometry(object input)
        {
            List<GeometryBase> geos = new List<GeometryBase>();
            if (input == null) return geos;

            if (input is GH_GeometryGroup ghGroup)
            {
                foreach (IGH_GeometricGoo goo in ghGroup.Objects)
                    CollectGeometry(goo, geos);
                return geos;
            }

            CollectGeometry(input, geos);
            return geos;
        }

        /// <summary>
        /// Depth-first flatten: an item that resolves to geometry is added and not searched
        /// further, otherwise any enumerable is walked child by child. Strings are excluded because
        /// they enumerate as characters.
        /// </summary>
        private void CollectGeometry(object item, List<GeometryBase> output)
        {
            if (item == null || output == null) return;

            GeometryBase direct = TryGetGeometry(item);
            if (direct != null)
            {
                output.Add(direct);
                return;
            }

            if (item is System.Collections.IEnumerable enumerable && !(item is string))
            {
                foreach (object child in enumerable)
                    CollectGeometry(child, output);
            }
        }

        /// <summary>
        /// Tries, in order: geometry itself, a wrapper's inner value, a goo cast to GeometryBase,
        /// the goo's script value, and finally a set of Rhino value types converted to geometry.
        /// Returns null when nothing applies.
        /// </summary>
        private GeometryBase TryGetGeometry(object item)
        {
            if (item == null) return null;

            if (item is GeometryBase geo) return geo;

            if (item is GH_ObjectWrapper wrapper)
                return TryGetGeometry(wrapper.Value);

            if (item is IGH_GeometricGoo ghGeoGoo)
            {
                if (ghGeoGoo.CastTo(out GeometryBase casted) && casted != null)
                    return casted;

                // The reference check stops the recursion when a goo's script value is the goo
                // itself.
                object value = ghGeoGoo.ScriptVariable();
                if (value != null && value != item)
                    return TryGetGeometry(value);
            }

            if (item is IGH_Goo ghGoo)
            {
                if (ghGoo.CastTo(out GeometryBase casted) && casted != null)
                    return casted;

                object value = ghGoo.ScriptVariable();
                if (value != null && value != item)
                    return TryGetGeometry(value);
            }

            if (item is Box rhBox) return rhBox.ToBrep();
            // A bounding box has no orientation of its own, so it is boxed on the world XY plane
            // before conversion.
            if (item is BoundingBox bbox) return new Box(Plane.WorldXY, bbox).ToBrep();
            if (item is Point3d pt) return new Rhino.Geometry.Point(pt);
            if (item is Line ln) return new LineCurve(ln);
            if (item is Arc arc) return new ArcCurve(arc);
            if (item is Circle circle) return new ArcCurve(circle);
            if (item is Rectangle3d rect) return rect.ToNurbsCurve();

            return null;
        }

        /// <summary>
        /// Returns a textured, normal-computed copy of the geometry's render mesh, or null for
        /// geometry that cannot be meshed.
        /// </summary>
        private Mesh BuildPreviewMesh(GeometryBase geometry, bool cap, TextureMapping mapping)
        {
            if (geometry == null) return null;

            Mesh mesh = ResolvePreviewMesh(geometry, cap);
            if (mesh == null) return null;

            // Works on a copy because ResolvePreviewMesh returns an input Mesh itself, and the
            // texture, normal and compact steps below would otherwise change the caller's
            // geometry.
            Mesh preview = mesh.DuplicateMesh();

            if (mapping != null)
            {
                preview.TextureCoordinates.SetTextureCoordinates(mapping);
                // Copies the mapped texture coordinates into the mesh's surface parameters as
                // well.
                preview.SetSurfaceParametersFromTextureCoordinates();
            }

            preview.Normals.ComputeNormals();
            preview.Compact();
            return preview;
        }

        /// <summary>
        /// Mesh inputs are returned as they are; Breps and surfaces are meshed with fast render
        /// settings, SubD converts at density 1, and any other geometry, such as curves and points,
        /// gives null and so never provides a preview.
        /// </summary>
        private Mesh ResolvePreviewMesh(GeometryBase geometry, bool cap)
        {
            if (geometry is Mesh mesh) return mesh;

            MeshingParameters mp = MeshingParameters.FastRenderMesh;
            // The cap flag decides whether closed objects get the closed-object post-process
            // during meshing.
            mp.ClosedObjectPostProcess = cap;

            if (geometry is Brep brep)
                return JoinMeshes(Mesh.CreateFromBrep(brep, mp));

            if (geometry is Surface surface)
            {
                Brep surfBrep = surface.ToBrep();
                if (surfBrep != null)
                    return JoinMeshes(Mesh.CreateFromBrep(surfBrep, mp));
            }

            if (geometry is Extrusion extrusion)
            {
                Brep extBrep = extrusion.ToBrep(cap);
                if (extBrep != null)
                    return JoinMeshes(Mesh.CreateFromBrep(extBrep, mp));
            }

            if (geometry is SubD subd)
                return Mesh.CreateFromSubD(subd, 1);

            return null;
        }

        /// <summary>
        /// Merges the per-face meshes returned by Brep meshing into one mesh; returns null when the
        /// array is empty or every part is null or empty.
        /// </summary>
        private Mesh JoinMeshes(Mesh[] meshes)
        {
            if (meshes == null || meshes.Length == 0) return null;

            Mesh joined = new Mesh();
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i] != null)
                    joined.Append(meshes[i]);
            }

            if (joined.Vertices.Count == 0) return null;

            joined.Normals.ComputeNormals();
            joined.Compact();
            return joined;
        }

        /// <summary>
        /// Shared picking rule for all per-item lists: an empty list gives the fallback and an
        /// index past the end reuses the last entry, so for values [a, b] index 5 returns b.
        /// Whitespace strings also give the fallback.
        /// </summary>
        private string GetStringValue(List<string> values, int index, string fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int idx = index < values.Count ? index : values.Count - 1;
            string value = values[idx];
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        /// <summary>
        /// Unlike strings, colors have no invalid value here, so any stored color is returned as
        /// is.
        /// </summary>
        private Color GetColorValue(List<Color> values, int index, Color fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int idx = index < values.Count ? index : values.Count - 1;
            return values[idx];
        }

        private double GetDoubleValue(List<double> values, int index, double fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int idx = index < values.Count ? index : values.Count - 1;
            return values[idx];
        }

        private bool GetBoolValue(List<bool> values, int index, bool fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int idx = index < values.Count ? index : values.Count - 1;
            return values[idx];
        }

        /// <summary>
        /// May return null even when the list is not empty, because invalid boxes leave null slots.
        /// </summary>
        private TextureMapping GetMappingValue(List<TextureMapping> mappings, int index)
        {
            if (mappings == null || mappings.Count == 0) return null;
            int idx = index < mappings.Count ? index : mappings.Count - 1;
            return mappings[idx];
        }

        protected override Bitmap Icon => Resources.bake_matrial;

        /// <summary>
        /// Grasshopper identifies the component by this id in saved definitions, so changing it
        /// stops existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("84A03A0C-CEC3-4677-A781-499340D64455");
    }
}
