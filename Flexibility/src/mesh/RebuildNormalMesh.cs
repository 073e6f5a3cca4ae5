/*
 * Grasshopper component that takes one mesh, optionally unifies its face orientation, rebuilds its
 * normals on a duplicate, and outputs that single mesh.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Flexibility;
using Rhino.Geometry;

namespace Flexibility.mesh
{
    public class RebuildNormalMesh : GH_Component
    {
        public RebuildNormalMesh()
          : base("Rebuild Normal Mesh", "RebuildNormalMesh",
              "Flexibility\n\f" + " RebuildNormalMesh", "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            // Defaults to false, so with nothing connected the mesh only has its normals rebuilt
            // and its face orientation is kept.
            pManager.AddBooleanParameter("UnNormals", "UN?", "UnifyNormals?", GH_ParamAccess.item,false);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);


        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mrn = new Mesh();
            bool UnNormals = false;


            da.GetData(0, ref mrn);
            da.GetData(1, ref UnNormals);

            // Normals are rebuilt after unifying, so the vertex normals follow the flipped faces.
            mrn = mrn.DuplicateMesh();
            // Unifying runs only on the duplicate, so the mesh held by the input is not changed.
            if(UnNormals)
            mrn.UnifyNormals();
            mrn.RebuildNormals();




            da.SetData(0,mrn);

        }





        protected override Bitmap Icon => Properties.Resources.Rebuild_mesh_normals;
        /// <summary>
        /// Grasshopper identifies this component type by the GUID in saved definitions, so it has
        /// to stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B3F3172C-7108-4ABC-86E2-FF28FBE00CC9");
    }
}
