/*
 * Builds a cone mesh from a plane, height, radius and face counts, and outputs it either as a mesh
 * or as a SubD made from that mesh. SolveInstance reads the nine inputs, clamps the face counts,
 * and meshes a cone that points down from the plane. It then moves the cone up by its height so
 * the base sits on the plane, and when SubD output is chosen it picks the creation options from
 * the Creases and Interpolate flags.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace Flexibility.Subd 
{
    public class SubDCone : GH_Component
    {

        public SubDCone()
          : base("SubDCone", "SubDCone",
              "Flexibility\n\u000C SubDCone",
              "Flexibility", "Subd")
        {
        }



        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter(name: "Plane", "Pl", description: "Plane", GH_ParamAccess.item, new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));
            pManager.AddNumberParameter(name: "height", nickname: "h", description: "height", GH_ParamAccess.item, 12.85);
            pManager.AddNumberParameter(name: "Radius", nickname: "R", description: "Radius", GH_ParamAccess.item, 10.85);
            // X.Count becomes the vertical face count and Y.Count the around count, following the
            // argument order at the CreateFromCone call.
            pManager.AddIntegerParameter(name: "X.Count", "X.C", description: "X.Count", GH_ParamAccess.item, 8);
            pManager.AddIntegerParameter(name: "Y.Count", "Y.C", description: "Y.Count", GH_ParamAccess.item, 8);
            pManager.AddBooleanParameter(name: "Interpolate", nickname: "Inre", description: "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(name: "Creases?", nickname: "Cres?", description: "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter(name: "SubdOrMesh?", nickname: "Subd?", description: "Subd Or Mesh?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter(name: "Cap?", nickname: "Cap?", description: "Cap?", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(name: "Subd", nickname: "S", description: "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Plane plane = new Plane();
            double height = 12.85;
            double r = 8.85;
            int Xcount = 5;
            int Ycount = 13;
            bool Interpolate = false;
            bool Creases = false;
            bool SubdOrMesh = true;
            bool cap = true;

            da.GetData(0, ref plane);
            da.GetData(1, ref height);
            da.GetData(2, ref r);
            da.GetData(3, ref Xcount);
            da.GetData(4, ref Ycount);
            da.GetData(5, ref Interpolate);
            da.GetData(6, ref Creases);
            da.GetData(7, ref SubdOrMesh);
            da.GetData(8, ref cap);

            Message = "Mesh Output";
            object finalSubd;

            Mesh Mesh = new Mesh();

            // Both counts are clamped to at least 1 before meshing, so 0 or -3 becomes 1.
            int finalXcount = Xcount < 1 ? 1 : Xcount;

            int finalYcount = Ycount < 1 ? 1 : Ycount;

            // A negated height puts the cone's apex at the plane origin and its base circle height
            // units below it along the plane's Z axis. The cap flag is passed as the solid
            // argument, which closes the base.
            Mesh = Mesh.CreateFromCone(new Cone(plane,height*-1, r), finalXcount,finalYcount , cap);

            // Shifting by height along the plane's Z axis lifts the base back onto the input plane
            // and puts the apex above it. With height 12.85 the apex ends 12.85 units up the plane
            // normal.
            Transform move = Transform.Translation(plane.ZAxis * height);
            Mesh.Transform(move);
            if (SubdOrMesh)
            {
                Message = "SubD Output";
                SubDCreationOptions option = new SubDCreationOptions();
                // With Creases on, the ConvexCornersAndInteriorCreases preset is used; otherwise
                // access is replaced by the default options built above.
                SubDCreationOptions access = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                if (Creases)
                {
                    // Interpolate only turns InterpolateMeshVertices on, whichever options object
                    // is in use; when it is false that setting is left as it was.
                    if (Interpolate)

                        access.InterpolateMeshVertices = true;
                }
                else
                {
                    access = option;
                    if (Interpolate)

                        access.InterpolateMeshVertices = true;
                }
                // The SubD is built from the moved mesh, so it keeps the final position; without
                // SubD output the mesh itself goes out.
                finalSubd = SubD.CreateFromMesh(Mesh, access);
            }
            else finalSubd = Mesh;
            da.SetData(0, finalSubd);
        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.SubDCone;


        public override Guid ComponentGuid
        {
            get { return new Guid("345F5DB9-1D91-4F6A-99D9-90160EA9F75F"); }
        }
    }
}
