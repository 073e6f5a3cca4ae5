using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Panel
{
    public class Points_TwistedBox : GH_Component
    {
        /// <summary>
        ///   Initializes a new instance of the Points_TwistedBox class.
        /// </summary>
        public Points_TwistedBox()
          : base("Points TwistedBox", "PointsTwistedBox", "Flexibility\n" + "\u000C" + " Points TwistedBox"
              , "Flexibility", "Panel") { }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        ///   Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);
        }

        /// <summary>
        ///   Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("TwistedBox", "TwistedBox", "TwistedBox", GH_ParamAccess.item);
            pManager.AddTextParameter("Code", "Code", "code for TwistedBox", GH_ParamAccess.item);
        }

        /// <summary>
        ///   This is the method that actually does the work.
        /// </summary>
        /// <param name="da">
        ///   The DA object can be used to retrieve data from input parameters and
        ///   to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // The Code output is scripting text that rebuilds the same box using the same point
            // reordering. It is emitted before the inputs are read, so it is produced even when
            // the box construction fails.
            string forScripting = "using SquishyXMorphs;\r\nusing System.Drawing;\r\nusing XformComponents;" +
                                  "  if(pts.Count!=0){\r\n var newPts = new Point3d[]\r\n  {\r\npts[0], pts[1], pts[4], pts[6], pts[3], pts[2], pts[5], pts[7]\r\n};\r\n\r\n" +
                                  " var twistedBox = new GH_TwistedBox(newPts);\r\n  A=twistedBox;}  "; 
            da.SetData(1, forScripting);

            var ptsList = new System.Collections.Generic.List<Point3d>();
            da.GetDataList(0, ptsList);
            // The eight input points are reordered into the corner order GH_TwistedBox expects.
            // Input indices 0,1,4,6,3,2,5,7 fill slots 0 through 7. At least eight points are
            // required, because fewer throws on the index access.
            var newPts = new Point3d[] { ptsList[0],ptsList[1],ptsList[4],ptsList[6],
                                         ptsList[3], ptsList[2], ptsList[5], ptsList[7] };
            var t_box = new SquishyXMorphs.GH_TwistedBox(newPts);
            da.SetData(0, t_box);
        }

        /// <summary>
        ///   Provides an Icon for every component that will be visible in the User Interface.
        ///   Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Points_TwistedBox; }
        }

        /// <summary>
        ///   Each component must have a unique Guid to identify it.
        ///   It is vital this Guid doesn't change otherwise old ghx files
        ///   that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("EC0407A2-26FC-459B-A684-C65EEDB6601E"); }
        }
    }
}
