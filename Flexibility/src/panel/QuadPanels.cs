/*
 * Builds quad panels from a grid of points, such as those produced by dividing a surface into U by
 * V spans. SolveInstance reads the points row by row into a (U+1) by (V+1) grid. Each pair of
 * neighbouring rows and columns then gives one panel, output as a closed polyline, a centre point,
 * and a four-corner NURBS surface, in matching order. Nothing is output when the point list is
 * empty.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.Panel
{
    public class QuadPanels : GH_Component
    {
        public QuadPanels()
          : base("Quad Panel", "Quad Panel", "Flexibility\n" + "\u000C" + " Quad Panel"
              , "Flexibility", "Panel") { }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Points must be ordered row by row, with V+1 points in each of U+1 rows, and there
            // must be at least (U+1)·(V+1) of them.
            pManager.AddPointParameter("Points", "pts", "Ponts from divide  Surface", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U", "U", "U divide", GH_ParamAccess.item);
            pManager.AddIntegerParameter("V", "V", "V divide", GH_ParamAccess.item);
            // The point input is read a branch at a time, so when the input is a tree, each branch
            // is solved as a separate grid.
            pManager[0].DataMapping = GH_DataMapping.None;

        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves", GH_ParamAccess.list);
            pManager.AddPointParameter("Center", "Cen", "Center Point of Panels",
                GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);

        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Point3d> SurPtList = new List<Point3d>();
            var U1 = 2;
            var V1 = 2;

            da.GetDataList(0, SurPtList);
            da.GetData(1, ref U1);
            da.GetData(2, ref V1);

            // An empty list skips all work, so all three outputs stay empty.
            if (SurPtList.Count != 0)
            {
                var kk = 0;
                var pp = new List<List<Point3d>>();
                // Example: U = 2 and V = 3 give 3 rows of 4 points. kk runs from 0 to 11, so
                // pp[u][v] = SurPtList[u·4 + v].
                for (var u = 0; u <= U1; u++)
                {
                    var divided = new List<Point3d>();

                    for (var V = 0; V <= V1; V++)
                    {
                        var point = new Point3d(SurPtList[kk]);
                        divided.Add(point);
                        kk++;
                    }

                    pp.Add(divided);
                }

                var PolyLineCollection = new List<Polyline>();
                var CenterPtCo_Pa = new List<Point3d>();

                var Surface_Temp = new List<Surface>();




                // There is one panel per span, U·V in all, which is 6 for U = 2 and V = 3.
                for (var r = 0; r <= U1 - 1; r++)
                {
                    for (var s = 0; s <= V1 - 1; s++)
                    {
                        var polyline_Temp = new List<Point3d>();
                        // The corners go round the quad, from (r,s) to (r+1,s) to (r+1,s+1) to
                        // (r,s+1), and back to the start, so the polyline is closed.
                        polyline_Temp.Add(pp[r][s]);
                        polyline_Temp.Add(pp[r + 1][s]);
                        polyline_Temp.Add(pp[r + 1][s + 1]);
                        polyline_Temp.Add(pp[r][s + 1]);
                        polyline_Temp.Add(pp[r][s]);

                        var polyline1 = new Polyline(polyline_Temp);
                        PolyLineCollection.Add(polyline1);

                        // The centre is the midpoint of the diagonal from (r,s) to (r+1,s+1), not
                        // the average of all four corners. The two differ when the quad is not a
                        // parallelogram.
                        var CenterPt_Later =
                            new Point3d((pp[r][s].X + pp[r + 1][s + 1].X) / 2,
                                (pp[r][s].Y + pp[r + 1][s + 1].Y) / 2,
                                (pp[r][s].Z + pp[r + 1][s + 1].Z) / 2);
                        CenterPtCo_Pa.Add(CenterPt_Later);

                        var surPt1 = new Point3d(pp[r][s]);
                        var surPt2 = new Point3d(pp[r + 1][s]);
                        var surPt3 = new Point3d(pp[r + 1][s + 1]);
                        var surPt4 = new Point3d(pp[r][s + 1]);




                        // The surface uses the same corner order as the polyline, so each panel's
                        // outline, centre and surface share one index in the outputs.
                        Surface_Temp.Add(NurbsSurface.CreateFromCorners(surPt1, surPt2, surPt3, surPt4));
                    }
                }
                var Curves = PolyLineCollection;
                var Center = CenterPtCo_Pa;
                var srf = Surface_Temp;


                da.SetDataList(0, Curves);
                da.SetDataList(1, Center);
                da.SetDataList(2, srf);
            }
        }

        protected override System.Drawing.Bitmap Icon

        {
            get { return Properties.Resources.recP; }

        }

        public override Guid ComponentGuid
        {
            get { return new Guid("46524B80-B1C9-4656-8CC1-A1F6FDD3BB1C"); }
        }
    }
}
