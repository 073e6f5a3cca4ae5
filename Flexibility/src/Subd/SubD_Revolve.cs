using System;
using System.Linq;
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
    /// Revolves a profile around an axis over an angle domain, given in degrees or radians, then
    /// rebuilds and meshes the control net. The output is either a mesh or a SubD.
    /// </summary>
    public class SubD_Revolve : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubD_Revolve()
          : base("SubD Revolve", "SubD Revolve",
              "Flexibility" + System.Environment.NewLine + "\u000C SubD Revolve",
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
            pManager.AddIntervalParameter("Domain", "Domin", "Domain", GH_ParamAccess.item, new Interval(0, 360));
            pManager.AddIntegerParameter(" divisionsU", " divU", " divisionsU", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter(" divisionsV", " divV", " divisionsV", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("Interpolate", "Intrp", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Cres?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("degree?", "deg?", " Angles?Degree=1 or Radians=0 default =degree", GH_ParamAccess.item,1);

            // Named values let the user choose degrees (1) or radians (0) from a dropdown on input
            // 8.
            Param_Integer  radiansParam = (Param_Integer)pManager[8];
            radiansParam.AddNamedValue("Radians?", 0);
            radiansParam.AddNamedValue("Degree?", 1);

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
            Rhino.Geometry.Curve profile= null;
            Rhino.Geometry.Line axis = new Rhino.Geometry.Line();
            // The fallback is 0 to π, used only if the Domain input yields nothing.
            Rhino.Geometry.Interval revorevolveDomain = new Interval(0, System.Convert.ToDouble(Math.PI)) ;
        
            
            int divisionsU = 12;
            int divisionsV = 12;

            bool interpolate = false;
            bool Creases = false;
            bool Subd = true;
            int degrees = 1;

            // get Inputs
            da.GetData(0, ref profile);
            da.GetData(1, ref axis);
            da.GetData(2, ref revorevolveDomain );
            da.GetData(3, ref divisionsU);
            da.GetData(4, ref divisionsV);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref Creases);
            da.GetData(7, ref Subd);
            da.GetData(8, ref degrees);

            Interval revorevolveDomainRad = new Interval();
            // create revolve surface
            double circledomain_max = revorevolveDomain.Max;
            double circledomain_min = revorevolveDomain.Min;
            Message = "Radians";

            // Any value other than 1 is read as radians. For example, the default interval 0 to
            // 360 in degrees becomes 0 to 2π.
            if (degrees == 1 )
            {
                Message = "Degree";

                circledomain_min = Rhino.RhinoMath.ToRadians(revorevolveDomain.Min);
                circledomain_max = Rhino.RhinoMath.ToRadians(revorevolveDomain.Max);
            }

           // fix the domain radians or degree 
           circledomain_max = circledomain_max > 2*Math.PI ? 2*Math.PI :circledomain_max;
            circledomain_min = circledomain_min > 2 * Math.PI ? 0 : circledomain_min;

           circledomain_max = circledomain_max < -2 * Math.PI ? -2 * Math.PI : circledomain_max;
            circledomain_min = circledomain_min < -2 * Math.PI ? 0 : circledomain_min;

            // The domain is rebuilt from the clamped minimum and maximum. Interval.Min and Max are
            // sorted, so a reversed input interval becomes increasing here.
            revorevolveDomainRad = new Interval(circledomain_min, circledomain_max);
            // resets Interval revorevolveDomain to revorevolveDomainRad

            revorevolveDomain = revorevolveDomainRad;

            Message = "Mesh Output";
            // RevSurface.Create takes angles in radians, which is why the conversion above must
            // come first.
            var revoSrf = Rhino.Geometry.RevSurface.Create(profile, axis, revorevolveDomain.Min, revorevolveDomain.Max);
            if (revoSrf == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Revolution surface could not be created from the given domain."); return; }
            Brep Brep= revoSrf.ToBrep();
            // Degree 3 with divisionsU by divisionsV spans sets the density of the control-net
            // mesh.
            Brep  reBrep = rb.rebuildSrf(Brep, 3, 3, divisionsU, divisionsV, DocumentTolerance());
        
            // Only the first Brep face is used. The revolved surface gives one face.
            var m = Mesh.CreateFromSurfaceControlNet( reBrep.Faces[0]);


            if (Subd == true)
            {
                Message = "Subd Output";
                var oCreationOptions = new SubDCreationOptions();
                // Setting interpolation on the shared static preset persists across later solves.
                var oOption = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                if (Creases == true)
                {
                    if (interpolate) oOption.InterpolateMeshVertices = true;
                }
                else
                {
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
                return Properties.Resources.SubD_Revolve;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("B5BFEDAD-D177-4832-8DCC-BD976055DE13"); }
        }
    }
}
