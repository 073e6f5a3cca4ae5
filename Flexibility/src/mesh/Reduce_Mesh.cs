/*
 * Reduces a copy of one input mesh toward a target polygon count. It then optionally unwelds the
 * result at edges sharper than an angle given in degrees and, if asked, splits it into separate
 * meshes along those unwelded edges. The output is a list when exploded and a single mesh
 * otherwise.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Flexibility.mesh
{
    public class Reduce_Mesh : GH_Component
    {
        public Reduce_Mesh()
          : base("Reduce Mesh", "Reduce_Mesh",
              "Flexibility\n\f" + " Reduce_Mesh", "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("PolygonCount", "Count", "PolygonCount", GH_ParamAccess.item,30);
            pManager.AddBooleanParameter("Distortion?", "Di", "Distortion", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("accuracy", "accu", "1<accuracy<10", GH_ParamAccess.item, 8);
            pManager.AddBooleanParameter("Normalize", "Norm?", "Normalize", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Unweld?", "Unw??" , "Unweld Mesh Faces?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Explode?", "Exp?" , "explode Mesh Faces?", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Angle", "Ang", "AngleDegree", GH_ParamAccess.item, 12);
            // Only the angle may be left unconnected, in which case GetData supplies the parameter
            // default of 12 rather than the local 10.
            pManager[7].Optional = true;


        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh",GH_ParamAccess.list);


        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            int con = 30;
            bool dist = true;
            int accu = 2;
            bool normal = true;
            bool Unweld = true;
            bool Explode = false;
            double Angle = 10;

            da.GetData(0, ref mesh);
            da.GetData(1, ref con);
            da.GetData(2, ref dist);
            da.GetData(3, ref accu);
            da.GetData(4, ref normal);
            da.GetData(5, ref Unweld);
            da.GetData(6, ref Explode);
            da.GetData(7, ref Angle);
            // Reduce and Unweld change the mesh in place, so the work is done on a duplicate to
            // leave the upstream mesh as it was.
            mesh = mesh.DuplicateMesh();
            // The arguments are the target polygon count, whether distortion is allowed, the
            // accuracy value and whether to normalize size.
            mesh.Reduce(con, dist, accu, normal);

            // The angle is converted to radians, so the default 12 degrees becomes about 0.209.
            if(Unweld)
            mesh.Unweld(RhinoMath.ToRadians(Angle), true);

            if (Explode)
            {
                // Exploding unwelds at the same angle even when the Unweld input is false, because
                // the split happens only along unwelded edges.
                mesh.Unweld(RhinoMath.ToRadians(Angle), true);
                var meshes = mesh.ExplodeAtUnweldedEdges();
                da.SetDataList(0, meshes);
            }
            else

                da.SetData(0, mesh);
        }
        protected override Bitmap Icon => Properties.Resources.Reduce_Mesh;
        public override Guid ComponentGuid => new Guid("6575093E-3D33-4065-B476-4396BFBCD7A1");
    }
}
