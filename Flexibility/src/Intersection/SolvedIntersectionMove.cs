/*
 * Pushes the input geometries apart until no pair clashes within a clearance, and reports what
 * moved and what still collides. SolveInstance turns each valid input into a CollisionWrapper,
 * which holds a bounding box, an optional collision mesh and axis hints. It then runs one of two
 * solvers on a cloned scene. The radial solver groups clashing pieces into islands and moves each
 * island outward, while the shuffle solver moves single pieces along candidate directions. Both
 * solvers find their distances by stepping forward and then bisecting, using QuickBBoxOverlap as a
 * cheap filter before CheckCollisionDetailed. The final scene is sorted into output trees, and any
 * pairs that still clash are listed by original index.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Flexibility.Intersections
{
    /// <summary>
    /// Grasshopper component that resolves many-to-many clashes by translating geometry; all
    /// solving happens in one SolveInstance call with no state kept between runs.
    /// </summary>
    public class SolvedIntersectionMove : GH_Component
    {
        /// <summary>
        /// Registers the component name, nickname, description and the Flexibility &gt; Intersect
        /// tab placement.
        /// </summary>
        public SolvedIntersectionMove()
          : base("Solved-Intersection-Move", "SolvedIntersectMove",
                "Flexibility(Plugin)!!!\nTest for many|many collision between Geometries and Solved Intersection By Move",
                 "Flexibility", "Intersect")
        { }

        /// <summary>
        /// Input indices 0 to 9 registered here are the indices SolveInstance reads with
        /// DA.GetData, so reordering these calls shifts every read.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Input geometries to check and move", GH_ParamAccess.list);
            pManager.AddVectorParameter("Vectors", "V", "Optional translation unit vectors", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Planes", "P", "Optional translation reference planes", GH_ParamAccess.list);
            pManager.AddIntegerParameter("cSe", "s", "Curve segments precision", GH_ParamAccess.item, 30);
            pManager.AddNumberParameter("Mp", "m", "Meshing / Tolerance parameter", GH_ParamAccess.item, 0.02);
            pManager.AddNumberParameter("distMin", "dM", "Minimum clearance distance buffer", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Parallel", "Pll", "Reserved for parallel execution flag", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("SeedMove", "Se", "Random seed for move permutations", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("optimizeMove", "oM", "Enable shuffle optimization for movement", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("fixTopology", "fT", "Smart Radial & Axial Topology Solver mode", GH_ParamAccess.item, true);

            // Only the geometry list at index 0 stays required; each optional input falls back to
            // the default given at registration and to the matching local initial value in
            // SolveInstance.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
            pManager[9].Optional = true;
        }

        /// <summary>
        /// Outputs 0 to 4 match the SetDataTree calls at the end of SolveInstance, in the same
        /// order.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("NI", "NI", "Original indices of processed geometries", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("moved", "M", "Geometries that were moved to resolve clashes", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("unmovedSolved", "US", "Geometries that remained stationary and solved", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("allSolved", "AS", "All resolved geometries in original order", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("GK", "GK", "Unresolved collision relationship tree", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Reads the inputs, builds wrappers, runs either the radial island solver or the per-item
        /// shuffle solver on a cloned scene, then writes the output trees and a final clash report.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_GeometricGoo> inputs = new List<IGH_GeometricGoo>();
            // Returns before any output is set when the geometry list is missing or empty, so all
            // outputs stay empty.
            if (!DA.GetDataList(0, inputs) || inputs.Count == 0) return;

            List<Vector3d> v = new List<Vector3d>();
            DA.GetDataList(1, v);

            List<Plane> p = new List<Plane>();
            DA.GetDataList(2, p);

            int cSe = 30;
            DA.GetData(3, ref cSe);

            double mp = 0.02;
            DA.GetData(4, ref mp);

            double distMin = 0.0;
            DA.GetData(5, ref distMin);

            bool parallel = true;
            DA.GetData(6, ref parallel);

            int SeedMove = 0;
            DA.GetData(7, ref SeedMove);

            bool optimizeMove = true;
            DA.GetData(8, ref optimizeMove);

            bool fixTopology = true;
            DA.GetData(9, ref fixTopology);

            // The status text follows the same priority as the solver choice below: fixTopology
            // wins over optimizeMove.
            Message = fixTopology ? "Radial Topology" : optimizeMove ? "Optimized Move" : "Linear Move";

            // 1. Extract valid geometry from the inputs
            List<GeometryBase> rawGeoms = new List<GeometryBase>();
            // Maps each kept geometry to its position in the input list, so skipped items do not
            // shift the reported indices; with a null at input 1, the kept items get original
            // indices 0, 2, 3 and so on.
            List<int> originalIndices = new List<int>();

            for (int i = 0; i < inputs.Count; i++)
            {
                var item = inputs[i];
                if (item == null) continue;

                GeometryBase g = null;
                // Goo typed exactly as GH_GeometricGoo<GeometryBase> gives its value directly;
                // other goo, such as curve or brep goo with a different generic argument, goes
                // through ScriptVariable instead.
                if (item is GH_GeometricGoo<GeometryBase> goo) g = goo.Value;
                else
                {
                    var val = item.ScriptVariable();
                    if (val is GeometryBase gb) g = gb;
                }

                // Null and invalid geometry is dropped here, so N counts only usable items and can
                // be smaller than the input count.
                if (g != null && g.IsValid)
                {
                    rawGeoms.Add(g);
                    originalIndices.Add(i);
                }
            }

            int N = rawGeoms.Count;
            if (N == 0) return;

            // The candidate directions are used only by the shuffle solver; the radial solver
            // works out its own directions.
            List<Vector3d> directions = BuildDirectionVectors(v, p);
            // Mp sets both the meshing tolerance and the clash clearance; its sign is ignored and
            // it is floored at 0.0001. With Mp 0.02 and distMin 0.5, clr is 0.02 and
            // effectiveClearance is 0.5.
            double clr = Math.Max(Math.Abs(mp), 0.0001);
            double minD = Math.Max(0.0, distMin);
            double effectiveClearance = Math.Max(clr, minD);

            // Falls back to 0.001 when no Rhino document is active, and never goes below 0.00001.
            double tol = Math.Max(RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.001, 0.00001);

            CollisionWrapper[] wrappers = new CollisionWrapper[N];
            for (int i = 0; i < N; i++)
            {
                // The wrapper index i is the position among valid geometries, while
                // originalIndices[i] is the input-list position; every array below is indexed by
                // i.
                wrappers[i] = new CollisionWrapper(rawGeoms[i], originalIndices[i], i, clr, Math.Max(2, cSe));
            }

            // The solvers move these clones, so the wrappers built from the inputs keep their
            // starting placement.
            List<CollisionWrapper> scene = wrappers.Select(w => w.Clone()).ToList();
            bool[] wasMoved = new bool[N];
            // A fixed seed gives the same shuffle order, and so the same result, for the same
            // inputs.
            Random rng = new Random(SeedMove);

            if (fixTopology)
            {
                // ===== Radial Group Topology Separation Solver =====
                for (int pass = 0; pass < 8; pass++) // Several passes resolve chained collisions
                {
                    // Made fresh each pass, so islands reflect only the clashes found in this
                    // pass.
                    var uf = new UnionFind(N);
                    bool collisionFound = false;
                    // Clash pairs are kept as well as the union, because linear members need their
                    // specific partners to work out a push direction.
                    var collisionEdges = new List<Tuple<int, int>>();

                    // Find all colliding pairs
                    for (int i = 0; i < N; i++)
                    {
                        for (int j = i + 1; j < N; j++)
                        {
                            if (QuickBBoxOverlap(scene[i].BBox, scene[j].BBox, effectiveClearance) &&
                                CheckCollisionDetailed(scene[i], scene[j], effectiveClearance, tol))
                            {
                                uf.Union(i, j);
                                collisionEdges.Add(Tuple.Create(i, j));
                                collisionFound = true;
                            }
                        }
                    }

                    if (!collisionFound)
                    {
                        break; // No collisions left
                    }

                    // Group colliding geometries into islands
                    var islands = new Dictionary<int, List<int>>();
                    // Groups every index under its root; items that clash with nothing form
                    // single-member islands, which are skipped below.
                    for (int i = 0; i < N; i++)
                    {
                        int root = uf.Find(i);
                        if (!islands.ContainsKey(root))
                        {
                            islands[root] = new List<int>();
                        }
                        islands[root].Add(i);
                    }

                    foreach (var kvp in islands)
                    {
                        List<int> members = kvp.Value;
                        if (members.Count <= 1) continue;

                        // Compute the centroid of this island
                        Point3d centroid = Point3d.Origin;
                        BoundingBox islandBBox = BoundingBox.Empty;
                        foreach (int idx in members)
                        {
                            // The island centre is the average of the member bounding-box centres,
                            // not a mass centroid.
                            centroid += scene[idx].BBox.Center;
                            islandBBox.Union(scene[idx].BBox);
                        }
                        // members.Count is at least 2 here, so the division is safe.
                        centroid /= (double)members.Count;

                        // Pre-compute a move direction for each member
                        Dictionary<int, Vector3d> stableDirections = new Dictionary<int, Vector3d>();
                        // The member count c is used only to spread fallback directions evenly
                        // around a circle.
                        int c = members.Count;

                        for (int m = 0; m < c; m++)
                        {
                            int idx = members[m];
                            CollisionWrapper geom = scene[idx];

                            Point3d myPos = geom.BBox.Center;
                            Vector3d relativeRadialVec = myPos - centroid;
                            Vector3d cleanExpansionDir = Vector3d.Zero;

                            // 1. EXPANSION BASE: Resolve Circular/Radial forms from centroid perimeter outwards
                            if (geom.IsCircularOrRadial || !geom.HasLinearAxis)
                            {
                                if (relativeRadialVec.Length > 1e-4)
                                {
                                    relativeRadialVec.Unitize();
                                    cleanExpansionDir = relativeRadialVec;
                                }
                                else
                                {
                                    // Centre coincides with centroid: spread members around a circle
                                    double angle = 2.0 * Math.PI * m / c;
                                    // For example, with c = 4 and m = 1 the angle is π/2, so the
                                    // member moves along +Y; the fallback is always in the world
                                    // XY plane.
                                    cleanExpansionDir = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0.0);
                                }
                            }
                            else
                            {
                                // 2. LINEAR/AXIAL MODES: Push away from colliding partners
                                Vector3d contactPushDir = Vector3d.Zero;
                                int activeContacts = 0;

                                // Scan all colliding partners associated inside this group
                                foreach (var edge in collisionEdges)
                                {
                                    if (edge.Item1 == idx)
                                    {
                                        Vector3d pushVec = myPos - scene[edge.Item2].BBox.Center;
                                        if (pushVec.Length > 1e-4)
                                        {
                                            pushVec.Unitize();
                                            contactPushDir += pushVec;
                                            activeContacts++;
                                        }
                                    }
                                    else if (edge.Item2 == idx)
                                    {
                                        Vector3d pushVec = myPos - scene[edge.Item1].BBox.Center;
                                        if (pushVec.Length > 1e-4)
                                        {
                                            pushVec.Unitize();
                                            contactPushDir += pushVec;
                                            activeContacts++;
                                        }
                                    }
                                }

                                // The pushes can cancel out, for example between two partners on
                                // opposite sides; in that case the code falls back to the radial
                                // direction, then to X.
                                if (activeContacts > 0 && contactPushDir.Length > 1e-4)
                                {
                                    contactPushDir.Unitize();
                                    cleanExpansionDir = contactPushDir;
                                }
                                else if (relativeRadialVec.Length > 1e-4)
                                {
                                    relativeRadialVec.Unitize();
                                    cleanExpansionDir = relativeRadialVec;
                                }
                                else
                                {
                                    // No usable direction: fall back to the X axis
                                    cleanExpansionDir = Vector3d.XAxis;
                                }

                                // Favour moving perpendicular to the principal axis
                                if (geom.PrincipalAxis.IsValid && geom.PrincipalAxis.Length > 1e-4)
                                {
                                    Vector3d normalizedAxis = geom.PrincipalAxis;
                                    normalizedAxis.Unitize();
                                    // Removes the component along the axis. With axis X and
                                    // direction (0.6, 0.8, 0), the perpendicular part is (0, 0.8,
                                    // 0), which becomes (0, 1, 0) once unitized.
                                    Vector3d axialParallelProjection = cleanExpansionDir - (cleanExpansionDir * normalizedAxis) * normalizedAxis;
                                    if (axialParallelProjection.Length > 1e-4)
                                    {
                                        axialParallelProjection.Unitize();
                                        // Blend 85% perpendicular with 15% of the original direction
                                        cleanExpansionDir = (axialParallelProjection * 0.85) + (cleanExpansionDir * 0.15);
                                    }
                                }
                            }

                            // Absolute cleanup and fallback normalization
                            if (!cleanExpansionDir.IsValid || cleanExpansionDir.IsZero)
                            {
                                double angle = 2.0 * Math.PI * m / c;
                                cleanExpansionDir = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0.0);
                            }
                            cleanExpansionDir.Unitize();

                            // All members of an island share one scalar distance below, and each
                            // moves that distance along its own unit direction.
                            stableDirections[idx] = cleanExpansionDir;
                        }

                        // Search for the smallest collision-free expansion distance
                        double islandDiagonal = islandBBox.Diagonal.Length;
                        // The first step is 2% of the island diagonal, capped at 0.2 and never
                        // below tol. A diagonal of 50 gives 0.2, and a diagonal of 5 gives 0.1.
                        double stepStartSearch = Math.Max(tol, Math.Min(islandDiagonal * 0.02, 0.2));
                        // With a diagonal of 100 the limit is 300; with a diagonal of 400 it is
                        // 600.
                        double maxSearchRadius = Math.Max(islandDiagonal * 1.5, 300.0);
                        double lowSearch = 0.0;
                        double highSearch = -1.0;

                        // Steps are fixed at first and then grow by 15% once the distance passes
                        // stepStart/0.15. With a step of 0.2 this gives 0.2, 0.4 and so on up to
                        // 2.0, then 2.3.
                        for (double testRadialDist = stepStartSearch; testRadialDist <= maxSearchRadius; testRadialDist += Math.Max(stepStartSearch, testRadialDist * 0.15))
                        {
                            // The whole scene is cloned for each probe, so distances that fail
                            // leave the real scene untouched.
                            var probeScene = scene.Select(w => w.Clone()).ToList();
                            foreach (int idx in members)
                            {
                                probeScene[idx].Transform(Transform.Translation(stableDirections[idx] * testRadialDist));
                            }

                            bool poseCollision = false;
                            foreach (int idx in members)
                            {
                                // Each moved member is tested against every other item, including
                                // fellow island members, since those move too.
                                for (int other = 0; other < N; other++)
                                {
                                    if (other == idx) continue;
                                    if (QuickBBoxOverlap(probeScene[idx].BBox, probeScene[other].BBox, effectiveClearance))
                                    {
                                        if (CheckCollisionDetailed(probeScene[idx], probeScene[other], effectiveClearance, tol))
                                        {
                                            poseCollision = true;
                                            break;
                                        }
                                    }
                                }
                                if (poseCollision) break;
                            }

                            // lowSearch holds the last blocked distance and highSearch the first
                            // free one. If the very first probe is free, lowSearch stays 0.
                            if (!poseCollision)
                            {
                                highSearch = testRadialDist;
                                break;
                            }
                            lowSearch = testRadialDist;
                        }

                        // Refine the distance by bisection and apply the move
                        if (highSearch > 0.0)
                        {
                            // The bisection stops once the gap is below half of tol, with a floor
                            // of 0.0001, or after 18 halvings.
                            double structTol = Math.Max(tol * 0.5, 0.0001);
                            for (int iter = 0; iter < 18; iter++)
                            {
                                if (highSearch - lowSearch < structTol) break;
                                double midPos = (lowSearch + highSearch) * 0.5;

                                var midProbeScene = scene.Select(w => w.Clone()).ToList();
                                foreach (int idx in members)
                                {
                                    midProbeScene[idx].Transform(Transform.Translation(stableDirections[idx] * midPos));
                                }

                                bool stillBlocked = false;
                                foreach (int idx in members)
                                {
                                    for (int other = 0; other < N; other++)
                                    {
                                        if (other == idx) continue;
                                        if (QuickBBoxOverlap(midProbeScene[idx].BBox, midProbeScene[other].BBox, effectiveClearance))
                                        {
                                            if (CheckCollisionDetailed(midProbeScene[idx], midProbeScene[other], effectiveClearance, tol))
                                            {
                                                stillBlocked = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (stillBlocked) break;
                                }

                                // This keeps the invariant that lowSearch is blocked and
                                // highSearch is free, so the distance finally used is always one
                                // that tested clear.
                                if (stillBlocked) lowSearch = midPos;
                                else highSearch = midPos;
                            }

                            // minD is added on top of the bisected distance, even though
                            // effectiveClearance already includes it during testing.
                            double safeDist = highSearch + minD;
                            foreach (int idx in members)
                            {
                                // This moves the real scene, so islands handled later in the same
                                // pass see these new positions when they run their probes.
                                scene[idx].Transform(Transform.Translation(stableDirections[idx] * safeDist));
                                wasMoved[idx] = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // ===== FALLBACK: Original Individual Shuffle Solver =====
                int maxIterations = Math.Max(35, N * 3);
                for (int iter = 0; iter < maxIterations; iter++)
                {
                    // Collects every index that takes part in at least one clash; this set is
                    // fixed for the whole iteration, even as its members move.
                    HashSet<int> collisionSet = new HashSet<int>();
                    for (int i = 0; i < N; i++)
                    {
                        for (int j = i + 1; j < N; j++)
                        {
                            if (QuickBBoxOverlap(scene[i].BBox, scene[j].BBox, effectiveClearance))
                            {
                                if (CheckCollisionDetailed(scene[i], scene[j], effectiveClearance, tol))
                                {
                                    collisionSet.Add(i);
                                    collisionSet.Add(j);
                                }
                            }
                        }
                    }

                    if (collisionSet.Count == 0) break;

                    List<int> collidingList = collisionSet.ToList();
                    // Shuffling by random keys gives a seeded random order, so which piece moves
                    // first, and therefore the layout, depends on SeedMove.
                    if (optimizeMove) collidingList = collidingList.OrderBy(idx => rng.Next()).ToList();

                    foreach (int idx in collidingList)
                    {
                        Vector3d bestVec = Vector3d.Zero;
                        CollisionWrapper bestWrap = null;
                        double minLength = double.MaxValue;

                        // Every candidate direction is tried, and the one needing the shortest
                        // translation wins; directions with no free spot within range are skipped.
                        foreach (Vector3d dir in directions)
                        {
                            if (BinaryClearanceSearchGlobal(scene[idx], idx, dir, scene, effectiveClearance, minD, tol, out Vector3d foundVec, out CollisionWrapper wrap))
                            {
                                double len = foundVec.Length;
                                if (len < minLength)
                                {
                                    minLength = len;
                                    bestVec = foundVec;
                                    bestWrap = wrap;
                                }
                            }
                        }

                        if (bestWrap != null)
                        {
                            // Replaces the wrapper in place, so items handled later in this
                            // iteration test against the new position.
                            scene[idx] = bestWrap;
                            wasMoved[idx] = true;
                        }
                    }
                }
            }

            // Structural result tree organization
            DataTree<int> treeOrigIndices = new DataTree<int>();
            DataTree<GeometryBase> treeMoved = new DataTree<GeometryBase>();
            DataTree<GeometryBase> treeUnmoved = new DataTree<GeometryBase>();
            DataTree<GeometryBase> treeAllSolved = new DataTree<GeometryBase>();
            DataTree<int> treeUnsolved = new DataTree<int>();

            for (int i = 0; i < N; i++)
            {
                // All solved outputs go on the single branch {0}, in the order of valid inputs; NI
                // gives the original input index for each position.
                var path = new GH_Path(0);
                treeAllSolved.Add(scene[i].Geometry, path);

                // Moved and unmoved geometries split the scene; wasMoved records any move, even if
                // a later move undid it.
                if (wasMoved[i]) treeMoved.Add(scene[i].Geometry, path);
                else treeUnmoved.Add(scene[i].Geometry, path);

                treeOrigIndices.Add(scene[i].OriginalIndex, path);
            }

            // Report any remaining collisions through the GK output
            for (int i = 0; i < N; i++)
            {
                for (int j = i + 1; j < N; j++)
                {
                    if (QuickBBoxOverlap(scene[i].BBox, scene[j].BBox, effectiveClearance))
                    {
                        if (CheckCollisionDetailed(scene[i], scene[j], effectiveClearance, tol))
                        {
                            int targetOrigIdx = scene[i].OriginalIndex;
                            int interferingOrigIdx = scene[j].OriginalIndex;

                            // Each remaining clash is recorded both ways. For example, if original
                            // items 2 and 5 still clash, branch {2} gets 5 and branch {5} gets 2.
                            treeUnsolved.Add(interferingOrigIdx, new GH_Path(targetOrigIdx));
                            treeUnsolved.Add(targetOrigIdx, new GH_Path(interferingOrigIdx));
                        }
                    }
                }
            }

            DA.SetDataTree(0, treeOrigIndices);
            DA.SetDataTree(1, treeMoved);
            DA.SetDataTree(2, treeUnmoved);
            DA.SetDataTree(3, treeAllSolved);
            DA.SetDataTree(4, treeUnsolved);
        }

        /// <summary>
        /// Finds the shortest distance along one direction at which the target, moved alone, clears
        /// every other scene item. On success it returns the move vector and a moved clone. It
        /// returns false if the direction is zero or invalid, or if nothing is free within 2000
        /// units.
        /// </summary>
        private static bool BinaryClearanceSearchGlobal(CollisionWrapper original, int targetIdx, Vector3d unitDir, List<CollisionWrapper> scene, double clr, double minD, double tol, out Vector3d foundVec, out CollisionWrapper resultWrap)
        {
            foundVec = Vector3d.Zero;
            resultWrap = null;

            if (!unitDir.IsValid || unitDir.IsZero) return false;
            // unitDir is a copy of a struct, so unitizing it here leaves the caller's list
            // unchanged.
            unitDir.Unitize();

            double stepStart = Math.Max(tol, 0.05);
            double maxSearchRadius = 2000.0;
            double low = 0.0;
            double high = -1.0;

            // Steps are 0.05 until the distance passes 0.2, then grow by 25% each time: 0.05, 0.1,
            // 0.15, 0.2, 0.25, 0.3125 and so on.
            for (double testDist = stepStart; testDist <= maxSearchRadius; testDist += Math.Max(stepStart, testDist * 0.25))
            {
                CollisionWrapper testCopy = original.Clone();
                testCopy.Transform(Transform.Translation(unitDir * testDist));

                bool dynamicCollision = false;
                for (int other = 0; other < scene.Count; other++)
                {
                    // Skips the target's own slot, since that slot still holds the target at its
                    // old position.
                    if (other == targetIdx) continue;
                    if (QuickBBoxOverlap(testCopy.BBox, scene[other].BBox, clr))
                    {
                        if (CheckCollisionDetailed(testCopy, scene[other], clr, tol))
                        {
                            dynamicCollision = true;
                            break;
                        }
                    }
                }

                if (!dynamicCollision)
                {
                    high = testDist;
                    break;
                }
                low = testDist;
            }

            // No free distance was found within the limit, so the caller ignores this direction.
            if (high < 0) return false;

            // With tol 0.001 the stop width is 0.0005; a first gap of 0.0625 reaches it after 7
            // halvings, well within the limit of 16.
            double effTol = Math.Max(tol * 0.5, 0.0001);
            for (int iter = 0; iter < 16; iter++)
            {
                if (high - low < effTol) break;
                double mid = (low + high) * 0.5;
                CollisionWrapper midTest = original.Clone();
                midTest.Transform(Transform.Translation(unitDir * mid));

                bool stillBlocked = false;
                for (int other = 0; other < scene.Count; other++)
                {
                    if (other == targetIdx) continue;
                    if (QuickBBoxOverlap(midTest.BBox, scene[other].BBox, clr))
                    {
                        if (CheckCollisionDetailed(midTest, scene[other], clr, tol))
                        {
                            stillBlocked = true;
                            break;
                        }
                    }
                }

                if (stillBlocked) low = mid; else high = mid;
            }

            // Like the radial solver, this adds minD beyond the first clear distance; the result
            // is not tested again after the shift.
            double finalDist = high + minD;
            foundVec = unitDir * finalDist;
            CollisionWrapper verified = original.Clone();
            verified.Transform(Transform.Translation(foundVec));
            resultWrap = verified;
            return true;
        }

        /// <summary>
        /// Axis-aligned box overlap test with each box grown by padding on every side. For example,
        /// with a.Max.X = 1, b.Min.X = 1.3 and padding 0.5, the test 1.5 &lt; 1.3 fails, so boxes
        /// that are 0.3 apart count as overlapping.
        /// </summary>
        private static bool QuickBBoxOverlap(BoundingBox a, BoundingBox b, double padding = 0.0)
        {
            return !(a.Max.X + padding < b.Min.X ||
                     a.Min.X - padding > b.Max.X ||
                     a.Max.Y + padding < b.Min.Y ||
                     a.Min.Y - padding > b.Max.Y ||
                     a.Max.Z + padding < b.Min.Z ||
                     a.Min.Z - padding > b.Max.Z);
        }

        /// <summary>
        /// Picks the most exact test available for the pair. It uses a mesh-mesh clash when both
        /// have meshes, a curve-curve intersection when both are curves, and a curve polyline
        /// against a mesh for mixed pairs. For anything else, including points, it falls back to a
        /// padded bounding-box overlap.
        /// </summary>
        private static bool CheckCollisionDetailed(CollisionWrapper a, CollisionWrapper b, double clr, double tol)
        {
            if (a.CachedMesh != null && b.CachedMesh != null)
            {
                // Asks MeshClash for at most one result, since only whether any clash exists
                // within clr matters.
                var clashes = MeshClash.Search(a.CachedMesh, b.CachedMesh, clr, 1);
                return clashes != null && clashes.Length > 0;
            }

            if (a.Type == GeomType.Curve && b.Type == GeomType.Curve)
            {
                // Uses tol as the intersection tolerance and clr as the overlap tolerance, so this
                // branch reports actual crossings or overlaps of the two curves.
                var ccx = Rhino.Geometry.Intersect.Intersection.CurveCurve(a.CurveGeom, b.CurveGeom, tol, clr);
                return ccx != null && ccx.Count > 0;
            }

            if (a.Type == GeomType.Curve && b.CachedMesh != null)
            {
                // Closed planar curves already took the mesh branch above, so this branch is only
                // reached by curves without a mesh, such as open curves.
                var polyA = a.CurveGeom.ToPolyline(0, 0, 0.1, 1.0);
                // If the polyline conversion fails, control falls through to the later checks and
                // ends at the bounding-box test.
                if (polyA != null)
                {
                    var inx = Rhino.Geometry.Intersect.Intersection.MeshPolyline(b.CachedMesh, polyA, out _);
                    return inx != null && inx.Length > 0;
                }
            }

            if (b.Type == GeomType.Curve && a.CachedMesh != null)
            {
                var polyB = b.CurveGeom.ToPolyline(0, 0, 0.1, 1.0);
                if (polyB != null)
                {
                    var inx = Rhino.Geometry.Intersect.Intersection.MeshPolyline(a.CachedMesh, polyB, out _);
                    return inx != null && inx.Length > 0;
                }
            }

            return QuickBBoxOverlap(a.BBox, b.BBox, clr);
        }

        /// <summary>
        /// Builds the candidate unit directions for the shuffle solver. Each valid nonzero vector
        /// adds itself and its opposite, and each valid plane adds ±X, ±Y and both ±diagonals. For
        /// example, the input (0, 0, 2) gives (0, 0, 1) and (0, 0, -1).
        /// </summary>
        private static List<Vector3d> BuildDirectionVectors(List<Vector3d> v, List<Plane> p)
        {
            List<Vector3d> adv = new List<Vector3d>();
            if (v != null && v.Count > 0)
            {
                foreach (var vect in v)
                {
                    if (vect.IsValid && !vect.IsZero)
                    {
                        Vector3d un = vect;
                        un.Unitize();
                        adv.Add(un);
                        adv.Add(-un);
                    }
                }
            }
            if (p != null && p.Count > 0)
            {
                foreach (var pl in p)
                {
                    if (pl.IsValid)
                    {
                        adv.Add(pl.XAxis);
                        adv.Add(-pl.XAxis);
                        adv.Add(pl.YAxis);
                        adv.Add(-pl.YAxis);

                        // For an orthonormal plane, X+Y and X−Y are the two 45° diagonals in the
                        // plane, so each plane adds eight directions.
                        Vector3d diag1 = (pl.XAxis + pl.YAxis); diag1.Unitize();
                        Vector3d diag2 = (pl.XAxis - pl.YAxis); diag2.Unitize();
                        adv.Add(diag1); adv.Add(-diag1);
                        adv.Add(diag2); adv.Add(-diag2);
                    }
                }
            }
            // With no usable vectors or planes, the six world axis directions are used instead, so
            // the list is never empty.
            if (adv.Count == 0)
            {
                adv.Add(Vector3d.XAxis); adv.Add(-Vector3d.XAxis);
                adv.Add(Vector3d.YAxis); adv.Add(-Vector3d.YAxis);
                adv.Add(Vector3d.ZAxis); adv.Add(-Vector3d.ZAxis);
            }
            return adv;
        }

        /// <summary>
        /// Holds a geometry together with its cached box, its typed views, an optional collision
        /// mesh and the axis hints used by the radial solver. Transform keeps all of these in step.
        /// </summary>
        public class CollisionWrapper
        {
            public GeometryBase Geometry;
            public int OriginalIndex;
            public int Index;
            public GeomType Type;

            public BoundingBox BBox;
            public Rhino.Geometry.Point PointGeom;
            public Curve CurveGeom;
            public Brep BrepGeom;
            public Mesh CachedMesh;

            public Vector3d PrincipalAxis;
            public bool HasLinearAxis;
            public bool IsCircularOrRadial;

            /// <summary>
            /// Classifies the geometry and builds a collision mesh where it can: meshes use
            /// themselves, closed planar curves and breps are meshed with mp as tolerance, and
            /// points and open curves keep no mesh.
            /// </summary>
            public CollisionWrapper(GeometryBase geom, int originalIndex, int index, double mp, int cSe)
            {
                Geometry = geom;
                OriginalIndex = originalIndex;
                Index = index;
                // The accurate box is used, and Transform updates it, so the box filters always
                // match the current position.
                BBox = geom.GetBoundingBox(true);
                PrincipalAxis = Vector3d.Zero;
                HasLinearAxis = false;
                IsCircularOrRadial = false;

                if (geom is Rhino.Geometry.Point p)
                {
                    Type = GeomType.Point;
                    PointGeom = p;
                }
                else if (geom is Curve c)
                {
                    Type = GeomType.Curve;
                    CurveGeom = c;

                    // A straight curve takes its start-to-end vector as the axis. The length is
                    // not normalized here; the solver unitizes it when used.
                    if (c.IsLinear())
                    {
                        PrincipalAxis = c.PointAtEnd - c.PointAtStart;
                        HasLinearAxis = true;
                    }
                    else if (c.IsCircle() || c.IsArc() || c.IsEllipse())
                    {
                        IsCircularOrRadial = true;
                    }
                    else if (!c.IsClosed)
                    {
                        PrincipalAxis = c.TangentAtStart;
                        HasLinearAxis = true;
                    }
                    else
                    {
                        // For a closed polyline the longest segment sets the axis; for example, a
                        // 10×2 rectangle gets an axis along its 10-long sides.
                        if (c.TryGetPolyline(out Polyline pl) && pl.Count > 0)
                        {
                            double maxLen = 0.0;
                            Vector3d longest = Vector3d.Zero;
                            for (int s = 0; s < pl.SegmentCount; s++)
                            {
                                Line seg = pl.SegmentAt(s);
                                if (seg.Length > maxLen)
                                {
                                    maxLen = seg.Length;
                                    Vector3d dir = seg.Direction;
                                    dir.Unitize();
                                    longest = dir;
                                }
                            }
                            PrincipalAxis = longest;
                            HasLinearAxis = true;
                        }
                        else
                        {
                            IsCircularOrRadial = true;
                        }
                    }

                    // Only closed curves that make a planar brep get a mesh, so nonplanar closed
                    // curves fall back to the curve and box tests.
                    if (c.IsClosed)
                    {
                        var breps = Brep.CreatePlanarBreps(c, 0.005);
                        if (breps != null && breps.Length > 0)
                        {
                            var meshes = Mesh.CreateFromBrep(breps[0], new MeshingParameters { Tolerance = mp, SimplePlanes = true });
                            if (meshes != null && meshes.Length > 0)
                            {
                                Mesh combined = new Mesh();
                                foreach (var m in meshes) combined.Append(m);
                                CachedMesh = combined;
                            }
                        }
                    }
                }
                else if (geom is Mesh m)
                {
                    Type = GeomType.Mesh;
                    CachedMesh = m;
                }
                else
                {
                    Type = GeomType.Brep;
                    // Extrusions and surfaces are turned into breps first. Any other type leaves
                    // BrepGeom null and no mesh, although Type still reads Brep, so collision then
                    // falls back to the bounding box.
                    BrepGeom = geom as Brep ?? (geom as Extrusion)?.ToBrep() ?? (geom as Surface)?.ToBrep();
                    if (BrepGeom != null)
                    {
                        var meshes = Mesh.CreateFromBrep(BrepGeom, new MeshingParameters { Tolerance = mp });
                        if (meshes != null && meshes.Length > 0)
                        {
                            Mesh combined = new Mesh();
                            foreach (var part in meshes) combined.Append(part);
                            CachedMesh = combined;
                        }
                    }
                }
            }

            /// <summary>
            /// MemberwiseClone copies the value fields (BBox, PrincipalAxis and the flags), then
            /// every geometry reference is replaced by a Duplicate so that moving the clone leaves
            /// the source as it was.
            /// </summary>
            public CollisionWrapper Clone()
            {
                CollisionWrapper newWrapper = (CollisionWrapper)MemberwiseClone();
                newWrapper.Geometry = Geometry.Duplicate();
                if (PointGeom != null) newWrapper.PointGeom = (Rhino.Geometry.Point)PointGeom.Duplicate();
                if (CurveGeom != null) newWrapper.CurveGeom = (Curve)CurveGeom.Duplicate();
                if (BrepGeom != null) newWrapper.BrepGeom = (Brep)BrepGeom.Duplicate();
                if (CachedMesh != null) newWrapper.CachedMesh = (Mesh)CachedMesh.Duplicate();
                return newWrapper;
            }

            /// <summary>
            /// Moves the main geometry, each typed view and the cached mesh, then rebuilds the box.
            /// For the pure translations used here, Vector3d.Transform leaves the axis direction
            /// unchanged.
            /// </summary>
            public void Transform(Transform xform)
            {
                Geometry.Transform(xform);
                BBox = Geometry.GetBoundingBox(true);
                PrincipalAxis.Transform(xform);

                if (PointGeom != null) PointGeom.Transform(xform);
                if (CurveGeom != null) CurveGeom.Transform(xform);
                if (BrepGeom != null) BrepGeom.Transform(xform);
                if (CachedMesh != null) CachedMesh.Transform(xform);
            }
        }

        /// <summary>
        /// Disjoint-set structure over indices 0 to size−1; the radial solver uses it to merge
        /// clashing pairs into islands.
        /// </summary>
        public class UnionFind
        {
            private readonly int[] parent;
            private readonly int[] rank;

            public UnionFind(int size)
            {
                parent = new int[size];
                rank = new int[size];
                for (int i = 0; i < size; i++)
                {
                    parent[i] = i;
                    rank[i] = 0;
                }
            }

            /// <summary>
            /// Finds the root recursively and points each visited node straight at it, so later
            /// lookups on the same chain take one step.
            /// </summary>
            public int Find(int i)
            {
                if (parent[i] == i) return i;
                return parent[i] = Find(parent[i]);
            }

            /// <summary>
            /// Joins the sets containing i and j, using ranks to choose the new root. When the
            /// ranks are equal, j's root goes under i's root and i's rank grows by one; calls on
            /// indices already joined do nothing.
            /// </summary>
            public void Union(int i, int j)
            {
                int rootI = Find(i);
                int rootJ = Find(j);
                if (rootI != rootJ)
                {
                    if (rank[rootI] < rank[rootJ])
                    {
                        parent[rootI] = rootJ;
                    }
                    else if (rank[rootI] > rank[rootJ])
                    {
                        parent[rootI] = rootJ;
                    }
                    else
                    {
                        parent[rootJ] = rootI;
                        rank[rootI]++;
                    }
                }
            }
        }

        /// <summary>
        /// Type chosen in the CollisionWrapper constructor; CheckCollisionDetailed checks it to
        /// pick the curve branches.
        /// </summary>
        public enum GeomType
        {
            Point,
            Curve,
            Brep,
            Mesh
        }

        /// <summary>
        /// Places the component in the fourth exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override Bitmap Icon => Properties.Resources.SolvedIntersectionMove;

        /// <summary>
        /// Grasshopper uses this fixed id to match the component in saved definitions, so changing
        /// it breaks existing files that use it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C1858FD7-8CE8-5297-A8D0-1D793EB9A777");
    }
}
