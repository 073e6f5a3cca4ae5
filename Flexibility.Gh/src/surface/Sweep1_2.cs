/*
 * Builds a swept Brep along one or two rail curves through a list of shape curves. It runs Sweep1
 * when only one rail is connected and Sweep2 when both are. Only the first Brep returned by the
 * sweep is output, with its kinky faces split in place if asked for.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Both rail inputs are optional, so the component can run with either one alone.
    /// </summary>
    public class Sweep1_2 : GH_Component
    {
        public Sweep1_2() : base("Sweep12", "Sweep1-2", "Flexibility.Gh\n\f Sweep1,2", "Flexibility.Gh", "Surface") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Rail1", "R1", "Rail1", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail2", "R2", "Rail2", GH_ParamAccess.item);
            pManager.AddCurveParameter("Shape", "Shape", "Shape", GH_ParamAccess.list);
            pManager.AddBooleanParameter("closed?", "closed", "closed?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SplitFaces?", "SplitF?", "SplitFaces?", GH_ParamAccess.item, false);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess da) {
            Curve rail1 = null;
            Curve rail2 = null;
            Curve crv = null;
            var shape = new List<Curve>();
            var closed = false;
            var splitF = false;
            Brep result=null;
            // GetData's return value records whether each rail arrived, and that choice picks
            // between the two sweep types below.
            var hasRail1 = da.GetData(0, ref rail1);
            var hasRail2 = da.GetData(1, ref rail2);
            da.GetDataList(2, shape);
            da.GetData(3, ref closed);
            da.GetData(4, ref splitF);
            Brep[] srf=null;
            // With neither rail present the component warns and stops, since no sweep is possible.
            if (!hasRail1 && !hasRail2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "At least one rail is required.");
                return;
            }
            if (!hasRail1 || !hasRail2)
            {
                // If only Rail2 arrives, crv stays rail2; if only Rail1 arrives, it is swapped in.
                // Either way, the single-rail sweep gets whichever rail exists.
                crv = rail2;
                if (hasRail1) crv = rail1;
                srf=  Brep.CreateFromSweep(crv, shape, closed, DocumentTolerance());
                this.Message= "Sweep1";
            }
            else 
            {
                 srf=  Brep.CreateFromSweep(rail1, rail2, shape, closed, DocumentTolerance());
                this.Message = "Sweep2";
            }
            // A null or empty result array counts as failure, so indexing srf[0] below only
            // happens when at least one Brep exists.
            if (srf == null || srf.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed.");
                return;
            }
            // Any further Breps the sweep returned are discarded, and the split changes srf[0]
            // itself before it is output.
            if (splitF) srf[0].Faces.SplitKinkyFaces();
            result=srf[0];
            da.SetData(0, result);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.sweep1_2;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid { get { return new Guid("BE209765-FAB0-4F9C-B6CE-CAB0A2C73FB3"); } }
    }
}
