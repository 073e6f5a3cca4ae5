// Stand-in for the rebuildBrep plug-in's surface rebuild that the SubD components call: the
// first face is sampled on an even grid of its domain and a NURBS surface of the given degrees is
// laid through those points.
using System.Collections.Generic;
using Rhino.Geometry;

namespace grasshopper.rebuildBrep.SubDNetworkSrfForMesh
{
    public static class Rebuild
    {
        public static Brep rebuildSrf(Brep brep, int degreeU, int degreeV, int countU, int countV, double tolerance)
        {
            var surface = brep.Faces[0].UnderlyingSurface();
            Interval u = surface.Domain(0), v = surface.Domain(1);
            var points = new List<Point3d>();
            for (int i = 0; i < countU; i++)
                for (int j = 0; j < countV; j++)
                    points.Add(surface.PointAt(u.ParameterAt(i / (countU - 1.0)), v.ParameterAt(j / (countV - 1.0))));
            return NurbsSurface.CreateFromPoints(points, countU, countV, degreeU, degreeV)?.ToBrep();
        }
    }
}
