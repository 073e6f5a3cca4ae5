/*
 * Converts a Brep into a list of meshes through RhinoCommon's Mesh.CreateFromBrep. The meshing
 * uses the density and the optional minimum edge length from the inputs, and each mesh it returns
 * is one item of the output list.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.mesh
{
    /// <summary>
    /// Brep To Mesh Component
    /// </summary>
    public class Brep_To_Mesh : GH_Component
    {
        public Brep_To_Mesh()
          : base("Brep To Mesh", "Mesh Brep", "Flexibility\n\fBrep To Mesh", "Flexibility", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The single Brep is the geometry to mesh.
            pManager.AddBrepParameter("Brep ", "B ", "Brep ", GH_ParamAccess.item);
            pManager.AddNumberParameter("density", "dens", "density", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("minimumEdgeLength", "minL", "minimumEdgeLength", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Variables
            Brep brep = null;
            // These values act only when an input supplies nothing; the density input has its own
            // default of 2.0, so 2.2 is overwritten whenever the density input is read.
            double density = 2.2;
            double minimumEdgeLength = 2.5;

            // Data Cllect
            da.GetData(0, ref brep);
            da.GetData(1, ref density);
            // When the optional minimum edge length is not connected, GetData returns false and
            // the 2.5 set above stays in use.
            da.GetData(2, ref minimumEdgeLength);

            // Process
            Mesh[] mesh = Mesh.CreateFromBrep(brep, new MeshingParameters(density, minimumEdgeLength));

            // Data output
            da.SetDataList(0, mesh.ToList());
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Brep_to_mesh;

        public override Guid ComponentGuid
        {
            get { return new Guid("ADE2059F-BA67-44B6-BE19-46BBAFA9A1C0"); }
        }
    }
}
