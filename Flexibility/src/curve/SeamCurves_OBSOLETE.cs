/*
 * Earlier seam component with no options: it passes the curve list and parameter straight to
 * seam.seams and outputs the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;


namespace Flexibility.curve
{
    public class SeamCurves_OBSOLETE : GH_Component
    {
        public SeamCurves_OBSOLETE()
         : base("SeamCurves", "SeamCurves",
           "Flexibility\n\f SeamCurves By Parameter",
           "Flexibility", "Curve")
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves to aligin Seam Point", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameter", "P", "Parameter 0<=p<=1", GH_ParamAccess.item, 0.555);

        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves to aligin Seam Point", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> crvs = new List<Curve>();
            // Replaced by the registered default of 0.555 whenever the parameter input is empty.
            double pars = 0.55;
            da.GetDataList(0, crvs);
            da.GetData(1, ref pars);


            da.SetDataList(0, seam.seams(crvs, pars));
        }

        /// <summary>
        /// Hidden exposure keeps it off the toolbar, while documents that already contain it still
        /// load it by its id.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override Bitmap Icon => Properties.Resources.Curveseam;

        public override Guid ComponentGuid
        {
            // This id differs from the newer SeamCurves id, so the two load as separate
            // components.
            get { return new Guid("C7077FA6-BC40-4745-B2BE-A1A0572DDB66"); }
        }
    }
}
