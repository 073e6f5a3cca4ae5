/*
 * Revolves a profile curve around an axis line while following a rail curve, then turns the
 * control net of that surface into a mesh and outputs the mesh or a SubD built from it.
 * SolveInstance reads the inputs by index. It stops with a warning if the profile or rail is
 * missing, and with an error if the surface cannot be made. Before meshing, the surface becomes a
 * brep and goes through rb.rebuildSrf. The crease and interpolate flags only matter when the SubD
 * output is chosen.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flexibility.Gh.Subd
{
    public class SubD_Rail_Revolve : GH_Component
    {
        public SubD_Rail_Revolve() : base("SubDRailRevolve", "SubDRailRevolve ", "Flexibility.Gh\n\u000C SubD Rail Revolve ", "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Profile and Rail have no default value, so their locals stay null when nothing is
            // connected; the null check in SolveInstance relies on this.
            pManager.AddCurveParameter("Profile", "Profile", "Profile", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "Axis", "Axis revolve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail", "Rail", "Rail", GH_ParamAccess.item);
            pManager.AddIntegerParameter(" divisionsU", " divU", " divisionsU", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter(" divisionsV", " divV", " divisionsV", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Creases?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
            // This flag goes unchanged into CreateRailRevolvedSurface as its scaleHeight argument.
            pManager.AddBooleanParameter("scaleHeight?", "h?", "scaleHeight?", GH_ParamAccess.item, false);


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
           Curve profile = null;
            Line axis = new Line();
            Curve rail = null;
            int divU = 12;
            int divV = 12;
            bool interpolate = false;
            bool crease = false;
            bool subdOrMesh = true;
            bool scaleHeight = false;
            da.GetData(0, ref profile);
            da.GetData(1, ref axis);
            da.GetData(2, ref rail);
            da.GetData(3, ref divU);
            da.GetData(4, ref divV);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref crease);
            da.GetData(7, ref subdOrMesh);
            da.GetData(8, ref scaleHeight);


            // The message stays "Mesh Output" if either early return below is taken or if the mesh
            // output is chosen.
            this.Message = "Mesh Output";
            if (profile == null || rail == null)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Profile and Rail are required.");
                return;
            }
            // The surface is built from the profile, the rail and the axis line. If creation
            // fails, the result is null and the check below ends the solve.
            NurbsSurface srf = NurbsSurface.CreateRailRevolvedSurface(profile, rail, axis,scaleHeight);
            if (srf == null)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rail revolved surface could not be created.");
                return;
            }
            // ToBrep wraps the single surface in a brep, which is why only Faces[0] is meshed
            // below.
            Brep brep = srf.ToBrep();
            // The brep returned here, built with the degree pair 3 and 3, divU, divV and the
            // document tolerance, replaces the one from ToBrep.
            brep = rb.rebuildSrf(brep,3,3,divU, divV, GH_Component.DocumentTolerance());
            // The mesh vertices are the face's control points, not points on the surface. The SubD
            // made from this mesh uses that control net as its cage.
            Mesh mesh = Mesh.CreateFromSurfaceControlNet(brep.Faces[0]);
            if (subdOrMesh)
            {
                this.Message = "Subd Output";
                SubDCreationOptions options= new SubDCreationOptions();
                // When Creases? is true, the convex-corner and interior-crease preset is used;
                // otherwise default options are used. Interpolate then sets
                // InterpolateMeshVertices on whichever options were chosen.
                SubDCreationOptions subDCreationOptions = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                if (crease)
                {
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
                return Properties.Resources.Subd_Rail_Revolve;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                // senary places the component in the sixth group of its panel.
                return GH_Exposure.senary;
            }
        }
        /// <summary>
        /// Saved definitions find this component by this GUID.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9237FBC2-7165-4CE3-BF75-75CA607A3770"); }
        }
    }
}
