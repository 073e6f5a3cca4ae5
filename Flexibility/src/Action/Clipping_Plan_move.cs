/*
 * Moves a Rhino clipping plane, picked by its object id, so that its own plane lands on an input
 * plane, and can queue one run of the _UpdateClippingDrawings command for when Rhino next goes
 * idle. SolveInstance reads the clipping surface's plane, optionally flips it, and transforms the
 * object in the active document with a plane-to-plane transform. The latch fields are static, so
 * every instance of this component shares one latch window and one pending idle handler.
 * DoDeferredUpdate unsubscribes itself and clears macroQueued after running the script.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Flexibility.action {
    public class Clipping_Plan_move : GH_Component {
        /// <summary>
        /// Set when an update is queued; while it is set, later solves queue nothing until a solve
        /// runs at or after latchEnd and clears it.
        /// </summary>
        private static bool latched = false;
        private static bool macroQueued = false;
        /// <summary>
        /// Only SolveInstance checks this time, so the latch stays set until some solve happens
        /// after it has passed.
        /// </summary>
        private static DateTime latchEnd = DateTime.MinValue;
        private static double _duration = 0.5;


        public Clipping_Plan_move()
          : base("Clipping Plan", "Clipping Plan",
              "Flexibility\n\f \"" +
              "Select Clipping Plane in Rhino To move ,Rotate ,...", "Flexibility", "View") {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            IGH_Param param_id = new Param_Guid();
            pManager.AddParameter(param_id, "Clipping Plane", "clip", "Select Clipping Plane in Rhino To move Rotate ,...", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "plan", "Plane", GH_ParamAccess.item, Plane.WorldYZ);
            pManager.AddBooleanParameter("Flip", "F?", "Flip Clipping Plane?", GH_ParamAccess.item, false);
            pManager[2].Optional = true;
            pManager.AddBooleanParameter("Update", "Upt?", "Auto Update Clipping Plane?", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Duration", "D", "Latch duration in seconds (default: 0.5)", GH_ParamAccess.item, 0.1);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
        }

        protected override void SolveInstance(IGH_DataAccess da) {
            Plane plan = new Plane();
            Guid id = new Guid();
            bool flip = false;
            bool update = false;
            double duration = 0.5;
            da.GetData(0, ref id);
            da.GetData(1, ref plan);
            da.GetData(2, ref flip);
            da.GetData(3, ref update);
            da.GetData(4, ref duration);
            // For example, a duration of -1 gives a window ending 10 ms after the latch starts.
            if (duration <= 0) duration = 0.01; // avoid zero

            ObjRef objRef = new ObjRef(RhinoDoc.ActiveDoc, id);

            // The cast assumes the clipping surface returned is a PlaneSurface.
            Plane source = ((PlaneSurface)objRef.ClippingPlaneSurface()).Plane;
            if (flip) {
                source.Flip();
            }
            // PlaneToPlane maps source onto plan, so the clipping plane's origin and axes end up
            // on plan; true replaces the original object rather than adding a copy.
            RhinoDoc.ActiveDoc.Objects.Transform(id, Transform.PlaneToPlane(source, plan), true);

            // A latch starts only when update is on and no latch is active, and macroQueued stops
            // a second idle subscription while one is pending. For example, duration 0.5 at time t
            // sets latchEnd to t+0.5 s; solves before then take the else branch and leave the
            // latch set.
            if (update && !latched) {
                latched = true;
                latchEnd = DateTime.Now.AddSeconds(duration);
                _duration = duration;
                if (!macroQueued) {
                    macroQueued = true;
                    RhinoApp.Idle += DoDeferredUpdate;
                }
            } else if (latched) {
                if (DateTime.Now >= latchEnd)
                    latched = false; // end latch window
            }
        }

        /// <summary>
        /// It unsubscribes before running, so the script runs once per queued request.
        /// </summary>
        private static void DoDeferredUpdate(object sender, EventArgs e) {
            // Only run once
            RhinoApp.Idle -= DoDeferredUpdate;

            try {
                string macroClip = "_UpdateClippingDrawings _All _Enter";
                // false keeps the script from echoing to the command line.
                RhinoApp.RunScript(macroClip, false);
            } catch {
                // ignore macro errors
            }

            macroQueued = false;
        }


        protected override System.Drawing.Bitmap Icon
          => Properties.Resources.clipping;

        public override Guid ComponentGuid {
            get { return new Guid("D9D7F7FE-1470-4845-93B7-550EFF4AA68E"); }
        }

    }//Class
}//Namspacee
