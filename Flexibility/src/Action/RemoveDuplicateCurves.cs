using Flexibility.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using Grasshopper.Kernel.Parameters;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace Flexibility.action
{
    /// <summary>
    /// Removes duplicate curves, either by pairwise GeometryEquals or by a hash of each curve's
    /// NURBS form.
    /// </summary>
    public class RemoveDuplicateCurves : GH_Component
    {

        public RemoveDuplicateCurves() : base("Remove Duplicate Curves", "RemoveDupCrvs",
          "Flexibility\n\f RemoveDuplicateCurves", "Flexibility", "Action")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Curves to duplicate", GH_ParamAccess.list);
            pManager.AddBooleanParameter("FastF", "Fast", "For closed Curve if exist Flip Curves this fastter ", GH_ParamAccess.item, true);
            pManager[0].Optional = false;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Curves to duplicate", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curve = new List<Curve>();
            bool fast = true;
            da.GetDataList(0, curve);
            da.GetData(1, ref fast);
            string before = curve.Count.ToString();
            List<Curve> resault = new List<Curve>();

            // Fast false takes the pairwise GeometryEquals path. Fast true, the default, takes the
            // hash path.
            if (!fast)
            {
                // Equal curves handled at the same time can both pass the Any check. The
                // sequential pass below removes them. Output order follows the bag, not the input.
                var distinctCurves = new ConcurrentBag<Curve>();
                Parallel.ForEach(curve, (currentCurve) =>
                {
                    if (!distinctCurves.Any(c => Curve.GeometryEquals(c, currentCurve)))
                    {
                        distinctCurves.Add(currentCurve);
                    }
                });

                List<Curve> lc = distinctCurves.ToList();
                for (int i = 0; i < lc.Count; ++i)
                {
                    // j counts down so removals never skip an unchecked item. The first curve of
                    // each equal group is kept.
                    for (int j = lc.Count - 1; j > i; --j)
                    {
                        bool bl = Curve.GeometryEquals(lc[i], lc[j]);

                        if (bl) lc.RemoveAt(j);
                    }
                }

                resault = lc;

            }
            else
            {
                resault = CurveUtility.RemoveDuplicateCurves(curve);
            }

            string after = resault.Count.ToString();
            this.Message = "\f" + "before=" + before + "\f" + "After=" + after;
            da.SetDataList(0, resault);

        }

        public static class CurveUtility
        {
            /// <summary>
            /// Two curves count as duplicates when their hash values match, and the geometry is not
            /// compared further. Which of two equal curves is kept, and the output order, depend on
            /// thread timing.
            /// </summary>
            public static List<Curve> RemoveDuplicateCurves(List<Curve> curves)
            {
                // Create a list to store the unique curves
                List<Curve> uniqueCurves = new List<Curve>();

                // Create a HashSet to store the hash codes of the unique curves
                HashSet<uint> curveHashCodes = new HashSet<uint>();

                // Iterate through the curves list in parallel
                Parallel.ForEach(curves, curve =>
                {
                    // Point3d comparison orders by X, then Y, then Z, so a curve and its reversed
                    // copy end up facing the same way before hashing. The input curve object
                    // itself is reversed, so a returned curve can run opposite to how it came in.
                    // Curves whose start and end coincide are left unchanged.
                    if (curve.PointAtStart > curve.PointAtEnd)
                        curve.Reverse();

                    // Calculate the hash code for the current curve using the CreateCurveHashCodeX3 function
                    uint hashCode = CreateCurveHashCodeX3(curve.ToNurbsCurve());

                    // Check if the hash code is already in the HashSet
                    lock (curveHashCodes)
                    {
                        // The check and the add happen under one lock, so each hash is admitted
                        // only once.
                        if (!curveHashCodes.Contains(hashCode))
                        {
                            // If the hash code is not in the HashSet, add the current curve to the uniqueCurves list
                            // and also add its hash code to the HashSet
                            curveHashCodes.Add(hashCode);
                            lock (uniqueCurves)
                            {
                                uniqueCurves.Add(curve);
                            }
                        }
                    }
                });

                return uniqueCurves;
            }

            /// <summary>
            /// Control points are combined in sequence, so their order changes the result. The products can overflow
            /// int and wrap, and the cast to uint keeps the bits. Example: IsClosed true gives
            /// GetHashCode 1, saltHash gives 2, and 2 * 4099 = 8198; false contributes 0.
            /// </summary>
            private static uint CreateCurveHashCodeX3(NurbsCurve crv, int salt = 101)
            {
                int num = 0;

                for (int i = 0; i < crv.Points.Count; i++)
                {
                    num = unchecked(num * 31 + saltHash(crv.Points[i].Location.GetHashCode(), salt) * 1039);
                    num = unchecked(num * 31 + saltHash(crv.Points[i].Weight.GetHashCode(), salt) * 1049);
                }

                num ^= crv.Degree * 1559;
                num ^= crv.Dimension * 2029;
                num ^= saltHash(crv.IsClosed.GetHashCode(), salt) * 4099;
                num ^= saltHash(crv.IsPeriodic.GetHashCode(), salt) * 4447;
                num ^= saltHash(crv.IsValid.GetHashCode(), salt) * 5557;
                num ^= crv.SpanCount * 9199;

                return (uint)num;
            }

            /// <summary>
            /// Returns hash plus the remainder of hash / divisor, and the remainder takes the sign
            /// of hash. Example: 250 and 101 give 250 + 48 = 298; -250 gives -298.
            /// </summary>
            private static int saltHash(int hash, int divisor)
            {
                int modulus;
                Math.DivRem(hash, divisor, out modulus);
                return hash + modulus;
            }
        }


        protected override System.Drawing.Bitmap Icon => Resources.dup_Curveeee;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid
        {
            get { return new Guid("17E8D3BC-853B-442C-8E5A-FFF88D6656B2"); }
        }
    }


}
