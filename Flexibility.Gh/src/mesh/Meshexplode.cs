/*
 * Breaks one mesh into its parts: vertices, single-face meshes, edges, face boundary curves, face
 * normals, face centers and MeshFace records. A copy of the input is taken first, and the input
 * itself is then unwelded and its normals rebuilt. Per-face data (centers, normals, corner points)
 * is read from the unwelded mesh through DeFace, while the single-face meshes come from the copy.
 * One loop over the faces fills all per-face lists in face order, and later loops build the
 * boundary curves, the vertex connectivity and the edge lines. The vertex output is either a flat
 * list or, when Vmode is true, a tree with one branch per face.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino.Geometry.Collections;
using System.Windows.Forms;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.UI;
using Grasshopper.Kernel.Types;
using System.Linq.Expressions;

namespace Flexibility.Gh.mesh
{
    public class Meshexplode : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Meshexplode class.
        /// </summary>
        public Meshexplode()
          : base("Mesh Explode2", "Meshexplode2",
              "Flexibility.Gh" + "\n\f" + " Meshexplode",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            // False outputs the mesh vertices as a flat list; true outputs one branch of corner
            // points per face.
            pManager.AddBooleanParameter("vertexmode", "Vmode", "vertex for per face dataTree?", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Tree access is needed because in Vmode each face gets its own branch.
            pManager.AddPointParameter("vertex", "vertex", "vertex", GH_ParamAccess.tree);
            pManager.AddMeshParameter("Faces", "Faces", "Faces", GH_ParamAccess.list);
            pManager.AddLineParameter("Edge", "Edge", "Edge", GH_ParamAccess.list);
            pManager.AddCurveParameter("FaceBoundaries", "FacePyline", "FaceBoundaries", GH_ParamAccess.list);
            pManager.AddVectorParameter("NormalFace", "NormalF", "NormalFace", GH_ParamAccess.list);
            pManager.AddPointParameter("CentroidFace", "CenterF", "CentroidFace", GH_ParamAccess.list);
            pManager.AddMeshFaceParameter("Meshface", "Meshface", "Meshface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Starts as an empty mesh that GetData replaces when a mesh is wired in.
            Mesh mmeshes = new Mesh();
            bool eem = false;

            da.GetData(0, ref mmeshes);
            da.GetData(1, ref eem);

            var meshface = new List<Rhino.Geometry.MeshFace>();
            var vertexTree = new DataTree<int>();
            var ttttt = new DataTree<int>();
            Point3d cFace;
            Rhino.Geometry.Vector3d nFace;
            var allFace = new List<Rhino.Geometry.Point3d>();
            var normalFace = new List<Rhino.Geometry.Vector3d>();
            var centerFace = new List<Rhino.Geometry.Point3d>();
            var poinTree = new DataTree<Point3d>();

            // The copy is made before Unweld, so faces extracted from it keep the input's vertex
            // sharing.
            var mesh = mmeshes.Duplicate() as Rhino.Geometry.Mesh;
            var index = new List<int> { 0 };
            var meshList = new List<Rhino.Geometry.Mesh>();


            // Splits vertices where adjacent faces meet at more than 90 degrees, so the vertex
            // count may grow; RebuildNormals then supplies the face normals that DeFace reads.
            mmeshes.Unweld(Math.PI * 0.5, true);
            mmeshes.RebuildNormals();
            mmeshes.UnifyNormals();




            // One pass per face keeps meshface, allFace and normalFace aligned by face index j.
            for (int j = 0; j < mmeshes.Faces.Count; j++)
            {
                meshface.Add(mmeshes.Faces[j]);


                var m = mesh.Faces.ExtractFaces(index);
                meshList.Add(m);


                List<Point3d> vertices = new List<Point3d>();

                vertices = DeFace(mmeshes, j, out cFace, out nFace);
                allFace.Add(cFace);
                normalFace.Add(nFace);

                if (eem)
                {
                    // Branch {j} holds face j's corners, e.g. quad face 5 gives branch {5} with 4
                    // points.
                    GH_Path p = new GH_Path(j);
                    poinTree.AddRange(vertices, p);
                }



            }




            var srcrv = new List<Curve>();
            var mdCrv = new List<Curve>();


            // A single triangle mesh has 3 topology edges and a single quad has 4, so joining them
            // gives one closed boundary curve per extracted mesh.
            foreach (var m in meshList.ToList())
            {
                for (int i = 0; i < (m.Faces[0].IsQuad ? 4 : 3); i++)
                    srcrv.Add(m.TopologyEdges.EdgeLine(i).ToNurbsCurve());

                mdCrv.Add(Curve.JoinCurves(srcrv)[0]);
                srcrv.Clear();
            }


            //allpoint
            for (int i = 0; i < mmeshes.Vertices.Count; i++)
            {
                // Branch {i} receives the indices of the vertices connected to vertex i.
                vertexTree.AddRange(mmeshes.Vertices.GetConnectedVertices(i), new GH_Path(i));
            }


            //alledge

            var alledge = new List<Line>();

            // Each topology edge becomes one line, giving an edge list indexed like TopologyEdges.
            for (int i = 0; i < mmeshes.TopologyEdges.Count; i++)

                alledge.Add(mmeshes.TopologyEdges.EdgeLine(i));


            // Without Vmode, the vertices of the unwelded mesh are output, which can outnumber the
            // input's vertices.
            if (!eem) da.SetDataList(0, mmeshes.Vertices);
            else da.SetDataTree(0, poinTree);



            da.SetDataList(1, meshList);
            da.SetDataList(2, alledge);
            da.SetDataList(3, mdCrv);
            da.SetDataList(4, normalFace);
            da.SetDataList(5, allFace);

            da.SetDataList(6, meshface);


        }



        /// <summary>
        /// Returns a face's corner points by looking up its vertex indices: 3 for a triangle, 4 for
        /// a quad. It also returns the face center and the stored face normal, which needs face
        /// normals to have been computed first.
        /// </summary>
        private List<Point3d> DeFace(Rhino.Geometry.Mesh mesh, int index, out Point3d center, out Rhino.Geometry.Vector3d normal)
        {
            List<Point3d> points = new List<Point3d>();
            Rhino.Geometry.MeshFace face = mesh.Faces[index];
            for (int i = 0; i < (face.IsQuad ? 4 : 3); i++)
                points.Add(mesh.Vertices[face[i]]);

            center = mesh.Faces.GetFaceCenter(index);
            normal = mesh.FaceNormals[index];


            return points;

        }



        #region cool stuffs
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.exp_meshnew;


            }
        }

        /// <summary>
        /// Places the component in the fifth group of its panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("5EFF00A0-C8B5-487A-994C-C60F4D881470"); }
        }
        #endregion
    }
}
