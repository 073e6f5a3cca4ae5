/*
 * Lets a Grasshopper definition set the active Rhino document's linetype scale, then reports the
 * scale the document actually holds afterwards.
 */
using Grasshopper.Kernel;
using System;

namespace Flexibility.Mat
{
    public class LinetypeScale : GH_Component
    {
        public LinetypeScale()
          : base("LinetypeScale", "LinetypeScale", "Flexibility\n \f" + "Set Linetype Scale", "Flexibility", "Mat")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Lscale", "Lts", "Set LineType Scale", GH_ParamAccess.item);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("scale", "s", "Set LineType Scale", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // 0.15 is used only when no value is read from input 0.
            var ls = 0.15;
            da.GetData(0, ref ls);

            var doc = Rhino.RhinoDoc.ActiveDoc;
            var curscale = doc.Linetypes.LinetypeScale;

            // Writes only values above a tiny positive threshold that differ from the current
            // scale, so zero or negative inputs leave the document unchanged and repeated solves
            // with the same value do not reassign it.
            if (ls > 0.00000001490116119385 && ls != curscale)
                doc.Linetypes.LinetypeScale = ls;

            var curscale2 = doc.Linetypes.LinetypeScale;
            da.SetData(0, curscale2);
        }

  
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.Linetype;


        public override Guid ComponentGuid => new Guid("4A9C4CFB-F5C0-46E5-86CF-D9A5CACBB8E8");
    }
}
