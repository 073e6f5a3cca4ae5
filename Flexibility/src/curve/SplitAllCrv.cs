/*
 * Splits every input curve wherever it meets any other input curve. SolveInstance reads the
 * curves, the tolerance and the explode switch. When the switch is on, it first replaces each
 * polyline curve with its single line segments, then hands the list to splitAtIntersections. That
 * helper tests each unordered pair of curves once and collects the intersection parameters for
 * both curves of the pair. It then splits each curve at its own collected parameters, and curves
 * that touch nothing pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Flexibility.Properties;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.Display;
using System.Linq;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Runtime;
using Rhino.Geometry.Collections;
using System.Linq;
namespace Flexibility.curve
{
    public class SplitAllCrv : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SplitAllCrv class.
        /// </summary>
        public SplitAllCrv()
          : base("Split All Curve", "SplitAllCrv",
              "Flexibility\n\f SplitAllCrv",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crv", "Curves To Split All", GH_ParamAccess.list);
            // Defaults to the document tolerance, and the value is used as both the intersection
            // tolerance and the overlap tolerance.
            pManager.AddNumberParameter("Tolerance", "T?", "Tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("ExplodeCrv?", "ex?", "ExplodeCurvs If available Before Split", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves To Split All", GH_ParamAccess.list);
        }


        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> Crv = new List<Curve>();
            // Fallback only: GetData replaces it with the input value, whose default is the
            // document tolerance.
            double tol = 0.001;
            bool exC = false;
       
            da.GetDataList(0, Crv);
            da.GetData(1, ref tol);
            
            da.GetData(2, ref exC);
           

            if (exC == true)
            {
                List<Curve> c = new List<Curve>();

                for (int i = 0; i < Crv.Count; i++)
                {
                    string s = Crv[i].GetType().ToString();

                    // The exact runtime type name is compared, so only PolylineCurve instances are
                    // exploded and every other curve type, including PolyCurve, goes on whole.
                    if (s== "Rhino.Geometry.PolylineCurve")
                    {
                        // Rebuilds the curve as a PolylineCurve with the given tolerances, then
                        // reads it as a Polyline so each straight segment can be taken; a polyline
                        // through 4 points yields 3 line curves.
                        PolylineCurve polycurve1 = Crv[i].ToPolyline(0.0001, 0.00001, 0, 0);
                        Polyline pline2 = polycurve1.ToPolyline();

                        for (int j = 0; j < pline2.SegmentCount; j++)
                            c.Add(pline2.SegmentAt(j).ToNurbsCurve());
                 
                    }
                    else
                    {
                        c.Add(Crv[i]);

                    }
                    
                }
 
                // Splitting runs on the exploded list, so each segment is intersected with every
                // other segment and curve as a separate curve.
                da.SetDataList(0, splitAtIntersections(c, tol));

            }
            else
                da.SetDataList(0, splitAtIntersections(Crv, tol));


        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
              
                return Properties.Resources.SplitAllCrv;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get 
            { 
                return new Guid("314C022B-6B73-4E6B-880E-5C42899B02DA"); 
            }
        }

        static List<Curve> splitAtIntersections(List<Curve> crv, double tol)
        {
            // Holds one parameter list per curve, indexed by input position; an entry stays null
            // until that curve takes part in an intersection, and a null entry later lets the
            // curve pass through whole.
            List<double>[] ssparams = new List<double>[crv.Count];

            // find all intersections

            for (int i = 0; i < crv.Count - 1; i++)
            {
                // Starting j at i + 1 tests each unordered pair once: 3 curves give the pairs
                // (0,1), (0,2) and (1,2), so n curves cost n(n-1)/2 intersection calls.
                for (int j = i + 1; j < crv.Count; j++)
                {
                    CurveIntersections x = Intersection.CurveCurve(crv[i], crv[j], tol, tol);

                    if (x != null && x.Count > 0)
                    {
                        if (ssparams[i] == null)
                            ssparams[i] = new List<double>();
                        if (ssparams[j] == null)
                            ssparams[j] = new List<double>();

                        // add the intersection parameters to the IEvents

                        for (int k = 0; k < x.Count; k++)
                        {
                            IntersectionEvent e = x[k];
                            // ParameterA lies on crv[i] and ParameterB on crv[j], so both curves
                            // of the pair are cut at the same event.
                            ssparams[i].Add(x[k].ParameterA);
                            ssparams[j].Add(x[k].ParameterB);
             
                            // For an overlap, ParameterA and ParameterB hold the overlap start;
                            // adding the interval end as well cuts the shared stretch off as its
                            // own piece on each curve.
                            if (x[k].IsOverlap)
                            {
                                ssparams[i].Add(x[k].OverlapA[1]);
                                ssparams[j].Add(x[k].OverlapB[1]);
                            }
               
                        }
                    }
                }
            }

            // split curves

            List<Curve> crvSplit = new List<Curve>();
            for (int i = 0; i < crv.Count; i++)
            {
                // With no intersections, the original curve object is output as is.
                if (ssparams[i] == null) crvSplit.Add(crv[i]);
                else
                {
      
                    // The pieces of each curve are appended together, so the output stays grouped
                    // in input order.
                    crvSplit.AddRange(crv[i].Split(ssparams[i]));
                }
            }
            return crvSplit;
        }
    }
}
