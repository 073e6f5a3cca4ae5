using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Sweeps section shapes along a single rail with segmented sweeping and outputs the first
    /// resulting Brep.
    /// </summary>
    public class SweepSegmented1 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SweepSegmented1 class.
        /// </summary>
        public SweepSegmented1()
          : base("SweepSegmented", "SweepSegmented",
              "Flexibility.Gh\n\f SweepSegmented",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("rail", "r", "railCurves", GH_ParamAccess.item);
            pManager.AddCurveParameter("shape", "shape", "section", GH_ParamAccess.list);
            pManager.AddBooleanParameter("close?", "c?", "close sweep?", GH_ParamAccess.item,false);
            // The default tolerance of 0.001 replaces the 0.01 local value whenever this input is
            // left unconnected.
            pManager.AddNumberParameter("tolerance", "tol", "tolerance", GH_ParamAccess.item, 0.001);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "b", "Brep", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep[] brep = null;
            Curve rail = null;
            List<Curve> Sections = new List<Curve>();
            bool close = false;
            double tol = 0.01;

            // The return values are ignored, so a missing rail passes null into the sweep.
            da.GetData(0, ref rail);
            da.GetDataList(1, Sections);
            da.GetData(2, ref close);
            da.GetData(3, ref tol);

            
            // CreateFromSweepSegmented returns an array, and the code writes it once the sweep
            // has returned something.
            brep = Brep.CreateFromSweepSegmented(rail, Sections, close,tol);
            if (brep == null || brep.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed.");
                return;
            }


                

           
                // Every Brep the sweep returns is written.
                da.SetDataList(0, brep);
            

        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.sweep1segment;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("882EE4CA-08BA-48DE-994B-597C36CD5C8C");
    }
}
