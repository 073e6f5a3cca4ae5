/*
 * Converts one input curve into a SubD-friendly NURBS curve through RhinoCommon's
 * NurbsCurve.CreateSubDFriendly, using the requested point count and keeping the input's closed or
 * open state.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Flexibility.Gh.Subd
{
    public class CurveToSubDFriendely : GH_Component
    {
        public CurveToSubDFriendely() : base("CurveToSubDFriendely", "ToSubDFriendely", "Flexibility.Gh\n\f CurveToSubDFriendely",
              "Flexibility.Gh", "SubD")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve",GH_ParamAccess.item);
            // The default of 6 points normally replaces the local starting value of 7 in
            // SolveInstance.
            pManager.AddIntegerParameter("Pointcount", "Pointcount", "Pointcount", GH_ParamAccess.item,6);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve curve = null;
            int pointcount = 7;
            da.GetData(0, ref curve);
            da.GetData(1, ref pointcount);
            // The closed flag is taken from the input curve itself, so a closed input gives a
            // closed result.
            NurbsCurve nurb = NurbsCurve.CreateSubDFriendly(curve, pointcount, curve.IsClosed);
            da.SetData(0, nurb);
        }


        public override GH_Exposure Exposure => GH_Exposure.senary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Subd_friendly;

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it must
            // stay fixed.
            get { return new Guid("97B0D358-BDCF-49F4-933F-03AFDAEFC028"); }
        }
    }

}
