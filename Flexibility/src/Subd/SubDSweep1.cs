/*
 * Sweeps one or more shape curves along a single rail into a SubD. The rail is rebuilt as a
 * SubD-friendly NURBS curve with divisionsU points, and each shape is rebuilt with divisionsV
 * points; every curve keeps its own closed state. SubD.CreateFromSweep then runs with the closed
 * and corner toggles. Whether the optional RoadlikeNormal input holds a vector decides if the
 * road-like frame is used.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;

namespace Flexibility.Subd
{
    public class SubDSweep1 : GH_Component
    {
        public SubDSweep1()
          : base("SubDSweep1", "SubDSweep1",
            "Flexibility\n\f SubDSweep1",
            "Flexibility", "SubD")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("rail", "r", "rail", GH_ParamAccess.item);
            pManager.AddCurveParameter("shape", "sec", "shape", GH_ParamAccess.list);
            pManager.AddIntegerParameter("divisionsU", "dU", "divisionsU", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("divisionsV", "dV", "divisionsV", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("addcorner?", "corn?", "addcorner", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Closed?", "Clos?", "Closed", GH_ParamAccess.item, false);
            pManager.AddVectorParameter("RoadlikeNormal", "Road", "RoadlikeNormal", GH_ParamAccess.item);
            // Optional params
            Params.Input[6].Optional = true;

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Subd", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve rail = null;
            List<Curve> shape = new List<Curve>();
            int divisionU = 7;
            int divisionV = 7;
            bool addcorner = false;
            bool closed = false;
            // The zero vector stays here when nothing is connected; the branch below tests the
            // GetData result, not this value.
            var roadlikeTop=new Vector3d();
            da.GetData(0, ref rail);
            da.GetDataList(1, shape);
            da.GetData(2, ref divisionU);
            da.GetData(3, ref divisionV);
            da.GetData(4, ref addcorner);
            da.GetData(5, ref closed);
            da.GetData(6, ref roadlikeTop);
            SubD subd = null;
            var crvs_ = new List<NurbsCurve>();
            // All shapes share the same point count, divisionV, and a closed shape is rebuilt as
            // periodic.
            foreach (var curve_ in shape)
                crvs_.Add(NurbsCurve.CreateSubDFriendly(curve_, divisionV, curve_.IsClosed));

            NurbsCurve r_ail = NurbsCurve.CreateSubDFriendly(rail, divisionU, rail.IsClosed);
            
            // GetData returns false when the optional input has no data, so the sweep runs without
            // a road-like frame and gets Vector3d.Unset; otherwise the supplied vector is passed
            // as the road-like up direction with the flag set to true.
            if (!da.GetData(6, ref roadlikeTop))
                subd = SubD.CreateFromSweep(r_ail, crvs_, closed, addcorner,false, Vector3d.Unset);
            else subd = SubD.CreateFromSweep(r_ail, crvs_, closed, addcorner,true, roadlikeTop);


            da.SetData(0, subd);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDsweep1;






        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("0E57685B-CCFD-4194-B568-507AD00E018E"); }
        }
    }
}
