/*
 * Makes a surface periodic in U or V and outputs it as a Brep, optionally with its planar holes
 * capped. SolveInstance reduces the direction input to 0 or 1, shows the choice in Message and
 * calls Surface.CreatePeriodicSurface. Nothing is output when no surface arrives.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using GhComp = Grasshopper.Kernel.GH_Component;

namespace Flexibility.Gh.surface
{
    public class Make_periodic_Surface : GH_Component
    {
        public Make_periodic_Surface()
            : base("MakePeriodicSurface", "Make periodic Srf", "Flexibility.Gh\n\f Make periodic Srf", "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("direction", "direction", "U=0\n V=1", GH_ParamAccess.item, 1);

            // Params.Input[1] is the direction integer added just above, so this cast must stay
            // before the later inputs are added.
            var _ModeParam = (Param_Integer)Params.Input[1];
            _ModeParam.AddNamedValue("U", 0);
            _ModeParam.AddNamedValue("V", 1);
            pManager.AddBooleanParameter("smooth", "smooth", "smooth?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cap?", "Cap?", "Cap?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Surface surf = null;
            int d = 1;
            bool smooth = false;
            bool cap = false;
            da.GetData(0, ref surf);
            da.GetData(1, ref d);
            da.GetData(2, ref smooth);
            da.GetData(3, ref cap);
            Message = "U direction";
            // Any direction other than 0 becomes 1, so both 2 and -1 mean V.
            int dirc = d == 0 ? 0 : 1;

            // Each arm of the conditional assigns Message as a side effect, replacing the U text
            // set above.
            string message = dirc == 1 ? Message = "V direction" : Message = "U direction";
            if (surf != null)
            {

                // Without capping, the periodic surface is set directly and Grasshopper converts
                // it for the Brep output.
                if (!cap)
                    da.SetData(0, Surface.CreatePeriodicSurface(surf, dirc, smooth));
                else
                {
                    // The null-conditional chain gives null if the periodic surface or its Brep is
                    // null, so null is set rather than an exception thrown. Capping uses the
                    // document tolerance.
                    Brep capbrep = Surface.CreatePeriodicSurface(surf, dirc, smooth)?.ToBrep()?.CapPlanarHoles(GhComp.DocumentTolerance());

                    da.SetData(0, capbrep);

                }

            }
        }
  protected override System.Drawing.Bitmap Icon => Properties.Resources.Make_surface_periodic;
        
        public override Guid ComponentGuid => new Guid("BD0E07F7-5B07-4EEF-85FF-D544891C82B0");

      
    }
}
