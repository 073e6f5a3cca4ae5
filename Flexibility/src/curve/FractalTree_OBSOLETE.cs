/*
 * Grows a branching tree of line segments. Starting from a vertical trunk of height hR, each of n
 * iterations gives every current tip c new segments that end at random points on a sphere placed
 * beyond the tip, and every segment from every generation is output in one curve list.
 * PopulateGeometry supplies the seeded points, and the component has no leaf inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.curve
{
    public class FractalTree_OBSOLETE : GH_Component
    {

        public FractalTree_OBSOLETE()
          : base("FractalTree", "FTree", "\"Fractal Tree\", \"F Tree\",", "Flexibility", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Iterations", "n", "*Number of iterations<8**", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("HeightR", "hR", "Height(Root) factor", GH_ParamAccess.item, 2.5);
            pManager.AddNumberParameter("Height", "h", "Height factor", GH_ParamAccess.item, 2.1);
            pManager.AddNumberParameter("Radius", "r", "Radius factor", GH_ParamAccess.item, 1.25);
            pManager.AddIntegerParameter("Count", "c", "Number of points", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Seed", "s", "Seed for random generation", GH_ParamAccess.item, 511);
            pManager.AddNumberParameter("eps", "eps", "eps factor", GH_ParamAccess.item, 2.558);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crv", "Generated curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            int n = 1;
            double h = 1, r = 1, hR = 1;
            int c = 3, s = 25;
            double eps = 1.55;

            // Every input must arrive; a failed GetData ends the solve with nothing output, so the
            // local initial values are overwritten or never used.
            if (!DA.GetData(0, ref n)) return;
            if (!DA.GetData(1, ref hR)) return;
            if (!DA.GetData(2, ref h)) return;
            if (!DA.GetData(3, ref r)) return;
            if (!DA.GetData(4, ref c)) return;
            if (!DA.GetData(5, ref s)) return;
            if (!DA.GetData(6, ref eps)) return;

            var curves = new List<Curve>();
            var lines = new List<Line>
            {
                new Line(new Point3d(0, 0, 0), new Point3d(0, 0, hR))
            };

            curves.Add(lines[0].ToNurbsCurve());

            for (int i = 0; i < n; i++)
            {
                // From the ninth iteration on, reached only when n ≥ 8, c halves each pass with a
                // floor of 1, so c = 5 becomes 2 and then 1.
                if (n >= 8 && !(i < 8))
                {
                    c = Math.Max(1, c / 2);
                }
                var newLines = new List<Line>();

                // Parallel processing fills newLines under a lock, so the order of the output
                // curves can change between solutions.
                Parallel.ForEach(lines, line =>
                {
                    var nurbsLine = line.ToNurbsCurve();
                    nurbsLine.Domain = new Interval(0, 1);
                    var p = nurbsLine.PointAt(1);
                    // After reparameterising to 0..1 this is the full branch vector, not a unit
                    // one, so the offset h/(i + eps) scales with the parent's length; with h = 2.1
                    // and eps = 2.558 at i = 0 the factor is about 0.82.
                    var nurbsLineDirNorm = new Vector3d(nurbsLine.PointAt(1) - nurbsLine.PointAt(0));
                    Point3d ogpt0 = new Point3d(p);
                    p.Transform(Transform.Translation(nurbsLineDirNorm * h / (i + eps)));
                    // The seed depends only on i, so all branches in one pass share the same
                    // offsets around their sphere centres, and at i = 0 the seed is always 0.
                    var points = PopulateGeometry(new Sphere(p, 2 * r / (i + eps)), c, s * (i + 1) * i);
                    lock (newLines)
                    {
                        foreach (var point in points)
                        {
                            newLines.Add(new Line(ogpt0, point));
                        }
                    }

                });

                lines = newLines;
                curves.AddRange(newLines.ConvertAll(line => line.ToNurbsCurve()));

            }

            DA.SetDataList(0, curves);

        }

        /// <summary>
        /// Returns count points on the sphere's surface; phi = acos(2v − 1) keeps them evenly
        /// spread over the area, and a count of 0 or less gives an empty list.
        /// </summary>
        private List<Point3d> PopulateGeometry(Sphere sphere, int count, int seed)
        {
            var random = new Random(seed);
            var points = new List<Point3d>();

            for (int i = 0; i < count; i++)
            {
                // Random coordinates using spherical coordinates
                double u = random.NextDouble();
                double v = random.NextDouble();
                double theta = 2 * Math.PI * u;
                double phi = Math.Acos(2 * v - 1);

                double x = sphere.Radius * Math.Sin(phi) * Math.Cos(theta);
                double y = sphere.Radius * Math.Sin(phi) * Math.Sin(theta);
                double z = sphere.Radius * Math.Cos(phi);

                points.Add(new Point3d(sphere.Center.X + x, sphere.Center.Y + y, sphere.Center.Z + z));
            }

            return points;
        }


        protected override System.Drawing.Bitmap Icon => Properties.Resources.treefا;


        /// <summary>
        /// A hidden exposure keeps the component off the ribbon.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            get { return new Guid("58E33A69-E9A9-42BE-80EA-3EBDDD412648"); }
        }
    }
}
