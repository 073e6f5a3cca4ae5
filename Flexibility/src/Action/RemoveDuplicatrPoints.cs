using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;


namespace Flexibility.action
{
    public class RemoveDuplicatrPoints : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the RemoveDuplicatrPoints class.
        /// </summary>
        public RemoveDuplicatrPoints()
          : base("Remove Duplicatr Points", "Remove Dup Points",
              "Flexibility\n "+"\f"+" Remove Duplicate Points",
              "Flexibility", "Action")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {

            List<Point3d> pts = new List<Point3d>();
            da.GetDataList(0, pts);
            string bf = pts.Count.ToString();
            HashSet<Point3d> hashes = new HashSet<Point3d>();
            List<Point3d> list = new List<Point3d>();

            foreach (Point3d point in pts)
            {
                // Point3d equality is exact on all three coordinates, so points a tolerance apart
                // are both kept.
                if (!hashes.Contains(point))
                {
                    hashes.Add(point);
                    list.Add(point);
                }
            }

            // The set is output, not the ordered list; enumeration order of a HashSet is not
            // guaranteed to match input order.
            da.SetDataList(0, hashes);
            // Count of distinct points, e.g. 4 input points with one repeat gives before=4,
            // After=3.
            string af = hashes.Count.ToString();
            this.Message = "\f" + "before=" + bf + "\f" + "After=" + af;
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Properties.Resources.dup_Point;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("011AD90A-88A8-45A9-B16F-66B5FA3606C3"); }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
    }
}
