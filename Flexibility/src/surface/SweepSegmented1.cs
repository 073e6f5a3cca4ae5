/*
 * Sweeps shape curves along one rail with Brep.CreateFromSweepSegmented, which can return several
 * breps, and outputs them all as a list. The closed flag and the tolerance come straight from the
 * inputs.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Rhino;
using Grasshopper.Kernel.Types;
using System.Windows.Forms;

namespace Flexibility.surface

{
    /// <summary>
    /// Component to Sweep with multiple
    /// </summary>
    public class SweepSegmented1 : GH_Component
    {
        public SweepSegmented1()
          : base("Sweep Segmented", "SweepSegmented",
                "Flexibility" + MainForm.ReadMe + @" SweepSegmented",
                "Flexibility", "Surface")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("rail", "r", "railCurves", GH_ParamAccess.item);
            // Shape uses list access so several sections can be swept along the single rail.
            pManager.AddCurveParameter("shape", "sh?", "section", GH_ParamAccess.list);
            pManager.AddBooleanParameter("close?", "c?", "close sweep?", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("tolerance", "t?", "tolerance", GH_ParamAccess.item, 0.001);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // List access is needed because the segmented sweep may produce more than one brep.
            pManager.AddBrepParameter("Brep", "b", "Brep", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
#pragma warning disable 618
            Brep[] brep = null;
            Curve rail = null;
            List<Curve> shape = new List<Curve>();
            bool closed = false;
            // SolveInstance normally receives the registered default of 0.001 rather than this
            // 0.01 literal.
            double tolerance =0.01;
 
            da.GetData(0, ref rail);
            da.GetDataList(1, shape);
            da.GetData(2, ref closed);
            da.GetData(3, ref tolerance);
            // Sections are passed in their given order and seams, with no alignment step. The
            // tolerance input is used in place of the document tolerance.
            brep = Brep.CreateFromSweepSegmented(rail, shape, closed, tolerance);
            // Every segment brep the sweep returns is output, and an empty result stops the solve
            // with an error.
            if (brep == null || brep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
            da.SetDataList(0, brep);
#pragma warning restore
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.sweep1segment; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("882EE4CA-08BA-48DE-994B-597C36CD5C8C"); }
        }

    }
}
