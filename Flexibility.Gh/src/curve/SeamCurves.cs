/*
 * Collects a list of curves and one parameter and passes both to seam.seams; the curves it returns
 * are sent to the output, and no other work is done here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{

    public class SeamCurves : GH_Component
    {
        public SeamCurves()
            : base("SeamCurves", "SeamCurves", "Flexibility.Gh\n\f SeamCurves By Parameter", "Flexibility.Gh", "Curve")
        { }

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
            var curve =new List<Curve>();
            // This 0.55 survives only if GetData fails; otherwise the registered default 0.555 or
            // the wired value replaces it.
            var pp = 0.55;
            da.GetDataList(0, curve);
            da.GetData(1, ref pp);

            // The parameter is forwarded unchecked; the 0 to 1 range appears only in the input's
            // description.
            var crvs = seam.seams(curve,pp);

            da.SetDataList(0, crvs);
        }

        protected override Bitmap Icon => Properties.Resources.Curveseam;

        public override Guid ComponentGuid
        {
            get { return new Guid("C7077FA6-BC40-4745-B2BE-A1A0572DDB66"); }
        }
    }
}
