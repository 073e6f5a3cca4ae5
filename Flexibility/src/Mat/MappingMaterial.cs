/*
 * Builds a Rhino render material from texture paths, colours and surface values, and can also give
 * a mesh box-projected texture coordinates so the material's textures line up on it. SolveInstance
 * reads all sixteen inputs by index. It writes the mapped mesh to output 0 only when both a mesh
 * and a box arrive. The material always goes to output 1, wrapped as a GH_Material for
 * Grasshopper's preview. The material is created against the active Rhino document.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;

namespace Flexibility.Mat
{
    public class MappingMaterial : GH_Component
    {
        public MappingMaterial()
          : base("MappingMaterial", "Material", "Flexibility\n\f Create Material and Texture Mapping (uvw Map Box) for Custom Preview Component", "Flexibility", "Mat")
        {

        }

        /// <summary>
        /// Inputs 0–4 are optional so the component can produce a bare material without geometry or
        /// textures, and the colour and number inputs carry registered defaults. SolveInstance
        /// reads them by position, so inserting or reordering a parameter here shifts every index
        /// there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Geometry", "Geo", "MeshMap", GH_ParamAccess.item);
            pManager[0].Optional = true;
            pManager.AddBoxParameter("Box", "Bx", "Box mapping scale for uvw mapping object", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddTextParameter("DiffuseTexturePath", "Dif-P", "Path to Diffuse Texture file (jpg, png, bmp, etc.)", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddTextParameter("BumpTexturePath", "Bump-P", "Path to Bump Texture file", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager.AddTextParameter("EnvironmentTexturePath", "Env-P", "Path to Environment Texture file", GH_ParamAccess.item);
            pManager[4].Optional = true;
            pManager.AddColourParameter("DiffuseColor", "Dif-C", "Diffuse Color of Material", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("AmbientColor", "Amb-C", "Ambient Color of Material", GH_ParamAccess.item, Color.Gray);
            pManager.AddColourParameter("EmissionColor", "Emi-C", "Emission Color of Material", GH_ParamAccess.item, Color.Black);
            pManager.AddColourParameter("ReflectionColor", "Ref-C", "Reflection Color of Material", GH_ParamAccess.item, Color.Gray);
            pManager.AddColourParameter("SpecularColor", "Sp-C", "Specular Color of Material", GH_ParamAccess.item, Color.White);
            pManager.AddNumberParameter("Reflectivity", "Ref", "Reflectivity of Material", GH_ParamAccess.item, 0.2);
            pManager.AddNumberParameter("ReflectionGlossiness", "Glos", "Reflection Glossiness of Material", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("RefractionGlossiness", "Refc", "Refraction Glossiness of Material", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("FresnelReflections", "Fresl", "Enable Fresnel Reflections", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("IndexOfRefraction", "IOR", "Index of Refraction", GH_ParamAccess.item, 1.5);
            pManager.AddNumberParameter("Transparency", "Trans", "Transparency of Material", GH_ParamAccess.item, 0.1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("MeshMap", "Mesh", "Mesh with Texture Mapping applied", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "Mat", "Material for Custom Preview Component", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Inputs
            var mesh = new Mesh();
            var box = new Box();
            var diffusePath = "";
            var bumpPath = "";
            var environmentPath = "";
            // These locals are fallbacks only: when an input has a registered default, GetData
            // delivers that default instead. For example, the diffuse colour arrives as black
            // rather than aqua unless reading fails.
            var diffuseColor = Color.Aqua;
            var ambientColor = Color.Gray;
            var emissionColor = Color.Black;
            var reflectionColor = Color.Gray;
            var specularColor = Color.White;
            var reflectivity = 0.2;
            var reflectionGlossiness = 0.5;
            var refractionGlossiness = 0.5;
            var fresnelReflections = true;
            var ior = 1.5;
            var transparency = 0.1;

            // The returned flags record whether each optional input actually supplied data, and
            // they gate the mapping and texture steps below.
            var hasMesh = da.GetData(0, ref mesh);
            var hasBox = da.GetData(1, ref box);
            var hasDiffuse = da.GetData(2, ref diffusePath);
            var hasBump = da.GetData(3, ref bumpPath);
            var hasEnv = da.GetData(4, ref environmentPath);
            
            da.GetData(5, ref diffuseColor);
            da.GetData(6, ref ambientColor);
            da.GetData(7, ref emissionColor);
            da.GetData(8, ref reflectionColor);
            da.GetData(9, ref specularColor);
            da.GetData(10, ref reflectivity);
            da.GetData(11, ref reflectionGlossiness);
            da.GetData(12, ref refractionGlossiness);
            da.GetData(13, ref fresnelReflections);
            da.GetData(14, ref ior);
            da.GetData(15, ref transparency);

            // Process Mesh Mapping
            if (hasMesh && hasBox)
            {
                // The box's plane and its three intervals give the projection frame and extents,
                // and the final true asks for a capped box mapping.
                var texMapping = TextureMapping.CreateBoxMapping(box.Plane, box.X, box.Y, box.Z, true);
                // Writes texture coordinates into a duplicate of the input mesh.
                mesh = mesh.DuplicateMesh();
                mesh.TextureCoordinates.SetTextureCoordinates(texMapping);
                da.SetData(0, mesh);
            }

            // Create Material
            var mat = new Rhino.DocObjects.Material();
            
            // A texture is assigned only when its input supplied data and the path is non-empty,
            // so a wired-in empty string is ignored rather than passed to Rhino.
            if (!string.IsNullOrEmpty(diffusePath) && hasDiffuse)
                mat.SetBitmapTexture(diffusePath);
            
            if (!string.IsNullOrEmpty(bumpPath) && hasBump)
                mat.SetBumpTexture(bumpPath);
            
            if (!string.IsNullOrEmpty(environmentPath) && hasEnv)
                mat.SetEnvironmentTexture(environmentPath);

            // No range check happens here; every colour and number is copied straight onto the
            // Material.
            mat.DiffuseColor = diffuseColor;
            mat.AmbientColor = ambientColor;
            mat.EmissionColor = emissionColor;
            mat.ReflectionColor = reflectionColor;
            mat.SpecularColor = specularColor;
            mat.Reflectivity = reflectivity;
            mat.ReflectionGlossiness = reflectionGlossiness;
            mat.RefractionGlossiness = refractionGlossiness;
            mat.FresnelReflections = fresnelReflections;
            mat.IndexOfRefraction = ior;
            mat.Transparency = transparency;

            // CreateBasicMaterial turns the Material into a RenderMaterial tied to the active
            // document, and GH_Material wraps it so the output can feed a preview component.
            var renderMat = RenderMaterial.CreateBasicMaterial(mat, Rhino.RhinoDoc.ActiveDoc);
            var m = new Grasshopper.Kernel.Types.GH_Material(renderMat);

            // Output 1 is set even when the mesh branch was skipped, so the material is available
            // on its own.
            da.SetData(1, m);
        }


        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.matial;

        public override Guid ComponentGuid => new Guid("6F266C89-7092-466C-920D-EEA11A135654");
    }
}
