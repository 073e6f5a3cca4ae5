/*
 * Grasshopper component that reads a list of meshes and a list of splitter meshes, passes both to
 * RhinoCommon's boolean split, and publishes the pieces it returns. A null result becomes a
 * warning instead of output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.mesh
{
    public class Mesh_Boolean_split : GH_Component
    {
        public Mesh_Boolean_split()
          : base("Mesh Boolean Split", "MeshBooleanSplit", "Flexibility\n\f Mesh BooleanSplit", "Flexibility", "Mesh")
        {
        }
        /// <summary>
        /// Both inputs use list access, so one solve receives the whole lists rather than running
        /// once per mesh.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to Split", GH_ParamAccess.list);
            pManager.AddMeshParameter("Splite", "Splt", " Spliter(mesh)", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "Meshes", " Splited mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Mesh> mesh = new List<Mesh>();
            List<Mesh> spliter = new List<Mesh>();

            da.GetDataList(0, mesh);
            da.GetDataList(1, spliter);

            // All meshes are split by all splitters in one call, and every resulting piece goes
            // into a single flat list.
            Mesh[] meshes = Mesh.CreateBooleanSplit(mesh, spliter);
            // A null return means the split failed. Returning here sets no data, so the output
            // stays empty for this solve.
            if (meshes == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh boolean split failed.");
                return;
            }

            da.SetDataList(0, meshes.ToList());
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.MeshBooleanSplit;
        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to find the component in saved definitions, so changing
            // it breaks files that use it.
            get { return new Guid("80259698-3596-4223-A02B-1B294C13D7B1"); }
        }
        /// <summary>
        /// Senary places the component in the sixth section of its panel, next to Mesh Split.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
    }
}
