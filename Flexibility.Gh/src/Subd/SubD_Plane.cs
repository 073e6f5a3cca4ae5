/*
 * Builds a flat rectangular grid mesh on a plane and returns it, or a SubD made from it. The x and
 * y intervals are measured along the plane's own axes. The counts set the number of faces in each
 * direction and are raised to at least one. When SubD output is on, the crease and interpolate
 * flags choose the SubD creation options.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    public class SubD_Plane : GH_Component
    {
        public SubD_Plane()
          : base("SubDPlane", "SubD_Plane",
              "Flexibility.Gh\n\f SubD_Plane",
              "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Plane", "Plane", GH_ParamAccess.item,Plane.WorldXY);
            pManager.AddIntervalParameter("X Size", "XSize", "X Size", GH_ParamAccess.item, new Interval(0.0,12.0));
            pManager.AddIntervalParameter("Y Size", "YSize", "Y Size", GH_ParamAccess.item, new Interval(0.0, 12.0));

            pManager.AddIntegerParameter("X.Count", "X.Count", "X.Count", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Y.Count", "Y.Count", "Y.Count", GH_ParamAccess.item, 5);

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
            // These starting values are replaced by the inputs, whose own defaults are WorldXY, 0
            // to 12 on both axes and 5 by 5.
            Plane WorldXY = new Plane();
            Interval xsize = new Interval(2.0, 8.0);
            Interval ysize = new Interval(2.0, 8.0);
            int xcount = 8;
            int ycount = 12;
            bool interpolate = false;
            bool creases = false;
            bool subdOrMesh = true;

            da.GetData(0, ref WorldXY);
            da.GetData(1, ref xsize);
            da.GetData(2, ref ysize);
            da.GetData(3, ref xcount);
            da.GetData(4, ref ycount);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref creases);
            da.GetData(7, ref subdOrMesh);

            Mesh mesh = new Mesh();
            // Counts below 1 become 1, so 0 or -3 gives a single face in that direction. With the
            // defaults, 5 by 5 gives 25 quads.
            int U = xcount < 1 ? 1 : xcount;
            int V = ycount < 1 ? 1 : ycount;
            
            // The intervals are in plane coordinates, so the default 0 to 12 by 0 to 12 on WorldXY
            // covers a 12 by 12 square with one corner at the origin.
            mesh = Mesh.CreateFromPlane(WorldXY, xsize, ysize, U, V);
            Message = "Mesh Output";

            if (subdOrMesh)
            {
                Message = "SubD Output";
                SubDCreationOptions defaultSubdCreationOptions = new SubDCreationOptions();
                SubDCreationOptions options = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                // With creases on, the preset keeps convex corners and interior creases; with
                // creases off, a new default option set is used. In both cases interpolate makes
                // the SubD pass through the grid vertices.
                if (creases)
                {
                    if (interpolate) options.InterpolateMeshVertices = true;
                }
                else
                {
                    options = defaultSubdCreationOptions;
                    if (interpolate) options.InterpolateMeshVertices = true;
                }

                da.SetData(0, SubD.CreateFromMesh(mesh, options));
            }
            else { da.SetData(0, mesh); }
            
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubD_Plane;

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("0DA9D338-4BCF-4E68-8AD8-83C13C0C4340");
            }
        }
    }
}
