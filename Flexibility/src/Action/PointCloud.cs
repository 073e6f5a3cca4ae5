/*
 * Turns a list of input points into one RhinoCommon point cloud for Grasshopper. SolveInstance
 * reads the points, passes them to PointsToCloud and outputs the cloud as a single generic item.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Flexibility.Properties;
using System.Windows.Forms;
using Application = Rhino.RhinoApp;
using Point = Rhino.Geometry.Point;

namespace Flexibility.action
{
    public class PointCloud : GH_Component
    {
        public PointCloud()
          : base("PointCloud", "PointCloud",
          "Flexibility\n" + "\f PointCloud",
          "Flexibility", "Action")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access makes the whole point list arrive in one SolveInstance call, so one
            // cloud is built per list.
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Generic output, since the cloud is emitted as a raw RhinoCommon object.
            pManager.AddGenericParameter("PointCloude", "pCloud", "PointCloude", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var pt = new List<Point3d>();
            // The return value is not checked, so missing input leaves the list empty and an empty
            // cloud is still output.
            DA.GetDataList(0, pt);
            var rc = PointsToCloud(pt);
            DA.SetData(0, rc);
        }
        /// <summary>
        /// Builds a cloud with only locations; an empty list gives an empty cloud.
        /// </summary>
        public Rhino.Geometry.PointCloud PointsToCloud(List<Point3d> pts)
        {
            return new Rhino.Geometry.PointCloud(pts.ToList());

        }
        #region Properties
        protected override System.Drawing.Bitmap Icon => Resources.PointCloude;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Grasshopper finds the component in saved files by this fixed id.
        /// </summary>
        public override Guid ComponentGuid => new Guid("18E849BD-899E-4F09-86C3-6F963223AB7D");
        #endregion Properties
    }
}
