/*
 * Reports face normals, face centers and corner points of a mesh, either for one face chosen by
 * index or for every face. SolveInstance copies the input mesh, unwelds sharp edges and rebuilds
 * normals so that the face normal table is filled. It then passes each requested face to DeFace,
 * which reads the corners, center and normal for one index. In the all-faces mode the corner
 * points go into a tree with one branch per face. The single-face mode writes plain items and one
 * list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Flexibility.Gh.mesh
{
    public class Mesh_ExplodeInfo:GH_Component
    {
        public Mesh_ExplodeInfo()
          : base ("Mesh ExplodeInfo", "MeshExpInfo", "Flexibility.Gh" + "\n\u000C Mesh ExplodeInfo",
          "Flexibility.Gh", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("index", "indx", "index", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter ("FlipMesh?","flip", "FlipMesh ", GH_ParamAccess.item,false );
            pManager.AddIntegerParameter("Mode", "Mode", "0=oly for index 1= for all face of mesh", GH_ParamAccess.item, 0);

            Param_Integer newParam = (Param_Integer)pManager[3];
            newParam.AddNamedValue("#only for index Face", 0);
            newParam.AddNamedValue("#for all Faces of mesh ", 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Normalface", "Normalf", "Normalface", GH_ParamAccess.list);
            pManager.AddPointParameter(" Centerface", " Centerf", "Centerface", GH_ParamAccess.list);

            pManager.AddPointParameter("VertixFace","VertixF" ,"VertixFace", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
          
            mesh.Unweld(System.Math.PI / 2.0, true);
            int index = 0;
            bool flipmesh =false;
            int mode = 0;
            da.GetData(0, ref mesh);
            // The input is duplicated so that the unwelding, normal rebuilding and flipping below
            // change only a copy, not the mesh held by the upstream parameter.
            mesh = mesh?.DuplicateMesh();
            da.GetData(1, ref index);
            da.GetData(2, ref flipmesh);
            da.GetData(3, ref mode);
            // Unweld splits vertices along edges whose faces meet at more than 90 degrees (π/2)
            // and adjusts normals there. RebuildNormals then fills FaceNormals, which DeFace reads
            // by index.
            mesh.Unweld(System.Math.PI / 2.0, true);
            mesh.RebuildNormals();
            mesh.UnifyNormals();
            if (mode == 1)
            {
                if (mesh != null)
                {

                    mesh.RebuildNormals();
                    mesh.UnifyNormals();
                    // Flipping reverses vertex normals, face normals and face orientation, so
                    // every normal reported in this branch points the other way.
                    if (flipmesh) mesh.Flip(true, true, true, true);
                    Point3d center;
                    Vector3d normal;
                    List<Point3d> pnts = new List<Point3d>();
                    Grasshopper.DataTree<Point3d> pnpts = new Grasshopper.DataTree<Point3d>();
                    List<Point3d> centerfaces = new List<Point3d>();
                    List<Vector3d> normalfaces = new List<Vector3d>();

                    for (
                   int i = 0; i < mesh.Faces.Count; i++)
                    {
                        // Branch path {i} ties each group of corner points to face i. For example,
                        // branch 5 holds the corners of the face whose center is item 5 of output
                        // 1 and whose normal is item 5 of output 0.
                        Grasshopper.Kernel.Data.GH_Path path = new Grasshopper.Kernel.Data.GH_Path(i);
                        pnts = DeFace(mesh, i, out center, out normal);
                        pnpts.AddRange(pnts, path);
                        centerfaces.Add(center);
                        normalfaces.Add(normal);
                    }

                    da.SetDataList(0, normalfaces);
                    da.SetDataList(1, centerfaces);
                    da.SetDataTree(2, pnpts);
                }
            }
            else
            {
                if (mesh != null)
                {

                    Point3d center;
                    Vector3d normal;
                    List<Point3d> pnts = DeFace(mesh, index, out center, out normal);

                    da.SetData(0, normal);
                    da.SetData(1, center);
                    da.SetDataList(2, pnts);

                }

            }
        }
      
    
        protected override System.Drawing.Bitmap Icon => Properties.Resources.exp_mesh;

        public override GH_Exposure Exposure => GH_Exposure.quinary ;

        public override Guid ComponentGuid
        {
            get { return new Guid("56E33D0A-08AD-4419-8476-829D8C5B739C"); }
        }

        private List<Point3d > DeFace(Mesh mesh, int index, out Point3d center, out Vector3d normal)
        {
            List<Point3d> pnts = new List<Point3d>();
            MeshFace mf = mesh.Faces[index];
            // A triangle repeats its third vertex index in the fourth slot, so only three corners
            // are read unless IsQuad is true. Each mf[i] is a vertex index that is looked up in
            // the vertex list.
            for (int i = 0; i < ((mf.IsQuad == true) ? 4 : 3); i++) pnts.Add(mesh.Vertices[mf[i]]);
            center = mesh.Faces.GetFaceCenter(index);
            normal = mesh.FaceNormals[index];
            return pnts;
        }
    }
}
