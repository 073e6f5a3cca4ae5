/*
 * Lofts a list of curves into a SubD. Each input curve is first rebuilt with
 * NurbsCurve.CreateSubDFriendly using divisionsV as its point count, and a curve that is closed is
 * rebuilt as periodic. The rebuilt list, in input order, goes to SubD.CreateFromLoft along with
 * the close, corner and crease toggles and divisionsU.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Subd
{
    public class SubDLoft : GH_Component
    {
        public SubDLoft()
          : base("SubDLoft", "SubDLoft",
              "Flexibility\n\f SubDLoft",
              "Flexibility", "SubD")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.list);
       
            pManager.AddIntegerParameter("divisionsU", "dU", "divisionsU", GH_ParamAccess.item,6);
            pManager.AddIntegerParameter("divisionsV", "dV", "divisionsV", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("crease", "cse", "crease", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("corner", "cor", "corner", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Close?", "Clos", "Close Loft?", GH_ParamAccess.item, false);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Subd", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curve =new List<Curve>();
            // These values stand only when GetData leaves them; the registered default of 6
            // normally supplies each count.
            int divisionU = 7;
            int divisionV = 7;
            bool crease=false;
            bool corner=false;
            bool close=false;
            da.GetDataList(0, curve);
            da.GetData(1, ref divisionU);
            da.GetData(2, ref divisionV);
            da.GetData(3, ref crease);
            da.GetData(4, ref corner);
            da.GetData(5, ref close);

            List<NurbsCurve> crvs=new List<NurbsCurve>();

            // Each curve keeps its own closed state, so open and closed sections can be mixed in
            // one list; every section gets the same point count, divisionV.
            foreach (var curve_ in curve)
                crvs.Add(NurbsCurve.CreateSubDFriendly(curve_, divisionV, curve_.IsClosed));
            // The loft takes its toggles in the order close, corner, crease, which differs from
            // the input order crease then corner; divisionU is passed as the loft's division
            // count.
            var result = SubD.CreateFromLoft(crvs, close,corner,crease, divisionU);
            da.SetData(0, result);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubdLoft;


        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("83FB0F6A-F7BF-4F4C-ADEC-31A413369424"); }
        }
    }
}
