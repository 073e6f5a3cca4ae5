/*
 * Refits one input curve with Curve.Fit, using the given degree, fit tolerance and angle
 * tolerance, and outputs the new curve.
 */
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;



namespace Flexibility.Gh.curve
{
    public class Curve_Fit : GH_Component
    {
        public Curve_Fit() : base("Curve Fit", "Curve Fit", "Flexibility.Gh\n\f Curve Fit", "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("degree", "degree", "degree", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("fitTolerance", "fitTol", "fitTolerance", GH_ParamAccess.item, 8.55);
            pManager.AddNumberParameter("angleTolerance", "angleTol", "angleTolerance", GH_ParamAccess.item, 8.55);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These locals are kept only when GetData returns false. When nothing is wired, the
            // input defaults 5, 8.55 and 8.55 are what arrive.
            Curve crv = null;
            int degree = 5;
            double fitTolerance = 0.01;
            double angleTolerance = 0.01;

            DA.GetData(0, ref crv);
            DA.GetData(1, ref degree);
            DA.GetData(2, ref fitTolerance);
            DA.GetData(3, ref angleTolerance);




            // Fit returns null when refitting fails, and that null then goes to the output.
            Curve Fit = crv.Fit(degree, fitTolerance, angleTolerance);
            // The output is looked up by name, so this string must match the name registered in
            // RegisterOutputParams.
            DA.SetData("Curve", Fit);




        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Gh.Properties.Resources.fitcrv;
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        public override Guid ComponentGuid
        {
            get { return new Guid("86A2C614-C8F3-4299-AEF8-48C9C58532F4"); }
        }
    }
}
