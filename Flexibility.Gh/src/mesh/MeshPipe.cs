using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;


namespace Flexibility.Gh.mesh
{
    /// <summary>
    /// Pipes a curve with a mesh; an optional segment count splits the pipe length into equal
    /// parts.
    /// </summary>
    public class MeshPipe : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the MeshPipe class.
        /// </summary>
        public MeshPipe()
          : base("MeshPipe", "MeshPipe",
              "Flexibility.Gh" + "\n\f" + " MeshPipe",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "curve", "curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 0.855);
            pManager.AddIntegerParameter("Accuracy", "Ac", "Accuracy", GH_ParamAccess.item, 30);
            pManager.AddIntegerParameter("Segment", "Segment", "Segment", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("faceted", "faceted", "faceted", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Lsegment", "Lsegment", "Lsegment", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Cap", "Cap", "Cap", GH_ParamAccess.item, 2);

            // Lsegment is optional; when it is absent, no length intervals are passed and the pipe
            // is not split along its length.
            pManager[5].Optional = true;


            // Cap values follow MeshPipeCapStyle: 0 none, 1 flat, 2 box, 3 dome.
            Grasshopper.Kernel.Parameters.Param_Integer param = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[6];
            param.AddNamedValue("None", 0);
            param.AddNamedValue("Flat", 1);
            param.AddNamedValue("Box", 2);
            param.AddNamedValue("Dome", 3);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;
            double radius = 0.86;
            int accuracy = 30;
            int no = 8;
            bool faced = false;
            int cap = 1;
            int n = 8;


            da.GetData(0, ref crv);
            da.GetData(1, ref radius);
            da.GetData(2, ref accuracy);
            da.GetData(3, ref no);
            da.GetData(4, ref faced);


            var isA = da.GetData(5, ref n);
            // Reparametrizing to [0,1] lets the even fractions below line up with curve
            // parameters; this changes the input curve in place.
            number.rp(ref crv);

            da.GetData(6, ref cap);

            List<Rhino.Geometry.Interval> con = new List<Rhino.Geometry.Interval>();
            var num = new List<double>();


            // Sets the step for n equal parts; with n = 4 the steps are 0, 0.25, 0.5, 0.75, 1.0,
            // which become intervals [0,0.25]…[0.75,1].
            double i2 = (double)1 / n;
            double total = 0;
            num.Add(0);



            if (isA)
            {
                for (int i = 0; i < n; i++)
                {
                    total = total + i2;
                    num.Add(total);
                }
                con = number.consecutive(num);

            }


            // The integer cap is cast straight to MeshPipeCapStyle, so values beyond the named
            // ones are passed through unchecked.
            Rhino.Geometry.Mesh pipe = Rhino.Geometry.Mesh.CreateFromCurvePipe(crv, radius, no, accuracy, (Rhino.Geometry.MeshPipeCapStyle)cap, faced, con);

            da.SetData(0, pipe);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.meshPipe;


            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("F7BF0019-A5B9-4E16-9B06-9E22F9236E44"); }
        }

        /// <summary>
        /// Helpers for building pipe length intervals and resetting the curve domain.
        /// </summary>
        public static class number
        {

            /// <summary>
            /// Turns sorted breakpoints into adjacent intervals; n points give n-1 intervals, and
            /// fewer than two give an empty list.
            /// </summary>
            public static List<Interval> consecutive(List<double> number)
            {
                List<Interval> subnum = new List<Interval>();
                for (int i = 1; i < number.Count; i++)
                    subnum.Add(new Interval(number[i - 1], number[i]));

                return subnum;
            }

            public static void rp(ref Curve curve)
            {
                Interval domain = new Interval(0, 1);
                curve.Domain = domain;

            }



        }

    }

}
