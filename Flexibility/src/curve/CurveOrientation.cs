using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Linq;


namespace Flexibility.curve
{
    public class CurveOrientation : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveOrientation class.
        /// </summary>
        public CurveOrientation()
          : base("Curve Orientation", "CurveOrientation",
              "Flexibility\n\f CurveOrientation",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "plane", GH_ParamAccess.item, Plane.WorldXY);
             
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("CurveOrientation", "O", "CurveOrientation", GH_ParamAccess.item);
            pManager.AddGenericParameter("Value", "V", "CounterClockwise= 1/ Clockwise = -1/ Undefined = 0", GH_ParamAccess.item);
            
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
      protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;
            Plane plane = new Plane();
            // Retrieval results are not checked, so with no curve input crv stays null when it is
            // used below.
            da.GetData(0, ref crv);
            da.GetData(1, ref plane);

            // Orientation is measured when the curve is viewed against the given plane, and is
            // only defined for closed curves.
            var orientation0 = crv.ToNurbsCurve().ClosedCurveOrientation(plane);
            var oriOut = orientation0;
            // The hash code of an enum is its underlying integer value, so the output matches the
            // CounterClockwise 1, Clockwise -1, Undefined 0 mapping in the description.
            var valOut = orientation0.GetHashCode();
            da.SetData(0, oriOut);
            da.SetData(1, valOut);
        }

      
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Curve_oriention;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("E2B1ED8C-54A1-4AE8-94B1-1EDC2C01DA2D"); }
        }
    }
}
