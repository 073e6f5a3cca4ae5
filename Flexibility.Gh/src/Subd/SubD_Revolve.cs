/*
 * Revolves a profile curve about an axis line through an angle range, meshes the control net of
 * the resulting surface, and outputs the mesh or a SubD built from it. The angle range is read in
 * degrees or radians depending on a unit flag. It is converted to radians and limited to plus or
 * minus 2π before RevSurface.Create uses it. The revolved surface goes through rb.rebuildSrf, and
 * the control net of its first face becomes the mesh.
 */
using System;
using System.Linq;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel;
namespace Flexibility.Gh.Subd
{
    public class SubD_Revolve : GH_Component
    {

        public SubD_Revolve() : base("SubD Revolve", "SubD Revolve", "Flexibility.Gh\n\u000C SubD Revolve", "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "Profile", "Profile", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "Axis", "Axis revolve", GH_ParamAccess.item);
            // With the unit input left at its default of 1 (degrees), the default range of 0 to
            // 360 is one full turn.
            pManager.AddIntervalParameter("Domain", "Domain", "Domain", GH_ParamAccess.item, new Interval(0.0, 360.0));
            pManager.AddIntegerParameter(" divisionsU", " divU", " divisionsU", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter(" divisionsV", " divV", " divisionsV", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Creases?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
            // A value of 1 means the Domain is in degrees and 0 means radians. The named values
            // added below let the user pick either one from a list.
            pManager.AddIntegerParameter("degree?", "deg?", " Angles?Degree=1 or Radians=0 default =degree", GH_ParamAccess.item, 1);
            Param_Integer param = (Param_Integer)pManager[8];
            param.AddNamedValue("Radians?", 0);
            param.AddNamedValue("Degree?", 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
           Curve profile = null;
            Line axis = new Line();
            // This is used only if the Domain input cannot be read; it is already in radians,
            // covering 0 to π.
            Interval domain = new Interval(0, 180*Math.PI/180);
            int divU = 12;
            int divV = 12;
            bool interpolate = false;
            bool crease = false;
            bool subdOrMesh = true;
            int isRadian= 1;
            da.GetData(0, ref profile);
            da.GetData(1, ref axis);
            da.GetData(2, ref domain);
            da.GetData(3, ref divU);
            da.GetData(4, ref divV);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref crease);
            da.GetData(7, ref subdOrMesh);
            da.GetData(8, ref isRadian);
            Interval interval = new Interval();
            double k1 = domain.Min;
            double k2 = domain.Max;
            Message = "Radians";
            // Any value other than 1 leaves the Domain as radians. Example: 0 to 90 with a value
            // of 1 becomes 0 to about 1.5708.
            if (isRadian==1)
            {
                Message = "Degree";
                k1 = RhinoMath.ToRadians(domain.Min);
                k2 = RhinoMath.ToRadians(domain.Max);
            }
            // The start and end are limited differently. An end above 2π is clamped to 2π, but a
            // start above 2π is reset to 0. An end below −2π is clamped to −2π, while a start
            // below −2π becomes 0. Example: 400 to 450 degrees is about 6.98 to 7.85 radians,
            // which becomes 0 to 2π, a full turn.
            k2 = k2 > 2*Math.PI ? 2*Math.PI : k2;
            k1 = k1 > 2*Math.PI ? 0 : k1;
            k2 = k2 < -2*Math.PI ? -2*Math.PI : k2;
            k1 = k1 < -2*Math.PI ? 0 : k1;
            interval = new Interval(k1, k2);
            domain = interval;
            this.Message = "Mesh Output";
            // The start and end angles are taken in radians around the axis. A null result stops
            // the solve with an error.
            RevSurface revSurface = RevSurface.Create(profile, axis, domain.Min, domain.Max);
            if (revSurface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Revolution surface could not be created from the given domain.");
                return;
            }
            // The revolved surface becomes a brep with one face, so only Faces[0] is used after
            // the rebuild.
            Brep brep = revSurface.ToBrep();
            // The returned brep, made with the degree pair 3 and 3, divU, divV and the document
            // tolerance, replaces the one from ToBrep.
            brep = rb.rebuildSrf(brep, 3, 3, divU, divV, GH_Component.DocumentTolerance());
            // The mesh vertices are the control points of the face, which become the cage of the
            // SubD.
            Mesh mesh = Mesh.CreateFromSurfaceControlNet(brep.Faces[0]);
            if (subdOrMesh)
            {
                this.Message = "Subd Output";
                SubDCreationOptions options = new SubDCreationOptions();
                // When Creases? is true, the crease preset is used; otherwise default options are
                // used. InterpolateMeshVertices is set on either one when Interpolate is true.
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
                return Properties.Resources.SubD_Revolve;
            }
        }
        /// <summary>
        /// The sixth group of the panel, the same as the rail-revolve component.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("B5BFEDAD-D177-4832-8DCC-BD976055DE13"); }
        }
    }
}
