/*
 * Converts one angle between degrees and radians in Grasshopper, choosing the direction from the
 * input's own degree setting. BeforeSolveInstance copies the input parameter's UseDegrees flag
 * into _degreesTol. SolveInstance then reads that field, writes the converted value and shows the
 * direction taken in the component message.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Flexibility.Gh.Properties;

namespace Flexibility.Gh.action
{
    public class Angle_unit : GH_Component
    {
        private bool _degreesTol;

        public Angle_unit()
          : base("Angle unit", "Angle_unit",
            "Angle_unit to degree or to radiance",
            "Flexibility.Gh", "Action")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("angle  .", "angle  .", "angle to Convert degree or radians", GH_ParamAccess.item);
            Param_Number angleParam = (Param_Number)pManager[0];
            // Marking the input as an angle lets the user switch it to degrees, and that switch is
            // the flag read in BeforeSolveInstance.
            angleParam.AngleParameter = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("  angle", "  angle", "angle to Convert degree or radians", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            // This is read once per solution before SolveInstance runs for each item, so all items
            // convert the same way. The cast holds because input 0 was registered as a number
            // parameter.
            _degreesTol = ((Param_Number)Params.Input[0]).UseDegrees;
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            double angle = 180.0;
            bool hasAngle = da.GetData(0, ref angle);
            double result = 30.0;

            // With no angle supplied, nothing is written to the output and Message keeps its
            // earlier text.
            if(hasAngle)
            {
                if(_degreesTol)
                {
                    // For example, with degrees on, an input of 180 gives about 3.14159.
                    result = RhinoMath.ToRadians(angle);
                    Message = "D ToRadians";
                }
                else
                {
                    result = RhinoMath.ToDegrees(angle);
                    Message = "R ToDegree";
                }

                da.SetData(0, result);
            }
        }

        protected override System.Drawing.Bitmap Icon => Resources.angleunit;


        public override Guid ComponentGuid
        {
            get { return new Guid("859CBAB5-38BC-4311-9323-C87A3CF1564D"); }
        }
    }
}
