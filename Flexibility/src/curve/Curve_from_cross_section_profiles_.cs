using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using System.Drawing;
using Rhino.Geometry;
using System.Windows.Forms;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;

namespace Flexibility.curve
{
    public class Curve_from_cross_section_profiles_: GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Curve_from_cross_section_profiles+ class.
        /// </summary>
        public Curve_from_cross_section_profiles_()
          : base("Curve from cross section2", "Curve cross sec2",
              "Flexibility\n\f Curve from cross section profiles+ by divide point",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddCurveParameter("Curves", "Crv", "Curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "C?", "Count of Curve section?",GH_ParamAccess.item,12);
            pManager.AddIntegerParameter("KnotStyle", "Kn", "KnotStyle", GH_ParamAccess.item,2);
            Grasshopper.Kernel.Parameters.Param_Integer p = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[2];
            p.AddNamedValue("Uniform Spacing", 0);
            p.AddNamedValue("Chord Spacing  ", 1);
            p.AddNamedValue("Sqrt(Chord) Spacing", 2);
            pManager.AddIntegerParameter("Degree", "D", "Degree of Out Curves",GH_ParamAccess.item,5);
            pManager.AddBooleanParameter("Close?", "Cl?", "Close Curves?",GH_ParamAccess.item,true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crv", "Curves", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.tree);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Declare a variable for the input Crv.crv
            List<Curve> crv = new List<Curve>();
            int count = 8;
            int KnotStyle = 2;
            int deg = 5;
            bool close = true;
            // Use the DA object to retrieve the data inside the first input parameter.
            // If the retieval fails (for example if there is no data) we need to abort.
            if (!da.GetDataList(0, crv)) return;
            if (!da.GetData(1, ref count)) return;
            if (!da.GetData(2, ref KnotStyle)) return;
            if (!da.GetData(3, ref deg)) return;
            if (!da.GetData(4, ref close)) return;

            if (close) Message =  "Close Curve" ;
            else       Message=   "Open Curve" ;
            List<Curve> crvOut = new List<Curve>();


            // Calculating Divide Point
            double p = 0;
            // Splits the first profile into count segments, giving count + 1 parameters including
            // both ends; with count 12 every profile yields 13 points.
            double[] t = crv[0].DivideByCount(count, true);
            List<double> t0 = t.ToList();
            List<double> t1 = new List<double>(t0);

            DataTree<Point3d> newPt0 = new DataTree<Point3d>();
            // Each profile after the first is sampled at the closest points to the previous
            // profile's samples, so matching points follow one another down the series instead of
            // all being projected from the first profile.
            for (int i = 0; i < crv.Count; i++)
            {
                List<double> tt1 = new List<double>();
                List<Point3d> newPt = new List<Point3d>();
                // t1 only reads the previous profile's parameters here, which t0 holds after the
                // reassignment at the end of the loop.
                t1 = t0;
                for (int l = 0; l < t1.Count; l++)
                {

                    // The first profile keeps its own division parameters; every later one has
                    // none of its own until found through the previous profile.
                    if (i == 0)
                    {
                        newPt.Add(crv[0].PointAt(t[l]));
                        tt1.Add(t[l]);
                    }
                    else
                    {
                        // The parameter comes from the previous curve, so it must be evaluated on
                        // crv[i - 1], not on crv[i].
                        crv[i].ClosestPoint(crv[i - 1].PointAt(t1[l]), out p);
                        newPt.Add(crv[i].PointAt(p));
                        tt1.Add(p);
                    }

                }

                // Branch i holds the count + 1 points of profile i, in the order of the division
                // of the first profile.
                GH_Path path = new GH_Path(i);
                newPt0.AddRange(newPt, path);
                // The next profile projects from this profile's points, so errors can build up
                // along a long series of profiles.
                t0 = tt1;
            }

            DataTree<Point3d> newPt1 = new DataTree<Point3d>();
            // Transposes the tree: branch i collects the i-th point of every profile, one point
            // per profile, and that row is then interpolated into one output curve.
            for (int i = 0; i < t.Length; i++)
            {
                List<Point3d> ptx = new List<Point3d>();
                for (int j = 0; j < newPt0.BranchCount; j++)
                {
                    GH_Path path = new GH_Path(j);
                    // Every branch has exactly t.Length items because each profile was sampled
                    // the same number of times.
                    ptx.Add(newPt0[path, i]);
                }
                newPt1.AddRange(ptx, new GH_Path(i));
                // intcrv may append the first point to ptx when closing, so the point tree already
                // holds ptx by reference and can show that extra point.
                crvOut.Add(intcrv(ptx, KnotStyle, deg, close));
            }
            // Finally assign the curves and points to the output parameters.
            da.SetDataList(0, crvOut);
            da.SetDataTree(1, newPt1);
        }

        // ________________________________________________________________________ Code

        Curve intcrv(List<Point3d> pt, int KnotStyle, int Degree, bool close)
        {

            // close curve
          
            if (close)
                pt.Add(pt[0]);

            // Any KnotStyle other than 0 or 1 falls through to the square root chord style, which
            // is also the default.
            CurveKnotStyle knotStyle = 0;
           
            if (KnotStyle == 0)
                knotStyle = close ? CurveKnotStyle.UniformPeriodic : CurveKnotStyle.Uniform;
            else if (KnotStyle == 1)
                knotStyle = close ? CurveKnotStyle.ChordPeriodic : CurveKnotStyle.Chord;
            else
                knotStyle = close ? CurveKnotStyle.ChordSquareRootPeriodic : CurveKnotStyle.ChordSquareRoot;

       

            // Periodic knot styles are used only when the curve is closed.
            return Curve.CreateInterpolatedCurve(pt, Degree, knotStyle);
        }
        //___________________________________________________________________________

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
               return Properties.Resources.Curve_from_cross_section_profiles_;
          
            }
        }

        public override GH_Exposure Exposure
        {
            // Places the component in the seventh exposure group of the Curve panel.
            get { return GH_Exposure.septenary; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("12FFDEC1-59E2-4B58-B860-5EBC71CD48C9"); }
        }
    }
}
