/*
 * Splits every curve in a list at each point where it meets another curve in the same list.
 * SolveInstance reads the curves, a tolerance and a flag. When the flag is set, polyline curves
 * are first broken into single line segments and all other curves pass through as they are.
 * splitAtIntersections then tests each pair once, collects split parameters per curve, and cuts
 * each curve by its own collected parameters.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Flexibility.Gh.curve
{
    public class SplitAllCrv : GH_Component
    {     
        public SplitAllCrv()
          : base("SplitAllCrv", "SplitAllCrv",
            "Flexibility.Gh\n\f SplitAllCrv",
            "Flexibility.Gh", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Curves To Split All", GH_ParamAccess.list);
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("ExplodeCrv?", "expldcrv?", "ExplodeCurvs If available Before Split", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves To Split All", GH_ParamAccess.list);
        }
        
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curves = new List<Curve>();
            double tol = 0.001;
            bool explodePolylines = false;
            da.GetDataList(0, curves);
            da.GetData(1, ref tol);
            da.GetData(2, ref explodePolylines);
            if (explodePolylines)
            {
                List<Curve> explodedcrv = new List<Curve>();
                for (int i = 0; i < curves.Count; i++)
                {
                    // The runtime type name is matched as a string, so only curves whose exact
                    // type is PolylineCurve are exploded. NURBS curves that merely look like
                    // polylines are kept whole.
                    string type = curves[i].GetType().ToString();
                    if (type == "Rhino.Geometry.PolylineCurve")
                    {
                        // The arguments are tolerance 0.0001, angle tolerance 0.00001, and zero
                        // minimum and maximum segment length. Each segment of the resulting
                        // polyline is then added as a separate line curve.
                        PolylineCurve crv = curves[i].ToPolyline(0.0001, 0.00001, 0, 0);
                        Polyline ply = crv.ToPolyline();
                        for (int j = 0; j < ply.SegmentCount; j++)

                            explodedcrv.Add(ply.SegmentAt(j).ToNurbsCurve());
                    }
                    else
                        explodedcrv.Add(curves[i]);
                }
                da.SetDataList(0, splitAtIntersections(explodedcrv, tol));
            }
            else
                da.SetDataList(0, splitAtIntersections(curves, tol));
        }
      
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SplitAllCrv;
            }  
        }
        
        public override Guid ComponentGuid => new Guid("314C022B-6B73-4E6B-880E-5C42899B02DA");

        //SplitAtIntersections
        private static List<Curve> splitAtIntersections(List<Curve> crv, double tol)
        {
            // There is one slot per curve. A slot stays null until that curve meets another, and a
            // null slot later means the curve is passed on whole.
            var maxCurvPar = new List<double>[crv.Count]; //to hold all splitting parameters for each curve
            // Only pairs with i < j are visited, so each pair is intersected once and its hits are
            // recorded on both curves. With 3 curves the pairs are (0,1), (0,2) and (1,2). With
            // fewer than two curves the loop does not run, and the input is returned unchanged.
            for (var i = 0; i < crv.Count - 1; ++i)
            {
                for (var j = i + 1; j < crv.Count; ++j)
                {
                    //find intersections
                    CurveIntersections ccx = Intersection.CurveCurve(crv[i], crv[j], tol, tol);
                    if (ccx != null && ccx.Count > 0)
                    {
                        if (maxCurvPar[i] == null) maxCurvPar[i] = new List<double>();
                        if (maxCurvPar[j] == null) maxCurvPar[j] = new List<double>();
                        // for each curve: add all split indices to array
                        for (var k = 0; k < ccx.Count; ++k)
                        {
                            // For a crossing, ParameterA and ParameterB are that point's
                            // parameters on each curve. For an overlap they mark the start of the
                            // shared span, and the end is added below so the shared stretch
                            // becomes its own piece.
                            maxCurvPar[i].Add(ccx[k].ParameterA);
                            maxCurvPar[j].Add(ccx[k].ParameterB);
                            if (ccx[k].IsOverlap){
                                maxCurvPar[i].Add(ccx[k].OverlapA[1]);
                                maxCurvPar[j].Add(ccx[k].OverlapB[1]);
                            }
                        }
                    }
                }
            }
            var final = new List<Curve>();
            for (var i = 0; i < crv.Count; ++i)
            {
                if (maxCurvPar[i] == null)
                {
                    final.Add(crv[i]); //Curve has no intersections at all
                    continue;
                }
                // Each curve is cut only at its own parameters. Two lines crossing once each get
                // one interior parameter and split in two, giving four output curves.
                final.AddRange(crv[i].Split(maxCurvPar[i]));
            }
            return final;
        }




    }
}
