using System;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;
using Rhino.Collections;

namespace Flexibility.Subd
{
    /// <summary>
    /// Creates a quad, ico or UV sphere mesh and optionally converts it to a SubD. Mode 0 gives a
    /// quad sphere, mode 1 an ico sphere, and any other value a UV sphere.
    /// </summary>
    public class SubD_Sphere : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubD_Sphere()
          : base("SubD Sphere", "SubDSphere",
              "Flexibility" + System.Environment.NewLine + "\u000C SubD Sphere",
                  "Flexibility", "Subd")

        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        /// 
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("cCenter", "Cen", "center Point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item,12.85);
            pManager.AddIntegerParameter("X.Count", "X.C", "X.Count", GH_ParamAccess.item,8);
            pManager.AddIntegerParameter("Y.Count", "Y.C", "Y.Count", GH_ParamAccess.item,8);
            pManager.AddIntegerParameter("subdivision", "subdiv", "subdivision", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Interpolate", "IntR", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("mode ", "mode", "QuadSphere = 0 , = 1,sphere = 2", GH_ParamAccess.item, 1);

            // Optional inputs let the counts and subdivision be left empty. Mode 2 then relies on
            // the GetData flags above.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            Param_Integer radiansParam = (Param_Integer)pManager[7];
            
            radiansParam.AddNamedValue("QuadSphere ", 0);
            radiansParam.AddNamedValue("IcoSphere ", 1);
            radiansParam.AddNamedValue("sphere ",2);
        }



        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "S", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d cCenter = new Point3d();
            double radius = 12.5;
            int xCount = 8;
            int yCount = 8;
            int subdivision = 2;
            bool interpolate =false;
            bool Subd = true;
            int mode = 2;


            
            da.GetData(0, ref cCenter);
            da.GetData(1, ref radius);
           // The success flags are kept because the UV sphere mode needs both counts actually
           // supplied, not just the local defaults.
           bool test= da.GetData(2, ref xCount);
           bool test1 = da.GetData(3, ref yCount);
            da.GetData(4, ref subdivision);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref Subd);
            da.GetData(7, ref mode);

            Mesh m = new Mesh();
            // The subdivision count is clamped to at least 1, so 0 or a negative value still gives
            // the base quad or ico sphere.
            int sudiv = subdivision < 1 ? 1 : subdivision;
            if (mode == 0)
            {
                if (Subd == false) Message = "QuadSphere\n Mesh"; else Message = "QuadSphere\n ASubD";
                m =  Mesh.CreateQuadSphere(new Sphere(cCenter,radius), sudiv);

            }
            else if (mode == 1)
            {
                if (Subd == false) Message = "IcoSphere\n Mesh"; else Message = "IcoSphere\n ASubD";
                m = Mesh.CreateIcoSphere(new Sphere(cCenter, radius), sudiv);

            }
            else 
            {
                if (Subd == false) Message = "Sphere\n Mesh" ; else Message = "Sphere\n ASubD";
                // If either count is missing, the component reports an error and returns before
                // setting any output.
                if (test && test1)
                    m = Mesh.CreateFromSphere(new Sphere(cCenter, radius), xCount, yCount );
                else { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, " please input  xCount and  yCount "); return; }

            }
            // Holding the output as an object lets a single SetData handle both the SubD and the
            // mesh.
            object result;

            if (Subd == true)
            {
                var oCreationOptions = new SubDCreationOptions();
                // Interpolation is applied to the shared ConvexCornersAndInteriorCreases preset,
                // which keeps the flag, so it is set on every solve.
                var oOption = SubDCreationOptions.ConvexCornersAndInteriorCreases;
               
                oOption.InterpolateMeshVertices = interpolate;

              result =  SubD.CreateFromMesh(m, oOption);
              
                    }
            else
                {
                    result = m;

                  }
            da.SetData(0, result);

         }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
              return Properties.Resources.SubD_Sphere;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("876837D2-86B7-443E-8A4B-B45E8D010305"); }
        }
    }
}
