/*
 * Grasshopper component that sends a viewport name to Rhino's command line and reports view names
 * from the active document. When Run is on, a typed ViewName is run as a script as entered;
 * otherwise the standard name picked by the index is run. Each solve also outputs three things:
 * the document's named views, the names of the open viewports, and the standard name that the
 * index points to.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.View
{
    public class ChangeViewport_Names : GH_Component
    {
        public ChangeViewport_Names()
          : base("ChangeViewport", "Viewport",
              "Flexibility\n\f ChangeViewport_Names in Current Viewport ",
              "Flexibility", "View")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The Run input defaults to false, so nothing is sent to Rhino until it is switched
            // on.
            pManager.AddBooleanParameter("toggl", "Run", "toggl", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("index", "ix", "index of name of view" +
                "\n\f0=Top" +
                "\n\f1=Front" +
                "\n\f2=Right" +
                "\n\f3=Top,pOd_CanvasView" +
                "\n\f4=Left" +
                "\n\f5=Back" +
                "\n\f6=Bottom" +
                "\n\f7=Perspective",
                GH_ParamAccess.item, 7);
            // ViewName is optional; supplying it is what switches the script source away from the
            // index list.
            pManager.AddTextParameter("ViewName", "Vme", "\fViewName or \fCammeraName", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager[1].Optional = true;
            // The index input is cast to Param_Integer so that named values can be attached to it;
            // each value matches the position of the same name in the list built in SolveInstance.
            var lt = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[1];
            lt.AddNamedValue("\f 0=Top ", 0);
            lt.AddNamedValue("\f 1=Front ", 1);
            lt.AddNamedValue("\f 2=Right ", 2);
            lt.AddNamedValue("\f 3=Top,pOd_CanvasView", 3);
            lt.AddNamedValue("\f4=Left", 4);
            lt.AddNamedValue("\f 5=Back", 5);
            lt.AddNamedValue("\f 6=Bottom", 6);
            lt.AddNamedValue("\f 7=Perspective", 7);
         

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("NamesViews", "NV", "NamesViews", GH_ParamAccess.list);
            pManager.AddTextParameter("ACtiveViews", "AV", "ACtiveViews", GH_ParamAccess.list);
            pManager.AddTextParameter("CurrentViews", "C", "CurrentViews", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            bool tg = true;
            int ix = 2;
            string Vne = "";
            da.GetData(0, ref tg);
            da.GetData(1, ref ix);
            // HasVne is true only when ViewName actually delivered a value. That can happen only
            // when the optional input is connected.
            bool HasVne = da.GetData(2, ref Vne);

            // The order here must match the named values registered for the index input, because
            // ix is used directly as a position in this list.
            List<String> vn = new List<string>()
            {
                "Top",
                "Front",
                "Right",
                "Top,pOd_CanvasView",
                "Left",
                "Back",
                "Bottom",
                "Perspective",
            };

            // ix is clamped into the list's 0..7 range instead of throwing. For example, 9 becomes
            // 7 and -3 becomes 0.
            if (ix > 7) ix = 7;
            if (ix < 0) ix = 0;

            // The string is run as a command script only while Run is on, so a given name is sent
            // as typed; without one the standard name at ix is used.
            if (tg && !HasVne) RhinoApp.RunScript(vn[ix], true);
            if (tg && HasVne) RhinoApp.RunScript(Vne, true);

            Rhino.RhinoDoc StNames = Rhino.RhinoDoc.ActiveDoc;
            // viewNames is either a list of named-view names or a message string, so it is typed
            // as object.
            object viewNames = StNames != null
                ? (object)StNames.NamedViews.Select(n => n.Name).ToList()
                : "No active document found.";

            // The cast to dynamic makes the call bind at runtime to whichever type the branch
            // above produced.
            da.SetDataList(0, (dynamic)viewNames); // output 0: all view names

            Rhino.DocObjects.Tables.ViewTable views = Rhino.RhinoDoc.ActiveDoc.Views;
            List<string> lstVw = new List<string>();
            // Collects the main viewport name of every open view in the active document.
            foreach (RhinoView vw in views)
            {
                lstVw.Add(vw.MainViewport.Name);

            }
            da.SetDataList(1, lstVw);
            // Output 2 always reports the standard name at ix, even when a ViewName was run
            // instead.
            da.SetData(2, vn[ix]);
        }



        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.change_view;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("123A3883-7424-4A5A-9990-CFFA183553D9"); }
        }
    }
}
