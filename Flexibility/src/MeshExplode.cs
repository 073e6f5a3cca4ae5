/*
 * Splits a mesh into one separate GH_Mesh per face, and traces each face as a closed polyline.
 * ExplodeMesh first makes sure the source has vertex colors and normals. It then copies the three
 * or four corner points of each face into a new single-face mesh. Colors are carried over only
 * when the source had its own colors, and normals are copied or recomputed depending on N.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Flexibility
{
    public static class MeshExplode
    {

        public static List<GH_Mesh> ExplodeMesh(Mesh Mesh, bool N)
        {
            Mesh mesh = Mesh;
            
            bool flag = false;
            List<GH_Mesh> meshes = new List<GH_Mesh>();
            MeshFaceList faces_list = null;
            MeshVertexList vertices_list = null;
            MeshVertexNormalList normals_list = null;
            MeshVertexColorList colors_list = null;
            // flag records whether the source had colors. Without them, the caller's mesh is
            // filled with white in place, so the unconditional color lookups below find an entry
            // for every vertex.
            if (mesh.VertexColors.Count > 0)
                flag = true;
            else
                mesh.VertexColors.CreateMonotoneMesh(Color.White);
            // Normals are also computed on the caller's mesh in place when they are missing, so
            // that normals_list can be indexed when N is true.
            if (mesh.Normals.Count < 1)
                mesh.Normals.ComputeNormals();
            
            faces_list = mesh.Faces;
            vertices_list = mesh.Vertices;
            normals_list = mesh.Normals;
            colors_list = mesh.VertexColors;
            for (int square = 0; square < faces_list.Count; square++)
            {
                List<Point3d> vertices = new List<Point3d>();
                MeshFace face;
                List<Color> colors = new List<Color>();
                List<Vector3f> normals = new List<Vector3f>();
                Mesh mesh1 = new Mesh();
                // Corner points are copied rather than shared, so each piece owns 3 or 4 vertices
                // whose local indices 0..3 match the new face.
                vertices.Add(new Point3d(vertices_list[faces_list[square].A]));
                vertices.Add(new Point3d(vertices_list[faces_list[square].B]));
                vertices.Add(new Point3d(vertices_list[faces_list[square].C]));
                if (faces_list[square].IsQuad)
                    vertices.Add(new Point3d(vertices_list[faces_list[square].D]));
                colors.Add(colors_list[faces_list[square].A]);
                colors.Add(colors_list[faces_list[square].B]);
                colors.Add(colors_list[faces_list[square].C]);
                if (faces_list[square].IsQuad)
                    colors.Add(colors_list[faces_list[square].D]);
                if (N)
                {
                    normals.Add(normals_list[faces_list[square].A]);
                    normals.Add(normals_list[faces_list[square].B]);
                    normals.Add(normals_list[faces_list[square].C]);
                    if (faces_list[square].IsQuad)
                        normals.Add(normals_list[faces_list[square].D]);
                }
                if (faces_list[square].IsQuad)
                    face = new MeshFace(0, 1, 2, 3);
                else
                    face = new MeshFace(0, 1, 2);
                mesh1.Vertices.AddVertices(vertices.ToArray());
                mesh1.Faces.AddFace(face);
                // The white fill from above never reaches the pieces, because colors are appended
                // only when the source had colors of its own.
                if (flag)
                    mesh1.VertexColors.AppendColors(colors.ToArray());
                // With N, the source vertex normals are kept. Otherwise they are recomputed from
                // the lone face, which gives the flat face normal.
                if (N)
                    mesh1.Normals.AddRange(normals.ToArray());
                else
                    mesh1.Normals.ComputeNormals();
                meshes.Add(new GH_Mesh(mesh1));
            }
            return meshes;
        }
        /// <summary>
        /// 将Mesh的每个面返回为一个封闭曲线
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        public static GH_Curve[] BoundryFace (Mesh mesh)
        {
            // Slot i holds the outline of face i, so the result lines up with the face indices.
            GH_Curve[] faceCrvs = new GH_Curve[mesh.Faces.Count];

            for(int i=0;i<faceCrvs.Length;i++)
            {
                var face = mesh.Faces[i];
                PolylineCurve pline;
                if (face.IsQuad)
                {
                    
                    // The first corner is repeated to close the loop: 5 points for a quad and 4
                    // for a triangle.
                    pline = new PolylineCurve(new Point3d[]
                    {
                        mesh.Vertices.Point3dAt(face.A),
                        mesh.Vertices.Point3dAt(face.B),
                        mesh.Vertices.Point3dAt(face.C),
                        mesh.Vertices.Point3dAt(face.D),
                        mesh.Vertices.Point3dAt(face.A)
                    });
                }
                else
                {
                    pline = new PolylineCurve(new Point3d[]
                    {
                        mesh.Vertices.Point3dAt(face.A),
                        mesh.Vertices.Point3dAt(face.B),
                        mesh.Vertices.Point3dAt(face.C),
                        mesh.Vertices.Point3dAt(face.A)
                    });
                }

                faceCrvs[i] =new GH_Curve(pline);

            }

            return faceCrvs;
        }
    }
}
