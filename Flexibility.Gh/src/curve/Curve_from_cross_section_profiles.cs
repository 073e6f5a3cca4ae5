using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Linq;
namespace Flexibility.Gh.curve
{
    /// <summary>
    /// this Component creates an interpolated curve through the points where the given curves 
    /// intersect the plane defined by the section line and the normal Vector
    /// </summary>
    public class Curve_from_cross_section_profiles : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Curve_from_cross_section_profiles class.
        /// </summary>
        public Curve_from_cross_section_profiles()
          : base("Curve from cross section profiles", "Curve cross sec prof",
              "Flexibility.Gh\n\f Curve from cross section profiles",
              "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// decleration  Input
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            // The section line gives the plane origin at its start and its direction as the
            // plane's X axis.
            pManager.AddLineParameter("SectionLines", "SecLine", " SectionLines", GH_ParamAccess.item);
            // Paired with the line direction to span the cutting plane, so it must not be parallel
            // to the section line.
            pManager.AddVectorParameter("normal Vec", "normal ", "normal  Vector ", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddIntegerParameter("KnotStyle", "KnotSt", "KnotStyle", GH_ParamAccess.item,2);

            Grasshopper.Kernel.Parameters.Param_Integer parameter = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[3];
            parameter.AddNamedValue("Uniform Spacing", 0);
            parameter.AddNamedValue("Chord Spacing  ", 1);
            parameter.AddNamedValue("Sqrt(Chord) Spacing", 2);
            
            pManager.AddIntegerParameter("Degree", "Degree", "Degree", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("Close?", "Close", "Close Curves?", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// decleration  output
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> Curves = new List<Curve>();
            Line LSecLine = new Line();
            Vector3d Vnormal = new Vector3d();
            int KntStyle =2;
            int Dgree = 5;
         bool Cls = true;

            da.GetDataList(0, Curves);
            da.GetData(1, ref LSecLine);
            da.GetData(2, ref Vnormal);
            da.GetData(3, ref KntStyle);
            da.GetData(4, ref Dgree);
            da.GetData(5, ref Cls);

            if(Cls )
                base.Message = "Close Curve";
            else
                base.Message = "Open Curve";


            // Reparameterising to 0..1 affects only LSecLineCrv; the plane below is built from the
            // Line itself, whose PointAt(0) and PointAt(1) are its two end points.
            Interval domain = new Interval(0, 1);
            var LSecLineCrv = LSecLine.ToNurbsCurve();
            LSecLineCrv.Domain= domain;
            List<Point3d> NewPts = new List<Point3d>();
            // The plane contains both the line direction and the normal vector; the plane normal
            // is their cross product.
            Plane plane = new Plane(LSecLine.PointAt(0), new Vector3d(LSecLine.PointAt(1) - LSecLine.PointAt(0)), Vnormal);
            dynamic t;
            foreach (var Crv in Curves)
            {


                // Only the first intersection event is used, so a profile crossing the plane more
                // than once contributes one point, and a profile that misses the plane is skipped
                // with a warning.
                var events = Intersection.CurvePlane(Crv, plane, DocumentTolerance());
                if (events == null || events.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "A curve does not intersect the section plane and was skipped.");
                    continue;
                }
                t = events[0].ParameterA;
                NewPts.Add(Crv.PointAt(t));

            }
            // Points are interpolated in the order of the input curves, so the profiles must be
            // supplied in sequence along the result.
            var Crvese = intcrv(NewPts, KntStyle, Dgree, Cls);
            da.SetData(0,Crvese);
            da.SetDataList(1, NewPts);
        }
        /// <summary>
        /// export curve
        /// </summary>
        public static Curve intcrv(List<Point3d> pt, int KnotStyle, int Degree, bool close)
        {

            // Appends the first point again so the periodic interpolation closes on it; this adds
            // a point to the caller's list, so NewPts is output with the duplicated point.
            if (close)
                pt.Add(pt[0]);

            // Any value other than 0 or 1 falls back to square-root chord spacing; the periodic
            // styles are used only when the curve is closed.
            var ktstl = CurveKnotStyle.Uniform;
            if (KnotStyle == 0)
                ktstl = close ? CurveKnotStyle.UniformPeriodic : CurveKnotStyle.Uniform;
            else if (KnotStyle == 1)
                ktstl = close ? CurveKnotStyle.ChordPeriodic : CurveKnotStyle.Chord;
            else
                ktstl = close ? CurveKnotStyle.ChordSquareRootPeriodic : CurveKnotStyle.ChordSquareRoot;

            return Curve.CreateInterpolatedCurve(pt, Degree, ktstl);
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Curve_from_cross_section_profiles;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("75072888-4AFF-4B39-B966-3C0745DAA3F1"); }
        }
        public override GH_Exposure Exposure => GH_Exposure.septenary;
    }
}
