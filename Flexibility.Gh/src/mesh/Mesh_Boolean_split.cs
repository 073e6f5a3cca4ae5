/*
 * Splits every mesh in the first input list by every mesh in the second with Rhino's mesh boolean
 * split. When Rhino returns no result, it reports a warning instead of output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.mesh
{
    public class Mesh_Boolean_split:GH_Component
    {
        public Mesh_Boolean_split()
          : base("Mesh BooleanSplit", "MeshBooleanSplit", "Flexibility.Gh" +
          "\n\u000C Mesh BooleanSplit",
       "Flexibility.Gh", "Mesh" )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh to Split", GH_ParamAccess.list);
            pManager.AddMeshParameter("Splite", "Splite", " Spliter(mesh)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "Meshes", " Splited mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Mesh> msh = new List<Mesh>();
            List<Mesh> mshspliter = new List<Mesh>();
            // Both inputs use list access, so the whole list of targets and the whole list of
            // splitters reach one call rather than being matched item by item.
            da.GetDataList(0, msh);
            da.GetDataList(1, mshspliter);

            Mesh[] Mesh = Rhino.Geometry.Mesh.CreateBooleanSplit(msh, mshspliter);
            // A null result means the split failed. The method returns before SetDataList, so the
            // output stays empty for this solution.
            if (Mesh == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Boolean split failed.");
                return;
            }
            
            da.SetDataList(0, Mesh.ToList());
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.MeshBooleanSplit;
        public override Guid ComponentGuid
        {
            get { return new Guid("80259698-3596-4223-A02B-1B294C13D7B1"); }
        }

        /// <summary>
        /// Senary exposure places the component in the sixth group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary ;
    }
}
