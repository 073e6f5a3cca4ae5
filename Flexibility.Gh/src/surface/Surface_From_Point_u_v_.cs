/*
 * Builds geometry from a flat list of points laid out as a grid, with U and V given as counts of
 * spans. The grid has (U+1) by (V+1) points, so U=3 and V=2 need 12 points. A NURBS surface is
 * always built from the points at the requested degrees. The mode input then picks the output:
 * that surface, degree-1 panels split into separate Breps, or a mesh taken from a SubD control
 * net.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.surface
{
    public class Surface_From_Point_u_v_ : GH_Component
    {
        public Surface_From_Point_u_v_() : base("SurfaceFromPointUV", "Srf FromPt(uv)", "Flexibility.Gh\n\f Surface From Point(u,v)", "Flexibility.Gh", "Surface") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddPointParameter("Points", "pts", "Points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U", "u", "U Count Of Points", GH_ParamAccess.item);
            pManager.AddIntegerParameter("V", "V", "V Count Of Points", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Udegree ", "Udeg ", " U degree ", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Vdegree ", "Udeg ", " V degree ", GH_ParamAccess.item, 5);
            // Flattening merges any incoming data tree into one list, so the grid is read from a
            // single point sequence.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager.AddIntegerParameter("mode", "mode", "0=mesh/ 1= Surface Panel/2= Surface", GH_ParamAccess.item, 2);
            // The mode input is registered sixth, so it sits at index 5; named values let it show
            // as a value list of mesh, SurfacePanel and Surface.
            var param_Integer = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[5];
            param_Integer.AddNamedValue("mesh", 0);
            param_Integer.AddNamedValue("SurfacePanel", 1);
            param_Integer.AddNamedValue("Surface", 2);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGeometryParameter("geometry", "geo", "Surface(Brep)  Or Mesh", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da) {
            var points = new List<Point3d>();
            var uPoints = 5;
            var vPoints = 5;
            var uDegree = 5;
            var vDegree = 5;
            var mode = 2;
            da.GetDataList(0, points);
            da.GetData(1, ref uPoints);
            da.GetData(2, ref vPoints);
            da.GetData(3, ref uDegree);
            da.GetData(4, ref vDegree);
            da.GetData(5, ref mode);
            List<Brep> surfaceList = new List<Brep>();
            // The +1 turns span counts into point counts along each direction, matching the
            // "(U+1)*(V+1)" error text below.
            var nurbsSurface = NurbsSurface.CreateFromPoints(points, uPoints + 1, vPoints + 1, uDegree, vDegree);
            if (mode == 2)//nurbsSurface
            {
                da.SetData(0, nurbsSurface);
               // Message sets the label shown under the component, so it reports which mode
               // produced the output.
               this.Message = "NurbsSurface";
            }
            else if (mode == 1)//surfacePanel
            {
                // Mode 1 rebuilds the surface at degree 1 in both directions, so it passes
                // straight through the points with creases along grid lines.
                nurbsSurface = NurbsSurface.CreateFromPoints(points, uPoints + 1, vPoints + 1, 1, 1);
                var brepSrfPanel = nurbsSurface == null ? null : Brep.TryConvertBrep(nurbsSurface);
                if (brepSrfPanel == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Point count must equal (U+1)*(V+1)");
                    return;
                }
                // The faces are split at those creases, and each face is then extracted as its own
                // Brep for the list output.
                brepSrfPanel.Faces.SplitKinkyFaces();
                for (int i = 0; i < brepSrfPanel.Faces.Count; i++)  surfaceList.Add(brepSrfPanel.Faces.ExtractFace(i)); //surfacePanel proccess and make it a list
                da.SetDataList(0, surfaceList);
               this.Message = "PanelSurface";
            }
            else if (mode > 2 || mode < 0) // error mode less than 0 or greater than 2
            {
                // An out-of-range mode still outputs the degree-uDegree surface but also raises an
                // error showing the valid modes.
                da.SetData(0, nurbsSurface);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "0=mesh/ 1= Surface Panel/2= Surface");
               this.Message = "NurbsSurface";
            }
            else // mesh proccess
            {
                // Mode 0 makes a SubD from the surface's control net and then a mesh from the SubD
                // control net.
                var subD = SubD.CreateFromSurface(nurbsSurface, SubDFromSurfaceMethods.FromNurbsControlNet, true);
                var mesh = Mesh.CreateFromSubDControlNet(subD);
               this.Message = "Mesh";
                da.SetData(0, mesh); //meshProccess
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Srf_From_pt_uv_;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid { get => new Guid("BD021AB3-1D08-48AB-9212-971437668357"); }
    }
}
