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
    /// Lofts a SubD through a list of curves, after rebuilding each curve to be SubD-friendly.
    /// </summary>
    public class SubDLoft : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubDLoft()
          : base("SubDLoft", "SubDLoft",
            "Flexibility.Gh\n\f SubDLoft",
            "Flexibility.Gh", "SubD")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.list);
            pManager.AddIntegerParameter("divisionsU", "divU", "divisionsU", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("divisionsV", "divV", "divisionsV", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("crease", "crease", "crease", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("corner", "corner", "corner", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Close?", "Close", "Close Loft?", GH_ParamAccess.item, false);


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> crvs = new List<Curve>();
            // The fallbacks of 7 differ from the registered defaults of 6. They only apply when
            // GetData fails.
            var u = 7;
            var v = 7;
            var crs = false;
            var cnr = false;
            var close = false;



            da.GetDataList(0, crvs);
            da.GetData(1, ref u);
            da.GetData(2, ref v);
            da.GetData(3, ref crs);
            da.GetData(4, ref cnr);
            da.GetData(5, ref close);




            List<NurbsCurve> nc = new List<NurbsCurve>();

            // Every section gets the same v point count and keeps its own closedness, so the
            // sections have matching structure for the loft.
            foreach (Curve curve in crvs)
                nc.Add(NurbsCurve.CreateSubDFriendly(curve, v, curve.IsClosed));

            SubD result;

            // The argument order is close, then corner, then crease. This does not follow the
            // input order, where crease comes before corner. u sets the point count along the loft
            // direction.
            result = SubD.CreateFromLoft(nc, close, cnr, crs, u);




            da.SetData(0, result);
        }




        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubdLoft;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this identity in saved definitions. Changing it orphans existing
            // instances of the component.
            get { return new Guid("83FB0F6A-F7BF-4F4C-ADEC-31A413369424"); }
        }
    }
}
