/*
 * Grows a branching tree of line segments in Grasshopper and can add leaves to it. SolveInstance
 * starts from a vertical trunk. On each iteration it replaces every current branch tip with c new
 * segments that end at random points from PopulateGeometry, on a sphere placed beyond that tip.
 * Every segment from every generation goes to the Curves output. Unless mode is above 1, a leaf
 * outline (from the input or built in) is either turned into a double-sided coloured mesh by
 * leafMesh or kept as a polyline, copied onto the vertices of an icosphere, and that cluster is
 * then copied to the end of every curve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Parameters;
using System.Threading.Tasks;

using Rhino.Collections;
using Rhino.Geometry;


using Rhino.Geometry.Collections;
using Flexibility.Properties;
using GH_IO;

namespace Flexibility.curve
{
    public class FractalTree : GH_Component
    {
        public FractalTree()
            : base("FractalTree", "FTree", "\"Fractal Tree\", \"F Tree\",", "Flexibility", "Curve")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Iterations", "n", "*Number of iterations<8**", GH_ParamAccess.item, 3);
            pManager.AddNumberParameter("HeightR", "hR", "Height(Root) factor", GH_ParamAccess.item, 2.5);
            pManager.AddNumberParameter("Height", "h", "Height factor", GH_ParamAccess.item, 2.1);
            pManager.AddNumberParameter("Radius", "r", "Radius factor", GH_ParamAccess.item, 1.25);
            pManager.AddIntegerParameter("Count", "c", "Number of points", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Seed", "s", "Seed for random generation", GH_ParamAccess.item, 511);
            pManager.AddNumberParameter("eps", "eps", "eps factor", GH_ParamAccess.item, 2.558);
            pManager.AddColourParameter("Color", "color", "Color for leaves", GH_ParamAccess.list, new List<Color> { Color.Green, Color.GreenYellow });
            pManager.AddCurveParameter("Polyline", "polyline", "Base polyline for leaves", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Leaf Count", "leafCount", "Number of leaves", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Leaf Divide", "leafDivide", "Leaf division factor", GH_ParamAccess.item, 2.0);
            pManager.AddIntegerParameter("Mode", "mode", "Mode for leaf generation", GH_ParamAccess.item, 0);

            // Index 11 is the Mode input registered last above; casting it to Param_Integer lets
            // the three named values appear in its menu, while any other integer still passes
            // through to SolveInstance.
            Param_Integer param_Integer = (Param_Integer)pManager[11];
            param_Integer.AddNamedValue("*Mesh Leaf ", 0);
            param_Integer.AddNamedValue("*Poly Leaf ", 1);
            param_Integer.AddNamedValue("*No Leaf", 2);

            // Marking these optional lets the component solve when they are unplugged; inputs with
            // a default still yield that value, while Polyline, which has none, makes GetData
            // return false.
            pManager[10].Optional = true;  // Leaf Divide
            pManager[9].Optional = true;   // Leaf Count
            pManager[8].Optional = true;   // Polyline
            pManager[7].Optional = true;   // Color
            pManager[6].Optional = true;   // eps
            pManager[11].Optional = true;  // Mode
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crv", "Generated curves", GH_ParamAccess.list);
            pManager.AddGenericParameter("Leaves", "L", "Generated leaves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int n = 0;
            double hR = 0.0, h = 0.0, r = 0.0;
            int c = 0, s = 0;
            double eps = 1.55;
            int leafCount = 0;
            double leafDivide = 2.0;
            int mode = 0;

            List<Color> cols = new List<Color>();
            Polyline polyline = null;
            Curve pl = null;

            // Only the first three inputs stop the solve when GetData fails; the rest keep their
            // defaults or the local initial values.
            if (!DA.GetData(0, ref n)) return;
            if (!DA.GetData(1, ref hR)) return;
            if (!DA.GetData(2, ref h)) return;
            DA.GetData(3, ref r);
            DA.GetData(4, ref c);
            DA.GetData(5, ref s);
            DA.GetData(6, ref eps);
            DA.GetDataList(7, cols);
            bool hasPolyline = DA.GetData(8, ref pl);
            DA.GetData(9, ref leafCount);
            DA.GetData(10, ref leafDivide);
            DA.GetData(11, ref mode);

            // Without a Polyline input, a built-in closed outline of eleven points in the XY
            // plane, whose first and last points are equal, is used as the leaf shape.
            if (!hasPolyline)
            {
                polyline = new Polyline(new List<Point3d>
            {
                new Point3d(-0.5281196802, 0.1766234907, 0),
                new Point3d(-0.5439868198, 0.1942384247, 0),
                new Point3d(-0.5663553509, 0.2011521342, 0),
                new Point3d(-0.5899491489, 0.1991845115, 0),
                new Point3d(-0.6114645172, 0.1894079041, 0),
                new Point3d(-0.6310858082, 0.1766234907, 0),
                new Point3d(-0.6114645163, 0.1638390767, 0),
                new Point3d(-0.5899491497, 0.1540624701, 0),
                new Point3d(-0.566355351, 0.1520948472, 0),
                new Point3d(-0.5439868203, 0.1590085564, 0),
                new Point3d(-0.5281196802, 0.1766234907, 0)
            });
            }
            else
            {
                // Any input curve is approximated by a polyline here; a null result reports an
                // error and leaves both outputs unset.
                PolylineCurve plCrv = pl.ToPolyline(0, 0, 0, 0);
                if (plCrv == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Polyline input could not be converted to a polyline.");
                    return;
                }
                Polyline plc = plCrv.ToPolyline();
                polyline = plc;
            }

            List<Curve> curves = new List<Curve>();
            // lines holds only the current generation of branches, seeded with the trunk from the
            // origin up the Z axis to height hR, while curves accumulates every generation.
            List<Line> lines = new List<Line>
        {
            new Line(new Point3d(0, 0, 0), new Point3d(0, 0, hR))
        };
            curves.Add(lines[0].ToNurbsCurve());

            // Each pass multiplies the branch count by c, so the curve count is 1 + c + c² + … +
            // cⁿ; with the defaults n = 3 and c = 5 that is 1 + 5 + 25 + 125 = 156.
            for (int i = 0; i < n; i++)
            {
                // From the ninth iteration on, reached only when n ≥ 8, c is halved each pass with
                // a floor of 1; for example c = 5 and n = 10 give 2 at i = 8 and 1 at i = 9.
                if (n >= 8 && !(i < 8))
                {
                    c = Math.Max(1, c / 2);
                }

                List<Line> newLines = new List<Line>();
                // Branches are processed in parallel, so newLines is filled under a lock and its
                // order, and therefore the order of the output curves, can differ between
                // solutions.
                Parallel.ForEach(lines, line =>
                {
                    NurbsCurve nurbsLine = line.ToNurbsCurve();
                    // Reparameterising to 0..1 makes PointAt(1) the branch end and the subtraction
                    // the full segment vector, which is not unit length, so the offset grows with
                    // the parent branch's length.
                    nurbsLine.Domain = new Interval(0, 1);
                    Point3d p = nurbsLine.PointAt(1);
                    Vector3d nurbsLineDirNorm = new Vector3d(nurbsLine.PointAt(1) - nurbsLine.PointAt(0));
                    Point3d ogpt0 = new Point3d(p);
                    // The sphere centre is pushed past the tip by the branch vector times h/(i +
                    // eps), and its radius is 2r/(i + eps); with the defaults at i = 0 these
                    // factors are about 0.82 and 0.98, and both shrink each iteration.
                    p.Transform(Transform.Translation(nurbsLineDirNorm * h / (i + eps)));
                    // The seed s·(i + 1)·i depends only on the iteration, so every branch in a
                    // pass gets the same set of offsets around its own sphere centre, and at i = 0
                    // the seed is 0 whatever s is.
                    List<Point3d> points = PopulateGeometry(new Sphere(p, 2 * r / (i + eps)), c, s * (i + 1) * i);

                    lock (newLines)
                    {
                        foreach (var pt in points)
                        {
                            // New segments start at the old tip ogpt0, not at the shifted sphere
                            // centre, so each child stays connected to its parent.
                            newLines.Add(new Line(ogpt0, pt));
                        }
                    }
                });

                lines = newLines;
                curves.AddRange(newLines.ConvertAll(line => line.ToNurbsCurve()));
            }

            // Modes 0 and 1, and any negative value, build leaves; above 1 the Leaves output is
            // left unset.
            if (!(mode > 1))
            {
                Mesh plmesh = leafMesh(polyline, cols);
                Point3d with_pt = polyline.CenterPoint();
                // Leaf copies sit on an icosphere around the outline's centre, with radius equal
                // to outline length divided by leafDivide and subdivided leafCount times, so a
                // larger leafCount gives more leaves per cluster.
                Sphere plsp = new Sphere(with_pt, polyline.Length / leafDivide);
                Mesh plicosp = Mesh.CreateIcoSphere(plsp, leafCount);
                MeshVertexList plsppts = plicosp.Vertices;

                Mesh spMesh = new Mesh();
                List<Polyline> spPoly = new List<Polyline>();

                // Each icosphere vertex receives one copy of the leaf, moved by the vertex minus
                // the outline centre, so the cluster stays centred where the outline was.
                foreach (Point3f spPoints in plsppts)
                {
                    if (mode == 0)
                    {
                        Mesh dupMsh = plmesh.DuplicateMesh();
                        Vector3d mov = new Vector3d((Point3d)spPoints - with_pt);
                        dupMsh.Translate(mov);
                        spMesh.Append(dupMsh);
                    }
                    else
                    {
                        Polyline dupPl = polyline.Duplicate();
                        Vector3d vec = new Vector3d((Point3d)spPoints - with_pt);
                        Transform xform = Transform.Translation(vec);
                        dupPl.Transform(xform);
                        spPoly.Add(dupPl);
                    }
                }

                // End points of all curves are used, including the trunk and inner branches, not
                // only the tips of the last generation.
                List<Point3d> lastpts = curves.ConvertAll(i => i.PointAtEnd);

                if (mode == 0)
                {
                    Mesh finalMesh = new Mesh();
                    foreach (Point3d lastpt in lastpts)
                    {
                        // Shifting by the end point minus the same centre places each cluster's
                        // centre exactly on that end point.
                        Vector3d totalMov = new Vector3d(lastpt - with_pt);
                        Mesh spMeshC = spMesh.DuplicateMesh();
                        spMeshC.Translate(totalMov);
                        finalMesh.Append(spMeshC);
                    }

                    DA.SetData(1, finalMesh);
                }
                else
                {
                    List<Polyline> finalList = new List<Polyline>();
                    foreach (Point3d lastpt in lastpts)
                    {
                        foreach (Polyline plpl in spPoly)
                        {
                            Vector3d totalMov = lastpt - with_pt;
                            Polyline polplpl = plpl.Duplicate();
                            Transform polplplXform = Transform.Translation(totalMov);
                            polplpl.Transform(polplplXform);
                            finalList.Add(polplpl);
                        }
                    }

                    // Polyline mode outputs one flat list holding spPoly.Count copies per curve,
                    // grouped by curve.
                    DA.SetDataList(1, finalList);
                }
            }

            DA.SetDataList(0, curves);
        }

        /// <summary>
        /// Picks count points on the surface of the sphere, not inside it; drawing theta uniformly
        /// and phi as acos(2v − 1) spreads them evenly over the area instead of bunching them at
        /// the poles. A count of 0 or less returns an empty list, and equal seeds give equal
        /// points.
        /// </summary>
        private List<Point3d> PopulateGeometry(Sphere sphere, int count, int seed)
        {
            Random random = new Random(seed);
            List<Point3d> points = new List<Point3d>();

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
        /// <summary>
        /// Makes a thin double-sided leaf: two patches share the outline as their boundary, one
        /// bulged up and one down along Z by length/40 (0.5 for an outline 20 long), and they are
        /// merged into h1 before colouring.
        /// </summary>
        public static Mesh leafMesh(Polyline pl, List<Color> color)
        {
            double cen = pl.Length / 40;
            Point3d ptZ1 = pl.CenterPoint();
            Transform movZ1 = Transform.Translation(Vector3d.ZAxis * cen);
            Transform movZ2 = Transform.Translation(Vector3d.ZAxis * -cen);
            Point3d ptZ2 = ptZ1;
            ptZ1.Transform(movZ1);
            ptZ2.Transform(movZ2);
            List<Point3d> ptZ1List = new List<Point3d> { ptZ1 };
            List<Point3d> ptZ2List = new List<Point3d> { ptZ2 };
            Mesh h1 = Mesh.CreatePatch(pl, 0.0001, null, null, null, ptZ1List, true, 10);
            Mesh h2 = Mesh.CreatePatch(pl, 0.0001, null, null, null, ptZ2List, true, 10);

            h1.Append(h2);

            int vertexCount = h1.Vertices.Count;
            List<Color> colors = new List<Color>(); ;

            // The colours are reused, repeated cyclically, or trimmed so there is exactly one per
            // vertex. An empty list leaves the mesh without vertex colours.
            if (color.Count == vertexCount)
            {
                colors = color;
            }
            else if (color.Count > 0 && color.Count < vertexCount)
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    int colorIndex = i % color.Count;
                    colors.Add(color[colorIndex]);
                }
            }
            else
            {
                colors = color.Take(vertexCount).ToList();
            }

            foreach (Color c in colors) h1.VertexColors.Add(c);
            return h1;
        }

        protected override Bitmap Icon => Resources.treefا;

        /// <summary>
        /// Tertiary places the component in the third group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid
        {
            get { return new Guid("69965E1D-8430-4B28-AC7A-FC904A0CA34B"); }
        }
    }
}
