/*
 * Hollows a Brep into a shell with Brep.CreateShell. The chosen faces are removed to form
 * openings, and the remaining faces are offset by the given thickness within the given tolerance.
 * All arrays returned by CreateShell are passed straight to the list output.
 */
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;


namespace Flexibility.Gh.surface
{
    public class Shell : GH_Component
    {
        public Shell()
          : base("Shell", "Shell", "Flexibility.Gh\n\f Shell",
                 "Flexibility.Gh", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            // With no indices supplied, the default list holds only face 0, so that face is
            // removed as the opening.
            pManager.AddIntegerParameter("facesToRemove", "faceindex", "faces Index ToRemove", GH_ParamAccess.list,0);
            pManager.AddNumberParameter("Thickness", "T","Thickness", GH_ParamAccess.item, 1.85);
            // DocumentTolerance is read once here at registration, so later changes to the
            // document tolerance do not update this default.
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance", GH_ParamAccess.item, DocumentTolerance());
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.list);

           
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            var outtol = new List<int>();
            // These values apply only if a GetData call fails, because the inputs supply their own
            // defaults of 1.85 and the document tolerance.
            double offset = 2.0;
            double tol = 1.0E-3;

            da.GetData(0, ref brep);
            da.GetDataList(1, outtol);
            da.GetData(2, ref offset);
            da.GetData(3, ref tol);
           
            // The index list is passed as faces to remove, and offset is the shell thickness.
            Brep[] shell= Brep.CreateShell(brep, outtol, offset, tol);
            da.SetDataList(0, shell);
        }
        // provides an Icon for the component.
        protected override System.Drawing.Bitmap Icon => Resources.Shell;
        // gets the exposure level for the component
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        // unique id
        public override Guid ComponentGuid => new Guid("20225E49-F66A-487A-AAC1-9C6FD3595A06");
    }
}
