/*
 * Joins two input curves with a blend curve and trims or extends each input so that it meets the
 * blend, as a Grasshopper component. SolveInstance reads sixteen inputs and copies both curves
 * onto a 0..1 domain. It then hands them to blend.blendx, which builds one blend (or two when
 * Bothside is set, the second after the curves are reversed), adjusts the curve ends and
 * optionally joins everything. When Bothside is off and a joined trial run still gives several
 * curves, SolveInstance reruns blendx with zero blend parameters to find reference points, cuts
 * the result with the blend curves and keeps only the pieces touching those points. The nested
 * blend class also holds helpers for splitting curves at intersections and for exploding curves
 * through the Explode component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Geometry.Intersect;
using Grasshopper;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.NodeInCode;



namespace Flexibility.curve
{
    public class BlendCurve : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public BlendCurve()
          : base("Blend Curve", "BlendCrvs",
              "Flexibility" + "\n\u000C" + " BlendCurve****",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            


            // Inputs are read back by position in SolveInstance, so this order (0 to 15) must
            // match the GetData indices there and the pManager indexes used at the end of this
            // method.
            pManager.AddCurveParameter("CrvA", "CrvA", "CurveA", GH_ParamAccess.item);
            pManager.AddCurveParameter("CrvB", "CrvB", "CurveB", GH_ParamAccess.item);
            pManager.AddBooleanParameter("flipA", "flA", "flipA", GH_ParamAccess.item);
            pManager.AddBooleanParameter("flipB", "flB", "flipB", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ReversA", "RevA", "ReverseA", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ReversB", "RevB", "ReverseB", GH_ParamAccess.item);
            pManager.AddBooleanParameter("revABothside", "revAB", "revABothside", GH_ParamAccess.item);
            pManager.AddBooleanParameter("revBBothside", "revBB", "revBBothside", GH_ParamAccess.item);
            // The integer is cast straight to BlendContinuity in blendx, so 0, 1 and 2 select
            // position, tangency and curvature; the default is 2.
            pManager.AddIntegerParameter("blendContinuityA", "blA", "(Position = 0)-(Tangency= 1)-(Curvature=2)", GH_ParamAccess.item,2);
            pManager.AddIntegerParameter("blendContinuityB", "blB", "(Position = 0)-(Tangency = 1)-(Curvature=2)", GH_ParamAccess.item,2);
            // tA and tB go to Curve.CreateBlendCurve as the blend parameters, and their sign also
            // picks the end treatment in blendx: positive trims, negative extends, zero leaves
            // that curve untouched.
            pManager.AddNumberParameter("tA", "tA", "Numbers can be negative or positive", GH_ParamAccess.item,0.0);
            pManager.AddNumberParameter("tB", "tB", "Numbers can be negative or positive", GH_ParamAccess.item,0.0);
            // With Bothside set, blendx runs two passes and makes a second blend after reversing
            // both curves.
            pManager.AddBooleanParameter("Bothside", "Bothside", "Bothside off Curve Blend?", GH_ParamAccess.item,false);
            pManager.AddBooleanParameter("Joint", "J?", "Joint All curve?", GH_ParamAccess.item, true);

            // The extend mode only matters when tA or tB is negative: 0 extends by a length, 1
            // extends to the blend's end point, and any other value extends to the blend curves as
            // geometry.
            pManager.AddIntegerParameter("extendmodeA", "exA", "(Double = 0)-(Point = 1)-(geometry=2)", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("extendmodeB", "exB", "(Double = 0)-(Point = 1)-(geometry=2)", GH_ParamAccess.item, 2);

            // pManager[8] and [9] are the continuity inputs, [14] and [15] the extend modes; the
            // cast to Param_Integer holds only while those slots stay integer parameters.
            Grasshopper.Kernel.Parameters.Param_Integer blendContinuityA_idx = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[8];
            blendContinuityA_idx.AddNamedValue("*Position ", 0);
            blendContinuityA_idx.AddNamedValue("*Tangency ", 1);
            blendContinuityA_idx.AddNamedValue("*Curvature", 2);

            Grasshopper.Kernel.Parameters.Param_Integer blendContinuityB_idx = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[9];
            blendContinuityB_idx.AddNamedValue( "*Position ", 0);
            blendContinuityB_idx.AddNamedValue("*Tangency ", 1);
            blendContinuityB_idx.AddNamedValue("*Curvature", 2);

            Grasshopper.Kernel.Parameters.Param_Integer extendmodeA_idx = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[14];
            extendmodeA_idx.AddNamedValue( "#Double ", 0);
            extendmodeA_idx.AddNamedValue("#Point ", 1);
            extendmodeA_idx.AddNamedValue("#geometry", 2);

            Grasshopper.Kernel.Parameters.Param_Integer extendmodeB_idx = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[15];
            extendmodeB_idx.AddNamedValue("#Double ", 0);
            extendmodeB_idx.AddNamedValue( "#Point ", 1);
            extendmodeB_idx.AddNamedValue("#geometry", 2);
            
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            // Output 0 holds the adjusted curves (joined when Joint is set); output 1 holds the
            // blend curves alone.
            pManager.AddGeometryParameter("Curve", "Crv", "Crv", GH_ParamAccess.list);
            pManager.AddGeometryParameter("blend", "bl", "blend", GH_ParamAccess.list); 
            
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            

            // These defaults only matter if a GetData call leaves a value unset; the registered
            // defaults normally supply the values.
            Curve CA = null; Curve CB = null;
            bool flipA = false; bool flipB = false;
            bool RA = false; bool RB = false;
            int blendContinuityA = 0; int blendContinuityB = 0;
            double tA = 0; double tB = 0;
            bool Bothside = false; bool joint = true; int extendmodeA = 2; int extendmodeB = 2;
            bool revABothside = false; bool revBBothside = false;

            da.GetData<Curve>(0, ref CA);
            da.GetData<Curve>(1, ref CB);
            da.GetData<bool>(2, ref flipA);
            da.GetData<bool>(3, ref flipB);
            da.GetData<bool>(4, ref RA);
            da.GetData<bool>(5, ref RB);
            da.GetData<bool>(6, ref revABothside);
            da.GetData<bool>(7, ref revBBothside);
            da.GetData<int>(8, ref blendContinuityA);
            da.GetData<int>(9, ref blendContinuityB);
            da.GetData<double>(10, ref tA);
            da.GetData<double>(11, ref tB);
            da.GetData<bool>(12, ref Bothside);
            da.GetData<bool>(13, ref joint);
            da.GetData<int>(14, ref extendmodeA);
            da.GetData<int>(15, ref extendmodeB);

            

            
            // Every curve is reparameterised to 0..1 so that PointAt(0) and PointAt(1) are always
            // its ends. This is done on copies, so the input curves shared with other components
            // stay as they are, and the duplicates made below inherit the same domain.
            Interval crvDomain = new Interval(0, 1);
            CA = CA.DuplicateCurve();
            CB = CB.DuplicateCurve();
            CA.Domain = crvDomain;
            CB.Domain = crvDomain;

            // Each blendx call reverses, trims and resets domains on the curves it receives, so
            // every run gets its own copy: CA/CB for the user's settings, CAo/CBo for a one-sided
            // joined trial, and CAoo/CBoo for the zero-parameter run.
            Curve CAo = CA.DuplicateCurve();
            Curve CBo = CB.DuplicateCurve();

            Curve CAoo = CA.DuplicateCurve();
            Curve CBoo = CB.DuplicateCurve();

            List<Curve> clr = new List<Curve>();
            List<Curve> clr2 = new List<Curve>();

            // This is the main run with the user's settings; clr receives its blend curves and
            // later becomes output 1.
            List<Curve> crv = blend.blendx(CA, CB, flipA, flipB, RA, RB, revABothside, revBBothside, blendContinuityA, blendContinuityB, tA, tB, Bothside, joint, extendmodeA, extendmodeB, out clr);

            // This trial run is forced to one side and joined; if joining still leaves more than
            // one curve, the main result is reworked below.
            List<Curve> crvo = blend.blendx(CAo, CBo, flipA, flipB, RA, RB, revABothside, revBBothside, blendContinuityA, blendContinuityB, tA, tB, false, true, extendmodeA, extendmodeB, out clr2);

            if (crvo.Count > 1)
            {
                if (!Bothside)
                {

                    // The settings are the same except that tA and tB are zero; this run serves
                    // only to give the ends bf2 and bf3 of its first resulting curve on the 0..1
                    // domain.
                    List<Curve> crvoo = blend.blendx(CAoo, CBoo, flipA, flipB, RA, RB, revABothside, revBBothside, blendContinuityA, blendContinuityB, 0, 0, false, true, extendmodeA, extendmodeB, out clr2);

                    crvoo[0].Domain = crvDomain;
                    Rhino.Geometry.Point3d bf2 = crvoo[0].PointAt(0);
                    Rhino.Geometry.Point3d bf3 = crvoo[0].PointAt(1);

                    // Every curve of the main run is split wherever it crosses one of the blend
                    // curves in clr.
                    List<Curve> trimcrv1 = blend.trim(crv, clr);
                    List<Curve> count2 = new List<Curve>();

                    // A piece is kept only when its closest point to bf2 or to bf3 lies at exactly
                    // zero distance, so a piece must pass through one of those ends; any gap,
                    // however small, drops it.
                    foreach (Curve c in trimcrv1)
                    {
                        Curve cs = c.DuplicateCurve();

                        cs.Domain = crvDomain;
                        double Crv2cst = 0;
                        double Crv2cst1 = 0;
                        cs.ClosestPoint(bf2, out Crv2cst);
                        cs.ClosestPoint(bf3, out Crv2cst1);

                        if (bf2.DistanceTo(cs.PointAt(Crv2cst)) == 0)
                        {
                            count2.Add(cs);
                            continue;
                        }
                        else if (bf3.DistanceTo(cs.PointAt(Crv2cst1)) == 0)
                        {
                            count2.Add(cs);
                            continue;
                        }
                        else continue;


                    }

                    // When fewer than three pieces survive, the first blend curve is added to the
                    // set.
                    if (count2.Count < 3) count2.Add(clr[0]);

                    if (joint)
                    {
                        Curve[] joinedCurves1 = Curve.JoinCurves(count2);
                        crv = joinedCurves1.ToList();
                        if (crv.Count > 1)
                        {
                            // If joining leaves several curves, they go through dup.overkill with
                            // the tolerances 1.0e-6 and 0.001 and are joined again.
                            List<Curve> oc0 = dup.overkill(crv, true, true, false, true, 1.0e-6, true, 0.001);
                            List<Curve> joinedCurve = Curve.JoinCurves(oc0).ToList();
                            crv = joinedCurve;
                        }
                    }
                    else crv = Curve.JoinCurves(count2).ToList();

                    crv = dup.overkill(crv, true, true, false, true, 1.0e-6, true, 0.001);
                    crv = blend.explode(crv, out _).AllData();
                    crv = count2;
                }
            }

            // For the one-sided joined case, the curves pass once more through dup.overkill and
            // are joined; with Bothside set, blendx has already joined them.
            if (joint)
            {
                if (!Bothside)
                {

                    List<Curve> oc = dup.overkill(crv, true, true, false, true, 1.0e-6, true, 0.001);

                    crv = Curve.JoinCurves(oc).ToList();
                }

            }

            

            // Output 1 is the clr list from the main run, the same list object that blendx filled
            // with its blends.
            List<Curve> crvout = crv;
            List<Curve> blendcrvout = clr;


            da.SetDataList(0, crvout);
            da.SetDataList(1, blendcrvout);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BlendCrvee;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("1C230753-573D-4C2D-ABD3-10BDA3A4749F");
        /// <summary>
        /// Static helpers used by SolveInstance: blendx builds the blends, trim and
        /// splitAtIntersections cut curves at intersections, and Explode/explode break curves into
        /// segments.
        /// </summary>
        public static class blend
        {
            /// <summary>
            /// Collects, for each curve in crv, the intersection parameters against every cutter
            /// and splits the curve there, putting the pieces of curve n in branch {n}. The
            /// tolerance is the active Rhino document's absolute tolerance. For example, a curve
            /// crossed once by each of two cutters gets two parameters and splits into three
            /// pieces.
            /// </summary>
            public static List<Curve> trim(List<Curve> crv, List<Curve> cutters)
            {
                List<double> parameters = new List<double>();
                List<Curve> trimedcrv = new List<Curve>();

                Grasshopper.DataTree<Curve> crvOut = new Grasshopper.DataTree<Curve>();

                Rhino.Geometry.Intersect.CurveIntersections c;
                double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

                int index = 0;

                foreach (Curve cx in crv)
                {
                    // The list is reused across curves, so it is cleared for each one; otherwise
                    // one curve's parameters would also split the next.
                    parameters.Clear();

                    foreach (Curve cx2 in cutters)
                    {
                        c = Rhino.Geometry.Intersect.Intersection.CurveCurve(cx, cx2, tolerance, tolerance);

                        // Find intersections and collect their a-parameters
                        foreach (Rhino.Geometry.Intersect.IntersectionEvent item in c)

                            parameters.Add(item.ParameterA);
                    }

                    var path = new GH_Path(index);
                    // Split curve at all the parameters
                    crvOut.AddRange(cx.Split(parameters), path);

                    //if crv not overlaps or not touching cutters>.  
                    if (cx.Split(parameters).Length == 0) trimedcrv.Add(cx);

                    index++;
                }

                // Curves for which Split produced no pieces are added whole, without a branch
                // path, so the result still contains them.
                crvOut.AddRange(trimedcrv);

                // AllData flattens the tree, so the branch grouping does not reach the caller.
                return crvOut.AllData();
            }

            /// <summary>
            /// Intersects every pair i&lt;j once (n curves give n(n-1)/2 tests) and splits each
            /// curve at the parameters collected for it. For an overlap, the overlap's end
            /// (OverlapA[1], OverlapB[1]) is added besides the event parameter, so both ends of the
            /// shared stretch become split points.
            /// </summary>
            public static List<Curve> splitAtIntersections(List<Curve> crv, double tol)
            {
                // Array of lists of curve parameters (double on curve)
                List<double>[] crvParam = new List<double>[crv.Count];

                // At each overlap update data structures storing curve params and overlap objects
                for (int i = 0; i < crv.Count - 1; i++)
                {
                    for (int j = i + 1; j < crv.Count; j++)
                    {
                        // Find all curve intersections
                        CurveIntersections amo = Intersection.CurveCurve(crv[i], crv[j], tol, tol);

                        // crvParam entries stay null until their curve gets its first hit, and a
                        // null entry later means the curve is passed through unsplit.
                        if (amo != null && amo.Count > 0)
                        {
                            // Init crvParams Array of Lists for List-Tree crvParam
                            if (crvParam[i] == null)
                                crvParam[i] = new List<double>();
                            if (crvParam[j] == null)
                                crvParam[j] = new List<double>();

                            // Add overlap objects, start and end parameters to lists
                            for (int k = 0; k < amo.Count; k++)
                            {
                                IntersectionEvent ev = amo[k];

                                // Add parameters to params-curves Arrays
                                crvParam[i].Add(amo[k].ParameterA);
                                // ParameterB lies on the second curve of the pair, so it goes to
                                // crvParam[j].
                                crvParam[j].Add(amo[k].ParameterB);
                                if (amo[k].IsOverlap)
                                {
                                    crvParam[i].Add(amo[k].OverlapA[1]);
                                    crvParam[j].Add(amo[k].OverlapB[1]);
                                }
                            }
                        }
                    }
                }

                List<Curve> crvSplit = new List<Curve>();

                for (int h = 0; h < crv.Count; h++)
                {
                    // Curves with no intersections are added as they are, not split.
                    if (crvParam[h] == null)
                    {
                        crvSplit.Add(crv[h]);
                        
                    }
                    else
                    {
                        crvSplit.AddRange(crv[h].Split(crvParam[h]));
                        
                    }

                }

                return crvSplit;
            }

            /// <summary>
            /// Builds the blend between CA and CB, trims or extends both curves so they meet it,
            /// and returns the curves plus the blend(s), joined when joint is set. The blends alone
            /// come back through Blencurves. CA and CB are changed in place (domain and direction),
            /// which is why SolveInstance passes copies.
            /// </summary>
            public static List<Curve> blendx(Curve CA, Curve CB, bool flipA, bool flipB, bool RA, bool RB, bool revABothside, bool revBBothside, int blendContinuityA, int blendContinuityB, double tA, double tB, bool Bothside, bool joint, int extendmodeA, int extendmodeB,
                out List<Curve> Blencurves)
            {

                List<Curve> crv = new List<Curve>();
                List<Curve> Blends = new List<Curve>();



                CurveEnd extendhead = CurveEnd.None;
                CurveEnd extendTail = CurveEnd.None;

                double tt1 = 0;
                double tt2 = 0;

                List<Curve> revCA = new List<Curve>();
                List<Curve> revCB = new List<Curve>();
                Interval crvDomain = new Interval(0, 1);


                // There is one pass normally and two when Bothside is set.
                int Bothsideit = Bothside ? 2 : 1;


                CA.Domain = crvDomain;
                CB.Domain = crvDomain;
                // Reverse leaves the domain at other values, so it is reset to 0..1 whether or not
                // the flip happens, keeping PointAt(0) and PointAt(1) at the ends.
                if (flipA) CA.Reverse(); CA.Domain = crvDomain;
                if (flipB) CB.Reverse(); CB.Domain = crvDomain;

                for (int i = 0; i < Bothsideit; i++)
                {
                    CA.Domain = crvDomain;
                    CB.Domain = crvDomain;

                    // In the second pass, RA takes revBBothside and RB takes revABothside, as
                    // assigned here.
                    if (i == 1)
                    {
                        RB = revABothside;
                        RA = revBBothside;
                    }


                    // tA and tB go in as the blend parameters on each curve, and the continuity
                    // integers are cast directly to BlendContinuity.
                    Curve blendCrv = Curve.CreateBlendCurve(CA, tA, RA, (BlendContinuity)(blendContinuityA), CB, tB, RB, (BlendContinuity)(blendContinuityB));
                    Blends.Add(blendCrv);

                    // In the second pass, CA and CB are replaced by the copies saved after the
                    // first pass, reversed, so this pass trims or extends the curves already
                    // adjusted once, not the raw inputs.
                    if (i == 1)
                    {
                        CA = revCA[0];
                        CB = revCB[0];
                        CA.Reverse();
                        CB.Reverse();
                        CA.Domain = crvDomain;
                        CB.Domain = crvDomain;

                    }

                    blendCrv.Domain = crvDomain;

                    double t = 0; double t2 = 0;
                    // If CA's start lies nearer the blend's start than CA's end does, the start of
                    // CA is the end to trim or extend. tt1 is the distance from that end of CA to
                    // the blend's start. For example, a blend beginning 2.5 units from CA's start
                    // gives tt1 = 2.5.
                    if (CA.PointAt(0).DistanceTo(blendCrv.PointAt(0)) <= CA.PointAt(1).DistanceTo(blendCrv.PointAt(0)))
                    {
                        extendhead = CurveEnd.Start; blendCrv.ClosestPoint(CA.PointAt(0), out t);
                        tt1 = Math.Abs((CA.PointAt(0)).DistanceTo(blendCrv.PointAt(0)));
                    }
                    else
                    {
                        extendhead = CurveEnd.End; blendCrv.ClosestPoint(CA.PointAt(0), out t2);
                        tt1 = Math.Abs((CA.PointAt(1)).DistanceTo(blendCrv.PointAt(0)));
                    }


                    // Same rule for CB, against the blend's end point. tt2 is the distance from
                    // the chosen end of CB to the blend's end point.
                    if (CB.PointAt(0).DistanceTo(blendCrv.PointAt(1)) <= CB.PointAt(1).DistanceTo(blendCrv.PointAt(1)))
                    {
                        extendTail = CurveEnd.Start; blendCrv.ClosestPoint(CB.PointAt(0), out t);
                        tt2 = Math.Abs((CB.PointAt(0)).DistanceTo(blendCrv.PointAt(1)));
                    }
                    else
                    {
                        extendTail = CurveEnd.End; blendCrv.ClosestPoint(CB.PointAt(0), out t2);
                        tt2 = Math.Abs((CB.PointAt(1)).DistanceTo(blendCrv.PointAt(1)));
                    }

                    // CA2 and CB2 start as the unchanged curves, so a zero tA or tB leaves that
                    // side as it is.
                    Curve CA2 = CA; Curve CB2 = CB;


                    // Trim with a length removes tt1 from the chosen end; for example, tt1 = 2.5
                    // shortens CA by 2.5 at that end.
                    if (tA > 0) CA2 = CA.Trim(extendhead, tt1);
                    if (tA < 0)
                    {

                        blendCrv.Domain = crvDomain;


                        // Mode 0 extends smoothly by the length tt1, mode 1 extends to the blend's
                        // start point, and any other value extends to the blend curves made so far
                        // (the whole Blends list).
                        if (extendmodeA == 0)
                        {
                            CA2 = CA.Extend(extendhead, tt1, CurveExtensionStyle.Smooth);
                        }
                        else if (extendmodeA == 1)
                        {
                            CA2 = CA.Extend(extendhead, CurveExtensionStyle.Smooth, blendCrv.PointAt(0));


                        }
                        else CA2 = CA.Extend(extendhead, CurveExtensionStyle.Smooth, Blends);

                    }
                    // CB follows the same trim and extend rules, using tt2 and the blend's end
                    // point.
                    if (tB > 0) CB2 = CB.Trim(extendTail, tt2);
                    if (tB < 0)
                    {
                        blendCrv.Domain = crvDomain;

                        if (extendmodeB == 0)
                        {
                            CB2 = CB.Extend(extendTail, tt2, CurveExtensionStyle.Smooth);
                        }
                        else if (extendmodeB == 1)
                        {
                            CB2 = CB.Extend(extendTail, CurveExtensionStyle.Smooth, blendCrv.PointAt(1));


                        }
                        else CB2 = CB.Extend(extendTail, CurveExtensionStyle.Smooth, Blends);
                    }

                    blendCrv.Domain = crvDomain;

                    // Each pass adds its blend to the result.
                    crv.Add(blendCrv);

                    // CA2 and CB2 are added only once, in the single pass when one-sided and in
                    // the second pass when Bothside is set, so the result holds the final adjusted
                    // curves rather than the intermediate ones.
                    if ((i == 1 & Bothside) || (!Bothside && i == 0))
                    {
                        crv.Add(CA2);
                        crv.Add(CB2);
                    }

                    // After the first of two passes, copies of the adjusted curves are saved for
                    // the second pass, and CA and CB are reversed before the second blend is made.
                    if (i == 0 & Bothside)
                    {
                        CA2.Domain = crvDomain;
                        CB2.Domain = crvDomain;
                        revCA.Add(CA2.DuplicateCurve());
                        revCB.Add(CB2.DuplicateCurve());

                        CA.Reverse();
                        CB.Reverse();

                    }

                }

                // Blencurves refers to the same list object as Blends, not a copy.
                List<Curve> thiscra = Blends;


                Blencurves = thiscra;

                if (joint)
                {
                    // Joins with the document angle tolerance passed as the join tolerance and
                    // with preserveDirection false, so joined curves may come back reversed.
                    Curve[] joinedCurves = Curve.JoinCurves(crv, GH_Component.DocumentAngleTolerance(), false);
                    return joinedCurves.ToList();



                }
                else return crv;


            }





            /// <summary>
            /// Runs Grasshopper's Explode component through NodeInCode with crv and res as inputs,
            /// returning the component's outputs, or null when no component named Explode is found.
            /// </summary>
            public static object Explode(Rhino.Geometry.Curve crv, bool res)
            {
                var definition =
                  Components.FindComponent("Explode");
                var values = new object[] {
                  crv,
                  res
                  };
                if (definition != null)
                {
                    string[] names;
                    var results = definition.Evaluate(values, true, out names);
                    return results;
                }
                else { return null; }
            }

            /// <summary>
            /// Explodes each curve of pl into branch {n} of the result, reading output 0 of Explode
            /// as the segments; Vertices receives output 1 as the points, in matching branches.
            /// Each curve is evaluated through Explode twice, once per output.
            /// </summary>
            public static Grasshopper.DataTree<Rhino.Geometry.Curve> explode(List<Rhino.Geometry.Curve> pl, out Grasshopper.DataTree<Rhino.Geometry.Point3d> Vertices)
            {
                var output = new Grasshopper.DataTree<Rhino.Geometry.Curve>();
                int branchIndex = 0;

                foreach (Rhino.Geometry.Curve allSegments in pl)
                {
                    List<object> segments = ((dynamic)Explode(allSegments, true))[0].AllData();
                    output.AddRange(segments.ConvertAll(s => (Rhino.Geometry.Curve)s), new Grasshopper.Kernel.Data.GH_Path(branchIndex));

                    branchIndex++;
                }

                DataTree<Rhino.Geometry.Point3d> results2 = new DataTree<Rhino.Geometry.Point3d>();
                branchIndex = 0;
                foreach (Rhino.Geometry.Curve Seg in pl)
                {
                    List<object> points = ((dynamic)Explode(Seg, true))[1].AllData();
                    results2.AddRange(points.ConvertAll(p => (Rhino.Geometry.Point3d)p), new Grasshopper.Kernel.Data.GH_Path(branchIndex));
                    branchIndex++;
                }
                Vertices = results2;

                return output;
            }

        }

    }
}
