/*
 * Deletes Rhino document objects whose ids reach the first input, after a delay, once the boolean
 * input is true. SolveInstance stores the ids in a field, and a scheduled callback later reads
 * that field and removes the objects from the active Rhino document.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Flexibility.action
{
    public class Delete_inputFromRhino : GH_Component
    {
        /// <summary>
        /// Overwritten in every solution and read by SolutionCallback, so the callback deletes
        /// whatever list the most recent solution stored.
        /// </summary>
        List<Guid> ids;
        public Delete_inputFromRhino()
          : base("Delete Object From Rhino", "Delete input",
                "Flexibility\n\f Delete input Object  From Rhino ",
            "Flexibility", "Action") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            IGH_Param p = new Grasshopper.Kernel.Parameters.Param_Guid();
            pManager.AddParameter(p,
              "guid", "guid",
              "guid", GH_ParamAccess.list);

            pManager.AddBooleanParameter("delete?", "Del?",
              "delete?", GH_ParamAccess.item, false);

            pManager.AddIntegerParameter("delay", "delay",
              "delay ", GH_ParamAccess.item, 5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Guid> go = new List<Guid>();
            bool c = false;
            int d = 5;

            da.GetDataList(0, go);
            // Besides the incoming values, the InstanceGuid of each parameter or component wired
            // into the input is added as well.
            foreach (var item in Params.Input[0].Sources) go.Add(item.InstanceGuid);

            da.GetData(1, ref c);
            da.GetData(2, ref d);
            ids = go;

            if (c == true)
            {
                Message = " Objects Removed!";
                GH_Document myDocument = OnPingDocument();
                // The deletion runs in a scheduled solution d milliseconds later rather than
                // inside this one; with the default of 5 it runs 5 ms later.
                myDocument.ScheduleSolution(d, new GH_Document.GH_ScheduleDelegate(SolutionCallback));
            }
        }

        public void SolutionCallback(GH_Document doc)
        {
            // The true argument requests a quiet delete.
            Rhino.RhinoDoc.ActiveDoc.Objects.Delete(ids, true);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Grasshopper_Kernel_Special_GH_Cluster;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("7BC483A0-9776-4358-BF0E-2F30D1ABC736"); }
        }
    }
}
