/*
 * Builds one mesh of recessed cells from a list of closed polylines, one cell per polyline. For
 * each outline, a center vertex and a shrunken inner ring, offset along the outline's normal, form
 * a triangle fan. The fan is recorded as an n-gon, and a band of quads joins the inner ring to the
 * original corners. Vertices appended later are addressed by counting back from the vertex total.
 * Identical vertices are merged at the end, so neighboring cells that share corners are welded
 * into one connected mesh.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Flexibility.mesh
{
    public class hexagonMesh : GH_Component
    {
        public hexagonMesh()
          : base("hexagon Mesh", "hexagonMesh", "Flexibility\n\fhexagonMesh thanks @ExampleContributor", "Flexibility", "Mesh")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Inputs are expected to be closed polylines whose last point repeats the first, so
            // Count - 1 below is the number of corners.
            pManager.AddCurveParameter("Polyline", "pl", "Polyline", GH_ParamAccess.list);
            pManager.AddNumberParameter("HoleSize", "Hsize", "HoleSize", GH_ParamAccess.item, 0.2);
            pManager.AddNumberParameter("HolesDeep", "HolesDeep", "HolesDeepe", GH_ParamAccess.item, 0.5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            //var
            List<Polyline> polyline = new List<Polyline>();
            List<Curve> crv = new List<Curve>();
            double Hsize = 0.2; //size of hole
            double Hdeep = 0.5; //deep in side

            //inputs
            da.GetDataList(0, crv);
            da.GetData(1, ref Hsize);
            da.GetData(2, ref Hdeep);

            //Program

            PolylineCurve pll = null;

            foreach (Curve curve in crv)
            {
                // Both tolerances are 0.00001 and both edge-length limits are 0; the resulting
                // polyline curve is converted to a plain Polyline for index access.
                pll = curve.ToPolyline(0.00001, 0.00001, 0, 0);
                polyline.Add(pll.ToPolyline());
            }

            double holeSize = Hsize;
            double holesDeep = Hdeep;
            List<Polyline> polylines = polyline;
            Mesh polylineMesh = new Mesh();

            for (int i = 0; i < polylines.Count; i++)
            {

                Point3d centerPt = polylines[i].CenterPoint();
                Vector3d diff = new Vector3d(0, 0, 0);
                for (int j = 0; j < polylines[i].Count - 1; j++)
                {
                    // Adds up cross products of consecutive edges to estimate the outline's
                    // normal; which side it points to depends on the polyline's winding.
                    Vector3d normal = Vector3d.CrossProduct(polylines[i][j] - polylines[i][j + 1], polylines[i][j + 1] - polylines[i][(j + 2) % polylines[i].Count]);
                    diff += normal;
                }
                diff.Unitize();

                polylineMesh.Vertices.Add(centerPt);

                List<int> indexList1 = new List<int>();
                List<int> indexList2 = new List<int>();
                for (int j = 0; j < polylines[i].Count - 1; j++)
                {
                    Vector3d line = polylines[i][j] - centerPt;
                    // Each inner corner lies holeSize of the way from the center to the outer
                    // corner and is shifted holesDeep along the normal; with 0.2 and 0.5, a corner
                    // 10 units away ends 2 units from the center and 0.5 units off the plane.
                    polylineMesh.Vertices.Add(centerPt + holeSize * line + diff * holesDeep);
                }
                for (int j = 0; j < polylines[i].Count - 1; j++)
                {
                    // One center vertex plus Count - 1 inner corners were just added, so the total
                    // minus Count is the center's index; for a hexagon (Count 7) that counts back
                    // over 7 vertices.
                    int count = polylineMesh.Vertices.Count - polylines[i].Count;
                    indexList1.Add(count + j + 1);
                    polylineMesh.Faces.AddFace(count, count + j + 1, count + 1 + ((j + 1) % (polylines[i].Count - 1)));
                    indexList2.Add(polylineMesh.Faces.Count - 1);
                }
                // The n-gon groups the fan's triangles, with the inner ring as its boundary, so
                // the recess reads as one polygon.
                MeshNgon ngon = MeshNgon.Create(indexList1, indexList2);
                if (ngon != null)
                    polylineMesh.Ngons.AddNgon(ngon);

                //edge of mesh having no holes
                for (int j = 0; j < polylines[i].Count - 1; j++)
                {
                    polylineMesh.Vertices.Add(polylines[i][j]);
                }
                //connect edge of mesh having no holes
                for (int j = 0; j < polylines[i].Count - 1; j++)
                {
                    // Going back twice the corner count reaches the first inner-ring vertex; each
                    // quad joins inner j+1, inner j, outer j and outer j+1, wrapping with the
                    // modulo at the last corner.
                    int count = polylineMesh.Vertices.Count - 2 * (polylines[i].Count - 1);
                    polylineMesh.Faces.AddFace(
                        (count + ((j + 1) % (polylines[i].Count - 1))),
                        count + j,
                        count + ((polylines[i].Count - 1) + j),
                        (count + ((polylines[i].Count - 1) + ((j + 1) % (polylines[i].Count - 1)))));
                }
            }
            // Merging identical positions welds corners shared by adjacent outlines, since every
            // cell adds its own copies; the flags ignore normals and colors while comparing.
            polylineMesh.Vertices.CombineIdentical(true, true);
            polylineMesh.Normals.ComputeNormals();

            //out
            Mesh mesh = polylineMesh;
            da.SetData(0, mesh);

        }
        public override GH_Exposure Exposure
        {
            // senary places the component in the sixth group of the Mesh panel.
            get { return GH_Exposure.senary; }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.hexagonMesh;

        public override Guid ComponentGuid
        {
            get { return new Guid("D902C774-957A-4ACD-B907-B1BABA3C57A8"); }
        }
    }
}
