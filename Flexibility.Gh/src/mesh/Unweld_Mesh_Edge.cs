/*
 * Unwelds a leading share of a copied mesh's topology edges, chosen by index. It outputs the mesh,
 * or its exploded pieces, together with the success flag that UnweldEdge returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Flexibility.Gh;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Flexibility.Gh.mesh
{
    public class Unweld_Mesh_Edge : GH_Component
    {
        public Unweld_Mesh_Edge()
          : base("Unweld MeshEdge", "Unweld MeshEdge",
            "Flexibility.Gh" + "\n\f" + " Unweld Mesh Edge",
            "Flexibility.Gh", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("modifyNormals", "MFnormal?",
                "modifyNormals", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("persent", "persent",
                "0<persent<=1", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Explode?", "Explode", "explode Mesh Faces?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result", "Result", "Result(UnweldEdge)", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            bool modifyNormals = true;
            double persent = 1;
            bool explode = false;


            da.GetData(0, ref mesh);
            mesh = mesh.DuplicateMesh();
            da.GetData(1, ref modifyNormals);
            da.GetData(2, ref persent);
            da.GetData(3, ref explode);



            var TopEltList = new List<int>(0);
            // range is a fraction of the edge count, and the loop takes every index below it, so a
            // fractional range rounds up. For example, 7 edges at 0.5 give 3.5, so indices 0 to 3
            // (four edges) are taken; 1 selects all edges. Edges are taken in topology index
            // order, not by position.
            var range = mesh.TopologyEdges.Count * persent;
            for (int i = 0; i < range; i++)
                TopEltList.Add(i);

            bool result = mesh.UnweldEdge(TopEltList, modifyNormals);
            da.SetData(0, mesh);
            // Setting output 0 again replaces the single mesh with the exploded pieces, so only
            // one of the two reaches the output.
            if (explode)
                da.SetDataList(0, mesh.ExplodeAtUnweldedEdges());
            da.SetData(1, result);

        }

        protected override Bitmap Icon => Properties.Resources.MeshUnweldEdge;

        public override Guid ComponentGuid => new Guid("1219C6CE-24F0-413C-BBC5-CFAFDF808755");
    }
}
