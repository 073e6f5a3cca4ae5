 /*
  * Previews geometry as meshes whose front and back faces are shaded in separate colours, with
  * optional wireframe, and outputs each mesh's naked edges as curves. SolveInstance converts each
  * incoming Brep, Surface or Mesh to a mesh and optionally flips it. It then appends the mesh with
  * its colours to _meshes and grows _bbox, and the draw overrides read from that list. The list is
  * reset on the first iteration of each solution and in ClearData. Wire visibility and colour are
  * single fields, so the last iteration's values apply to every mesh.
  */
 using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace Flexibility.Mat
{
    public class SideDisplay : GH_Component
    {
        /// <summary>
        /// One entry per converted input item of the current solution; read by both
        /// DrawViewportMeshes and DrawViewportWires.
        /// </summary>
        private readonly List<NormalDisplayMesh> _meshes;
        /// <summary>
        /// Union of all cached mesh boxes; Grasshopper uses it as the clip extent so the preview is
        /// not cut off.
        /// </summary>
        private BoundingBox _bbox;
        private bool _showWire = false;
        private Color _wireColor = Color.Black;

        public SideDisplay()
            : base(
                "Side Display",
                "Side Display",
                "Flexibility\\n\\fDisplays two-sided surfaces with independent colors and controllable wireframe display, plus output of naked edges.",
                "Flexibility",
                "Mat")
        {
            _meshes = new List<NormalDisplayMesh>();
            _bbox = BoundingBox.Empty;
        }

        public override Guid ComponentGuid => new Guid("A65F8F14-5B27-493C-98F2-5D1620C82CCF");

        protected override Bitmap Icon => Flexibility.Properties.Resources.normaldis;

        public override BoundingBox ClippingBox => _bbox;

        public override void ClearData()
        {
            base.ClearData();
            _meshes.Clear();
            _bbox = BoundingBox.Empty;
        }
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "The geometry to preview (converted to Mesh)", GH_ParamAccess.item);
            pManager.AddColourParameter("Front Face Color", "F", "The front face color", GH_ParamAccess.item, Color.Gray);
            pManager.AddColourParameter("Back Face Color", "B", "The back face color", GH_ParamAccess.item, Color.Red);
            pManager.AddBooleanParameter("Show Wire", "W", "Toggle wireframe visibility", GH_ParamAccess.item, false);
            pManager.AddColourParameter("Wire Color", "WC", "Wireframe line color", GH_ParamAccess.item, Color.Black);
            pManager.AddNumberParameter("Mesh Softness", "MS", "Maximum edge length for meshing (~smoothing factor)", GH_ParamAccess.item, 0.55);
            pManager.AddNumberParameter("Min Edge", "ME", "Minimum edge length for meshing", GH_ParamAccess.item, 0.98);
            pManager.AddBooleanParameter("Flip", "FL", "Flip/Invert mesh normals and face orientation", GH_ParamAccess.item, false);
            pManager[6].Optional = true;
            pManager[7].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Naked Edges", "NE", "Naked edges of the generated mesh", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GeometryBase geom = null;
            Color frontColor = Color.Gray;
            Color backColor = Color.Red;
            bool showWire = false;
            Color wireColor = Color.Black;
            // These are fallbacks only; the registered defaults of 0.55 and 0.98 are what GetData
            // delivers when these inputs are unwired.
            double softness = 0.1;
            double minEdge = 0.01;
            bool flipMesh = false;

            // Inputs are looked up by name, so renaming one in RegisterInputParams breaks its read
            // here. An item with no geometry returns before anything is cached or output.
            if (!DA.GetData("Geometry", ref geom)) return;
            DA.GetData("Front Face Color", ref frontColor);
            DA.GetData("Back Face Color", ref backColor);
            DA.GetData("Show Wire", ref showWire);
            DA.GetData("Wire Color", ref wireColor);
            DA.GetData("Mesh Softness", ref softness);
            DA.GetData("Min Edge", ref minEdge);
            DA.GetData("Flip", ref flipMesh);

            // Iteration 0 is the first item of a new solution, so the cache is emptied there.
            // Later iterations append, letting one component preview a whole list.
            if (DA.Iteration == 0)
            {
                _meshes.Clear();
                _bbox = BoundingBox.Empty;
            }

            var nakedCurves = new List<Curve>();

            // 传递 minEdge 给转换函数
            var mesh = ConvertToMesh(geom, softness, minEdge);

            if (mesh != null)
            {
                TryRebuildNormals(mesh);

                if (flipMesh)
                {
                    try
                    {
                        // Flip with all three flags reverses vertex normals, face normals and face
                        // winding together. If it throws, the loop below reverses winding by hand.
                        mesh.Flip(true, true, true);
                    }
                    catch
                    {
                        try
                        {
                            for (int fi = 0; fi < mesh.Faces.Count; fi++)
                            {
                                MeshFace f = mesh.Faces[fi];
                                // Reversing vertex order flips a face while keeping its first
                                // vertex: quad A,B,C,D becomes A,D,C,B and triangle A,B,C becomes
                                // A,C,B. Normals are rebuilt afterwards to match.
                                if (f.IsQuad) mesh.Faces.SetFace(fi, f.A, f.D, f.C, f.B);
                                else mesh.Faces.SetFace(fi, f.A, f.C, f.B);
                            }
                            TryRebuildNormals(mesh);
                        }
                        catch { }
                    }
                }

                // Weld with an angle of π radians merges coincident vertices whatever the angle
                // between their normals, giving smooth shading. Compact then drops unused
                // vertices. Errors in either step are swallowed.
                try { mesh.Weld(Math.PI); } catch { }
                try { mesh.Compact(); } catch { }

                _meshes.Add(new NormalDisplayMesh
                {
                    Mesh = mesh,
                    FrontFaceColor = frontColor,
                    BackFaceColor = backColor
                });

                // Union with the initially empty box simply adopts the first mesh's bounds; false
                // requests the fast, non-tight box.
                _bbox.Union(mesh.GetBoundingBox(false));

                try
                {
                    // Each naked-edge polyline becomes one NURBS curve. Null conversions are
                    // skipped, and an exception leaves the list as far as it got.
                    var nakedPolylines = mesh.GetNakedEdges();
                    foreach (Polyline pl in nakedPolylines)
                    {
                        Curve nc = pl.ToNurbsCurve();
                        if (nc != null) nakedCurves.Add(nc);
                    }
                }
                catch { }
            }

            _showWire = showWire;
            _wireColor = wireColor;

            DA.SetDataList("Naked Edges", nakedCurves);
        }


        private Mesh ConvertToMesh(GeometryBase geo, double edge, double minEdge)
        {
            // Clamps both lengths to small positive minimums, so a softness of 0 or a negative
            // value becomes 0.0001.
            edge = Math.Max(0.0001, edge);
            minEdge = Math.Max(0.000001, minEdge);

            MeshingParameters mp;
            try
            {
                mp = new MeshingParameters { MinimumEdgeLength = minEdge, MaximumEdgeLength = edge };
            }
            catch
            {
                mp = MeshingParameters.Default;
                mp.MinimumEdgeLength = minEdge;
                mp.MaximumEdgeLength = edge;
            }

            // Meshes are duplicated so later welding and flipping never alter the upstream
            // geometry. Types other than Mesh, Brep or Surface return null and are not previewed.
            if (geo is Mesh m)
            {
                return m.DuplicateMesh();
            }

            if (geo is Brep b)
            {
                Mesh[] meshes = null;
                // If meshing with the custom parameters throws, meshing is retried with Rhino's
                // default parameters.
                try
                {
                    meshes = Mesh.CreateFromBrep(b, mp);
                }
                catch
                {
                    meshes = Mesh.CreateFromBrep(b, MeshingParameters.Default);
                }
                return JoinMeshes(meshes);
            }

            if (geo is Surface s)
            {
                var brep = s.ToBrep();
                Mesh[] meshes = null;
                try
                {
                    meshes = Mesh.CreateFromBrep(brep, mp);
                }
                catch
                {
                    meshes = Mesh.CreateFromBrep(brep, MeshingParameters.Default);
                }
                return JoinMeshes(meshes);
            }

            return null;
        }

        private Mesh JoinMeshes(Mesh[] meshes)
        {
            // Null or empty input yields null. Null or faceless pieces are skipped, so the result
            // can be a mesh with no faces.
            if (meshes == null || meshes.Length == 0) return null;
            var result = new Mesh();
            foreach (var m in meshes)
            {
                if (m != null && m.Faces.Count > 0) result.Append(m);
            }

            try { result.Weld(180.0); } catch { }
            try { result.Compact(); } catch { }

            return result;
        }

        private void TryRebuildNormals(Mesh mesh)
        {
            try
            {
                mesh.RebuildNormals();
            }
            catch
            {
                try
                {
                    mesh.Normals.ComputeNormals();
                }
                catch { }
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (var dm in _meshes)
            {
                try
                {
                    // IsTwoSided makes back faces shade with BackDiffuse instead of the front
                    // colour, which is what makes face orientation visible.
                    var mat = new DisplayMaterial(dm.FrontFaceColor);
                    mat.IsTwoSided = true;
                    mat.BackDiffuse = dm.BackFaceColor;
                    args.Display.DrawMeshShaded(dm.Mesh, mat);
                }
                catch { }
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (!_showWire) return;
            foreach (var dm in _meshes)
            {
                args.Display.DrawMeshWires(dm.Mesh, _wireColor);
            }
        }

        private struct NormalDisplayMesh
        {
            public Mesh Mesh;
            public Color FrontFaceColor;
            public Color BackFaceColor;
        }
    }
}
