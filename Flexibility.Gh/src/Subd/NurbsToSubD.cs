/*
 * Converts one surface into a SubD by passing it to SubD.CreateFromSurface with a method picked by
 * integer and a corner flag, then outputs the result.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    public class NurbsToSubD : GH_Component
    {
        public NurbsToSubD()
          : base("NurbsToSubD", "NurbsToSubD",
              "Flexibility.Gh\n\f NurbsToSubD",
              "Flexibility.Gh", "SubD")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddBooleanParameter(" corner", "corner", "corner?", GH_ParamAccess.item, true);
            // The integers 0 to 2 are the named values registered below. SolveInstance casts the
            // chosen one directly to SubDFromSurfaceMethods.
            pManager.AddIntegerParameter("Methods", "Methods", "Unse=0/ SubDFromSurfaceMethods=1/FromNurbsControlNet=2", GH_ParamAccess.item, 0);
            var param = pManager[2] as Param_Integer;
            param.AddNamedValue("None", 0);
            param.AddNamedValue("SubDFromSurfaceMethods", 1);
            param.AddNamedValue("FromNurbsControlNet", 2);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("subd", "subd", "subd", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Surface Srf = null;
            bool corners = false;
            int method = 2;

            da.GetData(0, ref Srf);
            da.GetData(1, ref corners);
            da.GetData(2, ref method);

            // The integer becomes the enum member with that underlying value, and corners is
            // passed as the corners argument.
            SubD subd = SubD.CreateFromSurface(Srf, (SubDFromSurfaceMethods)method, corners);


            da.SetData(0, subd);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Nurbs_to_SubD;

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("5508FEFA-BF95-4800-BED3-D2CC82C86F24");
            }
        }
    }
}
