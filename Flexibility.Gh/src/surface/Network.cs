/*
 * Builds one NURBS surface from a network of curves with a chosen continuity. SolveInstance reads
 * the curves and continuity and labels Message with the continuity name. It then calls
 * NurbsSurface.CreateNetworkSurface, which sorts the curves into two directions itself. The
 * surface and RhinoCommon's integer result code go to the two outputs.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using GhComp = Grasshopper.Kernel.GH_Component;

namespace Flexibility.Gh.surface
{
    public class network : GH_Component
    {
  
        public network()
          : base("NetworkCrv", "Network",
              "Flexibility.Gh\n\f Network+Autoarrange",
              "Flexibility.Gh", "Surface")
        {
        }

   
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crv", "Curves", GH_ParamAccess.list);
            // The integer 0 to 3 is passed unchanged as the continuity argument of
            // CreateNetworkSurface.
            pManager.AddIntegerParameter("continuity", "continuity", "loose = 0,position = 1,tan = 2,curvature = 3", GH_ParamAccess.item, 1);
            var _ModeParam = (Param_Integer)Params.Input[1];
            _ModeParam.AddNamedValue("loose ", 0);
            _ModeParam.AddNamedValue("position", 1);
            _ModeParam.AddNamedValue("tan", 2);
            _ModeParam.AddNamedValue("curvature", 3);
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Result", "Result", "Result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var crvs = new List<Curve>();
            int continuity = 1;
            int result1 = 0;
            da.GetDataList(0, crvs);
            da.GetData(1, ref continuity);
            // A value outside 0 to 3 leaves Message as it was from the previous solve.
            if (continuity == 0)
                Message = "loose";
            if (continuity == 1)
                Message = "position";
            if (continuity == 2)
                Message = "tan";
            if (continuity == 3)
                Message = "curvature";
            // The same document tolerance goes to the edge, interior and angle tolerance
            // arguments. surf is null when the build fails, and result1 receives the error code, 0
            // meaning success.
            var surf = NurbsSurface.CreateNetworkSurface(crvs,continuity, GhComp.DocumentTolerance(), GhComp.DocumentTolerance(), GhComp.DocumentTolerance(), out result1);

            // The code is output whether or not a surface was built, so downstream components can
            // read why a build failed.
            int result2 = result1;
            da.SetData(0, surf);
            da.SetData(1, result2);
         
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.network;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("45782AA3-206C-4A2F-BDB7-C39E13803EF7");
    }
}
