/*
 * Tests a tag string against one of four names chosen by an integer mode, and outputs true only on
 * an exact match. The string == operator compares ordinally and is case-sensitive.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;


namespace Flexibility.Subd
{
    public class SubdTagDispatch : GH_Component
    {
        public SubdTagDispatch()
          : base("SubdTagDispatch", "SubdTagDis",
              "Flexibility\n\f SubdTagDispatch",
              "Flexibility", "Subd")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("SubdTag", "SubdTag", "SubdTag", GH_ParamAccess.item);
            // The named values attached below map 0 to 3 onto the four tag names, matching the
            // comparisons in SolveInstance.
            pManager.AddIntegerParameter("mode", "m", "0=crease/1=corner/2=dart/3=smooth", GH_ParamAccess.item, 1);
            var param = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[1];

            param.AddNamedValue("crease", 0);
            param.AddNamedValue("corner", 1);
            param.AddNamedValue("dart", 2);
            param.AddNamedValue("smooth", 3);
         
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("TagBoolean", "TagB", "TagBoolean", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These defaults hold only if GetData leaves them unchanged; the registered mode
            // default is 1.
            string tagt = "s";
            int mode = 2;
           
            da.GetData(0, ref tagt);
            da.GetData(1, ref mode);
            bool result =false;
          
          // Modes 0, 1 and 2 compare against "crease", "corner" and "dart", and every other value,
          // including negatives and numbers above 3, compares against "smooth". For example, mode
          // 1 with "corner" gives true, but "Corner" gives false.
          if(mode==0)
                result = tagt =="crease";
            else if (mode == 1)
                result = tagt == "corner";
            else if (mode == 2)
                result = tagt == "dart";
            else result = tagt == "smooth";
          
           
             da.SetData(0, result);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Dispatch;

        public override GH_Exposure Exposure
        {
            get
            {
                // Obscure exposure keeps the component out of the main panel sections.
                return GH_Exposure.obscure;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("FCC33388-30AF-456C-A52A-DFD12468ADB2"); }
        }
    }
}
