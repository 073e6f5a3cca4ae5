/*
 * Converts one surface into a SubD using a conversion method chosen by an integer, and shows the
 * chosen method as the component message. The corner flag and the method number are read on each
 * solve and passed straight to SubD.CreateFromSurface. The switch only sets the label and does not
 * change what is built.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;

namespace Flexibility.Subd
{
    public class NurbsToSubD : GH_Component
    {
        public NurbsToSubD()
          : base("NurbsToSubD", "NurbsToSubD",
              "Flexibility\n\u000c NurbsToSubD",
              "Flexibility", "SubD")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddBooleanParameter("corner", "cor", "corner?", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Methods", "M", "Unse=0/ SubDFromSurfaceMethods=1/FromNurbsControlNet=2" ,GH_ParamAccess.item,0);
            // Named values give the Methods input a dropdown of 0, 1 and 2, the numbers that are
            // cast to SubDFromSurfaceMethods below.
            Param_Integer param = (Param_Integer)pManager[2];
            param.AddNamedValue("None" ,0);
            param.AddNamedValue("SubDFromSurfaceMethods" ,1);
            param.AddNamedValue("FromNurbsControlNet" ,2);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("subd" ,"S" ,"subd" ,GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Surface surface = null;
            bool join = false;
            int methods = 2;
            da.GetData(0, ref surface);
            // The value read into join comes from the corner input and is passed as the corner
            // argument of CreateFromSurface.
            da.GetData(1, ref join);
            da.GetData(2, ref methods);
            switch (methods)
            {
                case 0:
                    Message = "None";
                    break;
                case 1:
                    Message = "SurfaceMethods";
                    break;
                case 2:
                    Message = "ControlNet";
                    break;
                default:
                    Message = "None";
                    break;
            }

            // The integer is cast straight to SubDFromSurfaceMethods, so input 2 requests the enum
            // member whose value is 2; the default branch of the switch above changes only the
            // label, not this argument.
            SubD subd = SubD.CreateFromSurface(surface, (SubDFromSurfaceMethods)methods, join);
            da.SetData(0, subd);
        }

      
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Nurbs_to_SubD;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("5508FEFA-BF95-4800-BED3-D2CC82C86F24"); }
        }
    }
}
