/*
 * Outputs the plane of a Rhino clipping plane object picked by id, reversed when the Flip input is
 * true, by reading the object's clipping surface from the active document.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Flexibility.action {
    public class Clipping_Plane : GH_Component {
        public Clipping_Plane()
          : base("Clipping Plan+", "Clipping Plan+",
              "Flexibility\n\f \"" +
              "Extract Plane of Clipping Plane in Rhino ", "Flexibility", "View") {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            IGH_Param param_id = new Param_Guid();
            pManager.AddParameter(param_id, "Clipping Plane", "clip", "Select Clipping Plane in Rhino", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F?", "Flip Clipping Plane?", GH_ParamAccess.item, false);
            // Toggling refresh changes an input, which makes Grasshopper solve the component again
            // and re-read the clipping plane's current position.
            pManager.AddBooleanParameter("refresh","R?","refresh?",GH_ParamAccess.item,false);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddPlaneParameter("Plane", "plan", "Plane", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da) {
            bool refresh = false;
            Guid id = new Guid();
            bool flip = false;
            da.GetData(0, ref id);
            da.GetData(1,ref flip);
            da.GetData(2, ref refresh);
            var objRef = new ObjRef(RhinoDoc.ActiveDoc, id);
            // The cast assumes a PlaneSurface; Flip swaps the plane's X and Y axes and reverses
            // its normal.
            Plane source = ((PlaneSurface)objRef.ClippingPlaneSurface()).Plane;
            if (flip) {
                source.Flip();
            }
            // The output follows the clipping plane only when something triggers a new solve,
            // since the plane is read fresh from the document each time.
            da.SetData(0, source);

        }

        protected override System.Drawing.Bitmap Icon
          => Properties.Resources.clippingP;

        public override Guid ComponentGuid {
            get { return new Guid("5B616E68-6846-4C53-B77B-2B04B5455DF1"); }
        }

    }//Class
}//Namspacee
