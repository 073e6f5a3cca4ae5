using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Flexibility.Gh.mesh
{
    /// <summary>
    /// Remeshes into quads, deriving the quad count from mesh area and target edge length.
    /// </summary>
    public class Quad_Remesh : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the Quad_Remesh class.
        /// </summary>
        public Quad_Remesh()
          : base("Quad Remesh", 
              "Quad Remesh",
              "Flexibility.Gh\n"+"\fQuad Remesh",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("edgeLength", "edgeLength", "edgeLength", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("HardEdge", "HardEdge", "HardEdge", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
          
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            double edgeLenght = 2;
            bool HardEdge = true;
            da.GetData(0, ref mesh);
            da.GetData(1, ref edgeLenght);
            da.GetData(2, ref HardEdge);
            QuadRemeshParameters parms = new QuadRemeshParameters();
            var meshArea = AreaMassProperties.Compute(mesh).Area;
            
            // Each quad is taken as a square of the edge length, e.g. area 100 with length 2 gives
            // 100 / 4 = 25 quads.
            parms.TargetQuadCount = Convert.ToInt32(Math.Round(meshArea / (edgeLenght * edgeLenght),0));
            // Adaptive sizing is turned off so the quad count follows the area-based target.
            parms.AdaptiveSize = 0;
            parms.AdaptiveQuadCount = false;
            parms.DetectHardEdges = HardEdge;
            var QuadMesh = mesh.QuadRemesh(parms);
            da.SetData(0, QuadMesh);
    

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.QuadRemesh;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("D965D9D7-75EC-429B-A57F-2F44634BF1BD"); }
        }
    }
}
