/*
 * Grasshopper component that splits a list of Breps with a list of cutter Breps through
 * Brep.CreateBooleanSplit and outputs the resulting pieces as one flat list. The tolerance input
 * is optional and falls back to the document tolerance.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class BooleanSplit : GH_Component
    {
        public BooleanSplit()
          : base("Boolean Split", "BooleanSplit",
             "Flexibility\n" +
            " \u000C" +
            "BooleanSplit"
            ,
                "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Breps To Split", GH_ParamAccess.list);
            pManager.AddBrepParameter("Cutters ", "C", "Cutters  ", GH_ParamAccess.list);
            // The default is evaluated once, when the inputs are registered, so it holds the
            // document tolerance at that moment rather than at each solve.
            pManager.AddNumberParameter("tolerance", "tole", "tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Breps To Split", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            //Declare
            List<Brep> SrfToSplit = new List<Brep>();
            List<Brep> SrfCutters = new List<Brep>();
            // Placeholder that the tolerance input's value or default replaces when GetData
            // succeeds.
            double tol = 0.001;

            //Access Data From Input
            da.GetDataList(0, SrfToSplit);
            da.GetDataList(1, SrfCutters);
            da.GetData(2, ref tol);

            // The pieces from all input Breps come back in one array, so the output does not
            // record which input each piece came from.
            Brep[] brep = Brep.CreateBooleanSplit(SrfToSplit, SrfCutters, tol);

            //Create and Input Data to Outputs
            da.SetDataList(0, brep);




        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get => Properties.Resources.BoleanSplit;

        }

        /// <summary>
        /// Places the component in the sixth section of the Surface panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A7E0A95B-AB94-4864-A6C7-C75E5CD50A0E"); }
        }
    }
}
