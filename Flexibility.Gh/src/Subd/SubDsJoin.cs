using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;


// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.

namespace Flexibility.Gh.Subd
{
    /// <summary>
    /// Joins a list of SubDs where their boundaries meet within a tolerance. The result may hold
    /// several SubDs.
    /// </summary>
    public class SubDsJoin : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubDsJoin()
          : base("SubDsJoin", "SubDsJoin",
            "Flexibility.Gh\n\f SubDs Join",
            "Flexibility.Gh", "SubD")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("subds", "subds", "subds To Join", GH_ParamAccess.list);
            // The default tolerance is read from the active document when the input is registered.
            // It does not follow later changes to the document tolerance.
            pManager.AddNumberParameter("Tolerance", "tol", "Tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddBooleanParameter("joinedgeCreases", "Creases?", "Creases?", GH_ParamAccess.item, false);


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("subds", "subds", "subds To Join", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<SubD> list = new List<SubD>();
            var tol = 0.001;
            var c = false;

            da.GetDataList(0, list);
            da.GetData(1, ref tol);
            da.GetData(2, ref c);

            // The last argument chooses whether joined edges are marked as creases. The return is
            // an array because SubDs that cannot be joined stay separate.
            Rhino.Geometry.SubD[] dd = SubD.JoinSubDs(list, tol, c);

            da.SetDataList(0, dd);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubDjoin;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this identity in saved definitions. Changing it orphans existing
            // instances of the component.
            get { return new Guid("5F17FC55-2505-4882-8EF9-1B0E90D1CAA2"); }
        }
    }
}
