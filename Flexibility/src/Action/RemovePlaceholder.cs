/*
 * Deletes every placeholder component from the current Grasshopper document when its single
 * Boolean input is true; otherwise it only shows a prompt in the component message. The removal is
 * deferred to a scheduled solution instead of being done inside the running one.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.action
{
    public class RemovePlaceholder : GH_Component
    {
        public RemovePlaceholder()
          : base("Remove Placeholder", "RemovePlaceholder",
              "Flexibility\n "+"\f"+" RemovePlaceholder",
              "Flexibility", "Action")
        { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Remove?", "Remove?", "Remove?Placeholder", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Name = "RemovePlaceholder";
            this.Message = "please true";

            bool remove = false;
            // A disconnected input keeps its default of false, so nothing is removed.
            da.GetData(0, ref remove);

            if (remove)
            {
                this.Message = "Removed";
                Name = "hi";
                GH_Document doc = OnPingDocument();
                if (doc == null) return;

                var objs = doc.Objects;
                // Objects are matched by their exact runtime type name as a string, so subclasses
                // of the placeholder type are not caught.
                var deleteComs = objs.Where(o => o.GetType().ToString() == "Grasshopper.Kernel.Components.GH_PlaceholderComponent").ToList();

                if (deleteComs == null || deleteComs.Count == 0) return;

                // The document is still solving here, so the removal runs in a callback before a
                // solution scheduled 20 ms later. The list captured at this point is what gets
                // removed.
                doc.ScheduleSolution(20, d => doc.RemoveObjects(deleteComs, false));
            }
            else
            {
                Name = "RemovePlaceholder";
                this.Message = "please true";
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.placeHolder;
        public override Guid ComponentGuid => new Guid("B7BD52AF-7D2E-403C-A763-F6ED2209EE77");
    }
}
