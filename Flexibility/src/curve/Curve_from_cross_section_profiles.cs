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
    public class Curve_from_cross_section_profiles : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Curve_from_cross_section_profiles class.
        /// </summary>
        public Curve_from_cross_section_profiles()
          : base("Curve from cross section profiles", "Curve cross sec prof",
              "Flexibility\n\f Curve from cross section profiles",
              "Flexibility", "Curve")
        {
        

        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            pManager.AddLineParameter("SectionLines", "SecLine"," SectionLines", GH_ParamAccess.item);
            pManager.AddVectorParameter("normal Vec", "norm ","normal  Vector ", GH_ParamAccess.item,Vector3d.ZAxis);
            pManager.AddIntegerParameter("KnotStyle", "Kn", "KnotStyle", GH_ParamAccess.item,2);
            
            Grasshopper.Kernel.Parameters.Param_Integer p = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[3];
            p.AddNamedValue("Uniform Spacing", 0);
            p.AddNamedValue("Chord Spacing  ", 1);
            p.AddNamedValue("Sqrt(Chord) Spacing", 2);
            pManager.AddIntegerParameter("Degree", "De", "Degree",GH_ParamAccess.item,5);
            pManager.AddBooleanParameter("Close?", "Cl?", "Close Curves?",GH_ParamAccess.item,true);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);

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
            Line sectionLine = new Line();
            Vector3d normVect = new Vector3d();
            int KnotStyle = 2;
            int Degree = 5;    
            bool close = true;
            // Use the DA object to retrieve the data inside the first input parameter.
            // If the retieval fails (for example if there is no data) we need to abort.
            if (!da.GetDataList(0, crv)) return;
            if (!da.GetData(1, ref sectionLine)) return;
            if (!da.GetData(2, ref normVect)) return;
            if (!da.GetData(3, ref KnotStyle)) return;
            if (!da.GetData(4, ref Degree)) return;
            if (!da.GetData(5, ref close)) return;

            // The message on the canvas shows the current Close? setting.
            if (close) this.Message =  "Close Curve" ;
            else      this.Message=  "Open Curve" ;

            // ________________________________________________ Code

            List<Point3d> crvPts = new List<Point3d>();
            // The plane passes through the line start, with its X axis along the line and normVect
            // as the second direction, so the section is cut along the line and spanned toward the
            // normal.
            var plan = new Plane(sectionLine.PointAt(0), new Vector3d(sectionLine.PointAt(1) - sectionLine.PointAt(0)),normVect);

            // Calculate the intersections
            foreach (var curve in crv)
            {
                // Takes only the first intersection of each curve with the section plane; a curve
                // that misses the plane is skipped.
                var hits = Intersection.CurvePlane(curve, plan, DocumentTolerance());
                if (hits == null || hits.Count == 0) continue;
                var refPt = hits[0].ParameterA;

                // Points are kept in the order of the input curves, and that order sets the order
                // in which the result curve passes through them.
                crvPts.Add(curve.PointAt(refPt));
            }

            // The point list is given to intcrv directly, so a closed curve also adds the repeated
            // first point to the Points output.
            var resCrv = intcrv(crvPts, KnotStyle, Degree, close);

            // ____________________________________________________________
            // Finally assign the curve and points to the output parameters.
            da.SetData(0, resCrv);
            da.SetDataList(1, crvPts);          
        }

        // ________________________________________________________________________ Code

        public static Curve intcrv(List<Point3d> pt, int KnotStyle, int Degree, bool close)
        {
            // close curve

            if (close)
                pt.Add(pt[0]);

           

            CurveKnotStyle knotStyle = 0;

            // 0 is uniform, 1 is chord and any other value is square root chord spacing, periodic
            // when closed.
            if (KnotStyle == 0)
                knotStyle = close ? CurveKnotStyle.UniformPeriodic : CurveKnotStyle.Uniform;
            else if (KnotStyle == 1)
                knotStyle = close ? CurveKnotStyle.ChordPeriodic : CurveKnotStyle.Chord;
            else
                knotStyle = close ? CurveKnotStyle.ChordSquareRootPeriodic : CurveKnotStyle.ChordSquareRoot;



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


               return Properties.Resources.Curve_from_cross_section_profiles;

         
            }
        }
      
        public override GH_Exposure Exposure
        {
            // Places the component in the seventh exposure group of the Curve panel.
            get { return GH_Exposure.septenary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("75072888-4AFF-4B39-B966-3C0745DAA3F1"); }
        }
    }
}
