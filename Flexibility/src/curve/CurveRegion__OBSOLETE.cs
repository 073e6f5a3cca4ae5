using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using Grasshopper.Kernel.Parameters;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Geometry.Collections;
using System.Drawing;
using System.Linq;


namespace Flexibility.curve
{
    /// <summary>
    /// This component tries to sample global region property as well
    /// But it's very unstable
    /// </summary>

    [Obsolete("This component is obsolete.")]
    public class CurveRegion__OBSOLETE : GH_Component
    {

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar while files that use it still
        /// load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Initializes a new instance of the CurveRegion__OBSOLETE class.
        /// </summary>
        public CurveRegion__OBSOLETE()
          : base("CurveRegion2", "CurveRegion+",
              "Flexibility\n\f CurveRegion+ pts",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.list);
            pManager.AddPlaneParameter("plane", "Plane", "plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddPointParameter("Points", "Pts", "Points in boundry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("combineRegions", "combineRg", "combineRegions", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.list);
            
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curves = new List<Curve>();
            Plane cplane = new Plane();
            List<Point3d> pointsC = new List<Point3d>();
            bool combineRegion = false;

            da.GetDataList(0, curves);           
            da.GetData(1, ref cplane);
            da.GetDataList(2, pointsC);           
            da.GetData(3, ref combineRegion);


            // The boolean regions are computed in cplane, and pointsC picks which regions are
            // kept; combineRegion merges regions that touch.
            CurveBooleanRegions cbr =  Curve.CreateBooleanRegions(curves, cplane, pointsC, combineRegion, DocumentTolerance());

            List<Curve> outCurves = new List<Curve>();

            // A null result leaves the output unset, with no warning.
            if(cbr != null)
            {
                for (int i = 0; i < cbr.RegionCount; i++)
                {
                    // A region may have more than one boundary curve, such as holes, and all of
                    // them are flattened into one list.
                    outCurves.AddRange(cbr.RegionCurves(i));

                }
                da.SetDataList(0, outCurves.ToArray());
            }

           


        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
              
               return Properties.Resources.CurveRegion_;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A3C9C917-4690-42C4-B672-240AC5D5E389"); }
        }
    }
}
