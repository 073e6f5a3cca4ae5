/*
 * Turns incoming geometry into textured preview meshes with matching render materials and, when
 * Bake is true, adds that geometry to the active Rhino document on named layers with materials.
 * SolveInstance first converts each single input to GeometryBase, keeping null placeholders, then
 * walks the single items and then the group items. Every per-item property is read by position,
 * with a list's last entry repeated past its end, so item i and group i draw from the same index.
 * Preview meshes come from BuildPreviewMesh with a box mapping and preview materials from
 * BuildRenderMaterial, while baking goes through BakeOne, which calls EnsureLayer and
 * EnsureMaterial to find or create document layers and materials by name and overwrite their
 * properties. Groups are flattened by the collect and try-get helpers, joined into one preview
 * mesh and, if asked, tied into a Rhino group with a unique name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;

namespace Flexibility.Mat
{
    /// <summary>
    /// Holds no fields, so all working state lives in SolveInstance locals and in the Rhino
    /// document. Layers, materials and groups already written to the document persist between
    /// solutions.
    /// </summary>
    public class Bake_By_Color_Layer : GH_Component
    {
        /// <summary>
        /// The last two base arguments place the component in the Flexibility category under the
        /// Mat subcategory.
        /// </summary>
        public Bake_By_Color_Layer()
            : base(
                "BakeMat Color",
                "BakeColor+Group",
                "Flexibility\n\fBake + Mat +Color C#+Group Advance",
                "Flexibility",
                "Mat")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Registration order fixes the indices SolveInstance reads: 0 Bake, 1 ByLayer, 2
            // Geometry, 3 GroupGeo, and so on up to 20 GroupName. Reordering these without
            // changing the GetData indices would read the wrong lists.
            pManager.AddBooleanParameter("Bake", "B", "Bake geometry", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("ByLayer", "BL", "Use layer color/material", GH_ParamAccess.item, true);

            pManager.AddGenericParameter("Geometry", "Geo", "Single geometry list", GH_ParamAccess.list);
            pManager.AddGenericParameter("GroupGeo", "Grp", "Grouped geometry (like script: List<object>)", GH_ParamAccess.list);

            pManager.AddColourParameter("DisplayColor", "DCol", "Object display colors", GH_ParamAccess.list);
            // The default of -1 means no existing material, which makes BakeOne create a
            // per-object material when ByLayer is false.
            pManager.AddIntegerParameter("MaterialIndex", "MIdx", "Existing material indices", GH_ParamAccess.list, -1);

            pManager.AddTextParameter("LayerName", "Lay", "Layer names", GH_ParamAccess.list);
            pManager.AddColourParameter("LayerColor", "LayCol", "Layer colors", GH_ParamAccess.list);
            pManager.AddColourParameter("MaterialColor", "MatCol", "Material colors", GH_ParamAccess.list);
            pManager.AddNumberParameter("Transparency", "Tr", "Material transparency", GH_ParamAccess.list);
            pManager.AddBooleanParameter("AlphaTransparency", "ATr", "Enable alpha transparency", GH_ParamAccess.list);
            pManager.AddColourParameter("EmissionColor", "ECol", "Material emission colors", GH_ParamAccess.list);
            pManager.AddTextParameter("DiffuseTexturePath", "DTex", "Diffuse texture paths", GH_ParamAccess.list);
            pManager.AddTextParameter("BumpTexturePath", "BTex", "Bump texture paths", GH_ParamAccess.list);
            pManager.AddNumberParameter("TextureAmount", "TA", "Diffuse texture amount", GH_ParamAccess.list);
            pManager.AddNumberParameter("Reflectivity", "Ref", "Material reflectivity", GH_ParamAccess.list);
            pManager.AddColourParameter("ReflectionColor", "RCol", "Reflection colors", GH_ParamAccess.list);
            pManager.AddBoxParameter("Box", "Box", "Box mapping source", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Cap", "Cap", "Box mapping cap", GH_ParamAccess.list);
            // This input is item access at index 19, between list inputs, so SolveInstance reads
            // it with GetData rather than GetDataList.
            pManager.AddBooleanParameter("MakeRhinoGroups", "RG", "Create Rhino groups", GH_ParamAccess.item, true);
            pManager.AddTextParameter("GroupName", "GName", "Rhino group names", GH_ParamAccess.list);

            // The bound 20 covers all 21 inputs; an input added later needs the bound raised or it
            // stays required.
            for (int i = 0; i <= 20; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 gets one mesh per single item that could be meshed and one joined mesh per
            // group; output 1 gets GH_Material wrappers.
            pManager.AddMeshParameter("PreviewMesh", "a", "Preview Mesh Output", GH_ParamAccess.list);
            pManager.AddGenericParameter("PreviewMaterial", "b", "Preview Material Output", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // GetData leaves a variable unchanged when its input has no data, so Bake stays false
            // and ByLayer and MakeRhinoGroups stay true.
            bool bake = false;
            bool byLayer = true;
            bool makeRhinoGroups = true;

            List<IGH_GeometricGoo> geometry = new List<IGH_GeometricGoo>();
            List<GeometryBase> geoList = new List<GeometryBase>();
            List<object> groups = new List<object>();

            List<Color> displayColors = new List<Color>();
            List<int> materialIndices = new List<int>();

            List<string> layerNames = new List<string>();
            List<Color> layerColors = new List<Color>();
            List<Color> materialColors = new List<Color>();
            List<double> transparencies = new List<double>();
            List<bool> alphaTransparencies = new List<bool>();
            List<Color> emissionColors = new List<Color>();
            List<string> diffuseTexturePaths = new List<string>();
            List<string> bumpTexturePaths = new List<string>();
            List<double> textureAmounts = new List<double>();
            List<double> reflectivities = new List<double>();
            List<Color> reflectionColors = new List<Color>();
            List<Box> boxes = new List<Box>();
            List<bool> caps = new List<bool>();
            List<string> groupNames = new List<string>();

            da.GetData(0, ref bake);
            da.GetData(1, ref byLayer);                

            // Converted items are appended in input order, one entry per input including nulls, so
            // geoList[i] lines up with index i of every attribute list.
            da.GetDataList(2, geometry);
            if (geometry != null)
            {
                for (int i = 0; i < geometry.Count; i++)
                {
                    IGH_GeometricGoo g = geometry[i];
                    if (g == null)
                    {
                        geoList.Add(null);
                        continue;
                    }

                    // Known goo classes are unwrapped first; circles, rectangles, arcs and lines
                    // become NURBS curves, boxes become breps and points become point objects, so
                    // that every result fits GeometryBase.
                    switch (g)
                    {
                        case GH_Circle gh:
                            geoList.Add(gh.Value.ToNurbsCurve());
                            continue;
                        case GH_Rectangle gh:
                            geoList.Add(gh.Value.ToNurbsCurve());
                            continue;
                        case GH_Arc gh:
                            geoList.Add(gh.Value.ToNurbsCurve());
                            continue;
                        case GH_Line gh:
                            geoList.Add(gh.Value.ToNurbsCurve());
                            continue;
                        case GH_Box gh:
                            geoList.Add(gh.Value.ToBrep());
                            continue;
                        case GH_Extrusion gh:
                            geoList.Add(gh.Value);
                            continue;
                        case GH_Surface gh:
                            geoList.Add(gh.Value);
                            continue;
                        case GH_Curve gh:
                            geoList.Add(gh.Value);
                            continue;
                        case GH_Mesh gh:
                            geoList.Add(gh.Value);
                            continue;
                        case GH_Brep gh:
                            geoList.Add(gh.Value);
                            continue;
                        case GH_SubD gh:
                            geoList.Add(gh.Value);
                            continue;
                        case GH_Point gh:
                            geoList.Add(new Rhino.Geometry.Point(gh.Value));
                            continue;
                        case GH_PointCloud gh:
                            geoList.Add(gh.Value);
                            continue;
                    }

                    GeometryBase directGeo = null;
                    // Items that match no case and cannot be converted get a null placeholder
                    // without a message, so later items keep the attributes of their own positions.
                    if (g.CastTo(out directGeo) && directGeo != null)
                    {
                        geoList.Add(directGeo);
                        continue;
                    }

                    // When CastTo fails, the goo's script variable is tested against the same
                    // value types the switch handles.
                    object sv = g.ScriptVariable();

                    if (sv is GeometryBase geo)
                    {
                        geoList.Add(geo);
                        continue;
                    }

                    if (sv is Circle circle)
                    {
                        geoList.Add(circle.ToNurbsCurve());
                        continue;
                    }

                    if (sv is Rectangle3d rect)
                    {
                        geoList.Add(rect.ToNurbsCurve());
                        continue;
                    }

                    if (sv is Arc arc)
                    {
                        geoList.Add(arc.ToNurbsCurve());
                        continue;
                    }

                    if (sv is Line line)
                    {
                        geoList.Add(line.ToNurbsCurve());
                        continue;
                    }

                    if (sv is Box box)
                    {
                        geoList.Add(box.ToBrep());
                        continue;
                    }

                    if (sv is Point3d pt)
                    {
                        geoList.Add(new Rhino.Geometry.Point(pt));
                        continue;
                    }

                    geoList.Add(null);
                }
            }

            da.GetDataList(3, groups);
            da.GetDataList(4, displayColors);
            da.GetDataList(5, materialIndices);

            da.GetDataList(6, layerNames);
            da.GetDataList(7, layerColors);
            da.GetDataList(8, materialColors);
            da.GetDataList(9, transparencies);
            da.GetDataList(10, alphaTransparencies);
            da.GetDataList(11, emissionColors);
            da.GetDataList(12, diffuseTexturePaths);
            da.GetDataList(13, bumpTexturePaths);
            da.GetDataList(14, textureAmounts);
            da.GetDataList(15, reflectivities);
            da.GetDataList(16, reflectionColors);
            da.GetDataList(17, boxes);
            da.GetDataList(18, caps);
            da.GetData(19, ref makeRhinoGroups);
            da.GetDataList(20, groupNames);

            List<Rhino.Geometry.Mesh> previewMeshes = new List<Rhino.Geometry.Mesh>();
            List<GH_Material> previewMaterials = new List<GH_Material>();
            // BuildRenderMaterial needs a document, and so does baking, so without an active
            // document both outputs are set to empty lists and the solution ends.
            RhinoDoc doc = RhinoDoc.ActiveDoc;

            if (doc == null)
            {
                da.SetDataList(0, previewMeshes);
                da.SetDataList(1, previewMaterials);
                return;
            }

            if (geoList != null)
            {
                for (int i = 0; i < geoList.Count; i++)
                {
                    GeometryBase geo = geoList[i];
                    // A null placeholder skips all work but still uses up its index, so the next
                    // item keeps its own attributes.
                    if (geo == null) continue;

                    // Each lookup has its own fallback: a missing layer name gives "A", a missing
                    // layer color gives white, and display and material colors default to the
                    // layer color just resolved. For example, with LayerColor [red] and no
                    // MaterialColor input, every item's material color is red.
                    string individualLayerName = GetStringValue(layerNames, i, "A");
                    Color individualLayerColor = GetColorValue(layerColors, i, Color.White);
                    Color individualDisplayColor = GetColorValue(displayColors, i, individualLayerColor);
                    Color individualMaterialColor = GetColorValue(materialColors, i, individualLayerColor);

                    // The remaining fallbacks are transparency 0, alpha off, emission black, no
                    // textures, texture amount 1, reflectivity 0, reflection white and cap true.
                    // An empty Box list yields Box.Unset and therefore no mapping.
                    int individualMatIndex = GetIntValue(materialIndices, i, -1);
                    double individualTransparency = GetDoubleValue(transparencies, i, 0.0);
                    bool individualAlpha = GetBoolValue(alphaTransparencies, i, false);
                    Color individualEmission = GetColorValue(emissionColors, i, Color.Black);
                    string individualDiffusePath = GetStringValue(diffuseTexturePaths, i, null);
                    string individualBumpPath = GetStringValue(bumpTexturePaths, i, null);
                    double individualTextureAmount = GetDoubleValue(textureAmounts, i, 1.0);
                    double individualReflectivity = GetDoubleValue(reflectivities, i, 0.0);
                    Color individualReflectionColor = GetColorValue(reflectionColors, i, Color.White);
                    Box individualBox = GetBoxValue(boxes, i);
                    bool individualCap = GetBoolValue(caps, i, true);

                    // One mapping object feeds both the preview texture coordinates and, when
                    // baking, mapping channel 1 of the baked object, so preview and bake follow
                    // the same box.
                    TextureMapping mapping = CreateBoxMapping(individualBox, individualCap);
                    Rhino.Geometry.Mesh previewMesh = BuildPreviewMesh(geo, individualBox, individualCap, mapping);
                    if (previewMesh != null) previewMeshes.Add(previewMesh);

                    // The preview material is named after the layer and uses the material color as
                    // both diffuse and ambient. The fixed arguments mean bump amount 1, no
                    // Fresnel, zero glossiness, no transparency or environment texture, refraction
                    // index 1, white specular and bump strength 1.
                    RenderMaterial renderMat = BuildRenderMaterial(
                        doc,
                        individualLayerName,
                        individualMaterialColor,
                        individualTransparency,
                        individualAlpha,
                        individualReflectivity,
                        individualMaterialColor,
                        individualEmission,
                        individualDiffusePath,
                        individualBumpPath,
                        individualTextureAmount,
                        1.0,
                        individualReflectionColor,
                        false,
                        0.0,
                        0.0,
                        null,
                        1.0,
                        null,
                        1.0,
                        1.0,
                        Color.White,
                        1.0
                    );
                    // In this loop a material is recorded only when a mesh was, so both outputs
                    // grow together for single items.
                    if (renderMat != null && previewMesh != null) previewMaterials.Add(new GH_Material(renderMat));

                    // Preview outputs are built whether or not Bake is set. Every solution that
                    // runs with Bake true adds another copy of each object to the document.
                    if (!bake) continue;

                    // The last argument names the per-object material used when ByLayer is false
                    // and MaterialIndex is negative; for example, layer "A" at index 3 gives
                    // "A_obj_3".
                    BakeOne(
                        doc,
                        geo,
                        byLayer,
                        individualLayerName,
                        individualLayerColor,
                        individualDisplayColor,
                        individualMaterialColor,
                        individualMatIndex,
                        individualTransparency,
                        individualAlpha,
                        individualEmission,
                        individualDiffusePath,
                        individualBumpPath,
                        individualTextureAmount,
                        individualReflectivity,
                        individualReflectionColor,
                        mapping,
                        individualLayerName + "_obj_" + i
                    );
                }
            }

            if (groups != null)
            {
                for (int i = 0; i < groups.Count; i++)
                {
                    // Each group item is turned into a GH_GeometryGroup where possible and then
                    // flattened. An item with no usable geometry yields an empty list and is
                    // skipped entirely, producing neither preview nor bake.
                    object groupInput = RebuildAsGhGeometryGroup(groups[i]);
                    List<GeometryBase> groupGeo = ExtractGroupGeometry(groupInput);
                    if (groupGeo.Count == 0) continue;

                    // Groups read the attribute lists with the same index i as single items, so
                    // group 0 and geometry item 0 share layer name, colors and material settings.
                    string individualLayerName = GetStringValue(layerNames, i, "A");
                    Color individualLayerColor = GetColorValue(layerColors, i, Color.White);
                    Color individualDisplayColor = GetColorValue(displayColors, i, individualLayerColor);
                    Color individualMaterialColor = GetColorValue(materialColors, i, individualLayerColor);

                    int individualMatIndex = GetIntValue(materialIndices, i, -1);
                    double individualTransparency = GetDoubleValue(transparencies, i, 0.0);
                    bool individualAlpha = GetBoolValue(alphaTransparencies, i, false);
                    Color individualEmission = GetColorValue(emissionColors, i, Color.Black);
                    string individualDiffusePath = GetStringValue(diffuseTexturePaths, i, null);
                    string individualBumpPath = GetStringValue(bumpTexturePaths, i, null);
                    double individualTextureAmount = GetDoubleValue(textureAmounts, i, 1.0);
                    double individualReflectivity = GetDoubleValue(reflectivities, i, 0.0);
                    Color individualReflectionColor = GetColorValue(reflectionColors, i, Color.White);
                    Box individualBox = GetBoxValue(boxes, i);
                    bool individualCap = GetBoolValue(caps, i, true);
                    TextureMapping mapping = CreateBoxMapping(individualBox, individualCap);
                    // A blank or missing name falls back to "Group_" plus the group index, for
                    // example "Group_2". CreateNamedGroup later makes the name unique in the
                    // document.
                    string desiredGroupName = GetStringValue(groupNames, i, "Group_" + i);

                    Rhino.Geometry.Mesh joinedPreview = null;
                    List<Rhino.Geometry.Mesh> meshesForPreview = new List<Rhino.Geometry.Mesh>();

                    // Members that cannot be meshed, such as curves and points, add nothing.
                    // JoinMeshes returns null when no member produced a mesh, and then no preview
                    // mesh is output for that group.
                    foreach (GeometryBase geo in groupGeo)
                    {
                        if (geo == null) continue;

                        Rhino.Geometry.Mesh previewMesh = BuildPreviewMesh(geo, individualBox, individualCap, mapping);
                        if (previewMesh != null) meshesForPreview.Add(previewMesh);
                    }

                    joinedPreview = JoinMeshes(meshesForPreview);
                    if (joinedPreview != null) previewMeshes.Add(joinedPreview);

                    RenderMaterial renderMat = BuildRenderMaterial(
                        doc,
                        individualLayerName,
                        individualMaterialColor,
                        individualTransparency,
                        individualAlpha,
                        individualReflectivity,
                        individualMaterialColor,
                        individualEmission,
                        individualDiffusePath,
                        individualBumpPath,
                        individualTextureAmount,
                        1.0,
                        individualReflectionColor,
                        false,
                        0.0,
                        0.0,
                        null,
                        1.0,
                        null,
                        1.0,
                        1.0,
                        Color.White,
                        1.0
                    );
                    if (renderMat != null) previewMaterials.Add(new GH_Material(renderMat));

                    if (!bake) continue;

                    List<Guid> createdIds = new List<Guid>();

                    // Each member is baked separately with the group's shared attributes. The
                    // material name adds the group and member indices, so the first member of
                    // group 2 on layer "A" gets "A_grp_2_0".
                    for (int g = 0; g < groupGeo.Count; g++)
                    {
                        GeometryBase geo = groupGeo[g];
                        if (geo == null) continue;

                        Guid objId = BakeOne(
                            doc,
                            geo,
                            byLayer,
                            individualLayerName,
                            individualLayerColor,
                            individualDisplayColor,
                            individualMaterialColor,
                            individualMatIndex,
                            individualTransparency,
                            individualAlpha,
                            individualEmission,
                            individualDiffusePath,
                            individualBumpPath,
                            individualTextureAmount,
                            individualReflectivity,
                            individualReflectionColor,
                            mapping,
                            individualLayerName + "_grp_" + i + "_" + g
                        );

                        // BakeOne returns Guid.Empty when the layer could not be made or the add
                        // failed, so such members are left out of the Rhino group.
                        if (objId != Guid.Empty) createdIds.Add(objId);
                    }

                    // A Rhino group is created only when MakeRhinoGroups is true and at least one
                    // member was baked.
                    if (makeRhinoGroups && createdIds.Count > 0)
                        CreateNamedGroup(doc, createdIds, desiredGroupName);
                }
            }

            da.SetDataList(0, previewMeshes);
            da.SetDataList(1, previewMaterials);
        }

        /// <summary>
        /// Returns an existing GH_GeometryGroup as it is; otherwise flattens the input into
        /// GeometryBase items and wraps them as goo in a new group. Input with no recoverable
        /// geometry is returned unchanged, and ExtractGroupGeometry then yields an empty list for
        /// it.
        /// </summary>
        private object RebuildAsGhGeometryGroup(object input)
        {
            if (input == null)
                return null;

            // 已经是旧的 GH_GeometryGroup，直接用
            if (input is GH_GeometryGroup oldGroup)
                return oldGroup;

            // 尝试把输入中的几何对象收集出来，重新造一个新的 GH_GeometryGroup
            List<GeometryBase> collected = new List<GeometryBase>();
            CollectGeometry(input, collected);

            if (collected.Count == 0)
                return input;

            List<IGH_GeometricGoo> gooItems = new List<IGH_GeometricGoo>();

            // Geometry types CreateGeometricGoo has no wrapper for return null there and are
            // dropped from the new group.
            foreach (GeometryBase g in collected)
            {
                IGH_GeometricGoo goo = CreateGeometricGoo(g);
                if (goo != null)
                    gooItems.Add(goo);
            }

            GH_GeometryGroup newGroup = new GH_GeometryGroup();
            newGroup.Objects.AddRange(gooItems);
            return newGroup;
        }

        /// <summary>
        /// Picks a Grasshopper wrapper by testing types in order. A point is rebuilt as GH_Point
        /// from its location, and any unlisted type returns null.
        /// </summary>
        private IGH_GeometricGoo CreateGeometricGoo(GeometryBase geo)
        {
            if (geo == null) return null;

            if (geo is Brep brep) return new GH_Brep(brep);
            if (geo is Curve curve) return new GH_Curve(curve);
            if (geo is Rhino.Geometry.Mesh mesh) return new GH_Mesh(mesh);
            if (geo is Surface surface) return new GH_Surface(surface);
            if (geo is SubD subd) return new GH_SubD(subd);
            if (geo is Rhino.Geometry.Point point) return new GH_Point(point.Location);
            if (geo is PointCloud cloud) return new GH_PointCloud(cloud);

            return null;
        }
        /// <summary>
        /// Flattens a group's objects, or any other input, into a list of GeometryBase. It never
        /// returns null, so callers can test Count directly.
        /// </summary>
        private List<GeometryBase> ExtractGroupGeometry(object input)
        {
            List<GeometryBase> result = new List<GeometryBase>();
            if (input == null) return result;

            if (input is GH_GeometryGroup ghGroup)
            {
                for (int i = 0; i < ghGroup.Objects.Count; i++)
                    CollectGeometry(ghGroup.Objects[i], result);
                return result;
            }

            CollectGeometry(input, result);
            return result;
        }

        /// <summary>
        /// Works depth first: an item that resolves to geometry is added whole, and otherwise an
        /// enumerable item has each child visited in order. For example, [[brep, mesh], curve]
        /// flattens to brep, mesh, curve.
        /// </summary>
        private void CollectGeometry(object item, List<GeometryBase> output)
        {
            if (item == null || output == null) return;

            GeometryBase geo = TryGetGeometry(item);
            if (geo != null)
            {
                output.Add(geo);
                return;
            }

            // Strings are excluded because a string enumerates its characters, each of which would
            // otherwise be visited.
            if (item is IEnumerable enumerable && !(item is string))
            {
                foreach (object child in enumerable)
                    CollectGeometry(child, output);
            }
        }

        /// <summary>
        /// Resolves one object to GeometryBase, trying in order: direct geometry, an object
        /// wrapper's value, goo casts, goo script variables, then plain value types. Returns null
        /// when nothing matches.
        /// </summary>
        private GeometryBase TryGetGeometry(object item)
        {
            if (item == null) return null;

            if (item is GeometryBase direct) return direct;

            if (item is GH_ObjectWrapper wrapper)
                return TryGetGeometry(wrapper.Value);

            if (item is IGH_GeometricGoo geometricGoo)
            {
                GeometryBase value = null;
                if (geometricGoo.CastTo(out value) && value != null)
                    return value;

                object sv = geometricGoo.ScriptVariable();
                // The reference check stops endless recursion when a goo's script variable is the
                // goo itself.
                if (sv != null && !ReferenceEquals(sv, item))
                    return TryGetGeometry(sv);
            }

            // Any goo not resolved above, geometric or not, gets the same
            // cast-then-script-variable attempt through IGH_Goo.
            if (item is IGH_Goo goo)
            {
                GeometryBase value = null;
                if (goo.CastTo(out value) && value != null)
                    return value;

                object sv = goo.ScriptVariable();
                if (sv != null && !ReferenceEquals(sv, item))
                    return TryGetGeometry(sv);
            }

            if (item is Box box) return box.ToBrep();
            // A bounding box becomes a box aligned to world XY before conversion to a brep.
            if (item is BoundingBox bbox) return new Box(Plane.WorldXY, bbox).ToBrep();
            if (item is Rhino.Geometry.Point3d pt) return new Rhino.Geometry.Point(pt);
            // Lines, arcs and circles become LineCurve or ArcCurve objects. Rectangles have no
            // such curve class and become NURBS curves.
            if (item is Line line) return new LineCurve(line);
            if (item is Arc arc) return new ArcCurve(arc);
            if (item is Circle circle) return new ArcCurve(circle);
            if (item is Rectangle3d rect) return rect.ToNurbsCurve();

            return null;
        }

        /// <summary>
        /// Ensures the layer and its material first, then builds attributes that take color and
        /// material either from the layer or from the object, adds the geometry and applies the box
        /// mapping. Returns the new object id, or Guid.Empty when the layer step or the add fails.
        /// </summary>
        private Guid BakeOne(
            RhinoDoc doc,
            GeometryBase geo,
            bool byLayer,
            string layerName,
            Color layerColor,
            Color displayColor,
            Color materialColor,
            int materialIndex,
            double transparency,
            bool alphaTransparency,
            Color emissionColor,
            string diffuseTexturePath,
            string bumpTexturePath,
            double textureAmount,
            double reflectivity,
            Color reflectionColor,
            TextureMapping mapping,
            string objectMaterialName)
        {
            // EnsureLayer runs in both modes, so the material named after the layer is created or
            // overwritten even when the object will use its own material.
            int layerIndex = EnsureLayer(doc, layerName, layerColor, materialColor, transparency, alphaTransparency, emissionColor, diffuseTexturePath, bumpTexturePath, textureAmount, reflectivity, reflectionColor);
            if (layerIndex < 0)
                return Guid.Empty;

            ObjectAttributes attr = new ObjectAttributes();
            attr.LayerIndex = layerIndex;

            // With ByLayer, the display color and MaterialIndex go unused, and the object takes
            // both color and material from its layer.
            if (byLayer)
            {
                attr.ColorSource = ObjectColorSource.ColorFromLayer;
                attr.MaterialSource = ObjectMaterialSource.MaterialFromLayer;
            }
            else
            {
                attr.ColorSource = ObjectColorSource.ColorFromObject;
                attr.ObjectColor = displayColor;

                // A non-negative MaterialIndex is assigned directly as the object's material index
                // and must refer to an entry in the document's material table.
                if (materialIndex >= 0)
                {
                    attr.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                    attr.MaterialIndex = materialIndex;
                }
                else
                {
                    int newMatIndex = EnsureMaterial(
                        doc,
                        objectMaterialName,
                        materialColor,
                        transparency,
                        alphaTransparency,
                        emissionColor,
                        diffuseTexturePath,
                        bumpTexturePath,
                        textureAmount,
                        reflectivity,
                        reflectionColor
                    );

                    // If the material could not be added, MaterialSource keeps its default while
                    // the display color still comes from displayColor.
                    if (newMatIndex >= 0)
                    {
                        attr.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                        attr.MaterialIndex = newMatIndex;
                    }
                }
            }

            Guid id = doc.Objects.Add(geo, attr);

            // The box mapping goes to mapping channel 1. With no valid box, mapping is null and
            // the object keeps its default mapping.
            if (id != Guid.Empty && mapping != null)
                doc.Objects.ModifyTextureMapping(id, 1, mapping);

            return id;
        }

        /// <summary>
        /// Finds or creates the named layer, syncs its color, assigns it a material named after the
        /// layer and commits. Returns the layer index, or -1 on failure.
        /// </summary>
        private int EnsureLayer(
            RhinoDoc doc,
            string layerName,
            Color layerColor,
            Color materialColor,
            double transparency,
            bool alphaTransparency,
            Color emissionColor,
            string diffuseTexturePath,
            string bumpTexturePath,
            double textureAmount,
            double reflectivity,
            Color reflectionColor)
        {
            // Find gives -1 when no layer has the name, and only then is a layer added. An
            // existing layer is reused, and its color and material are overwritten.
            int idx = doc.Layers.Find(layerName, true);
            if (idx == -1)
                idx = doc.Layers.Add(layerName, layerColor);

            if (idx < 0) return -1;

            Layer layer = doc.Layers[idx];
            if (layer == null) return -1;

            // The comparison skips an equal color, but CommitChanges below runs regardless.
            if (layer.Color != layerColor)
                layer.Color = layerColor;

            // Materials are matched by name, so every item on the same layer rewrites one shared
            // material. For example, two items on layer "A" with material colors red then blue
            // leave material "A" blue.
            int matIndex = EnsureMaterial(
                doc,
                layerName,
                materialColor,
                transparency,
                alphaTransparency,
                emissionColor,
                diffuseTexturePath,
                bumpTexturePath,
                textureAmount,
                reflectivity,
                reflectionColor
            );
            if (matIndex >= 0)
                layer.RenderMaterialIndex = matIndex;

            layer.CommitChanges();
            return idx;
        }

        /// <summary>
        /// Overwrites the properties of a document material named materialName, or adds a new one,
        /// and returns its table index. For a new material this is whatever Materials.Add returns.
        /// </summary>
        private int EnsureMaterial(
            RhinoDoc doc,
            string materialName,
            Color materialColor,
            double transparency,
            bool alphaTransparency,
            Color emissionColor,
            string diffuseTexturePath,
            string bumpTexturePath,
            double textureAmount,
            double reflectivity,
            Color reflectionColor)
        {
            // Paths are normalized once, so missing files drop out before any texture is set.
            string normalizedDiffusePath = NormalizeTexturePath(diffuseTexturePath);
            string normalizedBumpPath = NormalizeTexturePath(bumpTexturePath);

            // 1. 优先按同名材质更新属性
            for (int i = 0; i < doc.Materials.Count; i++)
            {
                Material mat = doc.Materials[i];
                if (mat == null) continue;

                // Only the first material whose name matches exactly, with case-sensitive
                // comparison, is updated and returned.
                if (mat.Name == materialName)
                {
                    ApplyMaterialProperties(
                        mat,
                        materialName,
                        materialColor,
                        transparency,
                        alphaTransparency,
                        emissionColor,
                        normalizedDiffusePath,
                        normalizedBumpPath,
                        textureAmount,
                        reflectivity,
                        reflectionColor
                    );

                    mat.CommitChanges();
                    return i;
                }
            }

            // 2. 创建新材质
            Material newMat = new Material();
            ApplyMaterialProperties(
                newMat,
                materialName,
                materialColor,
                transparency,
                alphaTransparency,
                emissionColor,
                normalizedDiffusePath,
                normalizedBumpPath,
                textureAmount,
                reflectivity,
                reflectionColor
            );

            // When Add fails it returns a negative index, the step below is skipped, and the
            // caller leaves the layer or object material unassigned.
            int newIndex = doc.Materials.Add(newMat);

            // 3. 当返回索引存在时，再取“表中实际材质对象”重新应用一次
            if (newIndex >= 0)
            {
                Material added = doc.Materials[newIndex];
                if (added != null)
                {
                    ApplyMaterialProperties(
                        added,
                        materialName,
                        materialColor,
                        transparency,
                        alphaTransparency,
                        emissionColor,
                        normalizedDiffusePath,
                        normalizedBumpPath,
                        textureAmount,
                        reflectivity,
                        reflectionColor
                    );

                    added.CommitChanges();
                }
            }

            return newIndex;
        }



        /// <summary>
        /// Overwrites a material's name, colors, transparency, reflectivity and textures. Ambient
        /// is set equal to diffuse, and glossiness, shine and refraction index are reset each time,
        /// so a reused material loses earlier values for these. Alpha transparency is only ever
        /// switched on here, never off.
        /// </summary>
        private void ApplyMaterialProperties(
            Material material,
            string materialName,
            Color diffuseColor,
            double transparency,
            bool alphaTransparency,
            Color emissionColor,
            string diffuseTexturePath,
            string bumpTexturePath,
            double textureAmount,
            double reflectivity,
            Color reflectionColor)
        {
            if (material == null) return;

            // Transparency and reflectivity are clamped to 0..1; for example, a transparency of
            // 1.4 is stored as 1 and -0.2 as 0.
            double clampedReflectivity = Clamp01(reflectivity);
            material.Name = materialName;

            material.DiffuseColor = diffuseColor;
            material.Transparency = Clamp01(transparency);
            material.Reflectivity = clampedReflectivity;

            material.AmbientColor = diffuseColor;
            material.EmissionColor = emissionColor;
            material.ReflectionColor = reflectionColor;

            // 关掉 Fresnel，避免边缘闪点
            material.FresnelReflections = false;

            // 清掉光泽层，让它更稳定
            material.RefractionGlossiness = 0.0;
            material.ReflectionGlossiness = 0.0;
            material.IndexOfRefraction = 1.0;
            material.SpecularColor = Color.White;
            material.Shine = 0.0;

            // 透明
            if (alphaTransparency)
                material.AlphaTransparency = true;

            // Only the diffuse and bump textures are set here, with bump amount and strength both
            // 1. A null or blank path leaves that texture slot of a reused material as it was.
            ApplyTexturePaths(
                material,
                diffuseTexturePath,
                textureAmount,
                bumpTexturePath,
                1.0,
                null,
                1.0,
                null,
                1.0,
                1.0
            );
        }

        /// <summary>
        /// Sets each texture whose path is not blank as a blended bitmap texture, with its amount
        /// clamped to 0..1; blank paths set nothing. Callers pass paths that are already
        /// normalized.
        /// </summary>
        private void ApplyTexturePaths(
            Material material,
            string diffusePath,
            double textureAmount,
            string bumpPath,
            double bumpAmount,
            string transparencyPath,
            double transparencyAmount,
            string environmentPath,
            double environmentAmount,
            double bumpStrength)
        {
            if (material == null) return;

            if (!string.IsNullOrWhiteSpace(diffusePath))
            {
                Texture diffuseTexture = new Texture();
                diffuseTexture.FileName = diffusePath;
                diffuseTexture.TextureCombineMode = TextureCombineMode.Blend;
                // The first blend value is the clamped texture amount, so 0.6 stays 0.6 while 2.0
                // becomes 1.0.
                diffuseTexture.SetAlphaBlendValues(Clamp01(textureAmount), 1.0, 1.0, 0.0, 0.0);
                material.SetBitmapTexture(diffuseTexture);
            }

            if (!string.IsNullOrWhiteSpace(bumpPath))
            {
                // Amount and strength are multiplied before clamping: 0.8 × 2 = 1.6 clamps to 1.0,
                // while 0.5 × 0.5 gives 0.25.
                double effectiveBumpAmount = Clamp01(bumpAmount * bumpStrength);

                Texture bumpTexture = new Texture();
                bumpTexture.FileName = bumpPath;
                bumpTexture.TextureCombineMode = TextureCombineMode.Blend;
                bumpTexture.SetAlphaBlendValues(effectiveBumpAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetBumpTexture(bumpTexture);
            }

            // Only BuildRenderMaterial passes transparency and environment paths.
            // ApplyMaterialProperties passes null, so both blocks are skipped on that path.
            if (!string.IsNullOrWhiteSpace(transparencyPath))
            {
                Texture transparencyTexture = new Texture();
                transparencyTexture.FileName = transparencyPath;
                transparencyTexture.TextureCombineMode = TextureCombineMode.Blend;
                transparencyTexture.SetAlphaBlendValues(Clamp01(transparencyAmount), 1.0, 1.0, 0.0, 0.0);
                material.SetTransparencyTexture(transparencyTexture);
            }

            if (!string.IsNullOrWhiteSpace(environmentPath))
            {
                Texture environmentTexture = new Texture();
                environmentTexture.FileName = environmentPath;
                environmentTexture.TextureCombineMode = TextureCombineMode.Blend;
                environmentTexture.SetAlphaBlendValues(Clamp01(environmentAmount), 1.0, 1.0, 0.0, 0.0);
                material.SetEnvironmentTexture(environmentTexture);
            }
        }

        /// <summary>
        /// Returns null for an invalid box, including Box.Unset from an empty Box input, which
        /// callers treat as no mapping. The intervals are the box's extents in its own plane, so
        /// the mapping follows a rotated box.
        /// </summary>
        private TextureMapping CreateBoxMapping(Box box, bool cap)
        {
            if (!box.IsValid) return null;

            return TextureMapping.CreateBoxMapping(
                box.Plane,
                new Interval(box.X.Min, box.X.Max),
                new Interval(box.Y.Min, box.Y.Max),
                new Interval(box.Z.Min, box.Z.Max),
                cap
            );
        }

        /// <summary>
        /// Builds a copy of the preview mesh and, when a mapping exists, writes texture coordinates
        /// from it. Geometry that ResolveMeshForPreview cannot mesh yields null.
        /// </summary>
        private Rhino.Geometry.Mesh BuildPreviewMesh(GeometryBase geo, Box box, bool cap, TextureMapping mapping)
        {
            if (geo == null) return null;

            Rhino.Geometry.Mesh mesh = ResolveMeshForPreview(geo);
            if (mesh == null) return null;

            // ResolveMeshForPreview returns an input Mesh itself, so duplicating keeps the texture
            // coordinates written below from changing the caller's geometry.
            mesh = mesh.DuplicateMesh();

            if (mapping != null && box.IsValid)
            {
                mesh.TextureCoordinates.SetTextureCoordinates(mapping);
                // Surface parameters are then derived from the texture coordinates just written.
                mesh.SetSurfaceParametersFromTextureCoordinates();
            }

            return mesh;
        }

        /// <summary>
        /// Curves, points and point clouds fall through to null, which means no preview mesh for
        /// them.
        /// </summary>
        private Rhino.Geometry.Mesh ResolveMeshForPreview(GeometryBase geo)
        {
            if (geo == null) return null;

            if (geo is Rhino.Geometry.Mesh mesh)
                return mesh;

            if (geo is Brep brep)
            {
                // Meshing a brep can give several meshes, so they are joined into one.
                var meshes = Rhino.Geometry.Mesh.CreateFromBrep(brep, MeshingParameters.FastRenderMesh);
                return JoinMeshes(meshes);
            }

            if (geo is Surface surface)
            {
                // A surface is turned into a brep first so the same meshing path applies.
                Brep tempBrep = surface.ToBrep();
                if (tempBrep == null) return null;
                var meshes = Rhino.Geometry.Mesh.CreateFromBrep(tempBrep, MeshingParameters.FastRenderMesh);
                return JoinMeshes(meshes);
            }

            if (geo is Extrusion extrusion)
            {
                Brep brep2 = extrusion.ToBrep();
                if (brep2 == null) return null;
                var meshes = Rhino.Geometry.Mesh.CreateFromBrep(brep2, MeshingParameters.FastRenderMesh);
                return JoinMeshes(meshes);
            }

            // A SubD is meshed at display density 1.
            if (geo is SubD subd)
                return Rhino.Geometry.Mesh.CreateFromSubD(subd, 1);

            return null;
        }

        /// <summary>
        /// Appends every non-null mesh into one new mesh. Returns null for a null or all-null
        /// input, so callers can tell that nothing was meshed.
        /// </summary>
        private Rhino.Geometry.Mesh JoinMeshes(IEnumerable<Rhino.Geometry.Mesh> meshes)
        {
            if (meshes == null) return null;

            Rhino.Geometry.Mesh joined = new Rhino.Geometry.Mesh();
            bool used = false;

            foreach (var m in meshes)
            {
                if (m == null) continue;
                joined.Append(m);
                used = true;
            }

            if (!used) return null;

            // Normals are recomputed for the combined mesh, then Compact removes unused data.
            joined.Normals.ComputeNormals();
            joined.Compact();
            return joined;
        }

        /// <summary>
        /// Starts from a transient Material that is never added to the document, converts it with
        /// CreateBasicMaterial and then sets a few render parameters directly. Both call sites pass
        /// identical fixed values from bumpAmount onward, except for the reflection color.
        /// </summary>
        private RenderMaterial BuildRenderMaterial(
            RhinoDoc doc,
            string materialName,
            Color diffuseColor,
            double transparency,
            bool alphaTransparency,
            double reflectivity,
            Color ambientColor,
            Color emissionColor,
            string diffuseTexturePath,
            string bumpTexturePath,
            double textureAmount,
            double bumpAmount,
            Color reflectionColor,
            bool fresnelReflections,
            double refractionGlossiness,
            double reflectionGlossiness,
            string transparencyTexturePath,
            double transparencyAmount,
            string environmentTexturePath,
            double environmentAmount,
            double indexOfRefraction,
            Color specularColor,
            double bumpStrength)
        {
            // ApplyMaterialProperties sets the shared defaults first; the lines after it overwrite
            // ambient, Fresnel, glossiness, refraction index and specular with the given
            // arguments.
            Material material = new Material();
            ApplyMaterialProperties(
                material,
                materialName,
                diffuseColor,
                transparency,
                alphaTransparency,
                emissionColor,
                NormalizeTexturePath(diffuseTexturePath),
                NormalizeTexturePath(bumpTexturePath),
                textureAmount,
                reflectivity,
                reflectionColor
            );
            material.AmbientColor = ambientColor;
            material.FresnelReflections = fresnelReflections;
            material.RefractionGlossiness = refractionGlossiness;
            material.ReflectionGlossiness = reflectionGlossiness;
            material.IndexOfRefraction = indexOfRefraction;
            material.SpecularColor = specularColor;

            // Textures are applied a second time, now with the given bump amount and strength and
            // with the transparency and environment textures.
            ApplyTexturePaths(
                material,
                NormalizeTexturePath(diffuseTexturePath),
                textureAmount,
                NormalizeTexturePath(bumpTexturePath),
                bumpAmount,
                NormalizeTexturePath(transparencyTexturePath),
                transparencyAmount,
                NormalizeTexturePath(environmentTexturePath),
                environmentAmount,
                bumpStrength
            );

            // Returns null when the conversion fails, and SolveInstance then outputs no material
            // for that item.
            RenderMaterial renderMaterial = RenderMaterial.CreateBasicMaterial(material, doc);
            if (renderMaterial == null)
                return null;

            // The bump parameters are set only when a bump path was given.
            if (!string.IsNullOrWhiteSpace(bumpTexturePath))
            {
                renderMaterial.SetParameter("bump-enabled", true);
                renderMaterial.SetParameter("bump-strength", bumpStrength);
            }

            renderMaterial.SetParameter("reflectivity", Clamp01(reflectivity));
            // Roughness is the complement of the clamped reflection glossiness, so 0 gives
            // roughness 1 and 0.3 gives 0.7. Both call sites pass 0.
            renderMaterial.SetParameter("roughness", 1.0 - Clamp01(reflectionGlossiness));
            renderMaterial.SetParameter("transparency", Clamp01(transparency));
            renderMaterial.SetParameter("diffuse", diffuseColor);

            return renderMaterial;
        }

        /// <summary>
        /// Returns a full path to an existing file, or null for blank input, a missing file, or a
        /// path that GetFullPath rejects.
        /// </summary>
        private string NormalizeTexturePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;

            try
            {
                // Surrounding whitespace and double quotes are removed, so ` "wood.png" ` becomes
                // wood.png. A relative path is then resolved against the process's current
                // directory.
                string cleaned = path.Trim().Trim('"');
                string full = System.IO.Path.GetFullPath(cleaned);
                return System.IO.File.Exists(full) ? full : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// NaN fails both tests and is returned unchanged.
        /// </summary>
        private double Clamp01(double value)
        {
            if (value < 0.0) return 0.0;
            if (value > 1.0) return 1.0;
            return value;
        }

        /// <summary>
        /// Creates a document group under a unique name and adds each id to it. Returns the group
        /// index, or -1 when there are no ids or the add fails.
        /// </summary>
        private int CreateNamedGroup(RhinoDoc doc, List<Guid> objectIds, string desiredName)
        {
            if (objectIds == null || objectIds.Count == 0)
                return -1;

            // A blank desired name becomes "Group" before the uniqueness check.
            string groupName = GetUniqueGroupName(doc, string.IsNullOrWhiteSpace(desiredName) ? "Group" : desiredName);

            int groupIndex = doc.Groups.Add(groupName);
            if (groupIndex < 0)
                return -1;

            for (int i = 0; i < objectIds.Count; i++)
                doc.Groups.AddToGroup(groupIndex, objectIds[i]);

            return groupIndex;
        }

        /// <summary>
        /// Tries the base name, then base_1, base_2 and so on until no group has that name. If
        /// "Wall" and "Wall_1" exist, it returns "Wall_2"; the suffix always goes on the original
        /// base, never on an already suffixed name.
        /// </summary>
        private string GetUniqueGroupName(RhinoDoc doc, string baseName)
        {
            string name = baseName;
            int suffix = 1;

            while (doc.Groups.FindName(name) != null)
            {
                name = baseName + "_" + suffix;
                suffix++;
            }

            return name;
        }

        /// <summary>
        /// Shared lookup rule: an empty list gives the fallback, and an index past the end repeats
        /// the last item, so ["A","B"] at index 4 gives "B". Blank strings also give the fallback.
        /// </summary>
        private string GetStringValue(List<string> values, int index, string fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int i = index < values.Count ? index : values.Count - 1;
            string value = values[i];
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        /// <summary>
        /// Same lookup rule; any color present in the list is returned as is.
        /// </summary>
        private Color GetColorValue(List<Color> values, int index, Color fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int i = index < values.Count ? index : values.Count - 1;
            return values[i];
        }

        private int GetIntValue(List<int> values, int index, int fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int i = index < values.Count ? index : values.Count - 1;
            return values[i];
        }

        private double GetDoubleValue(List<double> values, int index, double fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int i = index < values.Count ? index : values.Count - 1;
            return values[i];
        }

        private bool GetBoolValue(List<bool> values, int index, bool fallback)
        {
            if (values == null || values.Count == 0) return fallback;
            int i = index < values.Count ? index : values.Count - 1;
            return values[i];
        }

        /// <summary>
        /// An empty list gives Box.Unset, which makes CreateBoxMapping return null and leaves
        /// preview meshes without texture coordinates.
        /// </summary>
        private Box GetBoxValue(List<Box> values, int index)
        {
            if (values == null || values.Count == 0) return Box.Unset;
            int i = index < values.Count ? index : values.Count - 1;
            return values[i];
        }

        /// <summary>
        /// Converts each Guid to its string form, keeping the order of the input.
        /// </summary>
        private static List<string> ToStringList(List<Guid> ids)
        {
            List<string> list = new List<string>();
            foreach (Guid id in ids)
                list.Add(id.ToString());
            return list;
        }

        /// <summary>
        /// The component icon comes from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.bake_texturePlus2_icon;

        /// <summary>
        /// Grasshopper uses this fixed Guid to match saved definitions to the component, so
        /// changing it keeps existing files from finding it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("ACAEE472-4E06-4BA9-BF36-EA26854523C2");
    }
}
