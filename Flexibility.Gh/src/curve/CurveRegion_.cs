using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Linq;
using System.Windows.Forms;


/// <summary>
/// curveregion+ that returns the regions of the curves that contain the given points.
/// </summary>
namespace Flexibility.Gh.curve
{
    /// <summary>
    /// Splits planar curves into boolean regions, keeping only regions that contain the given
    /// points.
    /// </summary>
    public class CurveRegion_ : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Flexibility.Gh.curve.CurveRegion_ class.
        /// </summary>
        public CurveRegion_()
          : base("CurveRegion2", "CurveRegion+",
              "Flexibility.Gh\n\f CurveRegion+ pts",
              "Flexibility.Gh", "Curve")
        {
        }

       

        /// <summary>
        /// decleration  Input
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.list);
            pManager.AddPlaneParameter("plane", "Plane", "plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddPointParameter("Points", "Pts", "Points in boundry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("combineRegions", "combineRg", "combineRegions", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// decleration  output
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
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
            List<Curve> curvese = new List<Curve>();
            Plane plane = new Plane();
           List<Point3d> pts = new List<Point3d>();
            bool combine = false;

            da.GetDataList(0, curvese);
            da.GetData(1, ref plane);
            da.GetDataList(2, pts);
            da.GetData(3, ref combine);
          
            
            // With combine false each enclosed area is its own region; with true, adjacent regions
            // are merged.
            CurveBooleanRegions results = Curve.CreateBooleanRegions(curvese, plane, pts,combine, DocumentTolerance());


            List<Curve> Curves = new List<Curve>();

            // On a null result no output is set, so the output stays empty.
            if (results != null)
            {
                for (int i = 0; i < results.RegionCount; i++ )
                {
                    // A region may have several boundary curves, such as an outer loop and holes,
                    // and all of them are flattened into one list, losing the grouping.
                    Curves.AddRange(results.RegionCurves(i));
                }
               

                da.SetDataList(0, Curves.ToArray());
            }


        }



        
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.CurveRegion_;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A3C9C917-4690-42C4-B672-240AC5D5E389"); }
        }
    }
}
