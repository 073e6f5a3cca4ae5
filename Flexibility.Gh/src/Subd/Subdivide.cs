using Grasshopper.Kernel;
using System;
using System.Drawing;

using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    /// <summary>
    /// Refines a SubD in place by the requested number of subdivision levels.
    /// </summary>
    public class Subdivide : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Subdivide()
          : base("Subdivide", "Subdivide",
              "Flexibility.Gh\n\f Subdivide SbD",
              "Flexibility.Gh", "SubD")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.item);
            pManager.AddIntegerParameter("count", "count", "count>0", GH_ParamAccess.item, 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            SubD subd = null;


            var count = 1;

            // subd stays null when the input is missing or empty. The Subdivide call below then
            // dereferences it.
            da.GetData(0, ref subd);
            da.GetData(1, ref count);


            

            // This modifies the retrieved SubD itself, and the same object is sent out. Each level
            // multiplies the face count, so large counts grow quickly. For a quad mesh, 3 levels
            // give 64 times the faces.
            subd.Subdivide(count);




            da.SetData(0, subd);
        }

        protected override Bitmap Icon
        {
            get
            {


                return Properties.Resources.Subdivide;


            }
        }



        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this identity in saved definitions. Changing it orphans existing
            // instances of the component.
            get { return new Guid("C2EFFDD6-5F68-4105-A46A-55604A36B6FB"); }
        }
    }
}
