/*
 * Sweeps shape curves between two rails into a SubD. Each rail is rebuilt as a SubD-friendly NURBS
 * curve with divisionsU points and each shape with divisionsV points, and every curve keeps its
 * own closed state. The rebuilt curves go to the two-rail overload of SubD.CreateFromSweep with
 * the closed and corner toggles.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;

namespace Flexibility.Subd
{
    public class SubDSweep2 : GH_Component
    {
        public SubDSweep2()
          : base("SubDSweep2", "SubDSweep2",
              "Flexibility\n\f Sweep1",
              "Flexibility", "SubD")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads the inputs by these positions: two rails, the shape list, two
            // counts, then the two toggles.
            pManager.AddCurveParameter("rail1", "r1", "rail1", GH_ParamAccess.item);
            pManager.AddCurveParameter("rail2", "r2", "rail12", GH_ParamAccess.item);
            pManager.AddCurveParameter("shape", "shape", "shape", GH_ParamAccess.list);
            pManager.AddIntegerParameter("divisionsU", "divU", "divisionsU", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("divisionsV", "divV", "divisionsV", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("addcorner?", "corner?", "addcorner", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Closed?", "Closed?", "Closed", GH_ParamAccess.item, false);


        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve rail1 = null;
            Curve rail2 = null;
            List<Curve> shape = new List<Curve>();
            int divisionU = 7;
            int divisionV = 7;
            bool addcorner = false;
            bool closed = false;
     
            da.GetData(0, ref rail1);
            da.GetData(1, ref rail2);
            da.GetDataList(2, shape);
            da.GetData(3, ref divisionU);
            da.GetData(4, ref divisionV);
            da.GetData(5, ref addcorner);
            da.GetData(6, ref closed);
            SubD subd = null;
            var crvs_ = new List<NurbsCurve>();
            // A closed shape is rebuilt as periodic, and all shapes use the same point count,
            // divisionV.
            foreach (var curve_ in shape)
                crvs_.Add(NurbsCurve.CreateSubDFriendly(curve_, divisionV, curve_.IsClosed));

            // Both rails get the same point count, divisionU, so the rail pair is rebuilt with
            // matching point counts.
            NurbsCurve r_ail1 = NurbsCurve.CreateSubDFriendly(rail1, divisionU, rail1.IsClosed);
            NurbsCurve r_ail2 = NurbsCurve.CreateSubDFriendly(rail2, divisionU, rail2.IsClosed);
            // The toggles are passed as closed then addcorner, the reverse of their input order.
            subd = SubD.CreateFromSweep(r_ail1,r_ail2, crvs_, closed, addcorner);

            da.SetData(0, subd);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDsweep2;

 
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("0E57645B-CCFD-4124-B569-507AD00E012E"); }
        }
    }
}
