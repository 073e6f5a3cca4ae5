/*
 * Grasshopper component that splits a curve and a set of region curves against each other on a
 * working plane and outputs four joined curve sets. SolveInstance reads the inputs and passes them
 * to TrimByRegions.SubtractWithIntersect. That method trims the curve by all regions, then trims
 * each region by the curve. It does both through TrimRegions, which runs the Grasshopper
 * "TrimwithRegions" component via NodeInCode. The inside and outside pieces from both passes are
 * then paired up and joined.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.curve
{
    public class Intersection_Difference_Fast : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Intersection_Difference_Fast class.
        /// </summary>
        public Intersection_Difference_Fast()
          : base("Intersection Difference Fast", "Intersection Difference",
              "Flexibility\n\u000C Intersection Difference Fast",
              "Flexibility", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Input curve.", GH_ParamAccess.item);
            pManager.AddCurveParameter("Regions", "R", "List of region curves.", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "P", "Working plane.", GH_ParamAccess.item);

            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Intersect", "I", "Intersection curves.", GH_ParamAccess.list);
            pManager.AddCurveParameter("Subtract", "S", "Subtract curves.", GH_ParamAccess.list);
            pManager.AddCurveParameter("USubtract", "Us", "Unordered subtraction curves.", GH_ParamAccess.list);
            pManager.AddCurveParameter("Union", "Un", "Unordered subtraction curves.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve curve = null;
            List<Curve> regions = new List<Curve>();
            Plane plane = Plane.WorldXY;

            // Without a curve or a region list, the solve stops early and sets no outputs.
            if (!DA.GetData(0, ref curve)) return;
            if (!DA.GetDataList(1, regions)) return;
            DA.GetData(2, ref plane);

            List<Curve> intersect, subtract, usubtract, Union;
            TrimByRegions.SubtractWithIntersect(curve, regions, plane, out intersect, out subtract, out usubtract, out Union);
            DA.SetDataList(0, intersect);
            DA.SetDataList(1, subtract);
            DA.SetDataList(2, usubtract);
            DA.SetDataList(3, Union);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Subtract;
        public override Guid ComponentGuid => new Guid("076C513D-EC69-4D04-B824-0503A53C5B2F");
        /// <summary>
        /// Helpers that call a Grasshopper component by name instead of trimming the geometry
        /// directly.
        /// </summary>
        public static class TrimByRegions
        {
            /// <summary>
            /// Inputs are passed in the order curve, regions, plane, and the result holds one entry
            /// per output of the found component; null is returned when no component with that name
            /// exists.
            /// </summary>
            public static dynamic TrimRegion(Curve crv, List<Curve> regions, Plane plane)
            {
                Rhino.NodeInCode.ComponentFunctionInfo info = Rhino.NodeInCode.Components.FindComponent("TrimwithRegions");
                object[] inputs = { crv, regions, plane };
                if (info != null)
                {
                    string[] outnames;
                    object[] result = info.Evaluate(inputs, true, out outnames);
                    return result;
                }
                return null;
            }
            public static void TrimRegions(Curve crv, List<Curve> regions, Plane plane, out List<Curve> inside, out List<Curve> outside)
            {
                List<Curve> _inside = new List<Curve>();
                List<Curve> _outside = new List<Curve>();
                // Entry 0 of the result is read as the pieces inside the regions and entry 1 as
                // the pieces outside.
                dynamic trim = TrimRegion(crv, regions, plane);
                // AllData yields every item of the output tree in one sequence; any item that is
                // not a Curve is added as null by the as cast.
                dynamic insideData = trim[0].AllData();
                dynamic outsideData = trim[1].AllData();
                for (int i = 0; i < insideData.Count; i++)
                {
                    _inside.Add(insideData[i] as Curve);
                }
                for (int i = 0; i < outsideData.Count; i++)
                {
                    _outside.Add(outsideData[i] as Curve);
                }
                inside = _inside;
                outside = _outside;
            }
            public static void SubtractWithIntersect(Curve crv, List<Curve> regions, Plane plane, out List<Curve> intersect, out List<Curve> subtract, out List<Curve> usubtract, out List<Curve> Union)
            {
                intersect = new List<Curve>();
                subtract = new List<Curve>();
                usubtract = new List<Curve>();
                Union = new List<Curve>();
                List<Curve> insideOfRegions=new List<Curve>();
                List<Curve> outsideOfRegions = new List<Curve>();
                List<Curve> ins, outs;
                // The input curve is trimmed by all regions in one call.
                TrimRegions(crv, regions,plane, out ins, out outs);
                // Each region is then trimmed by the curve alone, and the pieces from all regions
                // are pooled into two lists.
                foreach (Curve region in regions)
                {
                    List<Curve> _i, _o;
                    TrimRegions(region, new List<Curve>() { crv }, plane,out _i, out _o );
                    insideOfRegions.AddRange(_i);
                    outsideOfRegions.AddRange(_o);
                }
                // Each output pairs one side of the curve with one side of the regions. For a
                // closed curve overlapping one region, the curve's inside piece and the region's
                // piece inside the curve close into the outline of the overlap (the Intersect
                // list). Outs plus outsideOfRegions gives the combined outer outline (the list
                // sent to the Union output).
                List<Curve> union = new List<Curve>(outs); union.AddRange(insideOfRegions);
                List<Curve> Intersect = new List<Curve>(ins); Intersect.AddRange(insideOfRegions);
                List<Curve> UnionSubstract = new List<Curve>(ins); UnionSubstract.AddRange(outsideOfRegions);
                List<Curve> outUNsubtract = new List<Curve>(outs); outUNsubtract.AddRange(outsideOfRegions);
                // JoinCurves merges pieces whose ends meet, so each output can hold several curves
                // when the pieces form separate loops.
                subtract.AddRange(Curve.JoinCurves(union));
                intersect.AddRange(Curve.JoinCurves(Intersect));
                usubtract.AddRange(Curve.JoinCurves(UnionSubstract));
                Union.AddRange(Curve.JoinCurves(outUNsubtract));
            }

        }
    }
}
