/*
 * Meshes a torus lying on a plane from two radii and two division counts, then outputs the mesh or
 * a SubD made from it. The SubD path uses the Smooth preset, with optional interpolation of the
 * mesh vertices.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Drawing;

namespace Flexibility.Gh.Subd
{
    public class SubD_Torus : GH_Component
    {

        public SubD_Torus() : base("SubD Torus", "SubDTorus", "Flexibility.Gh\n\u000C SubD Torus", "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default plane sits at the origin with its normal along +Z.
            pManager.AddPlaneParameter("Plane", "Plane", "Plane", GH_ParamAccess.item, new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
            pManager.AddNumberParameter("minR", "minR", "minRadius", GH_ParamAccess.item, 2.85);
            pManager.AddNumberParameter("maxR", "maxR", "maxRadius", GH_ParamAccess.item, 6.85);
            pManager.AddIntegerParameter(" divisionsU", " divU", " divisionsU", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter(" divisionsV", " divV", " divisionsV", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Plane plane = new Plane();
            double minRadius = 2;
            double maxRadius = 2;
            int divU = 6;
            int divV = 12;
            bool interpolate = false;
            bool subdOrMesh = true;
            da.GetData(0, ref plane);
            da.GetData(1, ref minRadius);
            da.GetData(2, ref maxRadius);
            da.GetData(3, ref divU);
            da.GetData(4, ref divV);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref subdOrMesh);

            this.Message = "Mesh Output";
            // maxR becomes the major radius and minR the tube radius. divU is passed as the
            // vertical count and divV as the count around. The defaults give a major radius of
            // 6.85, a tube radius of 2.85 and 6 by 13 divisions.
            Mesh mesh = Mesh.CreateFromTorus(new Torus(plane, maxRadius, minRadius), divU, divV);
            if (subdOrMesh)
            {
                this.Message = "SubD Output";
                // There is no crease input. The Smooth preset is used, and Interpolate only
                // switches on InterpolateMeshVertices.
                SubDCreationOptions subDCreationOptions = SubDCreationOptions.Smooth;
                if (interpolate)
                    subDCreationOptions.InterpolateMeshVertices = true;
                da.SetData(0, SubD.CreateFromMesh(mesh, subDCreationOptions));
            }
            else
                da.SetData(0, mesh);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubD_Torus;
            }
        }
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this GUID, so it must stay fixed.
            get { return new Guid("31EDA1E7-5095-43BC-8BC3-AB00830874EF"); }
        }
    }
}
