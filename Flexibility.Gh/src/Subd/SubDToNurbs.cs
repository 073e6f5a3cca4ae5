using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;


// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.

namespace Flexibility.Gh.Subd
{
    /// <summary>
    /// Converts a SubD to a Brep with optional face packing and a chosen extraordinary-vertex
    /// treatment.
    /// </summary>
    public class SubDToNurbs : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubDToNurbs()
          : base("SubDToNurbs", "SubDToNurbs",
            "Flexibility.Gh\n\f SubDToNurbs",
            "Flexibility.Gh", "Subd")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "SubD geometry", GH_ParamAccess.item);
            pManager.AddBooleanParameter("PackFaces", "PachF?", "PackFaces?", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("VertexProcess", "V", "None== 0/LocalG1==1/ LocalG2==2/ LocalG1x==3", GH_ParamAccess.item, 1);


            // Index 2 is the vertex process input. Its named values 0 to 3 are cast straight to
            // the option enum below.
            var param = (Param_Integer)pManager[2];
            param.AddNamedValue("None", 0);
            param.AddNamedValue("LocalG1", 1);
            param.AddNamedValue("LocalG2", 2);
            param.AddNamedValue("LocalG1x", 3);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            SubD s = new SubD();
            var b = false;
            var vp = 2;

            da.GetData(0, ref s);
            da.GetData(1, ref b);
            da.GetData(2, ref vp);

            // The integer goes through byte and is then cast to the enum. Values outside 0 to 255
            // wrap, for example 256 becomes 0, and values with no enum member are passed through
            // unchecked.
            Brep B = s.ToBrep(new SubDToBrepOptions(b, (SubDToBrepOptions.ExtraordinaryVertexProcessOption)(byte)vp));
            da.SetData(0, B);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubDToNurbs;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this identity in saved definitions. Changing it orphans existing
            // instances of the component.
            get { return new Guid("DEA24D68-B28D-4BED-B26F-10316AC100A7"); }
        }
    }
}
