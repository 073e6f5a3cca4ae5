/*
 * Builds a box mesh from a plane, three size intervals and a face count per direction, then
 * outputs either that mesh or a SubD made from it. SolveInstance reads the inputs by index in the
 * order RegisterInputParams adds them. The mesh is built first in every case, and the SubD branch
 * only chooses creation options and converts it. The canvas message shows which kind of geometry
 * went out.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Flexibility.Gh.Subd
{
    public class SubDBox : GH_Component
    {

        /// <summary>
        /// The arguments are display name, nickname, description, then the ribbon tab and the
        /// "Subd" panel where the component appears.
        /// </summary>
        public SubDBox() : base("SubD Box", "SubDBox", "Flexibility.Gh\n\u000C SubD Box", "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Plane", "Plane", GH_ParamAccess.item, Plane.WorldXY);
            // Each interval is measured along the plane's axis from the plane origin. The default
            // Z interval of 2 to 12.85 therefore puts the box bottom 2 units above the plane.
            pManager.AddIntervalParameter("X Size", "XSize", "X Size", GH_ParamAccess.item, new Interval(0.0, 12.85));
            pManager.AddIntervalParameter("Y Size", "YSize", "Y Size", GH_ParamAccess.item, new Interval(0.0, 12.85));
            pManager.AddIntervalParameter("Z Size", "ZSize", "Z Size", GH_ParamAccess.item, new Interval(2.0, 12.85));
            pManager.AddIntegerParameter("X.Count", "X.Count", "X.Count", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Y.Count", "Y.Count", "Y.Count", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Z.Count", "Z.Count", "Z.Count", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Creases?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These locals keep their values only when GetData cannot read an input. Every input
            // has a registered default, so the values normally come from the parameters.
            Plane plane = new Plane();
            Interval interval1 = new Interval(2, 8);
            Interval interval2 = new Interval(2, 8);
            Interval interval3 = new Interval(2, 8);
            int xFaces = 8;
            int yFaces = 12;
            int zFaces = 12;
            bool interpolate = false;
            bool crease = false;
            bool subdOrMesh = true;
            da.GetData(0, ref plane);
            da.GetData(1, ref interval1);
            da.GetData(2, ref interval2);
            da.GetData(3, ref interval3);
            da.GetData(4, ref xFaces);
            da.GetData(5, ref yFaces);
            da.GetData(6, ref zFaces);
            da.GetData(7, ref interpolate);
            da.GetData(8, ref crease);
            da.GetData(9, ref subdOrMesh);

            this.Message = "Mesh Output";
              Mesh mesh =new Mesh();
            // CreateFromBox divides the box into xFaces, yFaces and zFaces faces along its X, Y
            // and Z directions. With the defaults, each box side is 5 by 5 faces. The empty mesh
            // from the line above is discarded.
            mesh = Mesh.CreateFromBox(new Box(plane, interval1, interval2, interval3), xFaces, yFaces, zFaces);
            if (subdOrMesh)
            {
                this.Message = "SubD Output";
                  SubDCreationOptions options= new SubDCreationOptions();
              // When Creases? is true, this preset keeps convex corners and interior creases
              // sharp. When it is false, the default-constructed options are used instead.
              SubDCreationOptions subDCreationOptions = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                      if (crease)
                {
                    // In both crease modes, Interpolate sets InterpolateMeshVertices so the SubD
                    // passes through the mesh vertices.
                    if (interpolate)
                        subDCreationOptions.InterpolateMeshVertices = true;
                }
                      else
                {
                    subDCreationOptions = options;
                    if (interpolate)
                        subDCreationOptions.InterpolateMeshVertices = true;
                }

                da.SetData(0, SubD.CreateFromMesh(mesh, subDCreationOptions));
            }
            else
                da.SetData(0, mesh);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubDBox;
            }
        }
        /// <summary>
        /// Grasshopper matches saved definitions to this component by this GUID, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0D387AEC-DC13-4EA0-8792-0EA52BA41F28"); }
        }
    }
}
