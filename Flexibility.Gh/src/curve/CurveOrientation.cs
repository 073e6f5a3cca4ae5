using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Describes, as a logical quantity for topological operations on closed planar curves, whether the curve's interior is to the left or right.
/// </summary>

namespace Flexibility.Gh.curve
{
    /// <summary>
    /// Reports whether a closed curve runs clockwise or counter-clockwise as seen in the given
    /// plane.
    /// </summary>
    public class CurveOrientation : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Flexibility.Gh.curve.CurveOrientation class.
        /// </summary>
        public CurveOrientation()
          : base("CurveOrientation", "CurveOrientation",
              "Flexibility.Gh\n\f CurveOrientation",
              "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// decleration  Input
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
        pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
        // Orientation is measured against this plane's normal, so flipping the plane swaps
        // clockwise and counter-clockwise.
        pManager.AddPlaneParameter("Plane", "P", "plane", GH_ParamAccess.item, Plane.WorldXY);
        }

        /// <summary>
        /// decleration  output
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
          pManager.AddGenericParameter("CurveOrientation", "CurveOrientation", "CurveOrientation", GH_ParamAccess.item);
        pManager.AddGenericParameter("Value", "Value", "CounterClockwise= 1/ Clockwise = -1/ Undefined = 0", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve Crv = null;
            Plane plane = new Plane();

            da.GetData(0, ref Crv);
            da.GetData(1, ref plane);

          


            var CrvNurbs = Crv.ToNurbsCurve();
            var orientation = CrvNurbs.ClosedCurveOrientation(plane);
            var outpt = orientation;
            // An enum's hash code is its underlying integer, giving 1 for counter-clockwise, -1
            // for clockwise and 0 for undefined, as the output description states.
            var outValue = orientation.GetHashCode();



            da.SetData(0, outpt);
            da.SetData(1, outValue);
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Curve_oriention;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("E2B1ED8C-54A1-4AE8-94B1-1EDC2C01DA2D"); }
        }
    }
}
