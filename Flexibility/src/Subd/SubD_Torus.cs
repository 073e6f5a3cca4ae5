using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Geometry.Collections;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Rhino.DocObjects;
using Rhino;
using Rhino.Display;
using Grasshopper.Kernel.Data;
using Rhino.Geometry.Intersect;
using Flexibility.Properties;

namespace Flexibility.Subd
{
    /// <summary>
    /// Grasshopper component that builds a torus as a quad mesh and, when asked, converts it to a
    /// SubD with smooth creation options.
    /// </summary>
    public class SubD_Torus : GH_Component
    {
        public SubD_Torus()
          : base("SubD Torus", "SubDTorus",
              "Flexibility\n\f SubD Torus",
              "Flexibility", "Subd")
        { }

        // Registers all the input parameters for this component.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input order fixes the indices read in SolveInstance; reordering or inserting a
            // parameter shifts every GetData index below.
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item, new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));
            pManager.AddNumberParameter("minR", "MinR", "minRadius", GH_ParamAccess.item, 2.85);
            pManager.AddNumberParameter("maxR", "MaxR", "maxRadius", GH_ParamAccess.item, 6.85);
            pManager.AddIntegerParameter(" divisionsU", " U", " divisionsU", GH_ParamAccess.item, 6);
            pManager.AddIntegerParameter(" divisionsV", " V", " divisionsV", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("Interpolate", "Inrp", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
        }

        // Registers all the output parameters for this component.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "S", "Subd or Mesh ", GH_ParamAccess.item);
        }
        /// <summary>
        /// Locals hold fallback values, but each input has a registered default, so GetData
        /// normally overwrites them all.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {

            Plane plane = new Plane();
            double minRadius = 2.00;
            double maxRadius = 2.00;
            int divU = 6;
            int divV = 12;
            bool Interpolate = false;
            bool subOrMesh = true;


            da.GetData(0, ref plane);
            da.GetData(1, ref minRadius);
            da.GetData(2, ref maxRadius);
            da.GetData(3, ref divU);
            da.GetData(4, ref divV);
            da.GetData(5, ref Interpolate);
            da.GetData(6, ref subOrMesh);

            // Set before branching so the canvas label reads "Mesh Output" unless the SubD branch
            // replaces it.
            Message = "Mesh Output";


            //Mesh Torus
            var _Torus = new Torus(plane, maxRadius, minRadius);
            // Torus takes the major radius before the minor one, so maxR is the distance to the
            // tube centre and minR the tube radius; with the defaults 6.85 and 2.85 the hole spans
            // 6.85 - 2.85 = 4.0 from the plane origin.
            var meshTorus = Mesh.CreateFromTorus(_Torus, divU, divV);

            //SubD Output
            if (subOrMesh)
            {
                Message = "SubD Output";

                SubDCreationOptions SubDOption = SubDCreationOptions.Smooth;
                // InterpolateMeshVertices makes the SubD limit surface pass through the mesh
                // vertices instead of treating them as control points, so the result keeps the
                // mesh size rather than shrinking inward.
                if (Interpolate) SubDOption.InterpolateMeshVertices = true; //you can change the SubD forms by your choice.    
                // The output parameter is generic geometry, which lets the same slot carry either
                // a SubD or a Mesh.
                da.SetData(0, SubD.CreateFromMesh(meshTorus, SubDOption));
            }
            else
                da.SetData(0, meshTorus);
        }

        /// <summary>
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.SubD_Torus;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("31EDA1E7-5095-43BC-8BC3-AB00830874EF"); }
        }
    }

}
