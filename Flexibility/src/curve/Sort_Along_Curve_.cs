using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using Flexibility.Properties;


namespace Flexibility.curve {
    public class Sort_Along_Curve_ : GH_Component {
        /// <summary>
        /// Initializes a new instance of the Sort_Along_Curve class.
        /// </summary>
        public Sort_Along_Curve_()
          : base("Sort Along Curve", "Sort Along Curve+",
              "Flexibility\n\f Sort Objects Along Curve",
              "Flexibility", "Curve") { }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {

            pManager.AddGenericParameter("list", "list", "List to Sort By Points and GuideCurve", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Points to sort", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "Crv", "Curve to sort along", GH_ParamAccess.item);
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {

            pManager.AddGenericParameter("list", "list", "Sorted List by GuideCurve", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", " Sorted Points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "Ix", "Point index map", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da) {
            var list = new List<object>();
            var list1 = new List<object>();
            var Points = new List<Point3d>();
            Curve Curve = null;

            var input_0 = da.GetDataList(0, list);
            da.GetDataList(1, Points);
            da.GetData(2, ref Curve);

            // Output 0 of the SortAlongCurve component holds the sorted points and output 1 holds
            // the original index of each one, so the two reads take them in that order.
            var sortresult_Item_1 = sort(Points, Curve)[0].AllData();
            var sortresult_Item_0 = sort(Points, Curve)[1].AllData();
            // The list input is optional, so output 0 is filled only when a list was supplied;
            // otherwise only points and indices are written.
            if (input_0) {
                // Each sorted index picks the list item at that position, so the list must be at
                // least as long as the points. For example, indices [2,0,1] on [a,b,c] give
                // [c,a,b].
                foreach (var i in sortresult_Item_0)
                    list1.Add(list[i]);
                da.SetDataList(0, list1);
            }
            da.SetDataList(1, sortresult_Item_1);
            da.SetDataList(2, sortresult_Item_0);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Sort_Along_Curve;
            }
        }

        /// <summary>
        /// The return type is dynamic so callers can index the output array and call AllData
        /// without casting.
        /// </summary>
        private dynamic sort(List<Point3d> B, Curve D) {
            var inputs = new object[] { B, D };
            // This looks up the Grasshopper component by name through NodeInCode, so the sorting
            // rule is whatever that component does.
            var component = Rhino.NodeInCode.Components.FindComponent("SortAlongCurve");

            if (component is null)
                return null;

            //Evaluate component
            string[] names;
            // Evaluate returns one data tree per output of the found component, in its output
            // order.
            var outputs = component.Evaluate(inputs, true, out names);

            var result = outputs;
            return result;
        }

        public override Guid ComponentGuid {
            get { return new Guid("F7BBAC22-89FD-46AA-9A82-F7E2C07C3223"); }
        }
    }
}
