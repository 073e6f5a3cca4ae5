/*
 * Splits curves against planar regions by running the Grasshopper "TrimwithRegions" component
 * through NodeInCode. TrimRegion runs the component, TrimRegions turns its first two outputs into
 * inside and outside curve lists, and SubtractWithIntersect trims in both directions and joins the
 * pieces into four Boolean-style outlines.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;
using Rhino.NodeInCode;
using Microsoft.CSharp.RuntimeBinder;

namespace Flexibility.IntersectionDifferenceFastter
{
    public static class TrimByRegions
    {
        /// <summary>
        /// Passes the curve, regions and plane in that order, and returns the component's output
        /// trees, or null if no component is found under that name; errors reported by Evaluate are
        /// dropped.
        /// </summary>
        public static object TrimRegion(Curve crv, List<Curve> regions, Plane plane)
        {
            var Component = Rhino.NodeInCode.Components.FindComponent("TrimwithRegions");
            var arguments = new object[3] { crv, regions, plane };

            if (Component != null)
            {
                string[] errors;
                var outputs = Component.Evaluate(arguments, true, out errors);
                return outputs;
            }
            else
                return null;
        }

        public static void TrimRegions(Curve crv, List<Curve> regions, Plane plane, out List<Curve> inside, out List<Curve> outside)
        {
            var insidePieces = new List<Curve>();
            var outsidePieces = new List<Curve>();
            // Output 0 is read as inside pieces and output 1 as outside pieces; AllData flattens
            // each tree into one list.
            dynamic regionsout = TrimRegion(crv, regions, plane);

            dynamic insidePieces2 = regionsout[0].AllData();

            dynamic outsidePieces2 = regionsout[1].AllData();


            for (int i = 0; insidePieces2.Count > i; i++)
            {
                // Any item that is not a Curve becomes a null entry through the as cast.
                insidePieces.Add(insidePieces2[i] as Curve);
            }
            for (int i = 0; outsidePieces2.Count > i; i++)
            {
                outsidePieces.Add(outsidePieces2[i] as Curve);
            }

            inside = insidePieces;
            outside = outsidePieces;

        }

        public static void SubtractWithIntersect(Curve crv, List<Curve> regions, Plane plane, out List<Curve> intersect, out List<Curve> subtract, out List<Curve> usubtract, out List<Curve> Union)
        {

            intersect = new List<Curve>();
            subtract = new List<Curve>();
            usubtract = new List<Curve>();
            Union = new List<Curve>();

            List<Curve> temp = new List<Curve>();
            List<Curve> temp2 = new List<Curve>();
            TrimRegions(crv, regions, plane, out var intersect1, out var subtract1);
            foreach (Curve crv2 in regions)
            {
                // Reverse trim: each region is cut by the base curve, so temp collects region
                // parts inside crv and temp2 region parts outside it.
                TrimRegions(crv2, new List<Curve> { crv }, plane, out var temp3, out var temp4);
                temp.AddRange(temp3);
                temp2.AddRange(temp4);
            }

            // Each result pairs one side of crv with one side of the regions; for example,
            // subtract is crv outside plus regions inside, and Union is both outside.
            var A = new List<Curve>(subtract1);
            A.AddRange(temp);

            var B = new List<Curve>(intersect1);
            B.AddRange(temp);

            var C = new List<Curve>(intersect1);
            C.AddRange(temp2);

            var D = new List<Curve>(subtract1);
            D.AddRange(temp2);

            // JoinCurves merges pieces that meet end to end.
            subtract.AddRange(Curve.JoinCurves(A));
            intersect.AddRange(Curve.JoinCurves(B));
            usubtract.AddRange(Curve.JoinCurves(C));
            Union.AddRange(Curve.JoinCurves(D));
        }
    }
}
