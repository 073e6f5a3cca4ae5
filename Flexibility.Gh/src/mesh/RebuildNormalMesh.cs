using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Flexibility.Gh.mesh
{
    /// <summary>
    /// Recomputes mesh normals, then optionally makes face orientation consistent.
    /// </summary>
    public class RebuildNormalMesh : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the RebuildNormalMesh class.
        /// </summary>
        public RebuildNormalMesh()
          : base("RebuildNormalMesh", 
              "RebuildNormalMesh",
              "Flexibility.Gh\n"+"\f RebuildNormalMesh",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("UnifyNormals", 
                "Unify?", 
                "UnifyNormals", 
                GH_ParamAccess.item,
                false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", 
                "Mesh", 
                "Mesh", 
                GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            var Unify = false;
            da.GetData(0, ref mesh);
            mesh = mesh.DuplicateMesh();
            da.GetData(1, ref Unify);
            // Normals are rebuilt after unifying, so the vertex normals follow the flipped faces.
            if (Unify) mesh.UnifyNormals();
            mesh.RebuildNormals();
            da.SetData(0, mesh);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.Rebuild_mesh_normals;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("B3F3172C-7108-4ABC-86E2-FF28FBE00CC9"); }
        }
    }
}
