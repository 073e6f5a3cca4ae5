/*
 * Saves the active Rhino document by running a scripted -Save command with the chosen version and
 * options, started from a Boolean input. A new trigger sets a latch that is held for the given
 * duration and queues a one-shot Rhino Idle handler. The save then runs later on that handler,
 * outside the Grasshopper solve, and reads the options copied into static fields. The latch and
 * queue flags are static, so every instance of this component in the session shares them.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;
using System.Linq;
using System.IO;

namespace Flexibility.action
{
    public class SaveR8 : GH_Component
    {
        public SaveR8()
          : base("Save R8", "SaveR8",
              "Flexibility\n\n" +
              "Save current Rhino file directly from Grasshopper with customizable options.",
              "Flexibility", "Action")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Save", "S", "Set to true to execute Rhino save command", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Version", "V", "Target Rhino version (default 8)", GH_ParamAccess.item, 8);
            pManager.AddBooleanParameter("SaveSmall", "SS", "Exclude render/analysis meshes (Save small)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("GeometryOnly", "GO", "Save only geometry", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SaveTextures", "ST", "Save textures with file", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("SavePlugInData", "SPD", "Include PlugIn data in file", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Duration", "D", "Latch duration in seconds (ex: 0.5, 1.0)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Result", "R", "Execution status message", GH_ParamAccess.item);
        }

        /// <summary>
        /// Set on a new trigger and kept until a solve sees the current time past latchEnd; while
        /// it is set, further true triggers are ignored.
        /// </summary>
        static bool latched = false;
        /// <summary>
        /// Prevents the Idle handler from being subscribed twice; the handler clears it after it
        /// runs.
        /// </summary>
        static bool macroQueued = false;
        static DateTime latchEnd = DateTime.MinValue;
        /// <summary>
        /// Snapshot of the inputs at trigger time; the deferred handler reads these rather than the
        /// live inputs.
        /// </summary>
        static int _version;
        static bool _saveSmall;
        static bool _geometryOnly;
        static bool _saveTextures;
        static bool _savePlugInData;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool trigger = false;
            int version = 8;
            bool saveSmall = false;
            bool geometryOnly = false;
            bool saveTextures = true;
            bool savePlugInData = false;
            double duration = 1.0;

            DA.GetData(0, ref trigger);
            DA.GetData(1, ref version);
            DA.GetData(2, ref saveSmall);
            DA.GetData(3, ref geometryOnly);
            DA.GetData(4, ref saveTextures);
            DA.GetData(5, ref savePlugInData);
            DA.GetData(6, ref duration);

            // Keeps the latch window positive: a duration of 0 or -1 becomes 0.01 seconds.
            if (duration <= 0) duration = 0.01;

            // The latch clears only on a solve that happens after latchEnd, and nothing here
            // schedules one. If the trigger is still true on a later solve after the latch has
            // cleared, another save is queued.
            if (trigger && !latched)
            {
                latched = true;
                latchEnd = DateTime.Now.AddSeconds(duration);

                _version = version;
                _saveSmall = saveSmall;
                _geometryOnly = geometryOnly;
                _saveTextures = saveTextures;
                _savePlugInData = savePlugInData;

                if (!macroQueued)
                {
                    macroQueued = true;
                    Rhino.RhinoApp.Idle += DoDeferredSave;
                }

                string statusMsg = "Saving... (latched)";
                DA.SetData(0, statusMsg);
            }
            else if (latched)
            {
                if (DateTime.Now < latchEnd)
                {
                    string statusMsg = "Saving... (holding latch)";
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
                string statusMsg = "Waiting for save trigger.";
                DA.SetData(0, statusMsg);
            }
        }

        private static void DoDeferredSave(object sender, EventArgs e)
        {
            // Unsubscribes first so the handler runs only once per queued save.
            Rhino.RhinoApp.Idle -= DoDeferredSave;
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                // Only documents that already have a file path are saved; a document that has
                // never been saved is skipped without any message.
                if (doc != null && !string.IsNullOrEmpty(doc.Path))
                {
                    // The leading ! cancels any running Rhino command before the dash-prefixed
                    // Save runs. Example: version 7 with only SaveSmall true gives ! _-Save
                    // _Version=7 _SaveSmall=Yes _GeometryOnly=No _SaveTextures=No
                    // _SavePlugInData=No _Enter.
                    string script = "! _-Save" +
                                    string.Format(" _Version={0}", _version) +
                                    " _SaveSmall=" + (_saveSmall ? "Yes" : "No") +
                                    " _GeometryOnly=" + (_geometryOnly ? "Yes" : "No") +
                                    " _SaveTextures=" + (_saveTextures ? "Yes" : "No") +
                                    " _SavePlugInData=" + (_savePlugInData ? "Yes" : "No") +
                                    " _Enter";

                    Rhino.RhinoApp.RunScript(script, true);
                }
            }
            catch { }
            // Cleared even when the script throws, because the empty catch swallows errors, so a
            // later trigger can queue again.
            macroQueued = false;
        }

        protected override Bitmap Icon => Properties.Resources.Save;
        public override Guid ComponentGuid => new Guid("11ACB732-2AF9-448D-9F22-700FFBFD5BD5");
    }
}
