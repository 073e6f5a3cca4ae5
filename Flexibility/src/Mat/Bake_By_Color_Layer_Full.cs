/*
 * Turns Grasshopper geometry plus per-item colour, layer and material settings into preview meshes
 * and render materials, and, while Bake is true, adds the geometry to the active Rhino document.
 * SolveInstance converts the Geo input to GeometryBase and reads all lists. For each item it picks
 * settings by index through the Get*Value helpers, builds a box mapping, a preview mesh and a
 * render material, and bakes through BakeOne. BakeOne calls EnsureLayer, which calls
 * EnsureMaterial, which fills materials through ApplyMaterialProperties and ApplyTexturePaths.
 * Each GroupGeo entry is flattened, previewed by its first member, baked member by member and
 * optionally wrapped in a uniquely named Rhino group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Point = Rhino.Geometry.Point;

namespace Flexibility.Mat
{
    /// <summary>
    /// Grasshopper component whose single solve both produces preview output and, when asked,
    /// writes layers, materials, objects and groups into the active document. It holds no fields of
    /// its own, so nothing carries over between solves except what it has written to the document.
    /// </summary>
    public class Bake_By_Color_Layer_Full : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description and placement under the Flexibility
        /// tab, Mat panel. BakeOne later overwrites the name, nickname and description at bake
        /// time.
        /// </summary>
        public Bake_By_Color_Layer_Full()
          : base("Bake By Color Layer+Full", "BakeAdv",
            "Bake + Mat +Color C#+Group Advance",
            "Flexibility", "Mat")
        { }

        /// <summary>
        /// Declares 33 inputs whose positions 0 to 32 are the indexes SolveInstance reads with
        /// GetData and GetDataList. Inserting, removing or reordering a parameter here therefore
        /// requires shifting the matching indexes there. Only Bake, ByLayer and MakeRhinoGroups are
        /// item access with defaults; all the others are lists matched to items by position.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Defaults to false, so wiring up the component only previews; objects are added to
            // the document only on solves where this is true.
            pManager.AddBooleanParameter("Bake", "B", "Trigger bake", GH_ParamAccess.item, false);
            // When true, baked objects take colour and material from their layer, and DispCol and
            // MatIndex are ignored for them.
            pManager.AddBooleanParameter("ByLayer", "BL", "Bake by layer settings", GH_ParamAccess.item, true);

            // Accepted as geometric goo and converted item by item in SolveInstance, where item i
            // takes its settings from index i of each property list.
            pManager.AddGeometryParameter("Geo", "G", "Individual geometry", GH_ParamAccess.list);
            // Generic access, so each entry can be a geometry group, a list or nested lists of
            // geometry. Each entry becomes at most one Rhino group and uses property index i, the
            // same index the Geo items use.
            pManager.AddGenericParameter("GroupGeo", "GG", "Geometry to group", GH_ParamAccess.list);

            pManager.AddColourParameter("DispCol", "DC", "Display Color", GH_ParamAccess.list);
            // A non-negative value is used as an existing document material index when not baking
            // by layer. Leaving it unset or negative makes BakeOne create a per-object material
            // instead.
            pManager.AddIntegerParameter("MatIndex", "MI", "Material Index", GH_ParamAccess.list);

            // A blank or missing entry falls back to the layer name "A", so unnamed items all land
            // on that layer.
            pManager.AddTextParameter("LayName", "LN", "Layer Name", GH_ParamAccess.list);
            pManager.AddColourParameter("LayCol", "LC", "Layer Color", GH_ParamAccess.list);

            pManager.AddColourParameter("MatCol", "MC", "Material Color", GH_ParamAccess.list);
            // Transparency, reflectivity and both glossiness values are clamped to 0..1 before
            // use, so out-of-range input is accepted silently.
            pManager.AddNumberParameter("Transparency", "T", "Transparency", GH_ParamAccess.list);
            pManager.AddBooleanParameter("AlphaTransparency", "AT", "Enable material alpha transparency", GH_ParamAccess.list);

            pManager.AddNumberParameter("Reflectivity", "R", "Reflectivity", GH_ParamAccess.list);
            pManager.AddColourParameter("AmbientColor", "AC", "Ambient Color", GH_ParamAccess.list);
            pManager.AddColourParameter("EmissionColor", "EC", "Emission Color", GH_ParamAccess.list);

            pManager.AddTextParameter("DiffuseTexturePath", "DTP", "Diffuse Texture Path", GH_ParamAccess.list);
            pManager.AddTextParameter("BumpTexturePath", "BTP", "Bump Texture Path", GH_ParamAccess.list);
            pManager.AddNumberParameter("TextureAmount", "TAm", "Texture Amount", GH_ParamAccess.list);
            pManager.AddNumberParameter("BumpAmount", "BAm", "Bump Amount", GH_ParamAccess.list);

            pManager.AddColourParameter("ReflectionColor", "RC", "Reflection Color", GH_ParamAccess.list);
            pManager.AddBooleanParameter("FresnelReflections", "FR", "Fresnel Reflections", GH_ParamAccess.list);
            pManager.AddNumberParameter("RefractionGlossiness", "RG", "Refraction Glossiness", GH_ParamAccess.list);
            pManager.AddNumberParameter("ReflectionGlossiness", "RGlo", "Reflection Glossiness", GH_ParamAccess.list);

            pManager.AddTextParameter("TransparencyTexturePath", "TTP", "Transparency Texture Path", GH_ParamAccess.list);
            pManager.AddNumberParameter("TransparencyAmount", "TAm", "Transparency Amount", GH_ParamAccess.list);

            pManager.AddTextParameter("EnvironmentTexturePath", "ETP", "Environment Texture Path", GH_ParamAccess.list);
            pManager.AddNumberParameter("EnvironmentAmount", "EAm", "Environment Amount", GH_ParamAccess.list);

            // A value at or below zero is replaced by 1.0 when the material is filled.
            pManager.AddNumberParameter("IndexOfRefraction", "IOR", "Index Of Refraction", GH_ParamAccess.list);
            pManager.AddColourParameter("SpecularColor", "SC", "Specular Color", GH_ParamAccess.list);
            pManager.AddNumberParameter("BumpStrength", "BS", "Bump Strength", GH_ParamAccess.list);

            // An invalid or missing box disables texture mapping for that item, both in the
            // preview and on the baked object.
            pManager.AddBoxParameter("Box", "BX", "Mapping Box", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Cap", "C", "Mapping Cap", GH_ParamAccess.list);

            // Affects only the GroupGeo pass; individual Geo items are never grouped.
            pManager.AddBooleanParameter("MakeRhinoGroups", "MRG", "Make Rhino Groups", GH_ParamAccess.item, true);
            pManager.AddTextParameter("GroupName", "GN", "Rhino Group Name", GH_ParamAccess.list);

            // Making every input optional lets the component solve with any subset connected.
            // Unconnected lists stay empty, and the Get*Value helpers then fall back to their
            // defaults.
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        /// <summary>
        /// Meshes and materials are appended independently and only when non-null, so the two lists
        /// can differ in length and need not pair up index by index.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("PreviewMesh", "a", "Preview Mesh Output", GH_ParamAccess.list);
            pManager.AddGenericParameter("PreviewMaterial", "b", "Preview Material Output", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads the inputs, converts the geometry, then runs two passes that share the same
        /// property lists and index rules: one over individual geometry and one over group entries.
        /// Each pass builds preview data and, while Bake is true, bakes. Baking happens inside the
        /// solve, so each solve with Bake true adds a fresh set of objects, and nothing here
        /// removes those from earlier solves.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool runBake = false;
            bool byLayer = true;

            List<IGH_GeometricGoo> geList = new List<IGH_GeometricGoo>();
            List<GeometryBase> geometries = new List<GeometryBase>();

            List<object> geoGroups = new List<object>();

            List<Color> displayColorList = new List<Color>();
            List<int> materialIndexList = new List<int>();

            List<string> layerNameList = new List<string>();
            List<Color> layerColorList = new List<Color>();

            List<Color> materialColorList = new List<Color>();
            List<double> transparencyList = new List<double>();
            List<bool> alphaTransparencyList = new List<bool>();

            List<double> reflectivityList = new List<double>();
            List<Color> ambientColorList = new List<Color>();
            List<Color> emissionColorList = new List<Color>();

            List<string> diffuseTexturePathList = new List<string>();
            List<string> bumpTexturePathList = new List<string>();
            List<double> textureAmountList = new List<double>();
            List<double> bumpAmountList = new List<double>();

            List<Color> reflectionColorList = new List<Color>();
            List<bool> fresnelReflectionsList = new List<bool>();
            List<double> refractionGlossinessList = new List<double>();
            List<double> reflectionGlossinessList = new List<double>();

            List<string> transparencyTexturePathList = new List<string>();
            List<double> transparencyAmountList = new List<double>();

            List<string> environmentTexturePathList = new List<string>();
            List<double> environmentAmountList = new List<double>();

            List<double> indexOfRefractionList = new List<double>();
            List<Color> specularColorList = new List<Color>();
            List<double> bumpStrengthList = new List<double>();

            List<Box> mappingBoxList = new List<Box>();
            List<bool> mappingCapList = new List<bool>();

            // Starts as true, matching the parameter's registered default.
            bool makeRhinoGroups = true;
            List<string> groupNameList = new List<string>();

            DA.GetData(0, ref runBake);
            DA.GetData(1, ref byLayer);

            // Null entries and items that match no case below are not added. The geometries list
            // can therefore be shorter than the input, and later items then take property values
            // from a lower index.
            DA.GetDataList(2, geList);

            foreach (var item in geList)
            {
                if (item == null)
                    continue;

                // Specific goo types are matched first and converted to GeometryBase. Circles,
                // rectangles, arcs and lines become NURBS curves, a box becomes a Brep, and a
                // Point3d is wrapped in a Point object because Point3d is a struct rather than
                // geometry.
                switch (item)
                {
                    case GH_Circle c:
                        geometries.Add(c.Value.ToNurbsCurve());
                        break;
                    case GH_Rectangle r:
                        geometries.Add(r.Value.ToNurbsCurve());
                        break;
                    case GH_Arc a:
                        geometries.Add(a.Value.ToNurbsCurve());
                        break;
                    case GH_Line l:
                        geometries.Add(l.Value.ToNurbsCurve());
                        break;
                    case GH_Box b:
                        geometries.Add(b.Value.ToBrep());
                        break;
                    case GH_Extrusion e:
                        geometries.Add(e.Value);
                        break;
                    case GH_Surface s:
                        geometries.Add(s.Value);
                        break;
                    case GH_Curve cr:
                        geometries.Add(cr.Value);
                        break;
                    case GH_Mesh m:
                        geometries.Add(m.Value);
                        break;
                    case GH_Brep br:
                        geometries.Add(br.Value);
                        break;
                    case GH_SubD sd:
                        geometries.Add(sd.Value);
                        break;
                    case GH_Point p:
                        geometries.Add(new Point(p.Value));
                        break;
                    case GH_PointCloud pc:
                        geometries.Add(pc.Value);
                        break;
                    // Any other goo is first cast to GeometryBase. If that fails, its underlying
                    // script value is tested against the same shape structs, and anything still
                    // unmatched is dropped.
                    default:
                        GeometryBase geo = null;
                        if (item.CastTo(out geo) && geo != null)
                        {
                            geometries.Add(geo);
                            break;
                        }

                        object raw = item.ScriptVariable();

                        switch (raw)
                        {
                            case GeometryBase gb:
                                geometries.Add(gb);
                                break;
                            case Circle circle:
                                geometries.Add(circle.ToNurbsCurve());
                                break;
                            case Rectangle3d rect:
                                geometries.Add(rect.ToNurbsCurve());
                                break;
                            case Arc arc:
                                geometries.Add(arc.ToNurbsCurve());
                                break;
                            case Line line:
                                geometries.Add(line.ToNurbsCurve());
                                break;
                            case Box box:
                                geometries.Add(box.ToBrep());
                                break;
                            case Point3d pt:
                                geometries.Add(new Point(pt));
                                break;
                        }
                        break;
                }
            }

            // Group entries stay raw objects here; their geometry is dug out later by
            // RebuildAsGhGeometryGroup and ExtractGroupGeometry.
            DA.GetDataList(3, geoGroups);

            DA.GetDataList(4, displayColorList);
            DA.GetDataList(5, materialIndexList);

            DA.GetDataList(6, layerNameList);
            DA.GetDataList(7, layerColorList);

            DA.GetDataList(8, materialColorList);
            DA.GetDataList(9, transparencyList);
            DA.GetDataList(10, alphaTransparencyList);

            DA.GetDataList(11, reflectivityList);
            DA.GetDataList(12, ambientColorList);
            DA.GetDataList(13, emissionColorList);

            DA.GetDataList(14, diffuseTexturePathList);
            DA.GetDataList(15, bumpTexturePathList);
            DA.GetDataList(16, textureAmountList);
            DA.GetDataList(17, bumpAmountList);

            DA.GetDataList(18, reflectionColorList);
            DA.GetDataList(19, fresnelReflectionsList);
            DA.GetDataList(20, refractionGlossinessList);
            DA.GetDataList(21, reflectionGlossinessList);

            DA.GetDataList(22, transparencyTexturePathList);
            DA.GetDataList(23, transparencyAmountList);

            DA.GetDataList(24, environmentTexturePathList);
            DA.GetDataList(25, environmentAmountList);

            DA.GetDataList(26, indexOfRefractionList);
            DA.GetDataList(27, specularColorList);
            DA.GetDataList(28, bumpStrengthList);

            DA.GetDataList(29, mappingBoxList);
            DA.GetDataList(30, mappingCapList);

            DA.GetData(31, ref makeRhinoGroups);
            DA.GetDataList(32, groupNameList);

            // Filled across both passes and written to the outputs once, at the end of the solve.
            var previewMeshes = new List<Mesh>();
            var previewMaterials = new List<GH_Material>();

            // Without an active document, both outputs are set to null and nothing is previewed or
            // baked. The inputs have already been read by this point.
            if (RhinoDoc.ActiveDoc == null)
            {
                DA.SetData(0, null);
                DA.SetData(1, null);
                return;
            }

            var doc = RhinoDoc.ActiveDoc;

            if (geometries != null)
            {
                for (int i = 0; i < geometries.Count; i++)
                {
                    var geo = geometries[i];
                    if (geo == null)
                        continue;

                    // Fallback chain per index: LayName defaults to "A" and LayCol to white,
                    // DispCol and MatCol default to the resolved layer colour, and AmbientColor
                    // below defaults to the resolved diffuse colour. Example: with LayCol = [Red]
                    // and DispCol, MatCol and AmbientColor unconnected, every item gets red as its
                    // layer, display, diffuse and ambient colour.
                    string layerName = GetStringValue(layerNameList, i, "A");
                    Color layerColor = GetColorValue(layerColorList, i, Color.White);
                    Color displayColor = GetColorValue(displayColorList, i, layerColor);

                    Color diffuseColor = GetColorValue(materialColorList, i, layerColor);
                    // -1 marks no explicit material, which BakeOne reads as a request for a
                    // per-object material when not baking by layer.
                    int materialIndex = GetIntValue(materialIndexList, i, -1);
                    double transparency = GetDoubleValue(transparencyList, i, 0.0);
                    bool alphaTransparency = GetBoolValue(alphaTransparencyList, i, false);
                    double reflectivity = GetDoubleValue(reflectivityList, i, 0.0);
                    Color ambientColor = GetColorValue(ambientColorList, i, diffuseColor);
                    Color emissionColor = GetColorValue(emissionColorList, i, Color.Black);
                    string diffuseTexturePath = GetStringValue(diffuseTexturePathList, i, null);
                    string bumpTexturePath = GetStringValue(bumpTexturePathList, i, null);
                    double textureAmount = GetDoubleValue(textureAmountList, i, 1.0);
                    double bumpAmount = GetDoubleValue(bumpAmountList, i, 1.0);
                    Color reflectionColor = GetColorValue(reflectionColorList, i, Color.White);
                    bool fresnelReflections = GetBoolValue(fresnelReflectionsList, i, false);
                    double refractionGlossiness = GetDoubleValue(refractionGlossinessList, i, 0.0);
                    double reflectionGlossiness = GetDoubleValue(reflectionGlossinessList, i, 0.0);
                    string transparencyTexturePath = GetStringValue(transparencyTexturePathList, i, null);
                    double transparencyAmount = GetDoubleValue(transparencyAmountList, i, 1.0);
                    string environmentTexturePath = GetStringValue(environmentTexturePathList, i, null);
                    double environmentAmount = GetDoubleValue(environmentAmountList, i, 1.0);
                    double indexOfRefraction = GetDoubleValue(indexOfRefractionList, i, 1.0);
                    Color specularColor = GetColorValue(specularColorList, i, Color.White);
                    double bumpStrength = GetDoubleValue(bumpStrengthList, i, 1.0);
                    // An empty MappingBox list yields Box.Unset, which CreateBoxMapping rejects,
                    // so the item gets no mapping.
                    Box mappingBox = GetBoxValue(mappingBoxList, i);
                    bool mappingCap = GetBoolValue(mappingCapList, i, true);

                    TextureMapping mapping = CreateBoxMapping(mappingBox, mappingCap);

                    // The preview mesh and the baked object are given the same mapping object
                    // built just above.
                    Mesh previewMesh = BuildPreviewMesh(geo, mappingBox, mappingCap, mapping);

                    // The name layerName + "_obj_" + i, for example "A_obj_3", is also passed to
                    // BakeOne as the per-object material name. The preview material and a
                    // non-layer baked material therefore share that name.
                    RenderMaterial previewRenderMaterial = BuildRenderMaterial(
                        doc,
                        layerName + "_obj_" + i,
                        diffuseColor,
                        transparency,
                        alphaTransparency,
                        reflectivity,
                        ambientColor,
                        emissionColor,
                        diffuseTexturePath,
                        bumpTexturePath,
                        textureAmount,
                        bumpAmount,
                        reflectionColor,
                        fresnelReflections,
                        refractionGlossiness,
                        reflectionGlossiness,
                        transparencyTexturePath,
                        transparencyAmount,
                        environmentTexturePath,
                        environmentAmount,
                        indexOfRefraction,
                        specularColor,
                        bumpStrength
                    );

                    // Curves, points and point clouds resolve to no mesh and are skipped here.
                    // They still get a preview material and can still be baked.
                    if (previewMesh != null)
                        previewMeshes.Add(previewMesh);

                    if (previewRenderMaterial != null)
                        previewMaterials.Add(new GH_Material(previewRenderMaterial));

                    // Preview data is built before baking, so the outputs are the same whether or
                    // not Bake is true.
                    if (runBake)
                    {
                        BakeOne(
                            doc,
                            geo,
                            byLayer,
                            layerName,
                            layerColor,
                            displayColor,
                            diffuseColor,
                            materialIndex,
                            transparency,
                            alphaTransparency,
                            reflectivity,
                            ambientColor,
                            emissionColor,
                            diffuseTexturePath,
                            bumpTexturePath,
                            textureAmount,
                            bumpAmount,
                            reflectionColor,
                            fresnelReflections,
                            refractionGlossiness,
                            reflectionGlossiness,
                            transparencyTexturePath,
                            transparencyAmount,
                            environmentTexturePath,
                            environmentAmount,
                            indexOfRefraction,
                            specularColor,
                            bumpStrength,
                            mapping,
                            layerName + "_obj_" + i
                        );
                    }
                }
            }

            // Group entries reuse the same property index i as individual geometry, so group 0 and
            // Geo item 0 read the same layer, colour and material values.
            if (geoGroups != null)
            {
                for (int i = 0; i < geoGroups.Count; i++)
                {
                    // Rebuilding into a GH_GeometryGroup and then extracting again turns any
                    // accepted shape, wrapper or nested list into one flat GeometryBase list.
                    object rebuiltGroup = RebuildAsGhGeometryGroup(geoGroups[i]);

                    List<GeometryBase> geosInGroup = ExtractGroupGeometry(rebuiltGroup);
                    // Entries with no recognizable geometry produce no preview, no bake and no
                    // group.
                    if (geosInGroup.Count == 0)
                        continue;

                    string layerName = GetStringValue(layerNameList, i, "A");
                    Color layerColor = GetColorValue(layerColorList, i, Color.White);
                    Color displayColor = GetColorValue(displayColorList, i, layerColor);

                    Color diffuseColor = GetColorValue(materialColorList, i, layerColor);
                    int materialIndex = GetIntValue(materialIndexList, i, -1);
                    // Only the group pass reads GroupName. A missing or blank name becomes
                    // "Group_" + i, which CreateNamedGroup later makes unique.
                    string groupName = GetStringValue(groupNameList, i, "Group_" + i);
                    double transparency = GetDoubleValue(transparencyList, i, 0.0);
                    bool alphaTransparency = GetBoolValue(alphaTransparencyList, i, false);
                    double reflectivity = GetDoubleValue(reflectivityList, i, 0.0);
                    Color ambientColor = GetColorValue(ambientColorList, i, diffuseColor);
                    Color emissionColor = GetColorValue(emissionColorList, i, Color.Black);
                    string diffuseTexturePath = GetStringValue(diffuseTexturePathList, i, null);
                    string bumpTexturePath = GetStringValue(bumpTexturePathList, i, null);
                    double textureAmount = GetDoubleValue(textureAmountList, i, 1.0);
                    double bumpAmount = GetDoubleValue(bumpAmountList, i, 1.0);
                    Color reflectionColor = GetColorValue(reflectionColorList, i, Color.White);
                    bool fresnelReflections = GetBoolValue(fresnelReflectionsList, i, false);
                    double refractionGlossiness = GetDoubleValue(refractionGlossinessList, i, 0.0);
                    double reflectionGlossiness = GetDoubleValue(reflectionGlossinessList, i, 0.0);
                    string transparencyTexturePath = GetStringValue(transparencyTexturePathList, i, null);
                    double transparencyAmount = GetDoubleValue(transparencyAmountList, i, 1.0);
                    string environmentTexturePath = GetStringValue(environmentTexturePathList, i, null);
                    double environmentAmount = GetDoubleValue(environmentAmountList, i, 1.0);
                    double indexOfRefraction = GetDoubleValue(indexOfRefractionList, i, 1.0);
                    Color specularColor = GetColorValue(specularColorList, i, Color.White);
                    double bumpStrength = GetDoubleValue(bumpStrengthList, i, 1.0);
                    Box mappingBox = GetBoxValue(mappingBoxList, i);
                    bool mappingCap = GetBoolValue(mappingCapList, i, true);

                    TextureMapping mapping = CreateBoxMapping(mappingBox, mappingCap);

                    if (geosInGroup.Count > 0)
                    {
                        // Only the first member of a group is meshed for preview, and its material
                        // is named with a _0 suffix; the other members appear only when baked.
                        Mesh previewMesh = BuildPreviewMesh(geosInGroup[0], mappingBox, mappingCap, mapping);

                        RenderMaterial previewRenderMaterial = BuildRenderMaterial(
                            doc,
                            layerName + "_grp_" + i + "_0",
                            diffuseColor,
                            transparency,
                            alphaTransparency,
                            reflectivity,
                            ambientColor,
                            emissionColor,
                            diffuseTexturePath,
                            bumpTexturePath,
                            textureAmount,
                            bumpAmount,
                            reflectionColor,
                            fresnelReflections,
                            refractionGlossiness,
                            reflectionGlossiness,
                            transparencyTexturePath,
                            transparencyAmount,
                            environmentTexturePath,
                            environmentAmount,
                            indexOfRefraction,
                            specularColor,
                            bumpStrength
                        );

                        if (previewMesh != null)
                            previewMeshes.Add(previewMesh);

                        if (previewRenderMaterial != null)
                            previewMaterials.Add(new GH_Material(previewRenderMaterial));
                    }

                    // Holds the ids of members that baked successfully. BakeOne returns Guid.Empty
                    // when the layer could not be made or the object was not added.
                    List<Guid> bakedIds = new List<Guid>();

                    if (runBake)
                    {
                        for (int g = 0; g < geosInGroup.Count; g++)
                        {
                            var innerGeo = geosInGroup[g];
                            if (innerGeo == null)
                                continue;

                            // Each member's per-object material name includes the group and member
                            // index, for example "A_grp_2_1". Members therefore get separate,
                            // identically filled materials when not baking by layer.
                            Guid id = BakeOne(
                                doc,
                                innerGeo,
                                byLayer,
                                layerName,
                                layerColor,
                                displayColor,
                                diffuseColor,
                                materialIndex,
                                transparency,
                                alphaTransparency,
                                reflectivity,
                                ambientColor,
                                emissionColor,
                                diffuseTexturePath,
                                bumpTexturePath,
                                textureAmount,
                                bumpAmount,
                                reflectionColor,
                                fresnelReflections,
                                refractionGlossiness,
                                reflectionGlossiness,
                                transparencyTexturePath,
                                transparencyAmount,
                                environmentTexturePath,
                                environmentAmount,
                                indexOfRefraction,
                                specularColor,
                                bumpStrength,
                                mapping,
                                layerName + "_grp_" + i + "_" + g
                            );

                            if (id != Guid.Empty)
                                bakedIds.Add(id);
                        }

                        // A Rhino group is made only when grouping is on and at least one member
                        // baked. With grouping off, the members stay loose objects on their layer.
                        if (makeRhinoGroups && bakedIds.Count > 0)
                        {
                            CreateNamedGroup(doc, bakedIds, groupName);
                        }
                    }
                }
            }

            // Both outputs are set once here, after both passes; a solve without an active
            // document returns before reaching this point.
            DA.SetDataList(0, previewMeshes);
            DA.SetDataList(1, previewMaterials);
        }

        /// <summary>
        /// Normalizes one group entry to a GH_GeometryGroup. An existing group is returned as is;
        /// anything else is searched recursively for geometry and repacked. If nothing is found,
        /// the original object is returned, and ExtractGroupGeometry will find nothing in it
        /// either, because it runs the same collection. Null input returns null.
        /// </summary>
        private object RebuildAsGhGeometryGroup(object input)
        {
            if (input == null)
                return null;

            if (input is GH_GeometryGroup existingGroup)
                return existingGroup;

            var extracted = new List<GeometryBase>();
            CollectGeometry(input, extracted);

            if (extracted.Count == 0)
                return input;

            // Geometry that CreateGeometricGoo cannot wrap is left out of the new group, so such
            // members are gone before baking.
            var goos = new List<IGH_GeometricGoo>();
            foreach (var geo in extracted)
            {
                IGH_GeometricGoo goo = CreateGeometricGoo(geo);
                if (goo != null)
                    goos.Add(goo);
            }

            var newGroup = new GH_GeometryGroup();
            newGroup.Objects.AddRange(goos);
            return newGroup;
        }

        /// <summary>
        /// Wraps a GeometryBase in the matching Grasshopper goo, testing types in this order. A
        /// Point is stored by its location only, and any type not listed returns null.
        /// </summary>
        private IGH_GeometricGoo CreateGeometricGoo(GeometryBase geo)
        {
            if (geo == null)
                return null;

            if (geo is Brep b)
                return new GH_Brep(b);

            if (geo is Curve c)
                return new GH_Curve(c);

            if (geo is Mesh m)
                return new GH_Mesh(m);

            if (geo is Surface s)
                return new GH_Surface(s);

            if (geo is SubD sd)
                return new GH_SubD(sd);

            if (geo is Point p)
                return new GH_Point(p.Location);

            if (geo is PointCloud pc)
                return new GH_PointCloud(pc);

            return null;
        }

        /// <summary>
        /// Returns a new list, empty for null input. Each member of a geometry group is passed
        /// through CollectGeometry, so lists nested inside members are flattened too.
        /// </summary>
        private List<GeometryBase> ExtractGroupGeometry(object input)
        {
            var result = new List<GeometryBase>();

            if (input == null)
                return result;

            if (input is GH_GeometryGroup geoGroup)
            {
                for (int i = 0; i < geoGroup.Objects.Count; i++)
                    CollectGeometry(geoGroup.Objects[i], result);

                return result;
            }

            CollectGeometry(input, result);
            return result;
        }

        /// <summary>
        /// Works depth-first. An item that yields geometry is added and not descended into;
        /// otherwise any enumerable except a string is walked recursively. Strings are excluded
        /// because they enumerate as characters. The output order follows the nesting order of the
        /// input.
        /// </summary>
        private void CollectGeometry(object item, List<GeometryBase> output)
        {
            if (item == null || output == null)
                return;

            GeometryBase geo = TryGetGeometry(item);
            if (geo != null)
            {
                output.Add(geo);
                return;
            }

            if (item is IEnumerable enumerable && !(item is string))
            {
                foreach (var sub in enumerable)
                    CollectGeometry(sub, output);
            }
        }

        /// <summary>
        /// Converts one object to GeometryBase or returns null. Wrappers and goo are unwrapped
        /// recursively. Shape structs are converted directly: boxes and bounding boxes to Breps,
        /// lines to LineCurve, arcs and circles to ArcCurve, rectangles to NURBS curves, and points
        /// to Point objects.
        /// </summary>
        private GeometryBase TryGetGeometry(object item)
        {
            if (item == null)
                return null;

            if (item is GeometryBase gb)
                return gb;

            if (item is GH_ObjectWrapper wrapper)
                return TryGetGeometry(wrapper.Value);

            if (item is IGH_GeometricGoo goo)
            {
                GeometryBase geo = null;
                if (goo.CastTo(out geo) && geo != null)
                    return geo;

                var rawGoo = goo.ScriptVariable();
                // Recursing only when the script value is a different object stops an endless loop
                // for goo that returns itself.
                if (rawGoo != null && rawGoo != item)
                    return TryGetGeometry(rawGoo);
            }

            // Any goo reaching this point, geometric or not, gets the same cast attempt followed
            // by unwrapping its script value.
            if (item is IGH_Goo igHGoo)
            {
                GeometryBase geo = null;
                if (igHGoo.CastTo(out geo) && geo != null)
                    return geo;

                var raw = igHGoo.ScriptVariable();
                if (raw != null && raw != item)
                    return TryGetGeometry(raw);
            }

            if (item is Box box)
                return box.ToBrep();

            // A bounding box is world-aligned, so it becomes a Box on the world XY plane before
            // conversion to a Brep.
            if (item is BoundingBox bbox)
                return new Box(Plane.WorldXY, bbox).ToBrep();

            if (item is Point3d pt)
                return new Point(pt);

            if (item is Line line)
                return new LineCurve(line);

            if (item is Arc arc)
                return new ArcCurve(arc);

            if (item is Circle circle)
                return new ArcCurve(circle);

            if (item is Rectangle3d rect)
                return rect.ToNurbsCurve();

            return null;
        }

        /// <summary>
        /// Adds one object to the document and returns its id, or Guid.Empty if its layer cannot be
        /// found or made. The layer and its layer-named material are updated on each call, whether
        /// or not the object uses them. With byLayer false, the object takes displayColor and
        /// either materialIndex or a material named objectMaterialName.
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
            double bumpStrength,
            TextureMapping mapping,
            string objectMaterialName
        )
        {
            // These assignments run on each bake, so after the first bake the component shows
            // these strings instead of the constructor's.
            this.NickName = "BakeColor+Group";
            this.Name = "Bake  Mat Color";
            this.Description = "Bake + Mat +Color C#+Group AdVance";

            // Each call rewrites the layer colour and the layer's material from this item's
            // settings. When several items share a layer name, the last one baked decides that
            // layer's colour and material.
            int layerIndex = EnsureLayer(
                doc,
                layerName,
                layerColor,
                materialColor,
                transparency,
                alphaTransparency,
                reflectivity,
                ambientColor,
                emissionColor,
                diffuseTexturePath,
                bumpTexturePath,
                textureAmount,
                bumpAmount,
                reflectionColor,
                fresnelReflections,
                refractionGlossiness,
                reflectionGlossiness,
                transparencyTexturePath,
                transparencyAmount,
                environmentTexturePath,
                environmentAmount,
                indexOfRefraction,
                specularColor,
                bumpStrength
            );

            // Without a layer, the object is not added at all.
            if (layerIndex < 0)
                return Guid.Empty;

            var attrs = new ObjectAttributes();
            attrs.LayerIndex = layerIndex;

            // By-layer baking ignores displayColor and materialIndex; the object follows whatever
            // EnsureLayer just set on the layer.
            if (byLayer)
            {
                attrs.ColorSource = ObjectColorSource.ColorFromLayer;
                attrs.MaterialSource = ObjectMaterialSource.MaterialFromLayer;
            }
            else
            {
                attrs.ColorSource = ObjectColorSource.ColorFromObject;
                attrs.ObjectColor = displayColor;

                // A non-negative index is assigned as given, and that material's properties are
                // not modified.
                if (materialIndex >= 0)
                {
                    attrs.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                    attrs.MaterialIndex = materialIndex;
                }
                else
                {
                    // With no index given, a material named objectMaterialName is found or created
                    // and filled with this item's settings. Reusing the same name on a later solve
                    // updates that material instead of adding another.
                    int newMatIndex = EnsureMaterial(
                        doc,
                        objectMaterialName,
                        materialColor,
                        transparency,
                        alphaTransparency,
                        reflectivity,
                        ambientColor,
                        emissionColor,
                        diffuseTexturePath,
                        bumpTexturePath,
                        textureAmount,
                        bumpAmount,
                        reflectionColor,
                        fresnelReflections,
                        refractionGlossiness,
                        reflectionGlossiness,
                        transparencyTexturePath,
                        transparencyAmount,
                        environmentTexturePath,
                        environmentAmount,
                        indexOfRefraction,
                        specularColor,
                        bumpStrength
                    );

                    // If no material could be made, the material source is left as the new
                    // attributes had it.
                    if (newMatIndex >= 0)
                    {
                        attrs.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                        attrs.MaterialIndex = newMatIndex;
                    }
                }
            }

            // The mapping is attached on channel 1 only after the object exists, because attaching
            // it needs the new id.
            Guid id = doc.Objects.Add(geo, attrs);
            if (id != Guid.Empty && mapping != null)
                doc.Objects.ModifyTextureMapping(id, 1, mapping);

            return id;
        }

        /// <summary>
        /// Returns the index of the layer named layerName, adding it with layerColor when Find
        /// returns -1, or returns -1 when it cannot be made. The layer's colour is set to
        /// layerColor, and its render material is replaced by a material whose name equals the
        /// layer name, built from the given settings.
        /// </summary>
        private int EnsureLayer(
            RhinoDoc doc,
            string layerName,
            Color layerColor,
            Color materialColor,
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
            int layerIndex = doc.Layers.Find(layerName, true);
            if (layerIndex == -1)
                layerIndex = doc.Layers.Add(layerName, layerColor);

            if (layerIndex < 0)
                return -1;

            Layer layer = doc.Layers[layerIndex];
            if (layer == null)
                return -1;

            if (layer.Color != layerColor)
                layer.Color = layerColor;

            int matIndex = EnsureMaterial(
                doc,
                layerName,
                materialColor,
                transparency,
                alphaTransparency,
                reflectivity,
                ambientColor,
                emissionColor,
                diffuseTexturePath,
                bumpTexturePath,
                textureAmount,
                bumpAmount,
                reflectionColor,
                fresnelReflections,
                refractionGlossiness,
                reflectionGlossiness,
                transparencyTexturePath,
                transparencyAmount,
                environmentTexturePath,
                environmentAmount,
                indexOfRefraction,
                specularColor,
                bumpStrength
            );

            // If EnsureMaterial fails, the layer keeps whatever render material it had.
            if (matIndex >= 0)
                layer.RenderMaterialIndex = matIndex;

            // CommitChanges writes the edited layer back to the layer table; without it, the
            // colour and material changes would not reach the document.
            layer.CommitChanges();
            return layerIndex;
        }

        /// <summary>
        /// Finds a document material by exact name or creates one, fills it from the settings and
        /// returns its table index. The first matching name wins. A failed Add returns its negative
        /// index, which callers treat as no material.
        /// </summary>
        private int EnsureMaterial(
            RhinoDoc doc,
            string materialName,
            Color materialColor,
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
            // Paths are resolved once, up front. A path to a missing file becomes null, so that
            // texture slot is skipped.
            string validDiffusePath = NormalizeTexturePath(diffuseTexturePath);
            string validBumpPath = NormalizeTexturePath(bumpTexturePath);
            string validTransparencyPath = NormalizeTexturePath(transparencyTexturePath);
            string validEnvironmentPath = NormalizeTexturePath(environmentTexturePath);

            // Linear scan over the material table. The name comparison uses ==, so "Wood" and
            // "wood" are different materials.
            for (int i = 0; i < doc.Materials.Count; i++)
            {
                Material existing = doc.Materials[i];
                if (existing != null && existing.Name == materialName)
                {
                    ApplyMaterialProperties(
                        existing,
                        materialName,
                        materialColor,
                        transparency,
                        alphaTransparency,
                        reflectivity,
                        ambientColor,
                        emissionColor,
                        validDiffusePath,
                        validBumpPath,
                        textureAmount,
                        bumpAmount,
                        reflectionColor,
                        fresnelReflections,
                        refractionGlossiness,
                        reflectionGlossiness,
                        validTransparencyPath,
                        transparencyAmount,
                        validEnvironmentPath,
                        environmentAmount,
                        indexOfRefraction,
                        specularColor,
                        bumpStrength
                    );
                    // Committing stores the updated entry. The loop returns on the first match, so
                    // a later material with the same name is never updated.
                    existing.CommitChanges();
                    return i;
                }
            }

            var newMat = new Material();

            ApplyMaterialProperties(
                newMat,
                materialName,
                materialColor,
                transparency,
                alphaTransparency,
                reflectivity,
                ambientColor,
                emissionColor,
                validDiffusePath,
                validBumpPath,
                textureAmount,
                bumpAmount,
                reflectionColor,
                fresnelReflections,
                refractionGlossiness,
                reflectionGlossiness,
                validTransparencyPath,
                transparencyAmount,
                validEnvironmentPath,
                environmentAmount,
                indexOfRefraction,
                specularColor,
                bumpStrength
            );

            // newMat is already filled, so Add stores a material with these settings.
            int addedIndex = doc.Materials.Add(newMat);
            if (addedIndex >= 0)
            {
                Material addedMat = doc.Materials[addedIndex];
                if (addedMat != null)
                {
                    // The stored entry read back from the table is filled and committed once more,
                    // so the document's copy itself carries the settings.
                    ApplyMaterialProperties(
                        addedMat,
                        materialName,
                        materialColor,
                        transparency,
                        alphaTransparency,
                        reflectivity,
                        ambientColor,
                        emissionColor,
                        validDiffusePath,
                        validBumpPath,
                        textureAmount,
                        bumpAmount,
                        reflectionColor,
                        fresnelReflections,
                        refractionGlossiness,
                        reflectionGlossiness,
                        validTransparencyPath,
                        transparencyAmount,
                        validEnvironmentPath,
                        environmentAmount,
                        indexOfRefraction,
                        specularColor,
                        bumpStrength
                    );
                    addedMat.CommitChanges();
                }
            }

            return addedIndex;
        }

        /// <summary>
        /// Copies the settings onto one Material. Transparency, reflectivity and both glossiness
        /// values are clamped to 0..1, an index of refraction at or below zero becomes 1.0, and
        /// Shine is derived from reflection glossiness. Texture paths arrive already normalized,
        /// because every caller passes them through NormalizeTexturePath first.
        /// </summary>
        private void ApplyMaterialProperties(
            Material material,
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
            double bumpStrength
        )
        {
            if (material == null)
                return;

            // Setting the name here is what lets EnsureMaterial's name lookup find this material
            // on later calls.
            material.Name = materialName;
            material.DiffuseColor = diffuseColor;
            material.Transparency = Clamp01(transparency);
            // AlphaTransparency is only ever switched on here, so an existing material that
            // already has it keeps it when the input is false.
            if (alphaTransparency)
                material.AlphaTransparency = true;

            material.Reflectivity = Clamp01(reflectivity);
            material.AmbientColor = ambientColor;
            material.EmissionColor = emissionColor;
            material.ReflectionColor = reflectionColor;
            material.FresnelReflections = fresnelReflections;
            material.RefractionGlossiness = Clamp01(refractionGlossiness);
            material.ReflectionGlossiness = Clamp01(reflectionGlossiness);
            // Example: 0 or -0.5 becomes 1.0, while 1.52 is kept; positive values have no upper
            // limit here.
            material.IndexOfRefraction = indexOfRefraction <= 0 ? 1.0 : indexOfRefraction;
            material.SpecularColor = specularColor;
            // Shine follows reflection glossiness on a 0 to 255 scale: 0.4 gives 102, and 1.5
            // clamps to 1 and gives 255.
            material.Shine = ClampToRange(reflectionGlossiness, 0.0, 1.0) * 255.0;

            ApplyTexturePaths(
                material,
                diffuseTexturePath,
                textureAmount,
                bumpTexturePath,
                bumpAmount,
                transparencyTexturePath,
                transparencyAmount,
                environmentTexturePath,
                environmentAmount,
                bumpStrength
            );
        }

        /// <summary>
        /// Sets up to four textures, each only when its path is non-blank. A skipped slot is left
        /// as the material already had it, so an existing material keeps an earlier texture when
        /// its path is removed. Each texture uses Blend mode, with the slot's amount, clamped to
        /// 0..1, as the first alpha-blend value; the remaining values are the same for all four.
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
            double bumpStrength
        )
        {
            if (material == null)
                return;

            if (!string.IsNullOrWhiteSpace(diffusePath))
            {
                var diffuseTexture = new Texture();
                diffuseTexture.FileName = diffusePath;
                diffuseTexture.TextureCombineMode = TextureCombineMode.Blend;
                diffuseTexture.SetAlphaBlendValues(Clamp01(textureAmount), 1.0, 1.0, 0.0, 0.0);
                material.SetBitmapTexture(diffuseTexture);
            }

            if (!string.IsNullOrWhiteSpace(bumpPath))
            {
                // Bump amount and strength are multiplied before clamping: 0.5 times 3 gives 1.5,
                // which clamps to 1.0, while 0.5 times 0.4 gives 0.2.
                double finalBumpAmount = Clamp01(bumpAmount * bumpStrength);
                var bumpTexture = new Texture();
                bumpTexture.FileName = bumpPath;
                bumpTexture.TextureCombineMode = TextureCombineMode.Blend;
                bumpTexture.SetAlphaBlendValues(finalBumpAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetBumpTexture(bumpTexture);
            }

            if (!string.IsNullOrWhiteSpace(transparencyPath))
            {
                var transparencyTexture = new Texture();
                transparencyTexture.FileName = transparencyPath;
                transparencyTexture.TextureCombineMode = TextureCombineMode.Blend;
                transparencyTexture.SetAlphaBlendValues(Clamp01(transparencyAmount), 1.0, 1.0, 0.0, 0.0);
                material.SetTransparencyTexture(transparencyTexture);
            }

            if (!string.IsNullOrWhiteSpace(environmentPath))
            {
                var environmentTexture = new Texture();
                environmentTexture.FileName = environmentPath;
                environmentTexture.TextureCombineMode = TextureCombineMode.Blend;
                environmentTexture.SetAlphaBlendValues(Clamp01(environmentAmount), 1.0, 1.0, 0.0, 0.0);
                material.SetEnvironmentTexture(environmentTexture);
            }
        }

        /// <summary>
        /// Returns a box mapping from the box's plane and its X, Y and Z extents in that plane, or
        /// null for an invalid box, which includes Box.Unset from an empty MappingBox input. The
        /// cap flag is passed straight through.
        /// </summary>
        private TextureMapping CreateBoxMapping(Box box, bool cap)
        {
            if (!box.IsValid)
                return null;

            return TextureMapping.CreateBoxMapping(
                box.Plane,
                new Interval(box.X.Min, box.X.Max),
                new Interval(box.Y.Min, box.Y.Max),
                new Interval(box.Z.Min, box.Z.Max),
                cap
            );
        }

        /// <summary>
        /// Returns a mapped copy of the geometry's mesh, or null for geometry that
        /// ResolveMeshForPreview cannot mesh, such as curves and points. Texture coordinates are
        /// set only when both a mapping and a valid box exist.
        /// </summary>
        private Mesh BuildPreviewMesh(GeometryBase geo, Box box, bool cap, TextureMapping mapping)
        {
            if (geo == null)
                return null;

            Mesh previewMesh = ResolveMeshForPreview(geo);
            if (previewMesh == null)
                return null;

            // Duplicating matters for Mesh input, where ResolveMeshForPreview hands back the input
            // mesh itself; setting texture coordinates on it would alter the incoming geometry.
            previewMesh = previewMesh.DuplicateMesh();

            if (mapping != null && box.IsValid)
            {
                // Texture coordinates are computed from the mapping, then copied into the mesh's
                // surface parameters.
                previewMesh.TextureCoordinates.SetTextureCoordinates(mapping);
                previewMesh.SetSurfaceParametersFromTextureCoordinates();
            }

            return previewMesh;
        }

        /// <summary>
        /// Returns the mesh itself for Mesh input. Breps, surfaces and extrusions get a fast-render
        /// mesh joined into one, and a SubD is converted directly. Any other type returns null.
        /// </summary>
        private Mesh ResolveMeshForPreview(GeometryBase geometry)
        {
            if (geometry == null)
                return null;

            if (geometry is Mesh m)
                return m;

            if (geometry is Brep b)
            {
                var meshes = Mesh.CreateFromBrep(b, MeshingParameters.FastRenderMesh);
                return JoinMeshes(meshes);
            }

            // A surface is first turned into a Brep so it can go through the same Brep meshing.
            if (geometry is Surface s)
            {
                var brep = s.ToBrep();
                if (brep != null)
                {
                    var meshes = Mesh.CreateFromBrep(brep, MeshingParameters.FastRenderMesh);
                    return JoinMeshes(meshes);
                }
            }

            if (geometry is Extrusion ex)
            {
                var brep = ex.ToBrep();
                if (brep != null)
                {
                    var meshes = Mesh.CreateFromBrep(brep, MeshingParameters.FastRenderMesh);
                    return JoinMeshes(meshes);
                }
            }

            if (geometry is SubD subD)
            {
                var mesh = Mesh.CreateFromSubD(subD, 1);
                return mesh;
            }

            return null;
        }

        /// <summary>
        /// Appends the non-null parts into one new mesh. Returns null for null or empty input, or
        /// when the result has no vertices. Normals are recomputed for the combined mesh, and
        /// Compact drops unused elements.
        /// </summary>
        private Mesh JoinMeshes(Mesh[] meshes)
        {
            if (meshes == null || meshes.Length == 0)
                return null;

            var joined = new Mesh();
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i] != null)
                    joined.Append(meshes[i]);
            }

            if (joined.Vertices.Count == 0)
                return null;

            joined.Normals.ComputeNormals();
            joined.Compact();
            return joined;
        }

        /// <summary>
        /// Builds a Material that is never added to the document, fills it with
        /// ApplyMaterialProperties, wraps it as a basic render material for the document, then sets
        /// some named render parameters directly. Roughness is the inverse of reflection
        /// glossiness: 0.3 gives 0.7, and 1.4 clamps to 1 and gives 0.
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
            double bumpStrength
        )
        {
            var basicMaterial = new Material();
            ApplyMaterialProperties(
                basicMaterial,
                materialName,
                diffuseColor,
                transparency,
                alphaTransparency,
                reflectivity,
                ambientColor,
                emissionColor,
                NormalizeTexturePath(diffuseTexturePath),
                NormalizeTexturePath(bumpTexturePath),
                textureAmount,
                bumpAmount,
                reflectionColor,
                fresnelReflections,
                refractionGlossiness,
                reflectionGlossiness,
                NormalizeTexturePath(transparencyTexturePath),
                transparencyAmount,
                NormalizeTexturePath(environmentTexturePath),
                environmentAmount,
                indexOfRefraction,
                specularColor,
                bumpStrength
            );

            var renderMat = RenderMaterial.CreateBasicMaterial(basicMaterial, doc);
            if (renderMat == null)
                return null;

            // Bump parameters are set whenever a non-blank bump path string is given, and
            // bumpStrength is passed unclamped here.
            if (!string.IsNullOrWhiteSpace(bumpTexturePath))
            {
                renderMat.SetParameter("bump-enabled", true);
                renderMat.SetParameter("bump-strength", bumpStrength);
            }

            renderMat.SetParameter("reflectivity", Clamp01(reflectivity));
            renderMat.SetParameter("roughness", 1.0 - Clamp01(reflectionGlossiness));
            renderMat.SetParameter("transparency", Clamp01(transparency));
            renderMat.SetParameter("diffuse", diffuseColor);

            return renderMat;
        }

        /// <summary>
        /// Returns an absolute path to an existing file, or null. Whitespace and then surrounding
        /// quotes are trimmed, so a path pasted in quotes still works, and a relative path resolves
        /// against the process's current directory. Any exception from a malformed path also yields
        /// null.
        /// </summary>
        private string NormalizeTexturePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;

            try
            {
                string cleanPath = path.Trim().Trim('"');
                string fullPath = Path.GetFullPath(cleanPath);
                return File.Exists(fullPath) ? fullPath : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Example: -0.2 gives 0, 1.3 gives 1, and 0.6 is kept.
        /// </summary>
        private double Clamp01(double value)
        {
            if (value < 0.0) return 0.0;
            if (value > 1.0) return 1.0;
            return value;
        }

        /// <summary>
        /// Same clamping as Clamp01 but with caller-given bounds; min is checked before max.
        /// </summary>
        private double ClampToRange(double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Creates a document group under a unique form of the desired name, using "Group" for a
        /// blank name, and adds each id to it. Returns the group index, or -1 when there are no ids
        /// or the group could not be added.
        /// </summary>
        private int CreateNamedGroup(RhinoDoc doc, List<Guid> objectIds, string desiredName)
        {
            if (objectIds == null || objectIds.Count == 0)
                return -1;

            string finalName = GetUniqueGroupName(doc, string.IsNullOrWhiteSpace(desiredName) ? "Group" : desiredName);

            int groupIndex = doc.Groups.Add(finalName);
            if (groupIndex < 0)
                return -1;

            for (int i = 0; i < objectIds.Count; i++)
            {
                doc.Groups.AddToGroup(groupIndex, objectIds[i]);
            }

            return groupIndex;
        }

        /// <summary>
        /// Appends _1, _2 and so on to the base name until FindName returns null. With "Wall" and
        /// "Wall_1" present, the result is "Wall_2". The counter is appended to the base name, not
        /// to the previous attempt.
        /// </summary>
        private string GetUniqueGroupName(RhinoDoc doc, string baseName)
        {
            string result = baseName;
            int counter = 1;

            while (doc.Groups.FindName(result) != null)
            {
                result = baseName + "_" + counter;
                counter++;
            }

            return result;
        }

        /// <summary>
        /// Picks the value at index, the last value when index runs past the end, or fallback for
        /// an empty list. Example: with ["A", "B"], index 5 gives "B". A blank entry gives fallback
        /// rather than a neighbouring value; the other Get*Value helpers have no such blank check.
        /// </summary>
        private string GetStringValue(List<string> values, int index, string fallback)
        {
            if (values == null || values.Count == 0)
                return fallback;

            int safeIndex = index < values.Count ? index : values.Count - 1;
            string value = values[safeIndex];
            if (string.IsNullOrWhiteSpace(value))
                return fallback;

            return value;
        }

        /// <summary>
        /// Same index rule as GetStringValue, so a single colour in the list applies to every item.
        /// </summary>
        private Color GetColorValue(List<Color> values, int index, Color fallback)
        {
            if (values == null || values.Count == 0)
                return fallback;

            int safeIndex = index < values.Count ? index : values.Count - 1;
            return values[safeIndex];
        }

        /// <summary>
        /// An index past the end repeats the last value; for MatIndex, one value therefore applies
        /// to all later items.
        /// </summary>
        private int GetIntValue(List<int> values, int index, int fallback)
        {
            if (values == null || values.Count == 0)
                return fallback;

            int safeIndex = index < values.Count ? index : values.Count - 1;
            return values[safeIndex];
        }

        /// <summary>
        /// Example: a list [0.2, 0.5] gives 0.2 for item 0 and 0.5 for items 1, 2 and beyond.
        /// </summary>
        private double GetDoubleValue(List<double> values, int index, double fallback)
        {
            if (values == null || values.Count == 0)
                return fallback;

            int safeIndex = index < values.Count ? index : values.Count - 1;
            return values[safeIndex];
        }

        private bool GetBoolValue(List<bool> values, int index, bool fallback)
        {
            if (values == null || values.Count == 0)
                return fallback;

            int safeIndex = index < values.Count ? index : values.Count - 1;
            return values[safeIndex];
        }

        /// <summary>
        /// Box.Unset is the fallback, so an empty list means no mapping for any item.
        /// </summary>
        private Box GetBoxValue(List<Box> values, int index)
        {
            if (values == null || values.Count == 0)
                return Box.Unset;

            int safeIndex = index < values.Count ? index : values.Count - 1;
            return values[safeIndex];
        }

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this id, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("701AB77E-6B3C-4411-98DC-296D5FF2D19B");

        /// <summary>
        /// The icon is read from the project's embedded resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.bake_texturePlusfull;
    }
}
