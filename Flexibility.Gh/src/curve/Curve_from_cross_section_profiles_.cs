/*
 * Builds curves that run across a series of profile curves by chaining matching points from one
 * profile to the next. The first profile is divided by the Count input. For each later profile,
 * every point is the closest point to its counterpart on the previous profile, so the result
 * depends on the input order of the profiles. The points are then regrouped so that each group
 * holds one matching point from every profile. intcrv interpolates each group into a curve with
 * the chosen knot style, degree and closure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;
/// <summary>
/// input  to select curves with asceding order 
/// </summary>
namespace Flexibility.Gh.curve
{
    public class Curve_from_cross_section_profiles_ : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Flexibility.Gh.curve.Curve_from_cross_section_profiles_ class.
        /// </summary>
        public Curve_from_cross_section_profiles_()
          : base("Curve from cross section2", "Curve cross sec2",
              "Flexibility.Gh\n\f Curve from cross section profiles+ by divide point",
              "Flexibility.Gh", "Curve")
        {
        }

        /// <summary>
        /// decleration  Input
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "Count", "Count of Curve section?", GH_ParamAccess.item,12);
            pManager.AddIntegerParameter("KnotStyle", "KnotSt", "KnotStyle", GH_ParamAccess.item, 2);

            Grasshopper.Kernel.Parameters.Param_Integer parameter = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[2];
            parameter.AddNamedValue("Uniform Spacing", 0);
            parameter.AddNamedValue("Chord Spacing  ", 1);
            parameter.AddNamedValue("Sqrt(Chord) Spacing", 2);

            pManager.AddIntegerParameter("Degree", "Degree", "Degree", GH_ParamAccess.item,5);
            pManager.AddBooleanParameter("Close?", "Close", "Close Curves?", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// decleration  output
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.tree);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> Curves = new List<Curve>();
            // KntStyle holds the Count input at index 1, which is the number of segments used to
            // divide the first curve. knotstyle holds the knot style code.
            int KntStyle = 8;
            int knotstyle = 2;
            int Dgree = 5;
            bool Cls = true;


            da.GetDataList(0, Curves);
            da.GetData(1, ref KntStyle);
            da.GetData(2, ref knotstyle);
            da.GetData(3, ref Dgree);
            da.GetData(4, ref Cls);

            if (Cls)
                base.Message = "Close Curve" ;
            else
                base.Message = "Open Curve";


            List<Curve> Crvese = new List<Curve>();

            double t = 0.0;
            // Division parameters come only from the first curve, and their count fixes how many
            // cross curves are produced.
            var oCrvPars = Curves[0].DivideByCount(KntStyle, true);

            var Pars = oCrvPars.ToList();
            var PrePars = new List<double>(Pars);
            var tree = new Grasshopper.DataTree<Point3d>();
            for (int i = 0; i < Curves.Count; i++) 
            {
                List<double> NewPars = new List<double>();
                List<Point3d> NewPts = new List<Point3d>();
                // PrePars holds the parameters found on the previous curve. On the first pass it
                // is the division parameters themselves.
                PrePars = Pars;
                for (int j = 0; j < PrePars.Count; j++)
                {
                    if (i == 0)
                    {
                        NewPts.Add(Curves[0].PointAt(oCrvPars[j]));
                        NewPars.Add(oCrvPars[j]);


                    }
                    else
                    {
                         // Chaining example: point 3 on curve 2 is the closest point on curve 2 to
                         // point 3 of curve 1, which was itself the closest point to point 3 of
                         // curve 0. Each match is therefore measured from the neighbouring
                         // profile, not from the first curve.
                         Curves[i].ClosestPoint(Curves[i - 1].PointAt(PrePars[j]), out t);
                        NewPts.Add(Curves[i].PointAt(t));
                        NewPars.Add(t);

                    }
                }
                // Branch i of tree holds the points on curve i, in division order.
                var path = new Grasshopper.Kernel.Data.GH_Path(i);
                tree.AddRange(NewPts, path);
                // The parameters just found become the lookup parameters for the next curve.
                Pars = NewPars;
            }
            var tree2 = new Grasshopper.DataTree<Point3d>();
            // Transposes tree: branch k of tree2 takes the k-th point from every curve, ordered by
            // curve index, and that branch becomes one interpolated cross curve.
            for (int k = 0; k < oCrvPars.Length; k++)
            {
                List<Point3d> a = new List<Point3d>();
                for (int i = 0; i < tree.BranchCount; i++)
                {
                    var path2 = new Grasshopper.Kernel.Data.GH_Path(i);
                    a.Add(tree[path2, k]);

                }
                // The branch is filled before intcrv runs, because intcrv appends the first point
                // to this same list when closing the curve.
                tree2.AddRange(a, new Grasshopper.Kernel.Data.GH_Path(k));
                Crvese.Add(intcrv(a, knotstyle, Dgree, Cls));
            }

            da.SetDataList(0, Crvese);
            da.SetDataTree(1, tree2);

        }

        /// <summary>
        /// export curve
        /// </summary>
        Curve intcrv(List<Point3d> pt, int KnotStyle, int Degree, bool close)
        {

            // Closing repeats the first point at the end, so the periodic knot styles chosen below
            // receive a closed point sequence.
            if (close)
                pt.Add(pt[0]);

            // Any value other than 0 or 1, including out-of-range input, falls back to square-root
            // chord spacing; periodic styles are used only for closed curves.
            var ktstl = CurveKnotStyle.Uniform;
            if (KnotStyle == 0)
                ktstl = close ? CurveKnotStyle.UniformPeriodic : CurveKnotStyle.Uniform;
            else if (KnotStyle == 1)
                ktstl = close ? CurveKnotStyle.ChordPeriodic : CurveKnotStyle.Chord;
            else
                ktstl = close ? CurveKnotStyle.ChordSquareRootPeriodic : CurveKnotStyle.ChordSquareRoot;

            // The interpolated curve passes through every point in the list and uses Degree as
            // given.
            return Curve.CreateInterpolatedCurve(pt, Degree, ktstl);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Curve_from_cross_section_profiles_;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("12FFDEC1-59E2-4B58-B860-5EBC71CD48C9"); }
        }
        /// <summary>
        /// Places the component in the seventh exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
    }

}
