/*
 * Reduces a mesh to roughly a target polygon count, then optionally unwelds edges sharper than an
 * angle and optionally explodes the mesh into pieces along those edges. The input mesh is copied
 * first, so only the copy changes. The single output holds either that mesh or the exploded
 * pieces.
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
    public class Reduce_Mesh : GH_Component
    {
        public Reduce_Mesh()
          : base("Reduce Mesh", "Reduce_Mesh",
            "Flexibility.Gh" + "\n\f" + " Reduce_Mesh",
            "Flexibility.Gh", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("PolygonCount", "Count", "PolygonCount", GH_ParamAccess.item, 30);
            pManager.AddBooleanParameter("Distortion?", "Distortion",
                "Distortion", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("accuracy", "accuracy",
                "1<accuracy<10", GH_ParamAccess.item, 8);
            pManager.AddBooleanParameter("Normalize", "Normalize",
                "Normalize", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Unweld?", "Unweld", "Unweld Mesh Faces?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Explode?", "Explode", "explode Mesh Faces?", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Angle", "Angle", "AngleDegree", GH_ParamAccess.item, 12);
            pManager[7].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            int polyCount = 30;
            bool distortion = true;
            int accuracy = 2;
            bool normalize = true;
            bool unweld = true;
            bool explode = false;
            double MFnormalAngle = 10;


            da.GetData(0, ref mesh);
            da.GetData(1, ref polyCount);
            da.GetData(2, ref distortion);
            da.GetData(3, ref accuracy);
            da.GetData(4, ref normalize);
            da.GetData(5, ref unweld);
            da.GetData(6, ref explode);
            da.GetData(7, ref MFnormalAngle);




            // Reduce works in place, hence the copy. Its arguments are the target polygon count,
            // whether distortion is allowed, the accuracy level and whether to normalise size.
            mesh = mesh.DuplicateMesh();
            mesh.Reduce(polyCount, distortion, accuracy, normalize);
            // Unweld takes radians, so the degree input is converted: the default 12 degrees is
            // about 0.209 radians. Edges whose faces meet at more than that angle are split.
            if (unweld)
                mesh.Unweld(RhinoMath.ToRadians(MFnormalAngle), true);
            // The explode branch does its own unweld, so pieces are split at the angle even when
            // Unweld is false. ExplodeAtUnweldedEdges then returns one mesh per region bounded by
            // unwelded edges.
            if (explode)
            {
                mesh.Unweld(RhinoMath.ToRadians(MFnormalAngle), true);
                Mesh[] meshes = mesh.ExplodeAtUnweldedEdges();
                da.SetDataList(0, meshes);
            }
            else
                da.SetData(0, mesh);


        }

        protected override Bitmap Icon => Properties.Resources.Reduce_Mesh;

        public override Guid ComponentGuid
        {
            get { return new Guid("6575093E-3D33-4065-B476-4396BFBCD7A1"); }
        }
    }
}
