using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    /// <summary>
    /// Component to create surface/mesh/panels from point-grid (U,V counts).
    /// </summary> 
    public class Surface_From_Point_u_v__OBSOLETE : GH_Component
    {  /// <summary>
       /// Each implementation of GH_Component must provide a public
       /// constructor without any arguments.
       /// Category represents the Tab in which the component will appear, 
       /// Subcategory the panel. If you use non-existing tab or panel names, 
       /// new tabs/panels will automatically be created.
       /// </summary>
        public Surface_From_Point_u_v__OBSOLETE()
        : base("Surface From PointUV", "Srf FromPt(uv)", "Flexibility" + MainForm.ReadMe + @" Surface From Point(u,v)", "Flexibility", "Surface")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The grid is grafted so each point becomes its own branch, which makes the component
            // solve once per point rather than once per list.
            pManager.AddPointParameter("Points", "pts", "Points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U", "u", "U Count Of Points", GH_ParamAccess.item);
            pManager.AddIntegerParameter("V", "V", "V Count Of Points", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Udegree ", "Udeg ", " U degree ", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Vdegree ", "Udeg ", " V degree ", GH_ParamAccess.item, 5);
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager.AddIntegerParameter("mode", "mode", "0=mesh/ 1= Surface Panel/2= Surface", GH_ParamAccess.item, 2);
            // Index 5 is the mode input, since five parameters are registered before it; adding
            // inputs ahead of it shifts this index.
            var mode = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[5];
            mode.AddNamedValue("mesh", 0);
            mode.AddNamedValue("SurfacePanel", 1);
            mode.AddNamedValue("Surface", 2);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("geometry", "geo", "Surface(Brep)  Or Mesh", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)



        {
#pragma warning disable 618
            ////Inputs
            List<Point3d> points = new List<Point3d>();
            int Ucount = 5;
            int Vcount = 5;
            int uDegree = 5;
            int vDegree = 5;
            int mode = 2;

      
            //Input Of values
            da.GetDataList(0, points);
            da.GetData(1, ref Ucount);
            da.GetData(2, ref Vcount);
            da.GetData(3, ref uDegree);
            da.GetData(4, ref vDegree);
            da.GetData(5, ref mode);
            List<Brep> panelsList = new List<Brep>();

            //Logic
            NurbsSurface nurbsSrf = NurbsSurface.CreateFromPoints(points, Ucount + 1, Vcount + 1, uDegree, vDegree);



            if (mode == 2)
            {
                da.SetData(0, nurbsSrf);
                Message = "NurbsSurface";

            }
            else if (mode == 1)
            {
                // Rebuilding at degree 1 in both directions gives a flat bilinear patch per grid
                // cell, so every face kink falls on a grid line.
                nurbsSrf = NurbsSurface.CreateFromPoints(points, Ucount + 1, Vcount + 1, 1, 1);
                Brep nsrf = nurbsSrf == null ? null : Brep.TryConvertBrep(nurbsSrf);
                if (nsrf == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Point count must equal (U+1)*(V+1)"); return; }
                // Splitting at the kinks turns the single degree-1 face into one face per cell,
                // which the loop then extracts as separate panels.
                nsrf.Faces.SplitKinkyFaces();
                for (int i = 0; i < nsrf.Faces.Count; i++)
                    panelsList.Add(nsrf.Faces.ExtractFace(i));
                da.SetDataList(0, panelsList);
                Message = "PanelSurface";
            }
            else if (mode > 2 || mode < 0)
            { da.SetData(0, nurbsSrf);
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "0=mesh/ 1= Surface Panel/2= Surface");
                Message = "NurbsSurface"; }
            else
            {
                //creating Mesh

                SubD sub = SubD.CreateFromSurface((Surface)nurbsSrf, SubDFromSurfaceMethods.FromNurbsControlNet, true);
                // The mesh is taken from the SubD control net, so its vertices are the surface
                // control points rather than points sampled on the surface.
                Mesh panelMesh = Mesh.CreateFromSubDControlNet(sub);
                Message = "Mesh";
                da.SetData(0, panelMesh);

            }
#pragma warning restore

        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Srf_From_pt_uv_; }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                
                // Hidden and obscure keep the component off the toolbar while existing definitions
                // that use it still load.
                return GH_Exposure.obscure|GH_Exposure.hidden;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions find the component by this id, so changing it breaks files that
            // already contain it.
            get { return new Guid("BD021AB3-1D08-48AB-9212-971437668357"); }
        }
    }
}
