/*
 * Converts one angle between degrees and radians, choosing the direction from the degrees flag of
 * the input parameter. The flag is read once in BeforeSolveInstance and kept in a field that every
 * SolveInstance call of that solution uses.
 */
using Grasshopper.Kernel;
using System;

namespace Flexibility.Gh.number
{
    public class Angle_unit : GH_Component
    {
        public Angle_unit()
          : base ("AngleUnit", "Angle_unit",
    "Flexibility.Gh"+
          "\n\u000C  unit to degree or to radiance",
          "Flexibility.Gh"
                , "Number" )
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter(" angle  .", "angle  .", "angle to Convert degree or radians", GH_ParamAccess.item);
            Grasshopper.Kernel.Parameters.Param_Number newParam = (Grasshopper.Kernel.Parameters.Param_Number)pManager[0];
            newParam.AngleParameter = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("  angle", "  angle", "angle to Convert degree or radians", GH_ParamAccess.item);
        }
                   bool _degreesTol;
        protected override void BeforeSolveInstance()
        {
            // The cast holds because input 0 was registered with AddNumberParameter, which creates
            // a Param_Number.
            _degreesTol = ((Grasshopper.Kernel.Parameters.Param_Number)base.Params.Input[0]).UseDegrees;
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var angle = 180.0;
            var hasAngle = da.GetData(0, ref angle);
            var converted = 30.0;
            if (hasAngle)
            {
                // With the flag set, the value goes through ToRadians, so 180 becomes π ≈ 3.1416.
                // Otherwise ToDegrees turns π into 180. The message shows which way the last value
                // was converted. With no input value, nothing is output for that iteration.
                if (_degreesTol)
                {
                    converted = Rhino.RhinoMath.ToRadians(angle);
                    base.Message = "D ToRadians";
                }
                if (!_degreesTol)
                {
                    converted = Rhino.RhinoMath.ToDegrees(angle);
                    base.Message = "R ToDegree";
                }
      
                    da.SetData(0, converted);
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.angleunit;
        public override Guid ComponentGuid => new Guid("859CBAB5-38BC-4311-9323-C87A3CF1564D");
    }
}
