/*
 * Grasshopper component that breaks a mesh into its parts: vertices, per-face meshes, topology
 * edge lines, face boundary curves, face normals, face centers and the raw MeshFace records. It
 * first unwelds the input at 90 degrees and rebuilds and unifies the normals, so every output
 * comes from that changed mesh. One pass over the faces then gathers centers, normals and, in
 * vertex mode, a data tree of each face's corner points through DeFace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Flexibility.Properties;
using Grasshopper.Kernel.Data;


namespace Flexibility.mesh
{
    public class Meshexplode : GH_Component
    {
        public Meshexplode()
          : base("Mesh Explode", "Meshexplode", "Flexibility\n\u000C Meshexplode",
              "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            // When true, output 0 becomes a tree with one branch per face instead of the flat
            // vertex list.
            pManager.AddBooleanParameter("vertexmode", "Vmode", "vertex for per face dataTree?", GH_ParamAccess.item, false);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("vertex", "V", "vertex", GH_ParamAccess.tree);
            pManager.AddMeshParameter("Faces", "F", "Faces", GH_ParamAccess.list);
            pManager.AddLineParameter("Edge", "E", "Edge", GH_ParamAccess.list);
            pManager.AddCurveParameter("FaceBoundaries", "FacePle", "FaceBoundaries", GH_ParamAccess.list);
            pManager.AddVectorParameter("NormalFace", "Norm-F", "NormalFace", GH_ParamAccess.list);
            pManager.AddPointParameter("CentroidFace", "Cen-F", "CentroidFace", GH_ParamAccess.list);
            pManager.AddMeshFaceParameter("Meshface", "M-face", "Meshface", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var mesh = new Mesh();
            var vertextmode = false;

            da.GetData(0, ref mesh);
            da.GetData(1, ref vertextmode);

            var meshcollect = new List<MeshFace>();
            var indexcollect = new DataTree<int>();
            var inexcollect2 = new DataTree<int>();
            Point3d cenFace;
            Vector3d normface;
            var fcen = new List<Point3d>();
            var norface = new List<Vector3d>();
            var faceV = new DataTree<Point3d>();
            var meshfaces = mesh.DuplicateMesh();
            var which = new List<int> { 0 };

            // Unwelding at PI / 2 splits vertices across edges sharper than 90 degrees, so the
            // vertex output follows the unwelded mesh. RebuildNormals must run before the loop
            // because DeFace reads FaceNormals.
            mesh.Unweld(Math.PI / 2, true);
            mesh.RebuildNormals();
            mesh.UnifyNormals();
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                meshcollect.Add(mesh.Faces[i]);
                var pts = new List<Point3d>();
                pts = DeFace(mesh, i, out cenFace, out normface);
                fcen.Add(cenFace);
                norface.Add(normface);
                if (vertextmode)
                {
                    // Branch {i} holds face i's three or four corners, so branch order matches
                    // face index.
                    GH_Path path = new GH_Path(i);
                    faceV.AddRange(pts, path);
                }
            }

            var edgesCurvecollect = new List<Curve>();
            var edgesCurveBoundarycollect = new List<Curve>();
            for (var i = 0; i < mesh.Vertices.Count; i++)
                inexcollect2.AddRange(mesh.Vertices.GetConnectedVertices(i), new GH_Path(i));

            var edgeslinecollect = new List<Line>();
            // Topology edges count each shared edge once, so each line appears a single time even
            // where two faces meet.
            for (var i = 0; i < mesh.TopologyEdges.Count; i++)
                edgeslinecollect.Add(mesh.TopologyEdges.EdgeLine(i));


            if (!vertextmode)
                da.SetDataList(0, mesh.Vertices);
            else
                da.SetDataTree(0, faceV);
            // The faces and boundary outputs come from MeshExplode, given the unwelded mesh and no
            // normalizing.
            da.SetDataList(1, MeshExplode.ExplodeMesh(mesh, false));
            da.SetDataList(2, edgeslinecollect);
            da.SetDataList(3, MeshExplode.BoundryFace(mesh));
            da.SetDataList(4, norface);
            da.SetDataList(5, fcen);
            da.SetDataList(6, meshcollect);
        }

        /// <summary>
        /// Returns the positions of a face's corners, reading the fourth index only for quads. It
        /// also passes back the face center and the stored face normal, so FaceNormals must already
        /// be filled for index.
        /// </summary>
        List<Point3d> DeFace(Mesh mesh, int index, out Point3d center, out Vector3d normal)
        {
            var p = new List<Point3d>();
            var face = mesh.Faces[index];

            for (int i = 0; i < (face.IsQuad ? 4 : 3); i++)
                p.Add(mesh.Vertices[face[i]]);

            center = mesh.Faces.GetFaceCenter(index);
            normal = mesh.FaceNormals[index];

            return p;
        }

        protected override System.Drawing.Bitmap Icon => Resources.exp_meshnew;
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        public override Guid ComponentGuid
        {
            get { return new Guid("5EFF00A0-C8B5-487A-994C-C60F4D881470"); }

        }

    }

}
