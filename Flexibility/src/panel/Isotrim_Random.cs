/*
 * Subdivides surfaces into grids of patches, then repeatedly splits each patch again by an amount
 * tied to its distance from one randomly picked patch. SolveInstance reads the Grasshopper inputs,
 * takes the first face surface of each brep and passes everything to isotrim.ist. That method cuts
 * each surface into a U by V grid through isotrimSrf and dividdomain. It then runs n passes that
 * measure every patch centre to the picked patch's centroid, shuffle those distances with
 * jitter.Shuffle, rescale them into the Domain with remap and split each patch into that many
 * cells per side. randomN supplies the seeded pick, so equal seeds give equal output.
 */
using Flexibility.Panel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
namespace Flexibility.Panel
{
    public class Isotrim_Random : GH_Component
    {
        public Isotrim_Random()
          : base("Isotrim by Random", "Isotrim Random",
            "Flexibility\n\u000CIsotrim Random", "Flexibility", "Panel")
        {
        }

        /// <summary>
        /// The registration order fixes the indices 0 to 5 that SolveInstance reads, so reordering
        /// inputs means changing those GetData calls too.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
            pManager.AddIntegerParameter("U-First", "U", "first Divide Surface in U parameters", GH_ParamAccess.item, 8);
            pManager.AddIntegerParameter("V-First", " V", "first Divide Surface in V parameters", GH_ParamAccess.item, 8);
            pManager.AddIntervalParameter("Domain", "D", "Domain of divide SURFACE by Attractor", GH_ParamAccess.item, new Interval(1, 5));
            pManager.AddIntegerParameter("n", " n", "Count of repeat loop", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("seed", " seed", "seed divide Surface", GH_ParamAccess.item, 128);


        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These locals are fallbacks: GetData overwrites them only when the input yields a
            // value.
            List<Brep> breps = new List<Brep>();
            var surface = @"";
            var u = 2;
            var v = 2;
            var dom = new Interval(1, 5);
            var n = 2;
            var seed = 15;
            da.GetDataList(0, breps);
            da.GetData(1, ref u);
            da.GetData(2, ref v);
            da.GetData(3, ref dom);
            da.GetData(4, ref n);
            da.GetData(5, ref seed);

            List<Surface> surfaces = new List<Surface>();
            foreach (var brep in breps)
            {
                // Only the first face of each brep is used; the later SetDomain and Trim calls act
                // on this duplicated surface.
                surfaces.Add(brep.Faces[0].DuplicateSurface());
            }


            // The Domain bounds are truncated to int, so 1.9 to 5.0 becomes 1 to 5; a Domain with
            // T0 above T1 stays reversed, and remap then mirrors the sizes.
            var Srf = isotrim.ist(srf: surfaces, u: u, v: v, ux: (int)dom.T0, uv: (int)dom.T1, n: n, seed: seed);

            var outSrf = Srf;
            da.SetDataList(0, outSrf);

        }



        protected override System.Drawing.Bitmap Icon => Properties.Resources.isotrim_random;

        public override GH_Exposure Exposure => GH_Exposure.senary;


        public override Guid ComponentGuid
        {
            // Grasshopper identifies saved instances of the component by this GUID, so it has to
            // stay fixed.
            get { return new Guid("D5A6924E-E468-4FC4-83CC-5ED27F023755"); }
        }

