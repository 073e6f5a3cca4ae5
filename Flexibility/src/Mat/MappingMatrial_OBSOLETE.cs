/*
 * A hidden material-and-mapping component that can also unweld a share of a mesh's edges before
 * applying a box texture mapping. SolveInstance reads ten inputs by index and writes the mapped
 * mesh to output 0 only when both mesh and box are present. It always outputs a single-texture
 * material built against the active Rhino document.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;


namespace Flexibility.Mat
{
    public class MappingMatrial_OBSOLETE : GH_Component
    {
        public MappingMatrial_OBSOLETE()
          : base("MappingMatrial", "Nickname",
                 "Flexibility\n\f" + " Creat Matrial and Texture Mapping(uvw Map Box) for Custom Preview Component",
                 "Flexibility", "Mat")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Only the mesh input is required. Box, texture path and the percent input at index 9
            // are optional, and the remaining numbers and colours have registered defaults.
            pManager.AddMeshParameter("MeshMap", "MeshMap", "MeshMap", GH_ParamAccess.item);
            pManager.AddBoxParameter("Box", "Box", "Box mapping scale for uvm mapping object", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddTextParameter("Path", "path", "Address or file Path of Texture jpg or png or bmp,...",
                GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("Transparency", "Trancep", "Transparency of Matrial", GH_ParamAccess.item, 0.11);
            pManager.AddNumberParameter("refelction", "reflect", "refelction of Matrial", GH_ParamAccess.item, 0.11);
            pManager.AddNumberParameter("Smoothness", "Smoot", "Smoothness of Matrial", GH_ParamAccess.item, 0.02);
            pManager.AddColourParameter("Color", "Color", "Color of Matrial", GH_ParamAccess.item, Color.Aqua);
            pManager.AddColourParameter("ReflectColor", "Color", "refelction Color of Matrial", GH_ParamAccess.item,
                Color.Gray);
            pManager.AddColourParameter("EmissionColor", "Color", "Emission Color of Matrial", GH_ParamAccess.item,
                Color.Black);
            pManager.AddNumberParameter("persent", "p", "persent unweld mesh", GH_ParamAccess.item);
            pManager[9].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("MeshMap", "MeshMap", "MeshMap", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "Material", "Material for Custom Preview Component",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var mesh = new Mesh();
            var box = new Box();
            var Address = "";
            var Transparency = 0.25;
            var Reflectivity = 0.25;
            double smooth = 0.25;
            var color = Color.Aqua;
            var ReflectColor = Color.Gray;
            var EmissionColor = Color.Black;

            var hasMesh = da.GetData(0, ref mesh);
            var hasBox = da.GetData(1, ref box);
            var hasPath = da.GetData(2, ref Address);
            da.GetData(3, ref Transparency);
            da.GetData(4, ref Reflectivity);
            da.GetData(5, ref smooth);
            da.GetData(6, ref color);
            da.GetData(7, ref ReflectColor);
            da.GetData(8, ref EmissionColor);
            // The percent takes effect only when input 9 actually supplied it and it is positive,
            // so this 0.55 is never used.
            var per = 0.55;
            var hasPercent = da.GetData(9, ref per);


            if (hasBox && hasMesh)
            {
                var duplicate = mesh.DuplicateMesh();


                if (per > 0 && hasPercent)
                {
                    // Unwelds the leading fraction of topology edges by index. With 200 edges and
                    // per 0.55, (int)110.0 gives indices 0–109. The cast truncates, so 0.004 of
                    // 200 edges gives none.
                    var edgeIndices = Enumerable.Range(0, (int)(duplicate.TopologyEdges.Count * per));
                    // The true argument asks Rhino to modify vertex normals at the unwelded edges.
                    duplicate.UnweldEdge(edgeIndices, true);
                    mesh = duplicate;
                }

                // Same capped box projection as MappingMaterial, driven by the box's plane and
                // extents.
                var texMapping = TextureMapping.CreateBoxMapping(box.Plane, box.X, box.Y, box.Z, true);
                mesh.TextureCoordinates.SetTextureCoordinates(texMapping);
                var result = mesh;
                da.SetData(0, result);
            }

            var mat = new Rhino.DocObjects.Material();
            // Unlike MappingMaterial, any supplied path is used here, even an empty string.
            if (hasPath)
                mat.SetBitmapTexture(Address);

            mat.DiffuseColor = color;
            // Ambient takes the diffuse colour, and the Smoothness input drives reflection
            // glossiness.
            mat.AmbientColor = color;
            mat.EmissionColor = EmissionColor;
            mat.Reflectivity = Reflectivity;
            mat.Transparency = Transparency;
            mat.ReflectionGlossiness = smooth;
            mat.ReflectionColor = ReflectColor;
            var renderMat = RenderMaterial.CreateBasicMaterial(mat, Rhino.RhinoDoc.ActiveDoc);
            var material = RenderMaterial.CreateBasicMaterial(mat, Rhino.RhinoDoc.ActiveDoc);
            var ghMaterial = new Grasshopper.Kernel.Types.GH_Material(material);

            da.SetData(1, ghMaterial);
        }


        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while its fixed ComponentGuid still
        /// identifies it in saved definitions.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.matial;

        public override Guid ComponentGuid => new Guid("9EEFA79C-9A98-4BCE-A670-7CD097D4610C");
    }
}
