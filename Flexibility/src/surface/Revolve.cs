/*
 * Revolves a profile curve about a line axis through an angle interval, optionally splitting kinky
 * faces of the result. When the unit input is 1, the interval is read in degrees and converted to
 * radians; otherwise it is passed on as radians. The component message shows which unit was
 * applied.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;

namespace Flexibility.surface
{
    public class Revolve : GH_Component
    {
        public Revolve() : base("Revolve", "Revolve",
              @"Flexibility" + "\n" + "\u000C " + "Revolve",
            "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "Axis", "Axis revolve", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "D", "Domain", GH_ParamAccess.item,new Interval(0,360));
            pManager.AddBooleanParameter("SplitKFaces?", "SplitF?", "SplitKinkyFaces", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("degree?", "deg?", " Angles?Degree=1 or Radians=0 default =degree", GH_ParamAccess.item,1);

            // Named values 0 and 1 let the integer input offer Radians or Degree as choices.
            Param_Integer intparam = (Param_Integer)pManager[4];
            intparam.AddNamedValue("Radians?", 0);
            intparam.AddNamedValue("Degree?", 1);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Brep(surface)", "B", "Surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {

            Curve crv1 = null; ;

            Line crv2 = new Line();

            // This default never reaches RevSurface.Create, since a failed read of input 2 returns
            // early below.
            Interval crv3 = new Interval(0, Math.PI);

            bool crv4 = false;
            int crv5 = 1;
           
            da.GetData(0, ref crv1);
            da.GetData(1, ref crv2);
            da.GetData(2, ref crv3);
            da.GetData(3, ref crv4);
            da.GetData(4, ref crv5);

            GeometryBase o = null;
            Interval n = new Interval();
            // Without a domain the solve ends here and nothing is output.
            if (!da.GetData(2, ref crv3))
            {
                return;
            }
                
            // Any unit value other than 1 falls to the radians branch. Example: the default 0 to
            // 360 becomes 0 to 2π, a full turn.
            if (crv5 == 1)
            {this.Message = "degree";
               double min =  RhinoMath.ToRadians(crv3.Min);
                double max = RhinoMath.ToRadians(crv3.Max);
                n = new Interval(min, max);
                crv3 = n;

            }
            
                else
                    this.Message = "Radians";


        


            // A missing profile leaves the output unset.
            if (crv1 != null)
            {

                o = RevSurface.Create(crv1, crv2, crv3.Min, crv3.Max);

                // Splitting kinky faces needs a Brep, so the revolved surface is converted first
                // and then replaces o.
                if (crv4)
                {

                    Brep brep = Brep.TryConvertBrep(o);

                    brep.Faces.SplitKinkyFaces(DocumentTolerance(), true);

                    o = brep;
                }


                da.SetData(0, o);
               

            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.revolve;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid
        {
            get { return new Guid("{9E05987B-1EE1-40E2-9517-2F478C20AC38}"); }
        }
    }
}
