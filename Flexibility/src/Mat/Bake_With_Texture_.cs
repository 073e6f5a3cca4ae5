/*
 * Builds a textured material from up to four texture paths plus colour, reflectivity, glossiness
 * and transparency values, box-maps a mesh for preview, and can bake geometry into the active
 * Rhino document. SolveInstance reads all 21 inputs, derives a preview mesh and a box
 * TextureMapping, builds a Material through BuildMaterial and ApplyMaterialProperties, and wraps
 * it as a RenderMaterial for the outputs. Only when Bake is true does it resolve a target layer. A
 * non-blank layer path is walked and created level by level, each level is recoloured with the
 * diffuse colour, and the leaf gets a named document material that EnsureMaterial finds or
 * creates. The baked object takes its colour and material from that layer and gets the box mapping
 * attached.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Render;

namespace Flexibility.Mat
{
    /// <summary>
    /// Grasshopper component with no fields of its own. Every value flows from the inputs through
    /// private helpers that pass the same texture and material arguments down the call chain.
    /// </summary>
    public class Bake_With_Texture_ : GH_Component
    {
        /// <summary>
        /// Registers the component under the "Flexibility" category, in the "Mat" subcategory.
        /// </summary>
        public Bake_With_Texture_()
          : base(
                "Bake With Texture+",
                "Bake With Texture+",
                "Flexibility\n" +
                "\fBake Geometry With TextureMapping and Material Name",
                "Flexibility",
                "Mat")
        {
        }

        /// <summary>
        /// Declares 21 inputs, indices 0 to 20. SolveInstance reads them by these positions, so
        /// inserting or reordering a parameter here shifts every GetData index below.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Base geometry to bake", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh", "Msh", "Mesh geometry used for texture mapping", GH_ParamAccess.item);
            pManager.AddBoxParameter("Box", "Bx", "Box for texture mapping coordinate space", GH_ParamAccess.item);
            // When true, the box mapping also projects onto the box's top and bottom faces.
            pManager.AddBooleanParameter("Cap", "Cap", "Cap box texture", GH_ParamAccess.item, true);

            pManager.AddTextParameter("Path", "Ptext", "Texture path", GH_ParamAccess.item);
            pManager.AddNumberParameter("Amount", "Amt", "Blend amount of diffuse texture", GH_ParamAccess.item, 1.0);

            pManager.AddTextParameter("PathBump", "PBump", "Bump texture path", GH_ParamAccess.item);
            pManager.AddNumberParameter("BumpAmount", "BAmt", "Blend amount of bump texture", GH_ParamAccess.item, 1.0);

            pManager.AddTextParameter("TransparencyTexturePath", "TPath", "Transparency texture path", GH_ParamAccess.item);
            pManager.AddNumberParameter("TransparencyAmount", "TAmt", "Blend amount of transparency texture", GH_ParamAccess.item, 1.0);

            pManager.AddTextParameter("EnvironmentTexturePath", "EPath", "Environment texture path", GH_ParamAccess.item);
            pManager.AddNumberParameter("EnvironmentAmount", "EAmt", "Blend amount of environment texture", GH_ParamAccess.item, 1.0);

            pManager.AddBooleanParameter("Bake", "Bake?", "Enable baking", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Layer Index", "Lix", "Fallback layer index to bake onto", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("Layer Name", "Nam", "Target layer path. Example: Parent::Child::Leaf", GH_ParamAccess.item);
            pManager.AddTextParameter("Material Name", "MatN", "Material name assigned to the last layer in the path", GH_ParamAccess.item);

            // Reflectivity, glossiness and transparency feed both the preview RenderMaterial and
            // the document material used when baking.
            pManager.AddNumberParameter("Reflectivity", "Ref", "Reflectivity of Material", GH_ParamAccess.item, 0.2);
            pManager.AddNumberParameter("ReflectionGlossiness", "Glos", "Reflection Glossiness of Material", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Transparency", "Trans", "Transparency of Material", GH_ParamAccess.item, 0.0);

            pManager.AddColourParameter("DiffuseColor", "Dif-C", "Diffuse Color of Material", GH_ParamAccess.item, Color.Black);
            // Read only when a bump path is given. It is then written to the preview
            // RenderMaterial, never to the baked document material.
            pManager.AddNumberParameter("Bump Strength", "Bump", "Bump map strength (0-1)", GH_ParamAccess.item, 0.36);

            // The bound 21 equals the number of inputs above, so every input may be left
            // unconnected and SolveInstance falls back to the locals' initial values.
            for (int i = 0; i < 21; i++)
            {
                pManager[i].Optional = true;
            }
        }

        /// <summary>
        /// Output 0 is the box-mapped preview mesh, or null when no mesh is available. Output 1 is
        /// the RenderMaterial wrapped as a GH_Material.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Msh", "Mesh with texture coordinates", GH_ParamAccess.item);
            pManager.AddGenericParameter("RenderMaterial", "Mat", "Generated Render Material", GH_ParamAccess.item);
        }

        /// <summary>
        /// Runs once per solution. It always fills both outputs once a Rhino document exists, and
        /// then bakes only if the Bake input is true.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each local starts at the same value as its input default. An unconnected optional
            // input leaves GetData returning false, and the local keeps this value.
            Rhino.Geometry.GeometryBase geometry = null;
            Rhino.Geometry.Mesh meshGeometry = null;
            // Box.Unset is not valid, so without a Box input the IsValid check below skips texture
            // mapping entirely.
            Rhino.Geometry.Box box = Rhino.Geometry.Box.Unset;
            bool capBox = true;

            string path = null;
            double amount = 1.0;

            string pathBump = null;
            double bumpAmount = 1.0;

            string transparencyTexturePath = null;
            double transparencyAmount = 1.0;

            string environmentTexturePath = null;
            double environmentAmount = 1.0;

            bool bake = false;
            int layerIndex = 0;
            string layerName = string.Empty;
            string materialName = string.Empty;

            double reflectivity = 0.2;
            double reflectionGlossiness = 0.5;
            double transparency = 0.0;

            Color diffuseColor = Color.Black;
            double bumpStrength = 0.36;

            DA.GetData(0, ref geometry);
            DA.GetData(1, ref meshGeometry);
            DA.GetData(2, ref box);
            DA.GetData(3, ref capBox);

            DA.GetData(4, ref path);
            DA.GetData(5, ref amount);

            DA.GetData(6, ref pathBump);
            DA.GetData(7, ref bumpAmount);

            DA.GetData(8, ref transparencyTexturePath);
            DA.GetData(9, ref transparencyAmount);

            DA.GetData(10, ref environmentTexturePath);
            DA.GetData(11, ref environmentAmount);

            DA.GetData(12, ref bake);
            DA.GetData(13, ref layerIndex);
            DA.GetData(14, ref layerName);
            DA.GetData(15, ref materialName);

            DA.GetData(16, ref reflectivity);
            DA.GetData(17, ref reflectionGlossiness);
            DA.GetData(18, ref transparency);

            DA.GetData(19, ref diffuseColor);
            DA.GetData(20, ref bumpStrength);

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No active Rhino document.");
                return;
            }

            // The baked object is Geometry when given, otherwise Mesh. With a Brep on Geometry and
            // a mesh on Mesh, the mapping comes from the mesh but is attached to the baked Brep.
            Rhino.Geometry.GeometryBase displayGeometry = geometry ?? meshGeometry;
            // A non-mesh Geometry with no Mesh input yields null here. Output 0 is then null and
            // no mapping is made.
            Rhino.Geometry.Mesh previewMesh = ResolveMeshForPreview(geometry, meshGeometry);
            TextureMapping textureMapping = null;

            if (previewMesh != null && box.IsValid)
            {
                // The mesh is copied first so the coordinates written below never alter the mesh
                // that arrived on the input.
                previewMesh = previewMesh.DuplicateMesh();
                // Box.X, Box.Y and Box.Z are intervals in the box plane's coordinates, so the
                // mapping is aligned with the box's own orientation rather than with world axes.
                textureMapping = TextureMapping.CreateBoxMapping(
                    box.Plane,
                    new Interval(box.X.Min, box.X.Max),
                    new Interval(box.Y.Min, box.Y.Max),
                    new Interval(box.Z.Min, box.Z.Max),
                    capBox);

                previewMesh.TextureCoordinates.SetTextureCoordinates(textureMapping);
                // Copies the new texture coordinates into the surface parameters, so both hold the
                // box mapping.
                previewMesh.SetSurfaceParametersFromTextureCoordinates();
            }

            // This Material is never added to the document. It only seeds the RenderMaterial for
            // the preview output, which is rebuilt on every solve.
            Rhino.DocObjects.Material renderCommonMaterial = BuildMaterial(
                path,
                amount,
                pathBump,
                bumpAmount,
                transparencyTexturePath,
                transparencyAmount,
                environmentTexturePath,
                environmentAmount,
                diffuseColor,
                reflectivity,
                reflectionGlossiness,
                transparency);

            RenderMaterial renderMaterial = RenderMaterial.CreateBasicMaterial(renderCommonMaterial, doc);

            // The bump switch and strength are set only alongside a bump texture, so a blank bump
            // path leaves these render parameters untouched.
            if (!string.IsNullOrWhiteSpace(pathBump))
            {
                renderMaterial.SetParameter("bump-enabled", true);
                renderMaterial.SetParameter("bump-strength", bumpStrength);
            }

            renderMaterial.SetParameter("reflectivity", reflectivity);
            // Glossiness is turned into roughness as its complement, so a glossiness of 0.5 gives
            // a roughness of 0.5 and 0.8 gives 0.2.
            renderMaterial.SetParameter("roughness", 1.0 - reflectionGlossiness);
            renderMaterial.SetParameter("transparency", transparency);
            renderMaterial.SetParameter("diffuse", diffuseColor);

            GH_Material ghMaterial = new GH_Material(renderMaterial);

            DA.SetData(0, previewMesh);
            DA.SetData(1, ghMaterial);

            // With Bake off, the outputs above are the only result and the document is not
            // touched.
            if (!bake)
            {
                return;
            }

            if (displayGeometry == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Bake is enabled but both Geometry and Mesh are null.");
                return;
            }

            try
            {
                // A blank layer name bakes to the Layer Index layer, else to the current layer.
                string effectiveLayerPath = string.IsNullOrWhiteSpace(layerName) ? "A" : layerName;
                // A blank material name becomes the last path segment plus "_mat", so
                // "Parent::Child::Leaf" yields "Leaf_mat". With a blank layer name no path is
                // walked, and this name goes unused.
                string effectiveMaterialName = string.IsNullOrWhiteSpace(materialName) ? GetLeafName(effectiveLayerPath) + "_mat" : materialName;

                int resolvedLayerIndex = ResolveBakeLayerIndex(
                    doc,
                    layerName,
                    layerIndex,
                    diffuseColor,
                    effectiveMaterialName,
                    path,
                    amount,
                    pathBump,
                    bumpAmount,
                    transparencyTexturePath,
                    transparencyAmount,
                    environmentTexturePath,
                    environmentAmount,
                    reflectivity,
                    reflectionGlossiness,
                    transparency);

                // The object's own colour and material defer to the layer. The look therefore
                // comes from the layer set up by ResolveBakeLayerIndex, or from whatever material
                // the fallback or current layer already has.
                ObjectAttributes attributes = new ObjectAttributes();
                attributes.LayerIndex = resolvedLayerIndex;
                attributes.ColorSource = ObjectColorSource.ColorFromLayer;
                attributes.MaterialSource = ObjectMaterialSource.MaterialFromLayer;

                // A failed add returns Guid.Empty, which skips attaching the mapping. Without a
                // valid box and mesh, textureMapping is null and the object is added unmapped.
                Guid id = doc.Objects.Add(displayGeometry, attributes);
                if (id != Guid.Empty && textureMapping != null)
                    doc.Objects.ModifyTextureMapping(id, 1, textureMapping);
            }
            catch (Exception bakeEx)
            {
                // Bake errors are written to the Rhino command line, not raised as component
                // messages, so the component shows no error when a bake fails here.
                RhinoApp.WriteLine("Bake Exception: " + bakeEx.Message);
            }
        }

        /// <summary>
        /// An explicit Mesh input takes priority over Geometry. Geometry is used only when it is
        /// itself a mesh, and anything else gives null.
        /// </summary>
        private Rhino.Geometry.Mesh ResolveMeshForPreview(Rhino.Geometry.GeometryBase geometry, Rhino.Geometry.Mesh meshGeometry)
        {
            if (meshGeometry != null)
                return meshGeometry;

            Rhino.Geometry.Mesh geoAsMesh = geometry as Rhino.Geometry.Mesh;
            if (geoAsMesh != null)
                return geoAsMesh;

            return null;
        }

        /// <summary>
        /// Builds a standalone Material from the diffuse colour, reflectivity, glossiness and
        /// transparency, then attaches whichever of the four textures have non-blank paths.
        /// </summary>
        private Rhino.DocObjects.Material BuildMaterial(
            string path,
            double amount,
            string pathBump,
            double bumpAmount,
            string transparencyTexturePath,
            double transparencyAmount,
            string environmentTexturePath,
            double environmentAmount,
            Color diffuseColor,
            double reflectivity,
            double reflectionGlossiness,
            double transparency)
        {
            Rhino.DocObjects.Material material = new Rhino.DocObjects.Material();
            material.DiffuseColor = diffuseColor;
            material.Reflectivity = reflectivity;
            material.ReflectionGlossiness = reflectionGlossiness;
            material.Transparency = transparency;

            ApplyMaterialProperties(
                material,
                path,
                amount,
                pathBump,
                bumpAmount,
                transparencyTexturePath,
                transparencyAmount,
                environmentTexturePath,
                environmentAmount,
                diffuseColor,
                reflectivity,
                reflectionGlossiness,
                transparency);

            return material;
        }

        /// <summary>
        /// Picks the bake layer in three tiers. A non-blank path is created or reused with its leaf
        /// material. An in-range index is used as given. Anything else, such as -1 or an index
        /// equal to Layers.Count, falls back to the current layer.
        /// </summary>
        private int ResolveBakeLayerIndex(
            RhinoDoc doc,
            string layerName,
            int fallbackIndex,
            Color layerColor,
            string materialName,
            string texturePath,
            double amount,
            string bumpPath,
            double bumpAmount,
            string transparencyTexturePath,
            double transparencyAmount,
            string environmentTexturePath,
            double environmentAmount,
            double reflectivity,
            double reflectionGlossiness,
            double transparency)
        {
            if (!string.IsNullOrWhiteSpace(layerName))
            {
                return EnsureLayerPathWithLeafMaterial(
                    doc,
                    layerName,
                    layerColor,
                    materialName,
                    texturePath,
                    amount,
                    bumpPath,
                    bumpAmount,
                    transparencyTexturePath,
                    transparencyAmount,
                    environmentTexturePath,
                    environmentAmount,
                    reflectivity,
                    reflectionGlossiness,
                    transparency);
            }
            else if (fallbackIndex >= 0 && fallbackIndex < doc.Layers.Count)
                return fallbackIndex;
            else
                return doc.Layers.CurrentLayerIndex;
        }

        /// <summary>
        /// Walks the path from the root, matching each segment by name under the previous segment's
        /// layer and creating it if missing. The parent id starts as Guid.Empty, so the first
        /// segment is sought among top-level layers.
        /// </summary>
        private int EnsureLayerPathWithLeafMaterial(
            RhinoDoc doc,
            string fullLayerPath,
            Color layerColor,
            string materialName,
            string texturePath,
            double amount,
            string bumpPath,
            double bumpAmount,
            string transparencyTexturePath,
            double transparencyAmount,
            string environmentTexturePath,
            double environmentAmount,
            double reflectivity,
            double reflectionGlossiness,
            double transparency)
        {
            // Splitting on "::" drops empty entries, so "A::::B" and "A::B" both give the segments
            // A and B.
            string[] parts = fullLayerPath.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);

            // A path made only of separators, such as "::", has no segments and bakes to the
            // current layer.
            if (parts.Length == 0)
                return doc.Layers.CurrentLayerIndex;

            Guid parentId = Guid.Empty;
            int layerIndex = -1;

            for (int i = 0; i < parts.Length; i++)
            {
                // Segments are trimmed, so " A :: B " matches layers named "A" and "B". A
                // whitespace-only segment is skipped, and if it is the last one no layer receives
                // the material.
                string part = parts[i].Trim();
                if (string.IsNullOrWhiteSpace(part))
                    continue;

                layerIndex = FindLayerIndex(doc, part, parentId);
                bool isLeaf = (i == parts.Length - 1);

                if (layerIndex < 0)
                {
                    Layer newLayer = new Layer();
                    newLayer.Name = part;
                    newLayer.ParentLayerId = parentId;
                    newLayer.Color = layerColor;
                    // A negative return from Add means the layer could not be created, and the
                    // check below then falls back to the current layer.
                    layerIndex = doc.Layers.Add(newLayer);
                }

                if (layerIndex < 0)
                    return doc.Layers.CurrentLayerIndex;

                // Every segment, existing or new, is recoloured to the diffuse colour, not just
                // the leaf.
                UpdateLayerColor(doc, layerIndex, layerColor);

                if (isLeaf)
                {
                    AssignMaterialToLayer(
                        doc,
                        layerIndex,
                        materialName,
                        layerColor,
                        texturePath,
                        amount,
                        bumpPath,
                        bumpAmount,
                        transparencyTexturePath,
                        transparencyAmount,
                        environmentTexturePath,
                        environmentAmount,
                        reflectivity,
                        reflectionGlossiness,
                        transparency);
                }

                Layer layerObj = doc.Layers[layerIndex];
                if (layerObj == null)
                    return doc.Layers.CurrentLayerIndex;

                // The next segment is searched under this layer's id, which chains the hierarchy
                // level by level.
                parentId = layerObj.Id;
            }

            return (layerIndex >= 0) ? layerIndex : doc.Layers.CurrentLayerIndex;
        }

        /// <summary>
        /// Writes the colour and commits only when it differs, so layers that already match are not
        /// re-committed. Out-of-range indices are ignored.
        /// </summary>
        private void UpdateLayerColor(RhinoDoc doc, int layerIndex, Color layerColor)
        {
            if (layerIndex < 0 || layerIndex >= doc.Layers.Count)
                return;

            Layer layer = doc.Layers[layerIndex];
            if (layer == null)
                return;

            if (layer.Color != layerColor)
            {
                layer.Color = layerColor;
                layer.CommitChanges();
            }
        }

        /// <summary>
        /// Finds or creates the named material and makes it the layer's render material. When the
        /// index is invalid or EnsureMaterial returns a negative index, the layer is left
        /// unchanged.
        /// </summary>
        private void AssignMaterialToLayer(
            RhinoDoc doc,
            int layerIndex,
            string materialName,
            Color diffuseColor,
            string texturePath,
            double amount,
            string bumpPath,
            double bumpAmount,
            string transparencyTexturePath,
            double transparencyAmount,
            string environmentTexturePath,
            double environmentAmount,
            double reflectivity,
            double reflectionGlossiness,
            double transparency)
        {
            if (layerIndex < 0 || layerIndex >= doc.Layers.Count)
                return;

            Layer layer = doc.Layers[layerIndex];
            if (layer == null)
                return;

            int matIndex = EnsureMaterial(
                doc,
                materialName,
                texturePath,
                amount,
                bumpPath,
                bumpAmount,
                transparencyTexturePath,
                transparencyAmount,
                environmentTexturePath,
                environmentAmount,
                diffuseColor,
                reflectivity,
                reflectionGlossiness,
                transparency);

            if (matIndex < 0)
                return;

            layer.RenderMaterialIndex = matIndex;
            layer.CommitChanges();
        }

        /// <summary>
        /// Returns the index of the first document material whose name matches exactly. That
        /// material is overwritten with the current values, so every layer sharing the name picks
        /// up the change. Otherwise a new material is added and its index returned.
        /// </summary>
        private int EnsureMaterial(
            RhinoDoc doc,
            string materialName,
            string texturePath,
            double amount,
            string bumpPath,
            double bumpAmount,
            string transparencyTexturePath,
            double transparencyAmount,
            string environmentTexturePath,
            double environmentAmount,
            Color diffuseColor,
            double reflectivity,
            double reflectionGlossiness,
            double transparency)
        {
            for (int i = 0; i < doc.Materials.Count; i++)
            {
                Rhino.DocObjects.Material m = doc.Materials[i];
                if (m == null)
                    continue;

                if (m.Name == materialName)
                {
                    ApplyMaterialProperties(
                        m,
                        texturePath,
                        amount,
                        bumpPath,
                        bumpAmount,
                        transparencyTexturePath,
                        transparencyAmount,
                        environmentTexturePath,
                        environmentAmount,
                        diffuseColor,
                        reflectivity,
                        reflectionGlossiness,
                        transparency);

                    m.CommitChanges();
                    return i;
                }
            }

            // The properties are set once on this local before Add, then again on the document's
            // entry, which is committed.
            Rhino.DocObjects.Material mat = new Rhino.DocObjects.Material();
            mat.Name = materialName;

            ApplyMaterialProperties(
                mat,
                texturePath,
                amount,
                bumpPath,
                bumpAmount,
                transparencyTexturePath,
                transparencyAmount,
                environmentTexturePath,
                environmentAmount,
                diffuseColor,
                reflectivity,
                reflectionGlossiness,
                transparency);

            int newIndex = doc.Materials.Add(mat);

            if (newIndex >= 0)
            {
                Rhino.DocObjects.Material addedMat = doc.Materials[newIndex];
                if (addedMat != null)
                {
                    addedMat.Name = materialName;

                    ApplyMaterialProperties(
                        addedMat,
                        texturePath,
                        amount,
                        bumpPath,
                        bumpAmount,
                        transparencyTexturePath,
                        transparencyAmount,
                        environmentTexturePath,
                        environmentAmount,
                        diffuseColor,
                        reflectivity,
                        reflectionGlossiness,
                        transparency);

                    addedMat.CommitChanges();
                }
            }

            return newIndex;
        }

        /// <summary>
        /// The four scalar properties are always overwritten. A texture slot is written only when
        /// its path is non-blank, so on an existing material a blank path leaves the slot's earlier
        /// texture in place.
        /// </summary>
        private void ApplyMaterialProperties(
            Rhino.DocObjects.Material material,
            string texturePath,
            double amount,
            string bumpPath,
            double bumpAmount,
            string transparencyTexturePath,
            double transparencyAmount,
            string environmentTexturePath,
            double environmentAmount,
            Color diffuseColor,
            double reflectivity,
            double reflectionGlossiness,
            double transparency)
        {
            material.DiffuseColor = diffuseColor;
            material.Reflectivity = reflectivity;
            material.ReflectionGlossiness = reflectionGlossiness;
            material.Transparency = transparency;

            if (!string.IsNullOrWhiteSpace(texturePath))
            {
                Rhino.DocObjects.Texture tex = new Rhino.DocObjects.Texture();
                tex.FileName = texturePath;
                tex.TextureCombineMode = TextureCombineMode.Blend;
                // The blend amount is the first blend value, and the remaining values are fixed.
                // The same pattern repeats for the bump, transparency and environment textures
                // below.
                tex.SetAlphaBlendValues(amount, 1.0, 1.0, 0.0, 0.0);
                material.SetBitmapTexture(tex);
            }

            if (!string.IsNullOrWhiteSpace(bumpPath))
            {
                Rhino.DocObjects.Texture b = new Rhino.DocObjects.Texture();
                b.FileName = bumpPath;
                b.TextureCombineMode = TextureCombineMode.Blend;
                b.SetAlphaBlendValues(bumpAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetBumpTexture(b);
            }

            if (!string.IsNullOrWhiteSpace(transparencyTexturePath))
            {
                Rhino.DocObjects.Texture t = new Rhino.DocObjects.Texture();
                t.FileName = transparencyTexturePath;
                t.TextureCombineMode = TextureCombineMode.Blend;
                t.SetAlphaBlendValues(transparencyAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetTransparencyTexture(t);
            }

            if (!string.IsNullOrWhiteSpace(environmentTexturePath))
            {
                Rhino.DocObjects.Texture e = new Rhino.DocObjects.Texture();
                e.FileName = environmentTexturePath;
                e.TextureCombineMode = TextureCombineMode.Blend;
                e.SetAlphaBlendValues(environmentAmount, 1.0, 1.0, 0.0, 0.0);
                material.SetEnvironmentTexture(e);
            }
        }

        /// <summary>
        /// Linear scan over all layers that skips deleted ones. Names are compared
        /// case-sensitively, and the first layer matching both name and parent id wins, or -1 if
        /// none does.
        /// </summary>
        private int FindLayerIndex(RhinoDoc doc, string layerName, Guid parentId)
        {
            for (int i = 0; i < doc.Layers.Count; i++)
            {
                Layer layer = doc.Layers[i];
                if (layer == null || layer.IsDeleted)
                    continue;

                if (layer.Name == layerName && layer.ParentLayerId == parentId)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the trimmed last "::" segment, so "Parent::Child:: Leaf " gives "Leaf". A blank
        /// or separator-only path gives "Layer".
        /// </summary>
        private string GetLeafName(string fullLayerPath)
        {
            if (string.IsNullOrWhiteSpace(fullLayerPath))
                return "Layer";

            string[] parts = fullLayerPath.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "Layer";

            return parts[parts.Length - 1].Trim();
        }

        protected override Bitmap Icon => Properties.Resources.BakeTexturPlus;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this Guid, so changing it
        /// breaks existing files that use it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A34F96B4-69DB-470A-89CA-F9D6995853E1");
    }
}
