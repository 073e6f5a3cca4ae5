/*
 * Subdivides a SubD count times and outputs the result. The evaluation cache is cleared on the
 * incoming SubD, which is then duplicated, so Subdivide works on a copy. The result is duplicated
 * again and its cache cleared before it is set as the output.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Subd
{
    public class Subdivide : GH_Component
    {
        public Subdivide()
          : base("Subdivide", "Subdivide",
              "Flexibility\n\f Subdivide SbD",
              "Flexibility", "SubD")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Subd", GH_ParamAccess.item);
            pManager.AddIntegerParameter("count", "C?", "count>0", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Subd", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            SubD subd = null;
            int count = 1;
            da.GetData(0, ref subd);
            da.GetData(1, ref count);
            // This clears cached evaluation data on the incoming object before the copy is taken.
            subd.ClearEvaluationCache();
            subd = (subd as SubD).Duplicate() as SubD;
            // Subdivide runs on the duplicate with the count as given; the registered default is 1
            // and the tooltip asks for a count above 0.
            subd.Subdivide(count);
            // A fresh duplicate of the subdivided copy is taken, and its cache is cleared next,
            // before output.
            subd = subd.Duplicate() as SubD;
            subd.ClearEvaluationCache();
            da.SetData(0, subd);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Subdivide;

        public override Guid ComponentGuid
        {
            get { return new Guid("C2EFFDD6-5F68-4105-A46A-55604A36B6FB"); }
        }
    }
}
