using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Flexibility;
using Rhino;

namespace Flexibility.surface
{
    /// <summary>
    /// Component to Creates sweeps with one or two rails with many options.
    /// </summary>
    public class Sweep1_2 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Sweep1_2()
            : base("Sweep 12", "Sweep1-2",
                  "Flexibility"+MainForm.ReadMe+@" Sweep1,2",
                  "Flexibility", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail1", "R1", "Rail1", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail2", "R2", "Rail2", GH_ParamAccess.item);
            pManager.AddCurveParameter("Shape", "S", "Shape", GH_ParamAccess.list);
            pManager.AddBooleanParameter("closed?", "c?", "closed?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SplitFaces?", "SpF?", "SplitFaces?", GH_ParamAccess.item,false);
            // Both rails are optional, so the component can choose between a one-rail and a
            // two-rail sweep depending on which are supplied.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G","Geometry", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
#pragma warning disable 618
            ////Inputs
            Curve rail1 = null;
            Curve rail2 = null;
             Curve oneRail = null;
            List<Curve> shape = new List<Curve>();
            bool isClosed = false;
            bool split = false;
            


            Brep breps= null;
            //Input Of values
            bool hasRail1 = da.GetData(0, ref rail1);
            bool hasRail2 = da.GetData(1, ref rail2);
            da.GetDataList(2, shape);
            da.GetData(3, ref isClosed);
            da.GetData(4, ref split);
            //Logic

           Brep[] breps2= null;
            
            // With at most one rail present the first rail is used if given, otherwise the second;
            // with neither, the rail is null.
            if (!hasRail1  || !hasRail2)
            {
                oneRail = rail2;
                if(hasRail1) oneRail=rail1;

                breps2 = Brep.CreateFromSweep(oneRail, shape, isClosed, DocumentTolerance());

                Message = "Sweep1";


            }
            else {
                
                breps2 = Brep.CreateFromSweep(rail1, rail2, shape, isClosed, DocumentTolerance());
                Message = "Sweep2";
            }


            // Only the first brep of the sweep result is split and output; any further breps
            // returned by the sweep are dropped.
            if (breps2 == null || breps2.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
            if (split) breps2[0].Faces.SplitKinkyFaces();
            breps = breps2[0];
            //Output of value
            da.SetData(0, breps);
#pragma warning restore
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.sweep1_2; }
        }
      
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("BE209765-FAB0-4F9C-B6CE-CAB0A2C73FB3"); }
        }
    }
}
