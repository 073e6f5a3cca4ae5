/*
 * Unwelds a copy of a mesh at edges whose faces meet at more than a given angle, then outputs
 * either the unwelded mesh or its pieces split at those edges.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Flexibility.Gh;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.Gh.mesh
{
    public class Unweld_Mesh_ : GH_Component
    {
        public Unweld_Mesh_()
          : base("Unweld Mesh", "Unweld Mesh",
            "Flexibility.Gh" + "\n\f" + " Unweld Mesh +",
            "Flexibility.Gh", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("modifyNormals", "MFnormal?",
                "modifyNormals", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("AngleDegree", "AngleD",
                "0<AngleDegree<=1", GH_ParamAccess.item, 10);
            pManager.AddBooleanParameter("Explode?", "Explode", "explode Mesh Faces?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            bool modifyNormals = true;
            double AngleDegree = 10;
            bool explode = false;


            da.GetData(0, ref mesh);
            // Duplicating before Unweld keeps the input mesh untouched, because Unweld changes the
            // mesh in place.
            mesh = mesh.DuplicateMesh();
            da.GetData(1, ref modifyNormals);
            da.GetData(2, ref AngleDegree);
            da.GetData(3, ref explode);

            // The angle is entered in degrees and converted to radians. modifyNormals is passed
            // straight through and decides whether vertex normals along each split edge are
            // adjusted to the face normals.
            mesh.Unweld(RhinoMath.ToRadians(AngleDegree), modifyNormals);
            // When explode is set, the output list holds one mesh per region bounded by unwelded
            // edges instead of the whole mesh.
            if (explode)
            {
                Mesh[] meshes = mesh.ExplodeAtUnweldedEdges();
                da.SetDataList(0, meshes);
            }
            else
                da.SetData(0, mesh);


        }

        protected override Bitmap Icon => Properties.Resources.MeshUnweld;

        public override Guid ComponentGuid => new Guid("1218C6CE-24F0-413C-BBC5-CFAFDF808788");
    }
}
