using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;





namespace Flexibility.Gh.mesh
{
    /// <summary>
    /// Builds a mesh from a surface's control points, output whole, as single faces, as boundary
    /// polylines or as Brep panels.
    /// </summary>
    public class MeshFromSurfaceControlNet : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the MeshFromSurfaceControlNet class.
        /// </summary>
        public MeshFromSurfaceControlNet()
          : base("MeshFromSurfaceControlNet", "MeshFromSrfNet",
              "Flexibility.Gh" + "\n\f" + " Created Mesh From Surface Control Net",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("mode", "m", "mode", GH_ParamAccess.item, 0);

            Grasshopper.Kernel.Parameters.Param_Integer param = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[1];
            param.AddNamedValue("Mesh", 0);
            param.AddNamedValue(" Mesh faces", 1);
            param.AddNamedValue("Polyline Mesh", 2);
            param.AddNamedValue("Surface Panel", 3);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "geo", "Mesh or PolylineMesh", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Surface surface = null;
            int mode = 2;

            da.GetData(0, ref surface);
            da.GetData(1, ref mode);

            var sMesh = Rhino.Geometry.Mesh.CreateFromSurfaceControlNet(surface);

            var brep = new List<Rhino.Geometry.Brep>();

            // Mode 0 outputs the whole control-net mesh; the work below still runs for every mode.
            if (mode == 0)
                da.SetData(0, sMesh);
            Message = " Mesh";



            Rhino.Geometry.Mesh mesh = sMesh.DuplicateMesh();
            List<Rhino.Geometry.Mesh> meshList = new List<Rhino.Geometry.Mesh>();
            List<int> index = new List<int> { 0 };
            // Index 0 is extracted each pass; ExtractFaces removes it from the duplicate, so face
            // i+1 moves to the front.
            for (int i = 0; i < sMesh.Faces.Count; i++)

            {
                meshList.Add(mesh.Faces.ExtractFaces(index));

            }
            if (mode == 1)
            {
                da.SetDataList(0, meshList);
                Message = " Mesh faces ";
                Message = "Mesh faces";
            }


            // Each face's 3 or 4 edges are joined into one closed boundary curve.
            if (mode == 2)
            {
                var srcrv = new List<Curve>();
                var mdCrv = new List<Curve>();

                foreach (var m in meshList)
                {
                    for (int i = 0; i < (m.Faces[0].IsQuad ? 4 : 3); i++)
                        srcrv.Add(m.TopologyEdges.EdgeLine(i).ToNurbsCurve());

                    mdCrv.Add(Curve.JoinCurves(srcrv)[0]);
                    srcrv.Clear();
                }

                da.SetDataList(0, mdCrv);
                Message = "Polyline Mesh";
            }



            // Any mode above 2, not only 3, produces one Brep panel per face.
            if (mode > 2)
            {
                foreach (var m in meshList)
                {
                    brep.Add(Rhino.Geometry.Brep.CreateFromMesh(m, true));

                }

                da.SetDataList(0, brep);
                Message = "Surface Panel";
            }




        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.control_polygon;


            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("10B81177-D3E5-4894-ADA5-C30422D876B9"); }
        }
    }
}
