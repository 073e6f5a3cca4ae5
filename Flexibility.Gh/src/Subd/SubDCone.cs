using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    /// <summary>
    /// Grasshopper component that builds a cone on a plane as a SubD or as a mesh.
    /// </summary>
    public class SubDCone : GH_Component
    {
        /// B Each implementation of GH_Component must provide a public
        /// constructor wit out any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel.No need to override subcat unless you need it.No need to name the component
        public SubDCone()
          : base("SubDCone", "SubDCone",
            "Flexibility.Gh\n\u000C SubDCone", "Flexibility.Gh", "Subd")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Plane", "Plane", GH_ParamAccess.item, new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));
            pManager.AddNumberParameter("height", "h", "height", GH_ParamAccess.item,12.85);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item,10.85);
            pManager.AddIntegerParameter("X.Count", "X.Count", "X.Count", GH_ParamAccess.item,8);
            pManager.AddIntegerParameter("Y.Count", "Y.Count", "Y.Count", GH_ParamAccess.item,8);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item,false);
            pManager.AddBooleanParameter("Creases?", "Creases?", "Creases?", GH_ParamAccess.item,false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item,true);
            pManager.AddBooleanParameter("Cap?", "Cap?", "Cap?", GH_ParamAccess.item,true); 
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Plane plane = new Plane();
            var height = 12.85; var radius = 8.85; var Xcount = 5 ; var Ycount = 13; bool interpolate = false; bool creases = false; bool b3 = true; bool capped = true;
            
            da.GetData(0, ref plane); da.GetData(1, ref height); da.GetData(2, ref radius); da.GetData(3, ref Xcount); 
            da.GetData(4, ref Ycount); da.GetData(5, ref interpolate); da.GetData(6, ref creases); da.GetData(7, ref b3); da.GetData(8, ref capped);

                Message = "Mesh Output";
                 dynamic mesh_;
                Mesh mesh= new Mesh();

                // Counts below 1 are raised to 1, the smallest the mesh cone is built with here.
                int xcount = (Xcount < 1) ? 1 : Xcount;    int ycount = (Ycount < 1) ? 1 : Ycount;


                 // The cone is built with negative height so its tip lies below the plane, and
                 // then it is moved back up.
                 mesh = Mesh.CreateFromCone(new Cone(plane, height * -1.0, radius), xcount, ycount, capped);
    
                // Shifting by height along the plane normal puts the base on the plane and the tip
                // at the given height above it.
                Transform xf = Transform.Translation(plane.ZAxis * height); mesh.Transform(xf);
          
             // With creases on, convex corners and interior creases are kept, and with them off
             // the default options are used; either way interpolation makes the surface pass
             // through the mesh vertices.
             if (b3) { Message = "SubD Output"; var option1 = new SubDCreationOptions();  var option = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                if (creases) { if (interpolate)option.InterpolateMeshVertices = true;  }
                else { option = option1; if (interpolate) option.InterpolateMeshVertices = true; }
                    
                   // mesh_ is dynamic because it holds either a SubD or a Mesh for the single
                   // output.
                   mesh_ = SubD.CreateFromMesh(mesh, option); } else mesh_ = mesh;
                  
                da.SetData(0, mesh_);
        }
        

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDCone;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        
        public override Guid ComponentGuid => new Guid("345F5DB9-1D91-4F6A-99D9-90160EA9F75F");

    }
}
