using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;


// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.

namespace Flexibility.Gh.Subd
{
    /// <summary>
    /// Reports whether a tag name equals the name picked by the mode input.
    /// </summary>
    public class SubdTagDispatch : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubdTagDispatch()
          : base("SubdTagDispatch", "SubdTagDis",
            "Flexibility.Gh\n\f SubdTagDispatch",
            "Flexibility.Gh", "Subd")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("SubdTag", "SubdTag", "SubdTag", GH_ParamAccess.item);
            pManager.AddIntegerParameter("mode", "m", "0=crease/1=corner/2=dart/3=smooth", GH_ParamAccess.item, 1);

            // Index 1 is the mode input. The named values 0 to 3 must stay in step with the
            // branches in SolveInstance.
            var param = (Param_Integer)pManager[1];
            param.AddNamedValue("crease", 0);
            param.AddNamedValue("corner", 1);
            param.AddNamedValue("dart", 2);
            param.AddNamedValue("smooth", 3);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("TagBoolean", "TagB", "TagBoolean", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {

            var tag = "s";
            var m = 2;
            da.GetData(0, ref tag);
            da.GetData(1, ref m);

            var res = false;

            // The comparison is exact and case-sensitive. Any mode other than 0, 1 or 2, including
            // negatives and values above 3, falls through to "smooth".
            if (m == 0) { res = tag == "crease"; }
            else
                if (m == 1) { res = tag == "corner"; }
            else
                if (m == 2) { res = tag == "dart"; }
            else
                {
                res = tag == "smooth";
            }


            da.SetData(0, res);


        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Dispatch;
            }
        }
        /// <summary>
        /// Places the component in the seventh exposure group of the panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this identity in saved definitions. Changing it orphans existing
            // instances of the component.
            get { return new Guid("FCC33388-30AF-456C-A52A-DFD12468ADB2"); }
        }
    }
}
