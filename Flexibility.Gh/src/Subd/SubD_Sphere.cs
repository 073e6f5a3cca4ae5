/*
 * Builds a sphere mesh in one of three ways chosen by a mode input, then outputs the mesh or a
 * SubD made from it. Modes 0 and 1 use a subdivision level. Any other mode value builds the mesh
 * from X and Y counts and needs both counts to be read. The message shows the sphere type and the
 * output kind. The SubD branch always uses the convex-corner and interior-crease preset, and the
 * Interpolate input alone sets InterpolateMeshVertices.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Flexibility.Gh.Subd
{
    public class SubD_Sphere : GH_Component
    {
        public SubD_Sphere() : base("SubD Sphere", "SubDSphere", "Flexibility.Gh\n\u000C SubD Sphere", "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("center", "center", "center Point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 12.85);
            pManager.AddIntegerParameter("X.Count", "X.Count", "X.Count", GH_ParamAccess.item, 8);
            pManager.AddIntegerParameter("Y.Count", "Y.Count", "Y.Count", GH_ParamAccess.item, 8);
            pManager.AddIntegerParameter("subdivision", "subdiv", "subdivision", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
            // The named values below list 0, 1 and 2 for the user. Any other integer takes the
            // same branch as 2.
            pManager.AddIntegerParameter("mode ", "mode", "QuadSphere = 0 , = 1,sphere = 2", GH_ParamAccess.item,1);
            // These inputs are optional, so the component runs without them connected; each one
            // still has a default value.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            Param_Integer param = (Param_Integer)pManager[7];
            param.AddNamedValue("QuadSphere ", 0);
            param.AddNamedValue("IcoSphere ", 1);
            param.AddNamedValue("sphere ", 2);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d center = new Point3d();
            double radius = 12.5;
            int xcount = 8;
            int ycount = 8;
            int resolution = 2;
            bool interpolate = false;
            bool subdOrMesh = true;
            int mode = 2;
           
            da.GetData(0, ref center);
            da.GetData(1, ref radius);
            // GetData reports whether a value was read. The two results decide below whether the
            // count-based sphere can be built.
            bool k1 = da.GetData(2, ref xcount);
            bool k2 = da.GetData(3, ref ycount);
            da.GetData(4, ref resolution);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref subdOrMesh);
            da.GetData(7, ref mode);
          
            Mesh mesh = new Mesh();
            // Subdivision levels below 1 are raised to 1. For example, 0 or −3 both give 1, and 4
            // stays 4.
            int num = resolution < 1 ? 1 : resolution;
            if (mode == 0)
            {
                if (!subdOrMesh)
                    this.Message = "QuadSphere\n Mesh";
                else
                    this.Message = "QuadSphere\n SubD";

                // The level num is passed as the subdivision count of the quad sphere.
                mesh = Mesh.CreateQuadSphere(new Sphere(center, radius), num);
            }
            else if (mode == 1)
            {
                if (!subdOrMesh)
                    this.Message = "IcoSphere\n Mesh";
                else
                    this.Message = "IcoSphere\n SubD";
                // The ico sphere uses the same clamped level.
                mesh = Mesh.CreateIcoSphere(new Sphere(center, radius), num);
             
            }
            else 
            {  if (!subdOrMesh)
                    this.Message = "Sphere\n Mesh";
                else
                    this.Message = "Sphere\n SubD";
                // If either count was not read, an error is shown and the solve returns without
                // output.
                if (k1 && k2)
                    mesh = Mesh.CreateFromSphere(new Sphere(center, radius), xcount, ycount);
                else
                    {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " please input  xCount and  yCount ");
                    return;
                }
               
            }
            if(subdOrMesh)
            {
                SubDCreationOptions options = new SubDCreationOptions();
                SubDCreationOptions subDCreationOptions = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                // This component has no crease input: the preset is always used, and only vertex
                // interpolation changes.
                subDCreationOptions.InterpolateMeshVertices = interpolate;
                da.SetData(0, SubD.CreateFromMesh(mesh, subDCreationOptions));
            }

            else
                da.SetData(0, mesh);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubD_Sphere;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("876837D2-86B7-443E-8A4B-B45E8D010305"); }
        }
    }
}