        public static class isotrim
        {
            /// <summary>
            /// Splits the domain into u by v equal cells, measured from 0 rather than from
            /// Domain.T0, in U-major order. Example: a 0..1 domain with u=2, v=3 gives U steps 0
            /// and 0.5 and V steps 0, 1/3 and 2/3, which is six cells. A u or v of 0 makes the step
            /// infinite, so the list comes back empty.
            /// </summary>
            public static List<UVInterval> dividdomain(UVInterval Domain, int u, int v)
            {


                List<UVInterval> div = new List<UVInterval>();
                var domU = Domain.U;
                var domV = Domain.V;
                var nU = (domU.Length) / u;
                var nV = (domV.Length) / v;
                for (double i = 0; i < domU.Length; i += nU)
                {
                    // Repeated adding of a fractional step can leave the counter just under the
                    // length; the 1e-05 tolerance skips that extra overshooting cell.
                    if (i + nU > domU.Length + 1e-05) { continue; }
                    var int1 = new Interval(i, i + nU);
                    for (double j = 0; j < (domV.Length); j += nV)
                    {
                        if (j + nV > domV.Length + 1e-05) { continue; }
                        var int2 = new Interval(j, j + nV);
                        div.Add(new UVInterval(u: int1, v: int2));
                    }


                }
                return div;
            }
            /// <summary>
            /// Reparameterizes the given surface in place to 0..1 in both directions, which matches
            /// dividdomain's cells starting at 0, then trims one patch per cell.
            /// </summary>
            public static List<Surface> isotrimSrf(Surface srf, int u, int v)
            {
                var domain = new Interval(0, 1);
                srf.SetDomain(0, domain);
                srf.SetDomain(1, domain);

                List<UVInterval> div = dividdomain(new UVInterval(srf.Domain(0), srf.Domain(1)), u, v);

                var tSrf = new List<Surface>();
                foreach (var item in div)
                {
                    tSrf.Add(srf.Trim(item.U, item.V));
                }
                return tSrf;
            }
            /// <summary>
            /// Linearly maps the list's min..max onto Target. Example: {2,4,6} onto 1..5 gives
            /// 1,3,5. A reversed Target mirrors the result, so the nearest patch gets the largest
            /// value. Equal values, such as a single one, all map to the start of Target.
            /// </summary>
            public static List<double> remap(List<double> list, Interval Target)
            {
                var newlist = new List<double>();
                var diferance = list.Max() - list.Min();
                if (diferance == 0) diferance = 1;
                foreach (var item in list)
                {
                    if (Target.T0 < Target.T1)
                    {
                        newlist.Add(((item - list.Min()) / diferance) * (Target.Max - Target.Min) + Target.Min);
                    }
                    else newlist.Add((Target.Max + Target.Min) - (((item - list.Min()) / diferance) * (Target.Max - Target.Min) + Target.Min));
                }
                return newlist;
            }

            /// <summary>
            /// Returns where aValue lies within leftMin..leftMax as a fraction, e.g. 3 in 2..6
            /// gives 0.25.
            /// </summary>
            private static double RemapValues(double aValue, double leftMin, double leftMax)
            {
                var leftSpan = leftMax - leftMin;
                // Convert the left range into a 0-1 range
                return (aValue - leftMin)/leftSpan;
            }



