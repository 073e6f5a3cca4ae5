/*
 * Converts one mesh into a Brep. The input is first duplicated. Its faces may then be converted
 * between triangles and quads, and coplanar faces may be merged. The Brep is built from that copy,
 * and when merging is on, its coplanar faces are merged too, using the document tolerances.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;

namespace Flexibility.mesh
{
    public class MeshToNurbs : GH_Component
    {
        public MeshToNurbs()
          : base("Mesh To Nurbs", "MestToNurbs",
              "Flexibility\n\u000C MeshToNurbs",
              "Flexibility", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("trimmedTriangles", "trimTri", "trimmedTriangles", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("MergeFaces?", "MergeF?", "MergeFaces", GH_ParamAccess.item, true);
            // In SolveInstance, value 1 turns triangles into quads and 2 turns quads into
            // triangles. Any other value leaves the faces as they are.
            pManager.AddIntegerParameter("mode", "mode", "none=0/quad face to triangl=1/triangl face to quad = 2", GH_ParamAccess.item, 0);
            Param_Integer parmMode = (Param_Integer)pManager[3];
            parmMode.AddNamedValue("none", 0);
            parmMode.AddNamedValue("triangl face to quad", 1);
            parmMode.AddNamedValue("quad face to triangl", 2);


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh Mesh = new Mesh();
            bool TrimmedTriangles = true;
            bool MergeFaces = true;
            int mode = 0;

            da.GetData(0, ref Mesh);
            da.GetData(1, ref TrimmedTriangles);
            da.GetData(2, ref MergeFaces);
            da.GetData(3, ref mode);
            // The edits below change only this copy, so the upstream mesh is left untouched.
            Mesh = Mesh.DuplicateMesh();

            // Face conversion edits a copy of the input mesh before the Brep is built.
            if (mode == 1) Mesh.Faces.ConvertTrianglesToQuads(Grasshopper.Kernel.GH_Component.DocumentAngleTolerance(), 0);
            if (mode == 2) Mesh.Faces.ConvertQuadsToTriangles();



            // Merging coplanar mesh faces before the conversion gives the Brep fewer, larger faces
            // to start from.
            if (MergeFaces) Mesh.MergeAllCoplanarFaces(Grasshopper.Kernel.GH_Component.DocumentTolerance(), Grasshopper.Kernel.GH_Component.DocumentAngleTolerance());
            // The trimmedTriangles flag decides how triangular faces become Brep faces.
            Brep brep = Brep.CreateFromMesh(Mesh, TrimmedTriangles);
            // If CreateFromMesh returns null this call is skipped.
            if (MergeFaces && brep != null) brep.MergeCoplanarFaces(Grasshopper.Kernel.GH_Component.DocumentTolerance(), Grasshopper.Kernel.GH_Component.DocumentAngleTolerance());
            // A null Brep is still set, so the output gets no valid Brep for this iteration.
            da.SetData(0, brep);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.MeshToNurbs;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("D609D5B5-1E2C-4732-A830-108D95446FDF"); }
        }
    }
}
