using System;
using System.Linq;

using Grasshopper.Kernel;

namespace Flexibility.Gh.action
{
    /// <summary>
    /// In this Action Grasshopper placeholders are removed
    /// </summary>
    public class RemovePlaceholder : GH_Component
    {
        // Methods and Properties
        public RemovePlaceholder()
          : base("RemovePlaceholder", "RemovePlaceholder",
              "Flexibility.Gh\n\u000C RemovePlaceholder",
              "Flexibility.Gh", "Action")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Defaults to false, so a freshly placed component removes nothing until it is set to
            // true.
            pManager.AddBooleanParameter("Remove?", "Remove?", "Remove?Placeholder",GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

        }


        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            //Setting original message and Name
            Name = "RemovePlaceholder";
            Message = "please true";

            //Input/Output
            bool run = false;
            da.GetData(0, ref run);
            
            // if the input was false, so return 
            if (run!= true)
            {
                Name= "RemovePlaceholder";
                Message = "please true";
                return; 
            }

            //INPUT TRUE 
            // if input is true, the names will be change and message will be different
            Message = "Removed";
            Name = "hi";

            // OnPingDocument returns null when the component is not attached to a document, so
            // there is nothing to search.
            GH_Document doc = OnPingDocument();
            if (doc == null) return;

            // remove placeholders
            //Getting all the Grasshopper elements in GH_Document.Objects
            var allObjects = doc.Objects;

            //Filtering all the placeholders in allObjects
            var deleteComs = allObjects.Where(o => o.GetType().ToString() == "Grasshopper.Kernel.Components.GH_PlaceholderComponent").ToList();
            // With no placeholders found the method returns here, and the message has already been
            // set to "Removed".
            if (deleteComs == null || deleteComs.Count == 0) return;

            //Removing placeholders safely
            const int delay = 20;//0.02sceond


            // Objects cannot be removed from the document while it is still solving, so the
            // removal is queued for a new solution 20 ms later. The list is captured now and
            // reused inside the callback.
            doc.ScheduleSolution(delay, _ =>
            {
                // false skips the update step; the scheduled solution that runs this callback does
                // the recompute.
                doc.RemoveObjects(deleteComs, false); 
            });



        }




        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.placeHolder;
            }
        }

        public override Guid ComponentGuid => new Guid("B7BD52AF-7D2E-403C-A763-F6ED2209EE77");

    }
}
