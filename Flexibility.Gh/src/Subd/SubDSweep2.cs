using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;


// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.

namespace Flexibility.Gh.Subd
{
    /// <summary>
    /// Sweeps shape curves along two rails into a SubD. Both rails share the same U point count.
    /// </summary>
    public class SubDSweep2 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubDSweep2()
          : base("SubDSweep2", "SubDSweep2",
            "Flexibility.Gh\n\f Sweep1",
            "Flexibility.Gh", "SubD")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("rail1", "r1", "rail1", GH_ParamAccess.item);
            pManager.AddCurveParameter("rail2", "r2", "rail12", GH_ParamAccess.item);
            pManager.AddCurveParameter("shape", "shape", "shape", GH_ParamAccess.list);
            pManager.AddIntegerParameter("divisionsU", "divU", "divisionsU", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("divisionsV", "divV", "divisionsV", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("addcorner?", "corner?", "addcorner", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Closed?", "Closed?", "Closed", GH_ParamAccess.item, false);



        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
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
            Curve rail1 = null;
            Curve rail2 = null;
            List<Curve> shp = new List<Curve>();
            var udiv = 7;
            var vdiv = 7;
            var corner = false;
            var close = false;


            da.GetData(0, ref rail1);
            da.GetData(1, ref rail2);
            da.GetDataList(2, shp);
            da.GetData(3, ref udiv);
            da.GetData(4, ref vdiv);
            da.GetData(5, ref corner);
            da.GetData(6, ref close);



            SubD result = null;


            List<NurbsCurve> nc = new List<NurbsCurve>();

            foreach (Curve c in shp)
                nc.Add(NurbsCurve.CreateSubDFriendly(c, vdiv, c.IsClosed));



            // Both rails get udiv points so their structure matches. Each rail keeps its own
            // closedness. A missing rail is null and fails on IsClosed.
            NurbsCurve rc1 = NurbsCurve.CreateSubDFriendly(rail1, udiv, rail1.IsClosed);
            NurbsCurve rc2 = NurbsCurve.CreateSubDFriendly(rail2, udiv, rail2.IsClosed);


            // The argument order is close, then corner, after the rails and shapes.
            result = SubD.CreateFromSweep(rc1, rc2, nc, close, corner);


            da.SetData(0, result);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubDsweep2;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this identity in saved definitions. Changing it orphans existing
            // instances of the component.
            get { return new Guid("0E57645B-CCFD-4124-B569-507AD00E012E"); }
        }
    }
}
