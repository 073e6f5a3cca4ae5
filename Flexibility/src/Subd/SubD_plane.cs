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
    /// Builds a planar grid mesh on a plane and returns either that mesh or a SubD made from it.
    /// </summary>
    public class SubD_Plane : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubD_Plane()
          : base("SubDPlane", "SubD_Plane",
              "Flexibility" + System.Environment.NewLine + "\u000C SubD_Plane",
                  "Flexibility", "Subd")

        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntervalParameter("X Size", "X", "X Size", GH_ParamAccess.item, new Interval(0, 12));
            pManager.AddIntervalParameter("Y Size", "Y", "Y Size", GH_ParamAccess.item, new Interval(0, 12));
            pManager.AddIntegerParameter("X.Count", "X.C", "X.Count", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Y.Count", "Y.C", "Y.Count", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("Interpolate", "Inre", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Crs?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Sbd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
          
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
            //inputs
            Plane pl = new Plane();
            // These defaults apply only if GetData fails. Registered inputs with defaults normally
            // overwrite them.
            Interval Xsize = new Interval(2, 8);
            Interval Ysize = new Interval(2, 8);
            int xCount = 8;
            int yCount = 12;
            bool interpolate = false;
            bool Creases=false ;
            bool Subd = true;

            // get Inputs
            da.GetData(0, ref pl);
            da.GetData(1, ref Xsize);
            da.GetData(2, ref Ysize);
            da.GetData(3, ref xCount);
            da.GetData(4, ref yCount);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref Creases);
            da.GetData(7, ref Subd);

            //create plane mesh
            Mesh m = new Mesh();

            // The counts are clamped to at least one, so zero or negative inputs still give a
            // single-face grid, not an invalid mesh.
            int xc = xCount < 1 ? 1 : xCount;
            int yc = yCount < 1 ? 1 : yCount;

            m = Mesh.CreateFromPlane(pl, Xsize, Ysize, xc, yc);

            // The Message shows "Mesh Output" by default and is replaced only when a SubD is
            // produced.
            Message = "Mesh Output";
                if (Subd == true)
                {
                Message = "SubD Output";
                var oCreationOptions = new SubDCreationOptions();
                // ConvexCornersAndInteriorCreases is a shared static preset. Setting
                // InterpolateMeshVertices on it changes that shared instance for every later use
                // in this session.
                var oOption= SubDCreationOptions.ConvexCornersAndInteriorCreases;
                // With creases off, a fresh default options object is used, so only the
                // interpolate flag differs from the defaults.
                if (Creases==true)
                    {
                        if (interpolate) oOption.InterpolateMeshVertices = true;
                    }
                    else
                    {
                       oOption = oCreationOptions;
                    if (interpolate) oCreationOptions.InterpolateMeshVertices = true;

                }

                SubD S = SubD.CreateFromMesh(m, oOption);

                da.SetData(0, S);

            }
            else { da.SetData(0,m); 
                }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
              return Properties.Resources.SubD_Plane;
              
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0DA9D338-4BCF-4E68-8AD8-83C13C0C4340"); }
        }
    }
}
