using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.surface
{
    public class BooleanSplit : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public BooleanSplit()
          : base("BooleanSplit", "BooleanSplit",
              "Flexibility.Gh\n \u000CBooleanSplit",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(
            GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Breps To Split", GH_ParamAccess.list);
            pManager.AddBrepParameter("Cutters ", "Cutters ", "Cutters  ", GH_ParamAccess.list);
            // The document tolerance is read once, when inputs are registered, and stored as this
            // input's default. Later changes to the document tolerance do not update it.
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, DocumentTolerance());

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Breps To Split", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object canv</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> breps1 = new List<Brep>();
            List<Brep> breps2 = new List<Brep>();
            // 0.001 remains only if the tolerance input yields no value.
            double tolerance = 0.001;

            da.GetDataList(0, breps1);
            da.GetDataList(1, breps2);
            da.GetData(2, ref tolerance);

            // Every brep in the first list is split by all the cutters at the given tolerance. The
            // pieces from all of them come back in one array.
            Brep[] outBreps = Brep.CreateBooleanSplit(breps1, breps2, tolerance);
            da.SetDataList(0, outBreps);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.BoleanSplit;

        /// <summary>
        /// This places the component in the sixth exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A7E0A95B-AB94-4864-A6C7-C75E5CD50A0E"); }
        }
    }
}
