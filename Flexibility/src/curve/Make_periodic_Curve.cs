using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Flexibility.curve { public class Make_periodic_Curve : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Make_periodic_Curve()
          : base("Make periodic Curve", "Make periodic Crve",
              "Flexibility\n\f Make periodic Crve-",
              "Flexibility", "Curve")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("smooth", "s?", "smooth", GH_ParamAccess.item, false);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            // crv stays null when no curve arrives, and then null is set on the output without
            // calling CreatePeriodicCurve.
            Curve  crv = null;
            var smooth = false;
            Curve periodicCurve = null;

            da.GetData(0, ref crv);
            da.GetData(1, ref smooth);

            if(crv != null) {
                // The smooth flag is passed straight through. The result is null when the curve
                // cannot be made periodic, and that null is set unchanged.
                periodicCurve = Rhino.Geometry.Curve.CreatePeriodicCurve(crv, smooth);
            }
            

            da.SetData(0, periodicCurve);
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon
        /// will appear. There are seven possible locations (primary to septenary),
        /// each of which can be combined with the GH_Exposure.obscure flag, which
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Make_periodic;

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DA2B2FBB-D813-40B4-80F2-BF866D588C21");

    }
}
