/*
 * Splits meshes along curves projected onto them in a given direction. For each mesh, every curve
 * is projected, each projection is pulled onto the mesh as a polyline, and the mesh is split once
 * with all those polylines. Every projection is also returned through PCURVE. The list variants
 * replace the split meshes inside the caller's own list, while the single-mesh variants return
 * only the split result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.NodeInCode;

namespace Flexibility
{

    public class SplitMesh
    {

        /// <summary>
        /// Mutates and returns the given list: the pieces are appended first, then each split
        /// original is removed, so [A, B] with only A split ends as [B, A1, A2].
        /// </summary>
        public static List<Mesh> spl(List<Mesh> mesh, List<Curve> crv, Vector3d d, double tolerance,
            out List<Curve> PCURVE)
        {
            // PCURVE collects the projections from all meshes in one flat list, with no record of
            // which mesh each came from.
            PCURVE = new List<Curve>();
            var sel = new List<Mesh>();

            var retval = new List<Mesh>();
            var res = new List<Mesh>();

            foreach (Mesh i in mesh)
            {
                var projCrv = new List<PolylineCurve>();
                foreach (Curve j in crv)
                {
                    // Every curve is projected first; the mesh is split once with all of them.
                    var CURVE = Curve.ProjectToMesh(j, i, d, tolerance);

                    // An empty projection array means the curve misses this mesh in direction d
                    // and contributes nothing.
                    if (CURVE.Length != 0)
                    {
                        PCURVE.AddRange(CURVE);
                        foreach (var v in CURVE)
                        {
                            // PullCurve turns each projected curve into a PolylineCurve lying on
                            // the mesh, which is the form SplitWithProjectedPolylines takes; null
                            // results are skipped.
                            var pullCurve = i.PullCurve(v, tolerance);

                            if (pullCurve != null)
                            {
                                projCrv.Add(pullCurve as PolylineCurve);
                            }
                        }
                    }
                }

                // A mesh that received no pulled polylines is left in the list untouched.
                if (projCrv.Count != 0)
                {
                    var meshesOut =
                        i.SplitWithProjectedPolylines(projCrv, tolerance)
                            .ToList();
                    retval.AddRange(meshesOut);
                    res.Add(i);
                }
            }

            mesh.AddRange(retval);
            foreach (Mesh r in res)
            {
                mesh.Remove(r);
            }


            return mesh;
        }

        /// <summary>
        /// Returns only what SplitWithProjectedPolylines produces for this one mesh, and the split
        /// is attempted even when no projection reached the mesh.
        /// </summary>
        public static List<Mesh> splone(Mesh mesh, List<Curve> crv, Vector3d d, double tolerance, out List<Curve> PCURVE)
        {
            PCURVE = new List<Curve>();

            var retval = new List<Mesh>();
            var m = new List<Mesh>();
            Mesh CMesh = mesh;

            var projCrv = new List<PolylineCurve>();

            foreach (Curve j in crv)
            {
                var CURVE = Curve.ProjectToMesh(j, CMesh, d, tolerance);
                var pcur = new List<Curve>(CURVE.ToArray().ToList());

                PCURVE.AddRange(pcur);
                
                if (CURVE.Length != 0)
                {
                    foreach (var v in CURVE)
                    {
                        var pullCurve = CMesh.PullCurve(v, tolerance);
                        if (pullCurve != null)
                        {
                            projCrv.Add(pullCurve as PolylineCurve);
                        }
                    }
                }
            }

            retval = (CMesh.SplitWithProjectedPolylines(projCrv, tolerance)).ToList();

            return retval;
        }
        
        /// <summary>
        /// Yields the same kind of result as spl, but the originals are removed with one RemoveAll
        /// against a HashSet before the pieces are appended, so every occurrence of a split mesh
        /// leaves the list.
        /// </summary>
        public static List<Mesh> splFast(List<Mesh> meshes, List<Curve> curves, Vector3d direction, double tolerance,
            out List<Curve> PCURVE)
        {
            var retval = new List<Mesh>();
            var res = new List<Mesh>();
            var meshesToRemove = new HashSet<Mesh>();
            PCURVE = new List<Curve>();

            foreach (Mesh mesh in meshes)
            {
                var projCrv = new List<PolylineCurve>();

                foreach (Curve crv in curves)
                {
                    var projectedCurves = Curve.ProjectToMesh(crv, mesh, direction, tolerance);
                    var pcur = new List<Curve>(projectedCurves.ToList());
                    PCURVE.AddRange(pcur);

                    foreach (var projectedCurve in projectedCurves)
                    {
                        var pullCurve = mesh.PullCurve(projectedCurve, tolerance);
                        if (pullCurve != null)
                        {
                            projCrv.Add(pullCurve);
                        }
                    }
                }

                if (projCrv.Any())
                {
                    var meshesOut = mesh.SplitWithProjectedPolylines(projCrv, tolerance).ToList();
                    retval.AddRange(meshesOut);
                    meshesToRemove.Add(mesh);
                }
            }
            // Removal comes before AddRange; e.g. [A, B] with only A split becomes [B, A1, A2].
            meshes.RemoveAll(m => meshesToRemove.Contains(m));
            meshes.AddRange(retval);

            return meshes; 
        }
       

        /// <summary>
        /// Single-mesh form of splFast: there is no emptiness check on the projections, and the
        /// split is always attempted.
        /// </summary>
        public static List<Mesh> sploneFast(Mesh mesh, List<Curve> curves, Vector3d direction, double tolerance,
            out List<Curve> PCURVE)
        {
	        var projCrv = new List<PolylineCurve>();
	        PCURVE = new List<Curve>();

	        foreach (Curve crv in curves)
	        {
		        Curve[] projectedCurves = Curve.ProjectToMesh(crv, mesh, direction, tolerance);
		        var pcur = new List<Curve>(projectedCurves.ToList());
		        PCURVE.AddRange(pcur);

		        foreach (var projectedCurve in projectedCurves)
		        {
			        PolylineCurve pullCurve = mesh.PullCurve(projectedCurve, tolerance);
			        if (pullCurve != null)
			        {
				        projCrv.Add(pullCurve);
			        }
		        }
	        }

	        return (mesh.SplitWithProjectedPolylines(projCrv, tolerance)).ToList();
        }
    }

}
