/*
 * Hollows a brep into a shell of given thickness, opening it at the listed faces, and outputs the
 * resulting breps.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using IGH_BakeAwareData = Grasshopper.Kernel.IGH_BakeAwareData;

namespace Flexibility.surface
{
    public class Shell : GH_Component
    {
        public Shell() : base("Shell", "Shell",
              @"Flexibility" + "\n" + "\u000C " + "Shell",
            "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            // The default list holds face 0, so one face is opened when nothing is wired.
            pManager.AddIntegerParameter("facesToRemove", "index", "faces Index ToRemove", GH_ParamAccess.list, 0);
            pManager.AddNumberParameter("Thickness", "T", "Thickness",  GH_ParamAccess.item, 1.85);
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance", GH_ParamAccess.item, DocumentTolerance());

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep bs = null;
            List<int> i = new List<int>();
            // These locals keep their values only when an input has no data; the registered
            // defaults 1.85 and document tolerance normally replace them.
            double d = 2.0;
            double dc = 0.001;
            da.GetData(0, ref bs);
            da.GetDataList(1, i);
            da.GetData(2, ref d);
            da.GetData(3, ref dc);
            int fcount = bs.Faces.Count;
            // Wraps each face index into 0..fcount-1 so negative or too-large values still name a
            // face; with 6 faces, -1 becomes 5 and 7 becomes 1.
            List<int> m = i.ConvertAll(c => ((c % fcount) + fcount) % fcount);
            // CreateShell returns an array, which is why the output is a list.
            Brep[] bc = Brep.CreateShell(bs, m, d, dc);
         
            da.SetDataList(0, bc);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Shell;
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid => new Guid("{20225E49-F66A-487A-AAC1-9C6FD3595A06}");
    }
}
