/*
 * Fits a network surface through a set of curves, turns the control net of its rebuilt form into a
 * quad mesh, and returns that mesh or a SubD made from it. SolveInstance reads the inputs and
 * stops with an error when no network surface can be built. Otherwise it chooses SubD creation
 * options from the crease and interpolate flags. The status message shows whether the output is a
 * mesh or a SubD.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    public class SubD_Network : GH_Component
    {
        public SubD_Network()
          : base("SubDNetwork", "SubD Network",
              "Flexibility.Gh\n\f SubD Network",
              "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            // The chosen value goes straight into the continuity argument of CreateNetworkSurface.
            pManager.AddIntegerParameter("continuity", "continuity", "loose = 0,position = 1,tan = 2,curvature = 3", GH_ParamAccess.item, 1);
            var param = pManager[1] as Param_Integer;
            param.AddNamedValue("loose ", 0);
            param.AddNamedValue("position", 1);
            param.AddNamedValue("tan", 2);
            param.AddNamedValue("curvature", 3);
            // divU and divV are passed to rb.rebuildSrf as the two counts that follow 3, 3.
            pManager.AddIntegerParameter(" divisionsU", " divU", " divisionsU", GH_ParamAccess.item, 13);
            pManager.AddIntegerParameter(" divisionsV", " divV", " divisionsV", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("Interpolate", "Interpolate", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Creases?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "Subd", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> crvs = new List<Curve>();
            int continuity = 2;
            int U = 12;
            int V = 12;
            bool inp = false;
            bool creases = false;
            bool subdOrMesh = true;

            da.GetDataList(0, crvs);
            da.GetData(1, ref continuity);
            da.GetData(2, ref U);
            da.GetData(3, ref V);
            da.GetData(4, ref inp);
            da.GetData(5, ref creases);
            da.GetData(6, ref subdOrMesh);

            Message = "Mesh Output";
            int num3;
            // The document tolerance is passed for all three tolerance arguments. num3 receives
            // the error code and is not read afterwards.
            NurbsSurface srf = NurbsSurface.CreateNetworkSurface(crvs, continuity, DocumentTolerance(), DocumentTolerance(), DocumentTolerance(), out num3);
            // With no surface, the solve ends after the error and the output stays empty.
            if (srf == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Network surface could not be created from the given curves.");
                return;
            }
            Brep brep = srf.ToBrep();

            // The surface is turned into a brep so it can be handed to rb.rebuildSrf together with
            // 3, 3, U, V and the document tolerance.
            Brep nsrf = rb.rebuildSrf(brep, 3, 3, U, V, DocumentTolerance());
            // Only the first face of the rebuilt brep is used. Its control points become the mesh
            // vertices, so the mesh follows the control net rather than the surface itself.
            Mesh mesh = Mesh.CreateFromSurfaceControlNet(nsrf.Faces[0]);


            object output;

            if (subdOrMesh)
            {
                Message = "Subd Output";
                SubDCreationOptions defaultSubdCreationOptions = new SubDCreationOptions();
                // With creases on, the preset that keeps convex corners and interior creases is
                // used; with creases off, a newly constructed default set is used. In both cases
                // interpolate makes the SubD pass through the mesh vertices instead of using them
                // as control points.
                SubDCreationOptions options = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                if (creases)
                {
                    if (inp) options.InterpolateMeshVertices = true;
                }
                else
                {
                    options = defaultSubdCreationOptions;
                    if (inp) options.InterpolateMeshVertices = true;
                }

                output = SubD.CreateFromMesh(mesh,options);
            }
            else
            {
                output = mesh;
            }
            // output holds either a SubD or a Mesh, which is why the output is a generic geometry
            // parameter.
            da.SetData(0, output);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDnetwork;
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("B25A0329-9FE6-4599-BEE6-91396B3983FC");
            }
        }
    }
}
