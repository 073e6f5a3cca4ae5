/*
 * Grasshopper component that moves chosen faces, edges and vertices of a SubD by supplied
 * transforms, then outputs the changed SubD along with surfaces for the chosen faces and NURBS
 * curves for the chosen edges. Face and edge index trees are copied into DataTree<int> and
 * renumbered so that branch j is paired with the j-th transform, and the last transform is reused
 * once the list runs out. Stages run in the order faces, edges (through the nested
 * SubdTransform.Edge helper), then vertices, each on a fresh duplicate, so each stage sees the
 * result of the one before. A stage runs only when both its index input and its transform input
 * carry data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Flexibility.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Linq;
using Grasshopper;


namespace Flexibility.Rhno8
{
    public class SubD_Transform : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SubD_Transform class.
        /// </summary>
        public SubD_Transform()
          : base("SubD Transform", "SubD Transform",
              "Flexibility" + "\n" + "\f Transform SubD (Face,Edges,Vertex)" + "\n" + "" + "\n" + "!!!Only for Rhino 8.12 and above!!!" + "-By: Jordan.Miller", "Flexibility", "Rhino8")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Only the SubD is required, because inputs 1 to 6 are made optional below.
            pManager.AddSubDParameter("SubD", "Subd", "Input SubD geometry", GH_ParamAccess.item);
            // Face and edge indices are trees because each branch is a group moved together by one
            // transform, while vertex indices are a flat list paired item by item with the vertex
            // transforms.
            pManager.AddIntegerParameter("FaceIndex", "*Face-Ix", "Face indices, DataTree", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("EdgeIndex", "*Edg-Ix", "Edge indices, DataTree", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("VertexIndex", "*Vrtex-Ix", "Vertex indices", GH_ParamAccess.list);
            pManager.AddTransformParameter("FaceTransform", "Face-T", "Transforms for Faces", GH_ParamAccess.list);
            pManager.AddTransformParameter("EdgeTransform", "Edg-T", "Transforms for Edges", GH_ParamAccess.list);
            pManager.AddTransformParameter("VertexTransform", "Vrtex-T", "Transforms for vertices", GH_ParamAccess.list);
            // With these optional, any subset of stages can run; a stage missing either of its two
            // inputs is switched off by the VolatileDataCount checks.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }
        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs 1 and 2 are only filled when the face or edge stage runs.
            pManager.AddSubDParameter("SubD", "Subd", "Transformed SubD", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Faces Surfaces", "F", "Transformed Face Surfaces", GH_ParamAccess.list);
            pManager.AddCurveParameter("Edges Curves", "E", "Transformed Edge Curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SubD subd = null;
            // Without a SubD nothing is computed and all outputs stay empty.
            if (!DA.GetData(0, ref subd)) return;

            GH_Structure<GH_Integer> faceIxTree = null;
            GH_Structure<GH_Integer> edgeIxTree = null;

            List<int> vertexIx = new List<int>();
            List<Transform> faceT = new List<Transform>();
            List<Transform> edgeT = new List<Transform>();
            List<Transform> vertT = new List<Transform>();
            // Return values are ignored here, so an unconnected optional input leaves its tree
            // null or its list empty, which the null checks and the do flags below handle.
            DA.GetDataTree(1, out faceIxTree);
            DA.GetDataTree(2, out edgeIxTree);
            DA.GetDataList(3, vertexIx);
            DA.GetDataList(4, faceT);
            DA.GetDataList(5, edgeT);
            DA.GetDataList(6, vertT);

            // Unwraps GH_Integer items into plain ints on the same paths, skipping any item that
            // is not a GH_Integer.
            var faceIx = new DataTree<int>();
            if (faceIxTree != null)
                foreach (var p in faceIxTree.Paths)
                {
                    var inner = faceIxTree.get_Branch(p);
                    foreach (var o in inner)
                        if (o is GH_Integer gi) faceIx.Add(gi.Value, p);
                }

            var edgeIx = new DataTree<int>();
            if (edgeIxTree != null)
                foreach (var p in edgeIxTree.Paths)
                {
                    var inner = edgeIxTree.get_Branch(p);
                    foreach (var o in inner)
                        if (o is GH_Integer gi) edgeIx.Add(gi.Value, p);
                }

            var cur = new List<NurbsCurve>();
            var surf = new List<Surface>();

            // Both halves are needed, so face indices given without face transforms leave the
            // faces untouched and produce no face surfaces.
            bool doFaces = Params.Input[1].VolatileDataCount != 0 && Params.Input[4].VolatileDataCount != 0;
            bool doEdges = Params.Input[2].VolatileDataCount != 0 && Params.Input[5].VolatileDataCount != 0;
            bool doVerts = Params.Input[3].VolatileDataCount != 0 && Params.Input[6].VolatileDataCount != 0;

            // ---- Faces ----
            if (subd != null && doFaces) {
               // Working on a duplicate keeps the SubD passed in from upstream unchanged.
               subd = subd.Duplicate() as SubD;
                int faceCount = subd.Faces.Count;
                // Renumbering turns the paths into {0},{1},..., so new GH_Path(j) in the loop
                // visits every branch in order.
                faceIx.RenumberPaths();
                for (int bi = 0, nx = 0, j = 0; j < faceIx.BranchCount; j++) {
                    var br = faceIx.Branch(new GH_Path(j));
                    // Face indices are read as 1-based ids and wrapped into 1..faceCount: with 6
                    // faces, 0 becomes id 6 and 7 becomes id 1; each face's ComponentIndex is
                    // collected for TransformComponents.
                    var cis = br.ConvertAll(jj => subd.Faces.Find(((jj - 1) % faceCount + faceCount) % faceCount + 1).ComponentIndex());
                    subd.TransformComponents(cis, faceT[bi], SubDComponentLocation.Unset);
                    nx++;
                    // bi lags by one branch, so with 2 transforms and 4 branches, branch 0 uses
                    // faceT[0] and branches 1 to 3 use faceT[1].
                    bi = Math.Min(nx, faceT.Count - 1);
                }
                // Clears cached evaluation so later ToBrep and surface-point calls see the moved
                // faces.
                subd.ClearEvaluationCache();
            }
            // ---- Edges ----
            if (subd != null && doEdges) {
               subd = subd.Duplicate() as SubD;
                // The helper duplicates again and renumbers edgeIx in place, which AllData below
                // still reads correctly.
                subd = SubdTransform.Edge(subd, edgeIx, edgeT);
            }
            // ---- Vertices ----
            if (subd != null && doVerts)
            {
                subd = subd.Duplicate() as SubD;
                int vc = subd.Vertices.Count;
                for (int i = 0; i < vertexIx.Count; i++)
                {
                    // Vertex indices are zero-based and wrapped into 0..vc-1 (with 8 vertices, -1
                    // becomes 7), then shifted by one, as SubD ids start at 1.
                    int vid = (vertexIx[i] % vc + vc) % vc + 1;
                    var v = subd.Vertices.Find(vid);
                    // Ids that Find cannot resolve are skipped, not treated as errors.
                    if (v == null) continue;
                    // The vertex's limit-surface point is transformed and written back with
                    // SetVertexSurfacePoint, instead of moving the control vertex directly.
                    var sp = v.SurfacePoint();
                    // Vertices past the end of vertT reuse its last transform, so with 3
                    // transforms the fifth vertex uses vertT[2]; if vertT were empty, ti would be
                    // -1 and the guard would skip it.
                    int ti = Math.Min(i, vertT.Count - 1);
                    if (ti >= 0 && ti < vertT.Count) {
                        sp.Transform(vertT[ti]);
                        subd.SetVertexSurfacePoint((uint)vid, sp);
                    }
                }
                subd.ClearEvaluationCache();
            }

            // Outputs
            if (subd != null) { subd.ClearEvaluationCache(); DA.SetData(0, subd); }

            // Face surfaces come from the final SubD, so they also reflect the edge and vertex
            // moves.
            if (subd != null && doFaces) {
                var flatFaces = faceIx.AllData();
                var brep = subd.ToBrep();
                int sc = subd.Faces.Count;
                foreach (int fid in flatFaces) {
                    // Maps the same 1-based ids back to 0-based Brep face positions: with 6 faces,
                    // index 7 gives position 0.
                    int idx = ((fid - 1) % sc + sc) % sc;
                    Surface s = null;
                    // When the Brep has fewer faces than the computed position, Brep face 0 is
                    // returned in its place.
                    if (idx < brep.Faces.Count) s = brep.Faces[idx].DuplicateSurface();
                    else if (brep.Faces.Count > 0) s = brep.Faces[0].DuplicateSurface();
                    if (s != null) surf.Add(s);
                }
                DA.SetDataList(1, surf);
            }

            if (subd != null && doEdges) {
                var flatEdges = edgeIx.AllData();
                int ec = subd.Edges.Count;
                foreach (int id in flatEdges) {
                    // Unlike faces, edge indices are 0-based here, matching the helper: with 10
                    // edges, 12 wraps to 2 and is found as id 3.
                    int idx = ((id % ec) + ec) % ec;
                    NurbsCurve c = null;
                    var edge = subd.Edges.Find(idx + 1);
                    if (edge != null) c = edge.ToNurbsCurve(true);
                    if (c != null) cur.Add(c);
                }
                DA.SetDataList(2, cur);
            }

            // The component message lists the enabled stages, one per line.
            var msg = new List<string>();
            if (doFaces) msg.Add("Face");
            if (doEdges) msg.Add("Edge");
            if (doVerts) msg.Add("Vertex");
            Message = string.Join("\n", msg);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // You can add image files to your project resources and access them like this:
                return Resources.SubDTransform;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("25522276-2B0E-46DB-B33D-328118BCE4E2"); }
        }

        /// <summary>
        /// Applies grouped edge transforms on a copy and returns the copy, so the SubD passed in
        /// stays unchanged.
        /// </summary>
        public static class SubdTransform
        {
            public static SubD Edge(SubD subd, DataTree<int> ix, List<Transform> tr)
            {
                subd = subd.Duplicate() as SubD;
                subd.ClearEvaluationCache();
                int edgeCount = subd.Edges.Count;
                ix.RenumberPaths();
                // tr must be non-empty because tr[0] is read for branch 0; the caller ensures this
                // through doEdges.
                for (int bi = 0, nx = 0, j = 0; j < ix.BranchCount; j++)
                {
                    var br = ix.Branch(new GH_Path(j));
                    // With 10 edges, index -3 wraps to 7 (SubD id 8, as ids start at 1).
                    var cis = br.ConvertAll(jj => subd.Edges.Find((jj % edgeCount + edgeCount) % edgeCount + 1).ComponentIndex());
                    subd.TransformComponents(cis, tr[bi], SubDComponentLocation.Unset);
                    nx++;
                    // Same lagging choice as for faces: branch j uses tr[min(j, count - 1)] once j
                    // is above 0.
                    bi = Math.Min(nx, tr.Count - 1);
                }
                subd.ClearEvaluationCache();
                return subd;
            }

        }
    }
}
