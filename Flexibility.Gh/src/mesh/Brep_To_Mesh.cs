/*
 * Meshes a single Brep with Rhino's mesher and returns the resulting meshes as a list. The density
 * and minimum edge length from the inputs are packed into one MeshingParameters object.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
namespace Flexibility.Gh.mesh
{
    public class Brep_To_Mesh:GH_Component
    {
        public Brep_To_Mesh()
          : base("Brep To Mesh", "Mesh Brep", "Flexibility.Gh" +
          "\n\u000CBrep To Mesh",
          "Flexibility.Gh",                   "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep ", "Brep ", "Brep ", GH_ParamAccess.item);
            pManager.AddNumberParameter("density", "density", "density", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("minimumEdgeLength", "minLength", "minimumEdgeLength", GH_ParamAccess.item);
            // Only the third input may be left unconnected. When it is, GetData returns false and
            // the local 2.5 is used as the minimum edge length.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            double density = 2.2;
            double minLenth = 2.5;
            da.GetData(0, ref brep);
            da.GetData(1, ref density);
            da.GetData(2, ref minLenth);
        // CreateFromBrep returns an array rather than a single mesh, so the output is registered
        // with list access and the array is sent as a list.
        Mesh[] mshst = Mesh.CreateFromBrep(brep, new MeshingParameters(density,minLenth));
           
            da.SetDataList(0, mshst.ToList());
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Brep_to_mesh;
        public override Guid ComponentGuid
        {
            get { return new Guid("ADE2059F-BA67-44B6-BE19-46BBAFA9A1C0"); }
        }
    }
}
