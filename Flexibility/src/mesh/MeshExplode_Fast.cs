/*
 * Grasshopper component that reads one mesh and a Normalize flag, hands both to
 * MeshExplode.ExplodeMesh and outputs the returned meshes as a list. It keeps no state between
 * solves.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Flexibility.Properties;


namespace Flexibility.mesh
{
    public class MeshExplode_Fast : GH_Component
    {
        public MeshExplode_Fast()
          : base("Mesh Explode Fast", "M exp f", "Flexibility\n\u000C MeshexplodeFast",
              "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Normalize", "Norm ", "Normalize", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = null;
            var normalize = false
                ;
            // Without a mesh the solve stops here, so the output stays empty and the explode never
            // runs on null.
            if (!da.GetData(0, ref mesh))
                return;
            da.GetData(1, ref normalize);

            da.SetDataList(0, MeshExplode.ExplodeMesh(mesh, normalize));
        }

        protected override Bitmap Icon => Resources.FMeshexplode;
        /// <summary>
        /// Quinary places the component in the fifth exposure group of its Mesh panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        public override Guid ComponentGuid
        {
            get { return new Guid("BD2B601E-1044-4221-A6D6-7B028FD07F09"); }
        }
    }
}
