/*
 * Builds a network surface from a list of curves, rebuilds it to the chosen U and V division
 * counts, and turns the rebuilt surface's control net into a mesh. A toggle decides whether that
 * mesh is output as it is or converted into a SubD, with optional vertex interpolation and
 * creases. Each step feeds the next: curves, NurbsSurface, Brep, rebuilt Brep, control-net mesh,
 * then SubD or mesh. If the network surface cannot be made, the solve stops with an error and
 * nothing is output.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using grasshopper.rebuildBrep;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;using rb = grasshopper.rebuildBrep.SubDNetworkSrfForMesh.Rebuild;

namespace Flexibility.Subd
{
    public class SubD_Network : GH_Component
    {
        public SubD_Network()
          : base("SubDNetwork", "SubD Network",
              "Flexibility\n\u000c SubD Network",
              "Flexibility", "Subd")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("continuity", "co", "loose = 0,position = 1,tan = 2,curvature = 3", GH_ParamAccess.item, 1);
            // The continuity integer is passed unchanged to CreateNetworkSurface, so the named
            // values 0 to 3 map directly to that call's continuity codes.
            Param_Integer param = (Param_Integer)pManager[1];
            param.AddNamedValue("loose ", 0);
            param.AddNamedValue("position", 1);
            param.AddNamedValue("tan", 2);
            param.AddNamedValue("curvature", 3);
            pManager.AddIntegerParameter(" divisionsU", " divU", " divisionsU", GH_ParamAccess.item, 13);
            pManager.AddIntegerParameter(" divisionsV", " divV", " divisionsV", GH_ParamAccess.item, 13
                );
            pManager.AddBooleanParameter("Interpolate", "Inre", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Crs?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Sbd?", "Subd Or Mesh?", GH_ParamAccess.item
                , true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "S", "Subd or Mesh ", GH_ParamAccess.item);
        }

            protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> Crvs = new List<Curve>();
            int cont = 2;
            int divisionsU = 12;
            int divisionsV = 12;
            bool interpolate = false;
            bool creases = false;
            bool output = true;
            int i = 0;
            da.GetDataList(0, Crvs);
            da.GetData(1, ref cont);
            da.GetData(2, ref divisionsU);
            da.GetData(3, ref divisionsV);
            da.GetData(4, ref interpolate);
            da.GetData(5, ref creases);
            da.GetData(6, ref output);
            Message = "Mesh Output";

            // The document tolerance is used for all three tolerance arguments; i receives the
            // call's error code and is not read afterwards.
            NurbsSurface network = NurbsSurface.CreateNetworkSurface(Crvs, cont, DocumentTolerance(), DocumentTolerance(), DocumentTolerance(), out i);
            if (network == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Network surface could not be created from the given curves."); return; }

            Brep source_srf = network.ToBrep();
            // rebuildSrf is given the network Brep, 3, 3, the two division counts and the document
            // tolerance, and its result replaces the raw network for meshing.
            Brep source_srf1 = (rb.rebuildSrf(source_srf, 3, 3, divisionsU, divisionsV, DocumentTolerance()));
            // Only face 0 is meshed, and the rebuilt face's control points become the mesh
            // vertices, so higher division counts give a denser mesh and a denser SubD cage.
            Mesh meshFromBrep = Mesh.CreateFromSurfaceControlNet(source_srf1.Faces[0]);
       
            object subd;
            if (output == true)
            {
                Message = "Subd Output";
                SubDCreationOptions bestOp = new SubDCreationOptions();
                SubDCreationOptions options2;
                if (!creases)
                {
                    // options2 refers to the same default options object, so setting
                    // InterpolateMeshVertices here also changes bestOp.
                    options2 = bestOp;
                    if (interpolate == true)
                    { options2.InterpolateMeshVertices = true; }
                }
                else
                {
                    // With creases on, the preset that turns convex corners and interior creases
                    // into SubD creases is used instead of the default options.
                    options2 = SubDCreationOptions.ConvexCornersAndInteriorCreases;
                    if (interpolate == true)
                    { options2.InterpolateMeshVertices = true; }
                }
                subd = SubD.CreateFromMesh(meshFromBrep, options2);
            }
            else
                subd = meshFromBrep;

            da.SetData(0 ,subd);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDnetwork;


        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid
        {
            get { return new Guid("B25A0329-9FE6-4599-BEE6-91396B3983FC"); }
        }
    }
   
}
