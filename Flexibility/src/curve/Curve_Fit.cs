/*
 * Grasshopper component that refits one input curve with RhinoCommon's Curve.Fit, using the degree
 * and the fit and angle tolerances from its inputs. Whatever Fit returns, including null when it
 * fails, goes straight to the single output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using Microsoft.Win32;
using Flexibility.Properties;
using System.Windows.Forms;

namespace Flexibility.curve
{
    public class Curve_Fit : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Curve_Fit class.
        /// </summary>
        public Curve_Fit()
                 : base("Curve Fit", "Curve Fit", "Flexibility\n\f Curve Fit", "Flexibility", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            // The registered defaults of 5, 8.55 and 8.55 are what SolveInstance reads when these
            // inputs are left unconnected, so the local initial values in SolveInstance are
            // replaced by them.
            pManager.AddIntegerParameter("degree", "d", "degree", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("fitTolerance", "fTol", "fitTolerance", GH_ParamAccess.item, 8.55);
            pManager.AddNumberParameter("angleTolerance", "anTol", "angleTolerance", GH_ParamAccess.item, 8.55);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;
            int degree = 5;
            double fitTolerance = 0.01;
            double angleTolerance = 0.01;

            // da = data access
            da.GetData( 0, ref crv );
            da.GetData( 1, ref degree );
            da.GetData( 2, ref fitTolerance );
            da.GetData( 3,ref angleTolerance );

            Curve crvFit = crv.Fit(degree, fitTolerance, angleTolerance);

            da.SetData(0, crvFit);
        }
        protected override Bitmap Icon => Resources.fitcrv;
       
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        public override Guid ComponentGuid
        {
            get { return new Guid("86A2C614-C8F3-4299-AEF8-48C9C58532F4"); }
        }
    }
}
