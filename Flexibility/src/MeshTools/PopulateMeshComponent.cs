/*
 * Generates points on a mesh with one of five sampling strategies, chosen by the Method input.
 * SolveInstance reads the mesh, count, seed and method, dispatches to one sampler and outputs its
 * list. Every sampler works on a duplicated copy with quads split into triangles, so the input
 * mesh is left as it was. Methods 1 and 5 give each face a share of points by cumulative area, and
 * method 2 picks faces uniformly at random. Methods 3 and 4 start from the method 1 result, push
 * points apart by inverse-distance repulsion and snap each moved point back onto the mesh. One
 * seeded Random drives each call, so equal inputs give equal points.
 */
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.MeshTools
{

    public class PopulateMeshComponent : Grasshopper.Kernel.GH_Component
    {
        public PopulateMeshComponent()
            : base("Populate Mesh", "PopulateMesh",
                "Populates a mesh surface with random points using 5 selectable methods.",
                "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Base mesh to populate", Grasshopper.Kernel.GH_ParamAccess.item);
            // The default of 100 applies when the Count input is left unconnected.
            pManager.AddIntegerParameter("Count", "N", "Number of points to generate", Grasshopper.Kernel.GH_ParamAccess.item, 100);
            pManager.AddIntegerParameter("Seed", "S", "Random seed for point distribution", Grasshopper.Kernel.GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Method", "Method", "Population method: 1=Proportional, 2=Uniform Random, 3=Light Relaxed Proportional, 4=Relaxed Uniform, 5=Fast Method", Grasshopper.Kernel.GH_ParamAccess.item, 1);
            // The parameter just added is the last one, so ParamCount - 1 reaches Method; the cast
            // holds because AddIntegerParameter creates a Param_Integer, and the named values let
            // users pick a method by name in the input's menu.
            Grasshopper.Kernel.Parameters.Param_Integer paramMethod = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[pManager.ParamCount - 1];
            paramMethod.AddNamedValue("Proportional", 1);
            paramMethod.AddNamedValue("Uniform Random", 2);
            paramMethod.AddNamedValue("Light Relaxed Proportional", 3);
            paramMethod.AddNamedValue("Relaxed Uniform(Slow)", 4);
            paramMethod.AddNamedValue("Fast Method", 5);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Generated points", Grasshopper.Kernel.GH_ParamAccess.list);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            Rhino.Geometry.Mesh mesh = null;
            int count = 0;
            int seed = 0;
            int method = 1;

            // Each GetData returning false ends the solve before any output is set.
            if (!DA.GetData(0, ref mesh)) return;
            if (!DA.GetData(1, ref count)) return;
            if (!DA.GetData(2, ref seed)) return;
            if (!DA.GetData(3, ref method)) return;

            // A count below 1 is rejected here, so the samplers can assume at least one requested
            // point.
            if (mesh == null || count < 1)
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Invalid mesh or count < 1");
                return;
            }

            List<Rhino.Geometry.Point3d> result = null;

            // Each case renames the component's NickName so the canvas label shows the active
            // method; any value outside 1 to 5 falls back to Proportional.
            switch (method)
            {
                case 1:
                    NickName = "Proportional";
                    result = MeshPopulateProportional(mesh, count, seed);
                    break;
                case 2:
                    NickName = "Uniform Random";
                    result = MeshPopulateUniformRandom(mesh, count, seed);
                    break;
                case 3:
                    NickName = "Light Relaxed Proportional";
                    result = MeshPopulateLightRelaxed(mesh, count, seed);
                    break;
                case 4:
                    NickName = "Relaxed Uniform";
                    // Fifteen relaxation passes are passed explicitly, matching the parameter's
                    // default.
                    result = MeshPopulateRelaxed(mesh, count, seed, 15);
                    break;
                case 5:
                    NickName = "PopulateMesh Fast";
                    result = MeshPopulateFast_Method5(mesh, count, seed);
                    break;
                default:
                    NickName = "Proportional";
                    result = MeshPopulateProportional(mesh, count, seed);
                    break;
            }

            // The list length can differ from count, because the per-face allotment rounds down.
            DA.SetDataList(0, result);
        }

        /// <summary>
        /// Proportional - original method (faster). Points distributed proportional to triangulated face areas.
        /// </summary>
        private List<Rhino.Geometry.Point3d> MeshPopulateProportional(Rhino.Geometry.Mesh mesh, int nPoints, int seed)
        {
            Rhino.Geometry.Mesh m = PrepareMesh(mesh);
            System.Random rnd = new System.Random(seed);

            int faceCount = m.Faces.Count;
            double[] areas = new double[faceCount];
            double totalArea = 0.0;

            // Face areas come from Heron's formula on the triangulated copy; storing each area
            // lets DistributePointsProportionally read the same values.
            for (int i = 0; i < faceCount; i++)
                totalArea += areas[i] = MeshFaceAreaOriginal(i, m);

            return DistributePointsProportionally(m, nPoints, areas, totalArea, rnd);
        }

        /// <summary>
        /// Uniform Random - pick random faces (uniform random face index) then random point on face.
        /// </summary>
        private List<Rhino.Geometry.Point3d> MeshPopulateUniformRandom(Rhino.Geometry.Mesh mesh, int nPoints, int seed)
        {
            Rhino.Geometry.Mesh m = PrepareMesh(mesh);
            System.Random rnd = new System.Random(seed);

            int faceCount = m.Faces.Count;
            List<Rhino.Geometry.Point3d> pts = new List<Rhino.Geometry.Point3d>(nPoints);

            for (int i = 0; i < nPoints; i++)
            {
                // The face index is uniform over faces, not weighted by area, so small faces
                // receive as many points on average as large ones and the points end up denser
                // where faces are small.
                int idx = rnd.Next(faceCount);
                pts.Add(GenerateSinglePointOnFace(m, idx, rnd));
            }
            return pts;
        }

        /// <summary>
        /// Light Relaxed Proportional - start with proportional points then a small force-based relaxation and snap back.
        /// </summary>
        private List<Rhino.Geometry.Point3d> MeshPopulateLightRelaxed(Rhino.Geometry.Mesh mesh, int nPoints, int seed)
        {
            // The starting set is exactly the method 1 result for the same seed, so this method
            // only adds a single smoothing pass to it.
            List<Rhino.Geometry.Point3d> points = MeshPopulateProportional(mesh, nPoints, seed);
            if (points.Count < 2) return points;

            Rhino.Geometry.Mesh m = PrepareMesh(mesh);

            double totalArea = 0.0;
            for (int i = 0; i < m.Faces.Count; i++) totalArea += MeshFaceAreaFast(i, m);

            // avgSpacing is the side of the square each point would own if the area were shared
            // evenly; for example, an area of 100 with 25 points gives a spacing of 2, so the
            // radius is 2 and the step limit below is 0.3.
            double avgSpacing = System.Math.Sqrt(totalArea / nPoints);
            double interactionRadius = avgSpacing * 1.0;

            // The tree indexes the points by their list position, so e.Id in the search callback
            // maps straight back into points.
            Rhino.Geometry.RTree rTree = new Rhino.Geometry.RTree();
            for (int i = 0; i < points.Count; i++) rTree.Insert(points[i], i);

            List<Rhino.Geometry.Point3d> newPoints = new List<Rhino.Geometry.Point3d>(nPoints);

            for (int i = 0; i < points.Count; i++)
            {
                Rhino.Geometry.Point3d currentPoint = points[i];
                Rhino.Geometry.Vector3d moveVector = Rhino.Geometry.Vector3d.Zero;
                int neighborCount = 0;

                // diff / dist² equals the unit direction away from the neighbor divided by the
                // distance, so closer neighbors push harder; positions of already moved points are
                // never read, because every point reads the unchanged points list.
                System.EventHandler<Rhino.Geometry.RTreeEventArgs> handler = (sender, e) =>
                {
                    if (i == e.Id) return;
                    Rhino.Geometry.Point3d neighborPoint = points[e.Id];
                    Rhino.Geometry.Vector3d diff = currentPoint - neighborPoint;
                    double dist = diff.Length;
                    // Coincident points are skipped, because their direction is undefined and
                    // dividing by the squared distance would blow up.
                    if (dist < 1e-9) return;
                    if (dist < interactionRadius)
                    {
                        moveVector += (diff / (dist * dist));
                        neighborCount++;
                    }
                };

                rTree.Search(new Rhino.Geometry.Sphere(currentPoint, interactionRadius), handler);

                if (neighborCount > 0)
                {
                    // Averaging over neighbors keeps crowded points from taking larger steps just
                    // because they have more neighbors.
                    moveVector /= neighborCount;

                    double maxDisplacement = interactionRadius * 0.15;
                    // The step is capped at 15% of the radius by rescaling it to that length,
                    // which keeps this a light adjustment.
                    if (moveVector.SquareLength > (maxDisplacement * maxDisplacement))
                    {
                        moveVector.Unitize();
                        moveVector *= maxDisplacement;
                    }

                    Rhino.Geometry.Point3d target = currentPoint + moveVector;
                    // The moved point usually leaves the surface, so it is pulled back to the
                    // nearest mesh point; a 0.0 distance limit puts no limit on that search, and a
                    // null result keeps the old position.
                    Rhino.Geometry.MeshPoint mp = m.ClosestMeshPoint(target, 0.0);
                    newPoints.Add(mp != null ? mp.Point : currentPoint);
                }
                else
                {
                    newPoints.Add(currentPoint);
                }
            }

            return newPoints;
        }

        /// <summary>
        /// Relaxed Uniform - iterative relaxation (Lloyd-ish) method.
        /// </summary>
        private List<Rhino.Geometry.Point3d> MeshPopulateRelaxed(Rhino.Geometry.Mesh mesh, int nPoints, int seed, int iterations = 15)
        {
            List<Rhino.Geometry.Point3d> points = MeshPopulateProportional(mesh, nPoints, seed);
            if (points.Count < 2) return points;

            Rhino.Geometry.Mesh m = PrepareMesh(mesh);

            double totalArea = 0.0;
            for (int i = 0; i < m.Faces.Count; i++) totalArea += MeshFaceAreaFast(i, m);

            double avgSpacing = System.Math.Sqrt(totalArea / nPoints);
            // The radius is 1.2 times the even spacing, wider than in the light method; for
            // example, a spacing of 2 gives 2.4 and a step limit of 0.6.
            double interactionRadius = avgSpacing * 1.20;

            for (int iter = 0; iter < iterations; iter++)
            {
                // The tree is rebuilt on every pass, because the points moved during the previous
                // pass.
                Rhino.Geometry.RTree rTree = new Rhino.Geometry.RTree();
                for (int i = 0; i < points.Count; i++) rTree.Insert(points[i], i);

                List<Rhino.Geometry.Point3d> newPoints = new List<Rhino.Geometry.Point3d>(nPoints);

                for (int i = 0; i < points.Count; i++)
                {
                    Rhino.Geometry.Point3d currentPoint = points[i];
                    Rhino.Geometry.Vector3d moveVector = Rhino.Geometry.Vector3d.Zero;
                    int neighborCount = 0;

                    System.EventHandler<Rhino.Geometry.RTreeEventArgs> handler = (sender, e) =>
                    {
                        if (i == e.Id) return;
                        Rhino.Geometry.Point3d neighborPoint = points[e.Id];
                        Rhino.Geometry.Vector3d diff = currentPoint - neighborPoint;
                        double dist = diff.Length;
                        if (dist < 1e-9) return;
                        // Unlike the light method, no explicit distance check follows the search:
                        // every neighbor the sphere search reports contributes.
                        moveVector += (diff / (dist * dist));
                        neighborCount++;
                    };

                    rTree.Search(new Rhino.Geometry.Sphere(currentPoint, interactionRadius), handler);

                    if (neighborCount > 0)
                    {
                        moveVector /= neighborCount;

                        double maxDisplacement = interactionRadius * 0.25;
                        if (moveVector.SquareLength > (maxDisplacement * maxDisplacement))
                        {
                            moveVector.Unitize();
                            moveVector *= maxDisplacement;
                        }

                        Rhino.Geometry.Point3d target = currentPoint + moveVector;
                        Rhino.Geometry.MeshPoint mp = m.ClosestMeshPoint(target, 0.0);
                        newPoints.Add(mp != null ? mp.Point : currentPoint);
                    }
                    else
                    {
                        newPoints.Add(currentPoint);
                    }
                }

                // All points of a pass are computed from the previous positions, and the whole set
                // is then swapped in at once.
                points = newPoints;
            }

            return points;
        }

        /// <summary>
        /// Fast method 5 - precise triangle areas (handles quads) and per-face random point generation.
        /// </summary>
        private List<Rhino.Geometry.Point3d> MeshPopulateFast_Method5(Rhino.Geometry.Mesh mesh, int nPoints, int seed)
        {
            Rhino.Geometry.Mesh m = mesh.DuplicateMesh();
            m.Faces.ConvertQuadsToTriangles();

            System.Random rnd = new System.Random(seed);

            int faceCount = m.Faces.Count;
            double[] areas = new double[faceCount];
            double totalArea = 0.0;

            for (int i = 0; i < faceCount; i++)
                totalArea += areas[i] = MeshFaceArea_Method5(i, m);

            List<Rhino.Geometry.Point3d> pts = new List<Rhino.Geometry.Point3d>(nPoints);
            double runningArea = 0.0;

            for (int i = 0; i < faceCount; i++)
            {
                runningArea += areas[i];
                // Same cumulative rounding as DistributePointsProportionally: the target is the
                // floored share up to this face minus what is already placed.
                int target = (int)((nPoints * runningArea) / totalArea) - pts.Count;
                if (target > 0)
                    pts.AddRange(RandomPointsOnFace_Method5(m, i, target, rnd));
            }

            return pts;
        }

        private Rhino.Geometry.Mesh PrepareMesh(Rhino.Geometry.Mesh mesh)
        {
            // Make a duplicate so original is unchanged, triangulate quads as original code expects triangles
            Rhino.Geometry.Mesh m = mesh.DuplicateMesh();
            m.Faces.ConvertQuadsToTriangles();
            return m;
        }

        /// <summary>
        /// Allots points face by face from the running area sum; for example, with 10 points and
        /// areas 1, 2, 1 (total 4), the cumulative floors are 2, 7 and 10, so the faces get 2, 5
        /// and 3 points and rounding never accumulates.
        /// </summary>
        private List<Rhino.Geometry.Point3d> DistributePointsProportionally(Rhino.Geometry.Mesh m, int nPoints, double[] areas, double totalArea, System.Random rnd)
        {
            List<Rhino.Geometry.Point3d> pts = new List<Rhino.Geometry.Point3d>(nPoints);
            double sum = 0.0;
            for (int i = 0; i < m.Faces.Count; i++)
            {
                sum += areas[i];
                int target = (int)((nPoints * sum) / totalArea) - pts.Count;
                if (target > 0)
                    pts.AddRange(GeneratePointsOnFace(m, i, target, rnd));
            }
            return pts;
        }

        /// <summary>
        /// Lazily yields count independent points from the face's first three corners, which cover
        /// the whole face only after triangulation.
        /// </summary>
        private IEnumerable<Rhino.Geometry.Point3d> GeneratePointsOnFace(Rhino.Geometry.Mesh m, int i, int count, System.Random rnd)
        {
            Rhino.Geometry.MeshFace f = m.Faces[i];
            Rhino.Geometry.Point3d A = (Rhino.Geometry.Point3d)m.Vertices[f.A];
            Rhino.Geometry.Point3d B = (Rhino.Geometry.Point3d)m.Vertices[f.B];
            Rhino.Geometry.Point3d C = (Rhino.Geometry.Point3d)m.Vertices[f.C];

            // Generate 'count' points on this face (triangle).
            for (int k = 0; k < count; k++)
            {
                // simple uniform sampling inside triangle
                yield return GenerateSinglePointOnTriangle(A, B, C, rnd);
            }
        }

        private Rhino.Geometry.Point3d GenerateSinglePointOnFace(Rhino.Geometry.Mesh m, int faceIndex, System.Random rnd)
        {
            Rhino.Geometry.MeshFace f = m.Faces[faceIndex];
            Rhino.Geometry.Point3d A = (Rhino.Geometry.Point3d)m.Vertices[f.A];
            Rhino.Geometry.Point3d B = (Rhino.Geometry.Point3d)m.Vertices[f.B];
            Rhino.Geometry.Point3d C = (Rhino.Geometry.Point3d)m.Vertices[f.C];
            return GenerateSinglePointOnTriangle(A, B, C, rnd);
        }

        private Rhino.Geometry.Point3d GenerateSinglePointOnTriangle(Rhino.Geometry.Point3d A, Rhino.Geometry.Point3d B, Rhino.Geometry.Point3d C, System.Random rnd)
        {
            double u = rnd.NextDouble();
            double v = rnd.NextDouble();
            // u and v sample a parallelogram spanned by AB and AC; points past the diagonal are
            // folded back with (1-u, 1-v), for example (0.7, 0.6) becomes (0.3, 0.4), making the
            // result uniform over the triangle.
            if (u + v > 1.0)
            {
                u = 1.0 - u;
                v = 1.0 - v;
            }
            Rhino.Geometry.Vector3d vAB = B - A;
            Rhino.Geometry.Vector3d vAC = C - A;
            return A + vAB * u + vAC * v;
        }

        // ---- Triangle area functions (precise and a fast cross-product version) ----
        // MeshFaceAreaOriginal (precise using side lengths), MeshFaceAreaFast (cross product 0.5*|u x v|).

        private double MeshFaceAreaOriginal(int i, Rhino.Geometry.Mesh m)
        {
            Rhino.Geometry.MeshFace f = m.Faces[i];
            double a = m.Vertices[f.A].DistanceTo(m.Vertices[f.B]);
            double b = m.Vertices[f.B].DistanceTo(m.Vertices[f.C]);
            double c = m.Vertices[f.C].DistanceTo(m.Vertices[f.A]);
            double s = (a + b + c) * 0.5;
            // Heron's formula; Max(0) stops rounding on nearly flat triangles from producing a
            // small negative number under the square root.
            return System.Math.Sqrt(System.Math.Max(0.0, s * (s - a) * (s - b) * (s - c)));
        }

        private double MeshFaceAreaFast(int i, Rhino.Geometry.Mesh m)
        {
            Rhino.Geometry.MeshFace f = m.Faces[i];
            Rhino.Geometry.Vector3d vAB = (Rhino.Geometry.Vector3d)(m.Vertices[f.B] - m.Vertices[f.A]);
            Rhino.Geometry.Vector3d vAC = (Rhino.Geometry.Vector3d)(m.Vertices[f.C] - m.Vertices[f.A]);
            // Half the cross product length equals the triangle area.
            return 0.5 * Rhino.Geometry.Vector3d.CrossProduct(vAB, vAC).Length;
        }

        // M5-specific triangle area (handles quads by splitting)
        private double MeshFaceArea_Method5(int i, Rhino.Geometry.Mesh m)
        {
            Rhino.Geometry.MeshFace f = m.Faces[i];

            Rhino.Geometry.Point3d p0 = (Rhino.Geometry.Point3d)m.Vertices[f.A];
            Rhino.Geometry.Point3d p1 = (Rhino.Geometry.Point3d)m.Vertices[f.B];
            Rhino.Geometry.Point3d p2 = (Rhino.Geometry.Point3d)m.Vertices[f.C];

            double area = TriangleArea_Method5(p0, p1, p2);

            // For a quad, the area of the second triangle A, C, D is added; on the triangulated
            // copy made in MeshPopulateFast_Method5, faces read as triangles.
            if (f.IsQuad)
            {
                Rhino.Geometry.Point3d p3 = (Rhino.Geometry.Point3d)m.Vertices[f.D];
                area += TriangleArea_Method5(p0, p2, p3);
            }

            return area;
        }

        private double TriangleArea_Method5(Rhino.Geometry.Point3d a, Rhino.Geometry.Point3d b, Rhino.Geometry.Point3d c)
        {
            double dA = a.DistanceTo(b);
            double dB = b.DistanceTo(c);
            double dC = c.DistanceTo(a);
            double s = (dA + dB + dC) * 0.5;
            return System.Math.Sqrt(System.Math.Max(s * (s - dA) * (s - dB) * (s - dC), 0.0));
        }

        private IEnumerable<Rhino.Geometry.Point3d> RandomPointsOnFace_Method5(Rhino.Geometry.Mesh m, int i, int count, System.Random rnd)
        {
            Rhino.Geometry.MeshFace f = m.Faces[i];
            Rhino.Geometry.Point3d A = (Rhino.Geometry.Point3d)m.Vertices[f.A];
            Rhino.Geometry.Point3d B = (Rhino.Geometry.Point3d)m.Vertices[f.B];
            Rhino.Geometry.Point3d C = (Rhino.Geometry.Point3d)m.Vertices[f.C];

            Rhino.Geometry.Vector3d vAC = C - A;
            Rhino.Geometry.Vector3d vAB = B - A;

            for (int k = 0; k < count; k++)
            {
                double u = rnd.NextDouble();
                double v = rnd.NextDouble();

                if (u + v > 1.0)
                {
                    u = 1.0 - u;
                    v = 1.0 - v;
                }

                // The AC and AB weights are in the opposite order to
                // GenerateSinglePointOnTriangle, which still samples the same triangle uniformly
                // but gives different points for the same random pairs.
                yield return A + vAC * u + vAB * v;
            }
        }

        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            // quinary places the component in the fifth group of its panel on the Grasshopper tab.
            get { return Grasshopper.Kernel.GH_Exposure.quinary; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.PopulateMesh; }
        }

        public override System.Guid ComponentGuid
        {
            // Grasshopper identifies saved component instances by this GUID, so it has to stay
            // fixed.
            get { return new System.Guid("E86992F2-D8F0-46AB-AA97-BB0E8058783C"); }
        }
    }
}
