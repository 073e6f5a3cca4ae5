/*
 * Runs Rhino's SelDup macro to select duplicate objects and delete them, started from a Boolean
 * input. A new true trigger latches for the given duration and queues a one-shot Idle handler.
 * That handler runs the macro outside the Grasshopper solve, and later solves report the latch
 * state. The static flags are shared by every instance of this component.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;

namespace Flexibility.action
{
    public class selDuplicate : GH_Component
    {
        public selDuplicate()
          : base("selDuplicate", "selDuplicate",
              "Flexibility\n\n" +
              "Select and delete duplicate Rhino objects directly from Grasshopper.",
              "Flexibility", "Action")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("selDuplicate", "selDuplicate",
                "Execute duplicate object cleanup", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Duration", "D",
                "Latch duration in seconds (default: 0.5)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Execution result message", GH_ParamAccess.item);
        }

        /// <summary>
        /// Holds from a new trigger until a solve runs after latchEnd, so a trigger that stays true
        /// does not repeat the macro within that window.
        /// </summary>
        static bool latched = false;
        static bool macroQueued = false;
        static DateTime latchEnd = DateTime.MinValue;
        static double _duration = 0.5;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool trigger = false;
            double duration = 0.5;

            DA.GetData(0, ref trigger);
            DA.GetData(1, ref duration);

            // Non-positive durations become 0.01 seconds, so latchEnd always lies after the
            // trigger time.
            if (duration <= 0) duration = 0.01;

            if (trigger && !latched)
            {
                latched = true;
                latchEnd = DateTime.Now.AddSeconds(duration);
                _duration = duration;

                if (!macroQueued)
                {
                    macroQueued = true;
                    Rhino.RhinoApp.Idle += DoDeferredMacro;
                }

                string statusMsg = "Executing... (latched)";
                DA.SetData(0, statusMsg);
            }
            else if (latched)
            {
                if (DateTime.Now < latchEnd)
                {
                    string statusMsg = "Executing... (holding latch)";
                    DA.SetData(0, statusMsg);
                }
                else
                {
                    latched = false;
                    string statusMsg = "Latch finished.";
                    DA.SetData(0, statusMsg);
                }
            }
            else
            {
                string statusMsg = "Waiting for trigger...";
                DA.SetData(0, statusMsg);
            }
        }

        private static void DoDeferredMacro(object sender, EventArgs e)
        {
            // Removed before running so each queued trigger runs the macro once.
            Rhino.RhinoApp.Idle -= DoDeferredMacro;
            try
            {
                // _Pause stops the macro for user input between selecting and deleting; the true
                // argument echoes the commands to the command line.
                Rhino.RhinoApp.RunScript("SelDup _Pause _Delete _Enter", true);
            }
            catch { }
            // Reset after the empty catch, so a failing macro does not block later triggers.
            macroQueued = false;
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.selDup;
        public override Guid ComponentGuid => new Guid("38794FB3-C0DE-49C4-A200-2B280B431D22");
    }
}
