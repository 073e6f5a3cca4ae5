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
    /// Rebuilds a list of points as a NURBS curve shaped so it converts cleanly to SubD.
    /// </summary>
    public class SubDFriendelyCurve : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubDFriendelyCurve()
          : base("SubDFriendelyCurve", "SubDFriendelyCrv",
            "Flexibility.Gh\n\f SubDFriendelyCurve",
            "Flexibility.Gh", "SubD")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Points", "Points", GH_ParamAccess.list);
            pManager.AddBooleanParameter("InterpolatePoints", "intpt?", "InterpolatePoints", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Periodic?", "Periodic?", "PeriodicCurve?", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Point3d> points = new List<Point3d>();
            var ip = true;
            var p = true;

            // An unconnected point input leaves the list empty, and that empty list is passed
            // straight to CreateSubDFriendly.
            da.GetDataList(0, points);
            da.GetData(1, ref ip);
            da.GetData(2, ref p);

            // ip chooses whether the curve passes through the points or treats them as control
            // points. p chooses a periodic, closed curve over an open one.
            NurbsCurve cu = NurbsCurve.CreateSubDFriendly(points, ip, p);

            da.SetData(0, cu);
        }
        /// <summary>
        /// Places the component in the sixth exposure group of the panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Subd_Curvefriendly;

            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper stores this identity in saved definitions. Changing it orphans existing
            // instances of the component.
            get { return new Guid("97B0D354-BDCF-49F4-933F-03AFDAEFC088"); }
        }
    }
}
