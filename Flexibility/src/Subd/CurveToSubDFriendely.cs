/*
 * Rebuilds one input curve into a SubD-friendly NURBS curve with a chosen number of control points
 * and outputs it; closed inputs are rebuilt as closed periodic curves, open ones stay open.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Flexibility.Subd
{
    public class CurveToSubDFriendely : GH_Component
    {
        public CurveToSubDFriendely()
          : base("CurveToSubDFriendely", "ToSubDFriendely",
              "Flexibility\n\u000c CurveToSubDFriendely",
              "Flexibility", "SubD")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "c", "Count of Points To rebuild", GH_ParamAccess.item, 6);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;
            int cc = 7;
            da.GetData(0, ref crv);
            da.GetData(1, ref cc);
            // Count sets the rebuilt control-point count, which defaults to 6 from the input;
            // passing crv.IsClosed makes a closed input come back closed and periodic instead of
            // open.
            Curve rebuild = NurbsCurve.CreateSubDFriendly(crv, cc, crv.IsClosed);
            da.SetData(0, rebuild);
        }
        /// <summary>
        /// senary puts the component in the sixth group of the SubD panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Subd_friendly;


        public override Guid ComponentGuid
        {
            get { return new Guid("97B0D358-BDCF-49F4-933F-03AFDAEFC028"); }
        }
    }
}
