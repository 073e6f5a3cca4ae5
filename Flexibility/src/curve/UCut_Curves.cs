using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.curve
{
    public class UCut_Curves : GH_Component
    {
        public UCut_Curves() : base("UCut Curves", "extend 2 Curves", "Flexibility\n\u000C Extend and Trim Curves", "Flexibility", "Curve")
        {
        }



        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Base curve", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Geometry", "Geo", "Target geometry (curve)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Large", "L", "Select longer or shorter segment", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("CurveStyle", "S", "Curve extension style (0:Line, 1:Arc, 2:Smooth)", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Result", "R", "Resulting curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var crv = default(Curve);
            var geom = new List<GeometryBase>();
            bool large = true;
            int CurveStyleInt = 0;

            if (!DA.GetData(0, ref crv)) return;
            if (!DA.GetDataList(1, geom)) return;
            DA.GetData(2, ref large);
            DA.GetData(3, ref CurveStyleInt);

            Name = "UNcUT Curve";
            NickName = "Uncut Curve";
            Message = "----";
            // Double modulo maps any integer, negative included, into 0..2, so -1 reads as Smooth
            // here, unlike in conect, where negatives stay Line.
            int CurveStyleInt2 = ((CurveStyleInt % 3) + 3) % 3;
            if (CurveStyleInt2 == 0) Message = "Line";
            if (CurveStyleInt2 == 1) Message = "Arc";
            if (CurveStyleInt2 == 2) Message = "Smooth";

            if (crv != null && geom != null)
            {
                // The raw style is passed on, not the wrapped one, so the label can differ from
                // the extension actually used.
                var results = conect(crv, geom, large, CurveStyleInt);
                DA.SetDataList(0, results);
            }
        }
        /// <summary>
        /// Extends the base curve toward the first target curve, splits that target at the meeting
        /// point and returns the extended curve twice, then the chosen piece of the target.
        /// </summary>
        public static List<Curve> conect(Curve crv, List<GeometryBase> geo, bool large, int CurveStyle)
        {
            var results = new List<Curve>();
            Point3d ptEnd = crv.PointAtEnd;
            Point3d ptStart = crv.PointAtStart;
            // Only the first geometry item is used as the split target; a non-curve item yields
            // null here.
            Curve crv2 = geo[0] as Curve;

            // CurveExtensionStyle defaults to Line
            CurveExtensionStyle CurveStyle2 = CurveExtensionStyle.Line;
            CurveStyle2 = CurveExtensionStyle.Line;
            // Values below 1 fall back to Line and anything from 2 up is Smooth.
            if (CurveStyle == 1) CurveStyle2 = CurveExtensionStyle.Arc;
            if (CurveStyle >= 2) CurveStyle2 = CurveExtensionStyle.Smooth;

            
            Rhino.Geometry.Point3d ptB;
            Rhino.Geometry.Point3d ptA;
            // The end nearest the target is the one lying closer to the closest point found on
            // the base curve.
            crv.ClosestPoints(crv2, out ptB, out ptA);
            CurveEnd e = ptEnd.DistanceTo(ptB) <= ptStart.DistanceTo(ptB) ? CurveEnd.End : CurveEnd.Start;
            Curve crv1 = crv.ExtendByLine(e, geo);
            // This replaces the line extension made just above, so the chosen style decides the
            // result.
            crv1 = crv.Extend(e,CurveStyle2,geo);
            if (crv1 == null) return results;
            results.Add(crv1);
            results.Add(crv1);

            var intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(crv1, crv2, 0.000001, 0.000001);
            // Only the first hit is used; if the extended curve misses the target, the event list
            // is empty and only the extended curve is returned.
            if (intersections == null || intersections.Count == 0) return results;
            double pos = intersections[0].ParameterB;
            Curve[] crv2Splits = crv2.ToNurbsCurve().Split(pos);
            if (crv2Splits == null || crv2Splits.Length < 2) return results;
            // For example, pieces of length 7 and 3 give the 7 piece when large is true and the 3
            // piece otherwise; equal lengths pick the first piece for large and the second for
            // short.
            Curve ResultBraceCrv = crv2Splits[0].GetLength() >= crv2Splits[1].GetLength() ? crv2Splits[0] : crv2Splits[1];
            if (large == false)
            {
                ResultBraceCrv = crv2Splits[0].GetLength() >= crv2Splits[1].GetLength() ? crv2Splits[1] : crv2Splits[0];
            }
            results.Add(ResultBraceCrv);
            return results;
        }
        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary),
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.Un_Cut_Curve;
            
        

        public override Guid ComponentGuid => new Guid("{447A3663-4742-4D16-BAB6-59787ECFA4B0}");
        
    }
}
