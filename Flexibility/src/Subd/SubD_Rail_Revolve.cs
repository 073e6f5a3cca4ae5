using System;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;
using Rhino.Collections;
using rb = grasshopper.rebuildBrep.SubDNetworkSrfForMesh.Rebuild;

namespace Flexibility.Subd
{
    /// <summary>
    /// Revolves a profile along a rail around an axis, rebuilds the result to a degree-3 surface,
    /// and meshes its control net. The output is either that mesh or a SubD built from it.
    /// </summary>
    public class SubD_Rail_Revolve : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubD_Rail_Revolve()
          : base("SubDRailRevolve", "SubDRailRevolve ",
              "Flexibility" + System.Environment.NewLine + "\u000C SubD Rail Revolve ",
                  "Flexibility", "Subd")

        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        /// 
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "Prof", "Profile", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "Ax", "Axis revolve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail", "Rail", "Rail", GH_ParamAccess.item);
            pManager.AddIntegerParameter(" divisionsU", " divU", " divisionsU", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter(" divisionsV", " divV", " divisionsV", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("Interpolate", "Intr", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Crs?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("scaleHeight?", "h?", "scaleHeight?", GH_ParamAccess.item, false);
        }



        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "S", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Rhino.Geometry.Curve profile = null;
            Rhino.Geometry.Line axis = new Rhino.Geometry.Line();
            Rhino.Geometry.Curve rail = null;

            int divisionsU = 12;
            int divisionsV = 12;

            bool interpolate = false;
            bool Creases = false;
            bool Subd = true;
            bool scaleHeight = false;


            // get Inputs
            da.GetData(0, ref profile);
            da.GetData(1, ref axis);
            da.GetData(2, ref rail);
            da.GetData(3, ref divisionsU);
            da.GetData(4, ref divisionsV);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref Creases);
            da.GetData(7, ref Subd);
            da.GetData(8, ref scaleHeight);

            //create surface revolve
            Message = "Mesh Output";
            // scaleHeight is passed through to CreateRailRevolvedSurface. A null profile or rail,
            // or a failed revolve, leaves RailRevolveSrf null, and the solve stops with an error.
            var RailRevolveSrf = profile == null || rail == null ? null : Rhino.Geometry.NurbsSurface.CreateRailRevolvedSurface(profile, rail, axis, scaleHeight);
            if (RailRevolveSrf == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rail revolved surface could not be created."); return; }
            Brep brevoSrf = RailRevolveSrf.ToBrep();
            // The rebuild fixes degree 3 in both directions with divisionsU by divisionsV spans at
            // document tolerance. This sets the control-net density, which in turn sets the mesh
            // and SubD resolution.
            Brep  reBrep = rb.rebuildSrf(brevoSrf, 3, 3, divisionsU, divisionsV, DocumentTolerance());
        
            // Only the first face is used. A rail-revolved surface turned into a Brep has a single
            // face.
            var m = Mesh.CreateFromSurfaceControlNet( reBrep.Faces[0]);


            if (Subd == true)
            {
                Message = "Subd Output";
                var oCreationOptions = new SubDCreationOptions();
                // The same shared preset caveat applies: turning on interpolation changes the
                // static ConvexCornersAndInteriorCreases options for later solves too.
                var oOption = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                if (Creases == true)
                {
                    if (interpolate) oOption.InterpolateMeshVertices = true;
                }
                else
                {
                    // Without creases, a new default options object is used instead of the crease
                    // preset.
                    oOption = oCreationOptions;
                    if (interpolate) oCreationOptions.InterpolateMeshVertices = true;

                }

                SubD S = SubD.CreateFromMesh(m, oOption);

                da.SetData(0, S);

            }
            else
            {
                da.SetData(0, m);
            }

        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        /// 
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Subd_Rail_Revolve;

            }
        }

        /// <summary>
        /// Places the component in the sixth exposure group of the Subd panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9237FBC2-7165-4CE3-BF75-75CA607A3770"); }
        }
    }
}
