/*
 * Takes one curve and a smooth flag and passes both to Curve.CreatePeriodicCurve, returning the
 * periodic version of the curve; with no curve wired, nothing is computed.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class Make_periodic_Curve : GH_Component
    {

        public Make_periodic_Curve() : base("Make periodic Curve", "Make periodic Crve", "Flexibility.Gh\n\f Make periodic Crve-", "Flexibility.Gh", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
            // The flag is forwarded unchanged as the smooth argument of CreatePeriodicCurve and
            // defaults to false.
            pManager.AddBooleanParameter("smooth", "smooth", "smooth", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve cr = null;
            bool b = false;
            da.GetData(0, ref cr);
            da.GetData(1, ref b);

            // C stays null when the curve input yields nothing, so the output receives null
            // instead of making a call with a null curve.
            Curve C = null;
            if (cr != null)
                C = Curve.CreatePeriodicCurve(cr, b);

            da.SetData(0, C);
        }

        public override GH_Exposure Exposure => GH_Exposure.septenary;

        protected override Bitmap Icon => Properties.Resources.Make_periodic;

        public override Guid ComponentGuid => new Guid("DA2B2FBB-D813-40B4-80F2-BF866D588C21");
    }
}
