/*
 * Converts one Grasshopper mesh into a Brep. The input is copied, optionally re-faced according to
 * the mode input, and optionally merged into larger coplanar faces. It is then turned into a Brep,
 * whose coplanar faces are merged again when merging is on. Both merges use the document's
 * distance and angle tolerances, so results follow the Rhino file's settings.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Flexibility.Gh.mesh
{
    public class MeshToNurbs : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the MeshToNurbs class.
        /// </summary>
        public MeshToNurbs()
          : base("MeshToNurbs", 
              "MestToNurbs",
              "Flexibility.Gh\n"+"\f MeshToNurbs",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", 
                "Mesh", 
                "Mesh", 
                GH_ParamAccess.item);
            // When true, Brep.CreateFromMesh represents triangular mesh faces as trimmed planes;
            // when false, they are not built as trimmed planes.
            pManager.AddBooleanParameter("trimmedTriangles", 
                "trimTri", 
                "trimmedTriangles", 
                GH_ParamAccess.item,
                true);
            pManager.AddBooleanParameter("MergeFaces?", 
                "MergeF?", 
                "MergeFaces", 
                GH_ParamAccess.item,
                true);
            // Only 1 and 2 change the faces in SolveInstance; 0 or any other integer leaves them
            // as they are. The named values below label 1 as triangles to quads and 2 as quads to
            // triangles, which matches the code.
            pManager.AddIntegerParameter("mode",
                "mode",
                "none=0/quad face to triangl=1/triangl face to quad = 2", 
                GH_ParamAccess.item,
                0);
            // The cast holds because AddIntegerParameter registers a Param_Integer. The named
            // values let the user pick the mode from the parameter's menu.
            var sett = (Param_Integer)pManager[3];
            sett.AddNamedValue("none",0);
            sett.AddNamedValue("triangl face to quad", 1);
            sett.AddNamedValue("quad face to triangl",2);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", 
                "Brep", 
                "Brep", 
                GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var targetMeshForbrep = new Mesh();
            var ifTrim = true;
            var ifMerg = true;
            var mode = 0;
            da.GetData(0, ref targetMeshForbrep);
            da.GetData(1, ref ifTrim);
            da.GetData(2, ref ifMerg);
            da.GetData(3, ref mode);
            // Work on a copy so the conversions and merges below do not alter the mesh object
            // handed in by upstream components.
            targetMeshForbrep = targetMeshForbrep.DuplicateMesh();
            // Triangle pairs are joined into quads using the document angle tolerance, with 0
            // passed as the ratio argument.
            if (mode == 1) targetMeshForbrep.Faces.ConvertTrianglesToQuads(GH_Component.DocumentAngleTolerance(), 0);

            if (mode == 2) targetMeshForbrep.Faces.ConvertQuadsToTriangles();

            // Merging coplanar mesh faces first means fewer faces reach CreateFromMesh; a flat
            // square made of two triangles can become one face.
            if(ifMerg) targetMeshForbrep.MergeAllCoplanarFaces(GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
            var outbrep = Brep.CreateFromMesh(targetMeshForbrep, ifTrim);
            // CreateFromMesh can return null, so the second merge runs only on a real Brep. A null
            // result is still written to the output.
            if (ifMerg && outbrep != null) outbrep.MergeCoplanarFaces(GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
            da.SetData(0, outbrep);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.MeshToNurbs;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("D609D5B5-1E2C-4732-A830-108D95446FDF"); }
        }
    }
}
