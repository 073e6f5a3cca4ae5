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
    /// Builds a box as a quad mesh from three intervals on a plane, optionally converted to a SubD
    /// with or without creases.
    /// </summary>
    public class SubDBox : GH_Component
    {
        public SubDBox()
          : base("SubD Box", "SubDBox",
              "Flexibility\n\f SubD Box",
              "Flexibility", "Subd")
        { }

        // Registers all the input parameters for this component.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // GetData indices 0 to 9 follow this registration order.
            pManager.AddPlaneParameter("Plane", "Plane", "Plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntervalParameter("X Size", "X", "X Size", GH_ParamAccess.item, new Interval(0.00, 12.85));
            pManager.AddIntervalParameter("Y Size", "Y", "Y Size", GH_ParamAccess.item, new Interval(0.00, 12.85));
            pManager.AddIntervalParameter("Z Size", "Z", "Z Size", GH_ParamAccess.item, new Interval(2.00, 12.85));
            pManager.AddIntegerParameter("X.Count", "X.C", "X.Count", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Y.Count", "Y.C", "Y.Count", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("Z.Count", "Z.C", "Z.Count", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("Interpolate", "Intp", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Crs?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
        }

        // Registers all the output parameters for this component.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "S", "Subd or Mesh ", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {

            Plane plane = new Plane();
            Interval xSize = new Interval(2, 8);
            Interval yInterval = new Interval(2, 8);
            Interval zInterval = new Interval(2, 8);
            int divX = 8;
            int divY = 12;
            int divZ = 12;
            bool Interpolate = false;
            bool Creases = false;
            bool subOrMesh = true;


            da.GetData(0, ref plane);
            da.GetData(1, ref xSize);
            da.GetData(2, ref yInterval);
            da.GetData(3, ref zInterval);
            da.GetData(4, ref divX);
            da.GetData(5, ref divY);
            da.GetData(6, ref divZ);
            da.GetData(7, ref Interpolate);
            da.GetData(8, ref Creases);
            da.GetData(9, ref subOrMesh);

            Message = "Mesh Output";

            //Create a Mesh
            Mesh MCubeMesh = new Mesh();
            // Counts are faces per side, so X.Count 5 gives 6 vertex columns along X; the
            // intervals are measured in plane coordinates, so the default Z 2.00 to 12.85 starts
            // the box 2 units above the plane.
            MCubeMesh = Mesh.CreateFromBox(new Box(plane, xSize, yInterval, zInterval), divX, divY, divZ);

            //SubD Output
            if (subOrMesh)
            {
                Message = "SubD Output";

                // Default options apply when Creases is off, so the converted box comes out fully
                // rounded with no sharp edges kept.
                SubDCreationOptions SubDOption = new SubDCreationOptions();
                // This preset keeps convex corners and interior creases sharp, holding the box
                // outline when Creases is on.
                SubDCreationOptions SubDOption2 = SubDCreationOptions.ConvexCornersAndInteriorCreases;

                if (Creases)
                {
                    // Interpolation is applied independently of the crease choice; both branches
                    // set it the same way.
                    if (Interpolate) SubDOption2.InterpolateMeshVertices = true; //you can change the SubD forms by your choice.    
                }
                else
                {

                    // Switches to the plain default options so the later shared CreateFromMesh
                    // call needs no branch of its own.
                    SubDOption2 = SubDOption;
                    if (Interpolate) SubDOption2.InterpolateMeshVertices = true; //you can change the SubD forms by your choice.    
                }
                da.SetData(0, SubD.CreateFromMesh(MCubeMesh, SubDOption2));

            }
            else
                da.SetData(0, MCubeMesh);

        }


        /// <summary>
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.SubDBox;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0D387AEC-DC13-4EA0-8792-0EA52BA41F28"); }
        }
    }
}