            /// <summary>
            /// ux and uv are the lower and upper cell counts per side. Each pass multiplies the
            /// patch count: one surface with u=v=8 gives 64 patches, and one pass with counts 1 to
            /// 5 leaves between 64 and 1600.
            /// </summary>
            public static List<Surface> ist(List<Surface> srf, int u, int v, int ux, int uv, int n, int seed)
            {
                var domain = new Interval(0, 1);
                var allSurf = new List<Surface>();


                foreach (var surface in srf)
                {
                    allSurf.AddRange(isotrimSrf(surface, u, v));
                }
                var iso = new List<Surface>();
                var list = new List<Point3d> { };
                // With n of 0 the loop never runs, and the empty iso list is returned instead of
                // the initial grid.
                for (int i1 = 0; i1 < n; i1++)
                {
                    iso = new List<Surface>();
                    var dis = new List<double>();
                    var ian1 = new List<double>();
                    foreach (var s in allSurf)
                    {
                        // Resetting each patch to 0..1 makes (0.5, 0.5) its parametric centre.
                        s.SetDomain(0, domain);
                        s.SetDomain(1, domain);
                        s.Evaluate(0.5, 0.5, 1, out Point3d point3d, out Vector3d[] crv);

                        // The same seed is used on every call, so all patches in a pass measure to
                        // the same chosen patch. Enumerable.Range excludes the upper bound, so
                        // indices run from 0 to Count-1.
                        var randomSrf = randomN.randomInt(1, seed, new Interval(0, allSurf.Count))[0];
                        var cen = Rhino.Geometry.AreaMassProperties.Compute(allSurf[randomSrf]).Centroid;
                        dis.Add(point3d.DistanceTo(cen));
                    }
                    // ian is set back to 2 on every pass, so the shuffle seed is always seed+2.
                    var ian = 2;
                    dis = jitter.Shuffle(dis, seed: seed + ian, parameter: 1);
                    dis = remap(dis, new Interval(ux, uv));
                    var ir = 0;
                    ian++;
                    foreach (var s in allSurf)
                    {
                        // The cast truncates, so a remapped 4.7 splits the patch 4 by 4; only
                        // values at the top of the range reach uv itself. A value below 1 yields
                        // no patches from that patch.
                        iso.AddRange(isotrimSrf(s, (int)dis[ir], (int)dis[ir]));
                        ir++;
                    }
                    // The next pass subdivides this pass's patches rather than the original grid.
                    allSurf = iso.ToList();
                }
               
                return iso;

            }
        }

        public static class jitter
        {
            /// <summary>
            /// Copies the list and performs parameter times Count swaps of two seeded random
            /// positions, which may coincide. With parameter 1 and four values, four swaps are
            /// made.
            /// </summary>
            public static List<double> Shuffle(List<double> inputList, int seed, double parameter)
            {
                var rand = new Random(seed);
                var count = (int)(parameter * inputList.Count);
                var newlist = inputList.ToList();
                for (int i = 0; i < count; i++)
                {
                    int randIndex = rand.Next(newlist.Count);
                    int randIndex2 = rand.Next(newlist.Count);
                    double temp = newlist[randIndex];
                    newlist[randIndex] = newlist[randIndex2];
                    newlist[randIndex2] = temp;
                }
                return newlist;
            }
        }
        public static class randomN
        {
            /// <summary>
            /// max holds domain.Min and min holds domain.Max, so every value lies in [domain.Min,
            /// domain.Max).
            /// </summary>
            public static List<double> randomDouble(int n, int seed, Interval domain)
            {
                var random = new List<double>();
                Random rnd = new Random(seed);

                // Interval
                double max = domain.Min;
                double min = domain.Max;
                for (var i = 0; i < n; i++)
                {
                    random.Add(rnd.NextDouble() * (min - max) + max);
                }


                return random;
            }
            /// <summary>
            /// Orders the integers from (int)Min to (int)Max minus one by seeded random keys and
            /// keeps the first n, so results are distinct. If n exceeds the range, fewer come back.
            /// </summary>
            public static List<int> randomInt(int n, int seed, Interval domain)
            {


                Random rnd = new Random(seed);
                var range = (int)domain.Max - (int)domain.Min;
                return Enumerable.Range((int)domain.Min, range).OrderBy(x => rnd.Next()).Take(n).ToList();
            }
            public static List<double> Sort(List<double> list, bool sort)
            {
                // The union of the list with itself drops duplicates and keeps first-seen order,
                // e.g. {3,1,3} becomes {3,1}, then {1,3} when sorted. An empty list throws at Min.
                var newList = list.Union(list).ToList();
                var Min = newList.Min();
                var Max = newList.Max();
                if (sort) newList.Sort();
                return newList;
            }
            public static List<int> Sort(List<int> list, bool sort)
            {
                // Same duplicate removal and optional ascending sort as the double overload.
                var newList = list.Union(list).ToList();
                var Min = newList.Min();
                var Max = newList.Max();
                if (sort) newList.Sort();
                return newList;
            }
        }
    }
}
