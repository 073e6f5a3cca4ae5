/*
 * Grasshopper component that unwelds a share of a mesh's topology edges on a copy of the input
 * mesh. The first edges in topology order are chosen, up to count times persent, and UnweldEdge is
 * called once on them. The result is either the whole copy or, when Explode is on, its pieces
 * split at the unwelded edges, together with the boolean that UnweldEdge returned.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Flexibility.mesh
{
    public class Unweld_Mesh_Edge : GH_Component
    {
        public Unweld_Mesh_Edge()
          : base("Unweld Mesh Edge", "Unweld MeshEdge",
              "Flexibility\n\f Unweld Mesh Edge",
              "Flexibility", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("modifyNormals", "MFnorm?", "modifyNormals", GH_ParamAccess.item,true);
            pManager.AddNumberParameter("persent", "p", "0<persent<=1", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Explode?", "Exp?", "explode Mesh Faces?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result", "R", "Result(UnweldEdge)", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            bool modifyNormals = true;
            double persent = 1;
            bool Explode = false;
            DA.GetData(0, ref mesh);
            // Work is done on a duplicate, so the incoming mesh is left unchanged.
            mesh = mesh.DuplicateMesh();
            DA.GetData(1, ref modifyNormals);
            DA.GetData(2, ref persent);
            DA.GetData(3, ref Explode);
            List<int> unWeldEdge = new List<int>(0);
            // x may be fractional, and the loop runs while i < x, so the count rounds up. With 10
            // edges and persent 0.25, x is 2.5 and edges 0, 1 and 2 are unwelded; persent 1
            // unwelds every edge.
            double x = mesh.TopologyEdges.Count* persent;
            for (int i=0;i< x; i++)
            {                    
                unWeldEdge.Add(i);
            }
            bool result = mesh.UnweldEdge(unWeldEdge, modifyNormals);
            // Output 0 first gets the single copy. When Explode is on, the list of pieces split at
            // the unwelded edges replaces it.
            DA.SetData(0, mesh);
            if (Explode)
            {
                DA.SetDataList(0,mesh.ExplodeAtUnweldedEdges());
            }
            DA.SetData(1, result);
        }

      
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.MeshUnweldEdge;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("1219C6CE-24F0-413C-BBC5-CFAFDF808755"); }
        }
    }
}
