// Stand-in for RhinoCommon mesh members that Rhino3dm lacks: meshes from surfaces by sampling a
// grid of each face's surface (trims are not followed: the simplified form).
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public static class MeshStandIn
    {
        extension(Mesh)
        {
            /// <summary>One mesh per face: a grid of quads over the face's surface.</summary>
            public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
            {
                var result = new List<Mesh>();
                foreach (var face in brep.Faces)
                {
                    const int n = 10;
                    var mesh = new Mesh();
                    Interval u = face.Domain(0), v = face.Domain(1);
                    for (int i = 0; i <= n; i++)
                        for (int j = 0; j <= n; j++)
                            mesh.Vertices.Add(face.PointAt(u.ParameterAt((double)i / n), v.ParameterAt((double)j / n)));
                    for (int i = 0; i < n; i++)
                        for (int j = 0; j < n; j++)
                        {
                            int a = i * (n + 1) + j;
                            if (face.OrientationIsReversed) mesh.Faces.AddFace(a, a + 1, a + n + 2, a + n + 1);
                            else mesh.Faces.AddFace(a, a + n + 1, a + n + 2, a + 1);
                        }
                    mesh.Vertices.CombineIdentical(true, true);
                    mesh.Normals.ComputeNormals();
                    result.Add(mesh);
                }
                return result.ToArray();
            }
        }
    }
}
