/*
 * Breaks a mesh into its parts and reports them on eight outputs. These are the per-face topology
 * vertex indices, the vertex points, one single-face mesh per face, every topology edge as a
 * curve, the naked boundaries, the closed boundary of each face, the vertices connected to each
 * vertex and the edges of each face. The input is copied, its normals are rebuilt, and it is
 * optionally welded or unwelded first. That choice changes which vertices and edges every later
 * output sees. Trees use branch {i} for face or vertex i.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace Flexibility.Gh.mesh
{
    public class Mesh_Explode_:GH_Component
    {
        public Mesh_Explode_()
          : base ("Mesh Explode", "Mesh Explode","Flexibility.Gh"+
          "\n\u000C -Mesh Explode+",
          "Flexibility.Gh",
          "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Weld(Unweld)?", "weld(Unweld)", "weldOr(Unweld) mesh", GH_ParamAccess.item , 0 );

            Param_Integer newParam = (Param_Integer)pManager[1];
            newParam.AddNamedValue("#None", 0);
            newParam.AddNamedValue("#Weld", 1);
            newParam.AddNamedValue("#UnWeld", 2);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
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
            int  weldOrun  = 0;
            da.GetData(0, ref mesh);
            // Duplicating keeps the weld and normal changes below off the mesh owned by the
            // upstream parameter.
            mesh = mesh.DuplicateMesh();
            da.GetData(1, ref weldOrun);

            Grasshopper.DataTree<int> facetopologicalvertices = new Grasshopper.DataTree<int>();
            Grasshopper.DataTree<int> faceconnectedvertice = new Grasshopper.DataTree<int>();
            mesh.RebuildNormals();
            mesh.UnifyNormals();
            if (weldOrun==1)
                mesh.Weld(Math.PI);
             if (weldOrun == 2)  mesh.Unweld(System.Math.PI / 2.0, true);


            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                facetopologicalvertices.AddRange(mesh.Faces.GetTopologicalVertices(i), new Grasshopper.Kernel.Data.GH_Path(i));

            }
            da.SetDataTree(0, facetopologicalvertices);

            da.SetDataList(1, mesh.Vertices.ToPoint3dArray());
            // ExtractFaces removes the given faces from the mesh it is called on, so a second copy
            // serves as the source and the working mesh keeps all its faces.
            var duplicateMesh = mesh.Duplicate() as Mesh;
            List<int> indexes = new List<int> { 0 };
            List<Mesh> listindexFaces = new List<Mesh>();
            for (int i = 0; i < mesh.Faces.Count; i++)
            {

                // Index 0 is always extracted, but each call removes that face from duplicateMesh,
                // so the next call takes the face that has moved to the front. After n calls, each
                // of the n faces has become its own mesh.
                listindexFaces.Add(duplicateMesh.Faces.ExtractFaces(indexes));
            }
            da.SetDataList(2, listindexFaces.ToArray ());

            var edges = new List<Curve>();
            for (int i = 0; i < mesh.TopologyEdges.Count; i++) edges.Add((Curve)mesh.TopologyEdges.EdgeLine(i).ToNurbsCurve());
            da.SetDataList(3, edges);

            // GetNakedEdges returns null for a mesh with no open boundary. In that case output 4
            // is not set.
            var nakedEdgePolyline = mesh.GetNakedEdges();
          {  if (nakedEdgePolyline != null)
            {
                List<Curve> nakedEdge = new List<Curve>();
                for (int i = 0; i < nakedEdgePolyline.Length; i++) nakedEdge.Add((Curve)nakedEdgePolyline[i].ToNurbsCurve());
                da.SetDataList(4, nakedEdge);
            }
            }

            List<Curve> facebrons = new List<Curve>();
            List<Curve> facebronsjoin = new List<Curve>();
            var listindexFaceruple = listindexFaces.ToList();

            foreach (var listindexFac in listindexFaceruple )
            {

                // Each extracted mesh holds one face, so it has three or four topology edges.
                // These are joined, and the first joined curve is kept as that face's boundary.
                // The buffer is then cleared so that edges don't carry over to the next face.
                for (int i = 0; i < ((listindexFac.Faces[0].IsQuad == true) ? 4 : 3); i++)
                    facebrons.Add((Curve)listindexFac.TopologyEdges.EdgeLine(i).ToNurbsCurve());
                facebronsjoin.Add( Curve.JoinCurves(facebrons)[0]);
                facebrons.Clear();


            }
            da.SetDataList(5, facebronsjoin);

            for (int i = 0; i < mesh.Vertices.Count; i++) faceconnectedvertice.AddRange(mesh.Vertices.GetConnectedVertices(i), new Grasshopper.Kernel.Data.GH_Path(i));

            da.SetDataTree(6, faceconnectedvertice);

            Grasshopper.DataTree<int> edgesFaceindex = new Grasshopper.DataTree<int>();
            for (int i = 0; i < mesh.Faces.Count; i++) edgesFaceindex.AddRange(mesh.TopologyEdges.GetEdgesForFace(i), new Grasshopper.Kernel.Data.GH_Path(i));

            da.SetDataTree(7, edgesFaceindex);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.exp_mesh_plus;

        public override GH_Exposure Exposure => GH_Exposure.quinary ;

        public override Guid ComponentGuid
        {
            get { return new Guid("56E33D0A-07AD-4419-9476-729D8C5B739C"); }
        }
    }
}
