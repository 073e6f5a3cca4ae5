/*
 * Builds a surface of revolution from a profile curve, an axis line and an angle interval,
 * optionally splitting kinky faces. SolveInstance reads all five inputs and converts the interval
 * from degrees to radians when the mode input is 1. It then passes the interval ends to
 * RevSurface.Create as start and end angles. The component Message shows which angle unit was
 * applied. Nothing is output when the profile is missing.
 */
using Flexibility.Gh;
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace Flexibility.Gh.surface
{
    public class Revolve : GH_Component
    {
        public Revolve()
          : base("Revolve", "Revolve",
                  "Flexibility.Gh\n\f Revolve",
                  "Flexibility.Gh", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "Profile", "Profile", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "Axis", "Axis revolve", GH_ParamAccess.item);
            // The 0 to 360 default only makes sense in degrees, which matches the mode input's
            // default of 1.
            pManager.AddIntervalParameter("Domain", "D", "Domain", GH_ParamAccess.item, new Interval(0.0, 360.0));
            pManager.AddBooleanParameter("SplitKFaces?", "SplitF?", "SplitKinkyFaces", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("degree?", "deg?", " Angles?Degree=1 or Radians=0 default =degree", GH_ParamAccess.item, 1);
            // Index 4 is the mode input registered just above, so the named values attach to it.
            var degreee = pManager[4] as Param_Integer;
            degreee.AddNamedValue("Radians?", 0);
            degreee.AddNamedValue("Degree?", 1);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Brep(surface)", "B", "Surface", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve profile = null;
            Line axis = new Line();
            // These local defaults are only placeholders, because the GetData calls overwrite
            // them.
            Interval domain = new Interval(0.0, Math.PI);
            bool split=false;
            int degree = 1;
            da.GetData(0, ref profile);
            da.GetData(1, ref axis);
            da.GetData(2, ref domain);
            da.GetData(3, ref split);
            da.GetData(4, ref degree);
            GeometryBase brep = null;
           

            // Reading the domain a second time stops the solve if no interval can be obtained.
            if (!da.GetData(2, ref domain)) return;
            Interval doma;
            // Any value other than 1 is treated as radians. For example, 0..360 in degree mode
            // becomes 0..6.2832 (0..2π), a full turn.
            if (degree==1)
            {
                Message = "degree";
                double min = RhinoMath.ToRadians(domain.Min);
                double max = RhinoMath.ToRadians(domain.Max);
                doma = new Interval(min, max);
                domain = doma;
            }else
                Message = "Radians";

            if (profile!= null)
            { 
                brep = RevSurface.Create(profile, axis, domain.Min, domain.Max);
                if (split)
                {
                    // The surface is converted to a Brep first because SplitKinkyFaces works on
                    // Brep faces, and the split Brep then replaces the plain surface as the
                    // output.
                    Brep nice = Brep.TryConvertBrep(brep);
                    nice.Faces.SplitKinkyFaces(DocumentTolerance(), true);
                    brep = nice;
                }
                 

                da.SetData(0, brep);
            }
        }
        protected override Bitmap Icon => Resources.revolve;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("9E05987B-1EE1-40E2-9517-2F478C20AC38");
    }



}
