/*
 * Quad-remeshes one input mesh, deriving a fixed target quad count from the mesh area and a wanted
 * edge length so that each quad covers roughly edgeLength squared.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects.Custom;

namespace Flexibility.mesh
{
    public class Quad_Remesh : GH_Component
    {
        public Quad_Remesh()
          : base("Quad Remesh", "Quad Remesh",
              "Flexibility\n\f" + "Quad Remesh", "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("edgeLength", "edgeL", "edgeLength", GH_ParamAccess.item,2);
            pManager.AddBooleanParameter("HardEdge", "HardE?", "HardEdge", GH_ParamAccess.item,true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);


        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh meshh = new Mesh();
            double edgeLength = 2;
            bool hardEdge = true;


            da.GetData(0, ref meshh);
            da.GetData(1, ref edgeLength);
           da.GetData(2, ref hardEdge);

            QuadRemeshParameters qrp = new QuadRemeshParameters();
            double mArea = AreaMassProperties.Compute(meshh).Area;
            // The target is area divided by edge length squared, rounded to an integer with ties
            // going to even. Area 100 with edge 2 gives 25 quads, and area 50 with edge 2 gives
            // 12.5, which rounds to 12.
            qrp.TargetQuadCount = System.Convert.ToInt32(Math.Round(mArea / (edgeLength *edgeLength),0));
            // Adaptive sizing and adaptive count are off, so the remesher is not asked to adjust
            // the count away from the computed target.
            qrp.AdaptiveSize = 0;
            qrp.AdaptiveQuadCount = false;
            qrp.DetectHardEdges = hardEdge;

             
          
            Mesh remesh = meshh.QuadRemesh(qrp);
       
            da.SetData(0,remesh);

        }
        protected override Bitmap Icon => Properties.Resources.QuadRemesh;
        public override Guid ComponentGuid => new Guid("D965D9D7-75EC-429B-A57F-2F44634BF1BD");
    }
}
