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
    /// Sweeps one or more shape curves along a single rail into a SubD, with an optional roadlike
    /// normal.
    /// </summary>
    public class SubDSweep1 : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubDSweep1()
          : base("SubDSweep1", "SubDSweep1",
            "Flexibility.Gh\n\f SubDSweep1",
            "Flexibility.Gh", "SubD")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("rail", "r", "rail", GH_ParamAccess.item);
            pManager.AddCurveParameter("shape", "shape", "shape", GH_ParamAccess.list);
            pManager.AddIntegerParameter("divisionsU", "divU", "divisionsU", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter("divisionsV", "divV", "divisionsV", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("addcorner?", "corner?", "addcorner", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Closed?", "Closed?", "Closed", GH_ParamAccess.item, false);
            pManager.AddVectorParameter("RoadlikeNormal", "RoadlikeN", "RoadlikeNormal", GH_ParamAccess.item);

            // Only the normal is optional. Its presence, not its value, chooses the sweep mode
            // below.
            pManager[6].Optional = true;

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


            Curve rail = null;
            List<Curve> shp = new List<Curve>();
            var udiv = 7;
            var vdiv = 7;
            var corner = false;
            var close = false;
            Vector3d roadlikeNormal = new Vector3d();

            da.GetData(0, ref rail);
            da.GetDataList(1, shp);
            da.GetData(2, ref udiv);
            da.GetData(3, ref vdiv);
            da.GetData(4, ref corner);
            da.GetData(5, ref close);
            da.GetData(6, ref roadlikeNormal);


            SubD result = null;


            List<NurbsCurve> nc = new List<NurbsCurve>();




            foreach (Curve c in shp)
                nc.Add(NurbsCurve.CreateSubDFriendly(c, vdiv, c.IsClosed));



            // The rail is rebuilt with udiv points, and each shape with vdiv points. A missing
            // rail leaves it null, and the IsClosed access then fails.
            NurbsCurve rc = NurbsCurve.CreateSubDFriendly(rail, udiv, rail.IsClosed);

            // GetData returns false when no normal is supplied. In that case the sweep runs
            // without the roadlike frame and passes an unset vector.
            if (!da.GetData(6, ref roadlikeNormal))
                result = SubD.CreateFromSweep(rc, nc, close, corner, false, new Vector3d(Vector3d.Unset));
            else
                result = SubD.CreateFromSweep(rc, nc, close, corner, true, roadlikeNormal);


            da.SetData(0, result);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubDsweep1;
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
            get { return new Guid("0E57685B-CCFD-4194-B568-507AD00E018E"); }
        }
    }
}
