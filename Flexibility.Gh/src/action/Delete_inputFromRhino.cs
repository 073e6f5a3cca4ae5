/*
 * Deletes Rhino objects by id when the delete input is true. SolveInstance gathers the ids from
 * the guid list, adds the instance id of every parameter wired into that input, and keeps them in
 * a field. It then schedules a solution on the owning document, and the scheduled callback deletes
 * those ids from the active Rhino document.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;

namespace Flexibility.Gh.action
{
    public class Delete_inputFromRhino : GH_Component
    {
        /// <summary>
        /// Written by every solve and read by SolutionCallback after the delay, so the callback
        /// uses the list from the latest solve.
        /// </summary>
        private List<Guid> ids;
        public Delete_inputFromRhino() : base("DeleteObjectFromRhino",
                "Delete input",
                "Flexibility.Gh\n\u000C Delete input Object  From Rhino ",
                "Flexibility.Gh",
                "Action"
          )
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            IGH_Param Guid_param = new Grasshopper.Kernel.Parameters.Param_Guid();
            pManager.AddParameter(Guid_param, "guid", "guid", "guid", GH_ParamAccess.list);
            pManager.AddBooleanParameter("delete?", "delete", "delete?", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("delay", "delay", "delay ", GH_ParamAccess.item, 5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Guid> loadingListGuids = new List<Guid>();
            bool boolean = false;
            int ds = 5;
            da.GetDataList(0, loadingListGuids);
            // The instance ids of the connected source parameters are appended after the values
            // they supplied.
            foreach (var source in Params.Input[0].Sources)
                loadingListGuids.Add(source.InstanceGuid);
            da.GetData(1, ref boolean);
            da.GetData(2, ref ds);
            ids = loadingListGuids;
            if (boolean)
            {
                Message = " Objects Removed!";
                // The solution is scheduled on the document holding this component; ds is the delay
                // in milliseconds, 5 by default.
                GH_Document x = OnPingDocument();
                x.ScheduleSolution(ds, SolutionCallback);
            }
        }
        public void SolutionCallback(GH_Document doc)
        {
            // The true argument asks for a quiet delete; the ids go to whichever Rhino document is
            // active when the callback runs.
            RhinoDoc.ActiveDoc.Objects.Delete(ids, true);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Grasshopper_Kernel_Special_GH_Cluster;
        public override Guid ComponentGuid => new Guid("7BC483A0-9776-4358-BF0E-2F30D1ABC736");
    }
}
