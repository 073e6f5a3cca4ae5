/*
 * Breaks a mesh into parts after optionally welding or unwelding a copy of it. The parts are
 * per-face topology vertex indices, vertex points, single faces, edge lines, naked edges, face
 * boundaries, the vertices linked to each vertex, and the edges of each face. Every output comes
 * from the same modified copy, so all indices refer to its numbering. Face splitting and
 * boundaries come from MeshExplode; the rest comes from the mesh's own topology tables.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;
using System.Drawing;
using Grasshopper.Kernel.Parameters;
using Flexibility.Properties;

namespace Flexibility.mesh
{
    public class Mesh_Explode_ : GH_Component
    {
        public Mesh_Explode_() : base(
            "Mesh Explode +",
            "Mesh Explode",
            "Flexibility\n\f -Mesh Explode+",
            "Flexibility",  
            "Mesh")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            // 0 leaves the mesh as it is, 1 welds and 2 unwelds; any other value acts like 0.
            pManager.AddIntegerParameter("Weld(Unweld)?", "weld?)", "weldOr(Unweld) mesh", GH_ParamAccess.item, 0);

            Param_Integer paraminput = (Param_Integer)pManager[1];
            paraminput.AddNamedValue("#None", 0);
            paraminput.AddNamedValue("#Weld", 1);
            paraminput.AddNamedValue("#UnWeld", 2);
           

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("FaceTopologicalVertices", "FaceTopoVertices", "FaceTopologicalVertices,", GH_ParamAccess.tree);
            pManager.AddPointParameter("vertex ", "vertex ", "vertex ", GH_ParamAccess.list);
            pManager.AddMeshParameter("Faces", "Faces", "Faces", GH_ParamAccess.list);
            pManager.AddCurveParameter("Edges", "Edges", "MeshEdges", GH_ParamAccess.list);
            pManager.AddCurveParameter("NakedEdges", "NakedEdges", "NakedEdges", GH_ParamAccess.list);
            pManager.AddCurveParameter("FaceBoundaries", "FaceBoundaries", "FaceBoundaries", GH_ParamAccess.list);
            pManager.AddIntegerParameter("ConnectedVertice", "ConnectedVertice", "ConnectedVertice", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("EdgesFaceindex", "EdgesFaceindex", "EdgesFaceindex", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            
            int weld = 0;
            DataTree<int> tree = new DataTree<int>();
            DataTree<int> contree = new DataTree<int>();
            da.GetData(0, ref mesh);
            mesh = mesh.DuplicateMesh();
            da.GetData(1, ref weld);

            mesh.RebuildNormals();
            mesh.UnifyNormals();
            // Welding with π as the angle merges coincident vertices at every crease. Unweld at
            // π/2 splits vertices along edges whose faces meet at more than 90 degrees.
            if (weld == 1) mesh.Weld(RhinoMath.Pi);
            if (weld == 2) mesh.Unweld(0.5 * RhinoMath.Pi,true);

            for (int n = 0; n < mesh.Faces.Count; n++)
            {
                // These indices point into mesh.TopologyVertices, not the mesh.Vertices sent to
                // output 1, so the two numberings differ where coincident vertices exist.
                tree.AddRange(mesh.Faces.GetTopologicalVertices(n), new GH_Path(n));
            }
            da.SetDataTree(0, tree);
            da.SetDataList(1, mesh.Vertices.ToPoint3dArray());

            da.SetDataList(2, MeshExplode.ExplodeMesh(mesh, false) );

            List<Curve> curve = new List<Curve>();
            // Curve n is topology edge n, so the indices listed on output 7 select curves from
            // this list.
            for (int n = 0; n < mesh.TopologyEdges.Count; n++) curve.Add(mesh.TopologyEdges.EdgeLine(n).ToNurbsCurve());

            da.SetDataList(3, curve);
            var naked = mesh.GetNakedEdges();
            // A null result leaves output 4 without data.
            if (naked != null)
            {
                List<Curve> vs = new List<Curve>();

                for (int i = 0; i < naked.Length; i++) vs.Add(naked[i].ToNurbsCurve());
                da.SetDataList(4, vs);
            }
            #region::Boundary exp
            var Bfn = (MeshExplode.BoundryFace(mesh));
            da.SetDataList(5, Bfn);

            #endregion
            #region::Connected Vertice
            // Branch n lists the vertices linked to vertex n.
            for (int n = 0; n < mesh.Vertices.Count; n++) contree.AddRange(mesh.Vertices.GetConnectedVertices(n), new GH_Path(n));
            #endregion
            da.SetDataTree(6, contree);
            
            #region::Connected EdgeIndex 2 Faces Mesh
            DataTree<int> treecon = new DataTree<int>();
            // Branch n lists the topology edge indices bounding face n, which index the curve list
            // on output 3.
            for(int n=0;n<mesh.Faces.Count;n++) treecon.AddRange(mesh.TopologyEdges.GetEdgesForFace(n), new GH_Path(n));
          
            #endregion
            da.SetDataTree(7, treecon);

        }

      

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        protected override Bitmap Icon => Resources.exp_mesh_plus;
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        public override Guid ComponentGuid
        {
            get { return new Guid("56E33D0A-07AD-4419-9476-729D8C5B739C"); }
        }
    }
}
