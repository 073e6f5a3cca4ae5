/*
 * Builds a cylinder from a plane, a radius and a height, meshes it with Rhino's cylinder mesher,
 * and outputs either that mesh or a SubD made from it. RegisterInputParams registers eleven
 * inputs, and their indices 0 to 10 must match the GetData calls in SolveInstance. SolveInstance
 * reads the inputs and turns the cap mode into two cap flags and a canvas message. It then makes
 * the count around even when quad caps are requested, and picks the SubD creation options from the
 * crease and interpolate toggles.
 */
using System;
using System.Drawing;
using System.Runtime;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;



// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.

namespace Flexibility.Gh.Subd
{
    public class SubDCylinder : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubDCylinder()
          : base("SubDCylinder", "SubDCylinder",
            "Flexibility.Gh\n\f SubDCylinder",
            "Flexibility.Gh", "Subd")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // With no plane wired in, the cylinder base sits at the world origin with its axis
            // along world Z.
            pManager.AddPlaneParameter("Plane", "Plane", "Plane", GH_ParamAccess.item, new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));
            pManager.AddNumberParameter("height", "h", "height", GH_ParamAccess.item, 12.85);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 10.85);

            pManager.AddIntegerParameter("X.Count", "X.Count", "X.Count", GH_ParamAccess.item, 8);
            pManager.AddIntegerParameter("Y.Count", "Y.Count", "Y.Count", GH_ParamAccess.item, 8);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Creases?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);

            pManager.AddBooleanParameter("Circumcirbe?", "Circ?", "Circumcirbe?", GH_ParamAccess.item, false);

            pManager.AddBooleanParameter("quadCaps?", "quadCaps?", "quadCaps?", GH_ParamAccess.item, true);

            pManager.AddIntegerParameter("Cap?", "Cap?", "Cap ", GH_ParamAccess.item, 0);

            // Index 10 is the cap-mode integer registered just above, so inserting an input before
            // it shifts this index. The named values let the user pick 0 to 3 from a list instead
            // of typing numbers.
            var param = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[10];
            param.AddNamedValue("Both Cap ", 0);
            param.AddNamedValue("CapBottom ", 1);
            param.AddNamedValue("CapTop ", 2);
            param.AddNamedValue("Not Cop ", 3);

        }



        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            // A generic geometry output is used because SolveInstance may emit either a Mesh or a
            // SubD.
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);


        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These locals are only fallbacks, because each GetData below overwrites its local
            // whenever that input holds data.
            var pln = new Plane();
            var h = 12.85;
            var r = 8.85;
            var circ = false;
            var x = 5;
            var y = 13;
            var iP = false;
            var crse = false;
            var subdmesh = true;
            var quadCaps = true;

            var c = 0;
            var top = true;
            var bottom = true;

            da.GetData(0, ref pln);
            da.GetData(1, ref h);
            da.GetData(2, ref r);
            da.GetData(3, ref x);
            da.GetData(4, ref y);
            da.GetData(5, ref iP);
            da.GetData(6, ref crse);
            da.GetData(7, ref subdmesh);
            da.GetData(8, ref circ);
            da.GetData(9, ref quadCaps);
            da.GetData(10, ref c);

            // This message covers mode 0 and any value outside 1 to 3, all of which keep both cap
            // flags true.
            if (!subdmesh)
                Message = "Both Cap\n Mesh ";
            else
                Message = "Both Cap\n SubD ";

            // Mode 1 keeps only the flag passed first of the two cap arguments to
            // CreateFromCylinder, and mode 2 below keeps only the second.
            if (c == 1)
            {
                top = true;
                bottom = false;
                if (!subdmesh)
                    Message = "Cap Bottom\n Mesh ";
                else
                    Message = "Cap Bottom\n SubD ";
            }
            if (c == 2)
            {
                top = false;
                bottom = true;
                if (!subdmesh)
                    Message = "Cap Top\n Mesh ";
                else
                    Message = "Cap Top\n SubD ";
            }
            // Mode 3 clears both flags, leaving the cylinder open at both ends.
            if (c == 3)
            {
                   Message = "Not Cap";
                if (!subdmesh)
                    Message = "Not Cap\n Mesh ";
                else
                    Message = "Not Cap\n SubD ";
                top = false;
                bottom = false;

            }


           






            // It is declared as object so that one SetData call can carry either the Mesh or the
            // SubD.
            Object results;


            Mesh mesh = new Mesh();

            int x1 = x < 1 ? 1 : x;
            int y1 = y < 1 ? 1 : y;

            // With quad caps on, the count around is kept even, so a Y.Count of 13 becomes 14.
            // With quad caps off, 13 is used as given.
            if (y % 2 != 0 && quadCaps) y++;

            // x sets the divisions along the height and y the divisions around, on a circle of
            // radius r in pln extended by h along the plane normal.
            mesh = Mesh.CreateFromCylinder(new Cylinder(new Circle(pln, r), h), x, y, top, bottom, circ, quadCaps);

            if (subdmesh)
            {


                SubDCreationOptions opMesh = new SubDCreationOptions();

                // Crease mode keeps this preset, which keeps the mesh's convex corners and
                // interior creases. Otherwise the default options built above replace it.
                SubDCreationOptions op = SubDCreationOptions.ConvexCornersAndInteriorCreases;

                if (crse) 
                {
                    if (iP)
                    op.InterpolateMeshVertices = true;
                    
                }
                else
                {
                    op = opMesh;
                    // In both branches the interpolate toggle can only switch vertex interpolation
                    // on, and with it off the chosen options keep their own setting.
                    if (iP)
                    op.InterpolateMeshVertices = true;



                }

                // The SubD is built from the finished mesh, so the segment counts and caps set
                // above shape its control net.
                results = SubD.CreateFromMesh(mesh, op);


            }
            else
            {
                results = mesh;
               
            }




            da.SetData(0, results);




        }



        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.SubDCylinder;
            }




        }
            



        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2992D251-9B87-4FE6-ABE5-F5C81F8996AE"); }
        }
    }
}
