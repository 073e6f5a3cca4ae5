/*
 * Reports face data of a mesh, for one face chosen by index or for every face: the face normal,
 * the face centre and the face's corner points. SolveInstance works on a copy of the input,
 * unwelds it and recomputes its normals, then calls DeFace for each face requested. DeFace reads
 * the recomputed face normals, so it has to run after RebuildNormals. In the all-faces mode, each
 * face's corners go into tree branch n, next to flat lists of normals and centres in face order.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;
using System.Drawing;
using Flexibility.Properties;
using Grasshopper.Kernel.Parameters;

namespace Flexibility.mesh
{
    public class Mesh_ExplodeInfo : GH_Component
    {
        
        public Mesh_ExplodeInfo() : base(
            "Mesh Explode Info",
            "MeshExpInfo",
            "Flexibility\n\f Mesh ExplodeInfo",
            "Flexibility", 
            "Mesh")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("index", "indx", "index", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("FlipMesh?", "fl?", "FlipMesh ", GH_ParamAccess.item, false);
            // Named values cover 0 and 1; any value other than 1 takes the single-face branch.
            pManager.AddIntegerParameter("Mode", "M?", "0=oly for index 1= for all face of mesh", GH_ParamAccess.item,0);

            Param_Integer paramtype = (Param_Integer)pManager[3];
            paramtype.AddNamedValue("#only for index Face", 0);
            paramtype.AddNamedValue("#for all Faces of mesh ", 1);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Normalface", "Norm-f", "Normalface", GH_ParamAccess.list);
            pManager.AddPointParameter(" Centerface", " Cen-f", "Centerface", GH_ParamAccess.list);
            pManager.AddPointParameter("VertixFace", "V-F", "VertixFace", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            int index = 0;
            bool flip = false;
            int mode = 0;

            da.GetData(0, ref mesh);
            // Works on a duplicate, so unwelding and flipping leave the upstream mesh unchanged.
            mesh = mesh?.DuplicateMesh();
            da.GetData(1, ref index);
            da.GetData(2, ref flip);
            da.GetData(3, ref mode);

            // Unwelding at a quarter turn splits vertices along edges where faces meet at more
            // than 90 degrees, so normals are not averaged across sharp creases.
            mesh.Unweld(RhinoMath.Pi * 0.5, true);


            mesh.RebuildNormals();
            mesh.UnifyNormals();
            switch (mode)
            {
                case 1:
                    
                    if (mesh != null)
                    {
                        mesh.RebuildNormals();
                        mesh.UnifyNormals();
                        // Flip applies only in this branch; the single-face branch ignores the
                        // flip input.
                        if (flip) mesh.Flip(true, true, true, true);
                        Point3d center ;
                        Vector3d normal;
                        List< Point3d> Vs = new List<Point3d> ();
                        DataTree<Point3d> tree = new DataTree<Point3d>();

                        List < Point3d> c = new List< Point3d >();
                        List < Vector3d> nr = new List<Vector3d> ();

                        for (int n = 0; n < mesh.Faces.Count; n++)
                        {
                            // Path n matches face index n, so branch n holds the 3 or 4 corners of
                            // face n, and entry n of each list belongs to the same face.
                            GH_Path p = new GH_Path(n);
                              Vs = DeFace(mesh, n, out center,out normal);
                            tree.AddRange(Vs,p);
                            c.Add(center);
                            nr.Add(normal);

                        }
                        
                        da.SetDataList(0, nr);

                        da.SetDataList(1,c);

                             

                        da.SetDataTree(2, tree);
                        

                    }
                    break;

                default:
                   
                    if (mesh != null )
                    {
                        Point3d Center;
                        Vector3d Normal;
                        // Only one face is read, so outputs 0 and 1 carry single items and output
                        // 2 a flat list.
                        List<Point3d> points = DeFace(mesh, index, out Center, out Normal);
                        da.SetData(0, Normal);
                        da.SetData(1, Center);
                        da.SetDataList(2, points);

                        
                    }
                    break;
            }
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        protected override Bitmap Icon => Resources.exp_mesh;
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        public override Guid ComponentGuid
        {
            get { return new Guid("56E33D0A-08AD-4419-8476-829D8C5B739C"); }
        }
        /// <summary>
        /// Returns the face's corner positions in face order, 3 for a triangle or 4 for a quad, and
        /// hands back the face centre and the stored face normal through out parameters.
        /// </summary>
        List<Point3d> DeFace(Mesh mesh , int index,out Point3d center,out Vector3d normal)
        {
            List<Point3d> pt = new List<Point3d>();

            MeshFace mf = mesh.Faces[index];
            for (int i = 0; i< ((mf.IsQuad) ? 4:3) ;i++)pt.Add(mesh.Vertices[mf[i]]);
            center = mesh.Faces.GetFaceCenter(index);
            normal = mesh.FaceNormals[index];
            return pt;

        }
    }
}
