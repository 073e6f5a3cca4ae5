/*
 * Reports the names of the active Rhino document's named views, the main viewport name of each
 * open view, and the name of the active view's active viewport, on three outputs.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.View
{
    public class Named_Views : GH_Component
    {
        public Named_Views()
          : base("NamedViews ", "Named Views",
             "Flexibility" + "\n\u000c" + " Named Views List ",
            "Flexibility", "View")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Update", "U", "Update", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("NamesViews", "Name", "NamesViews", GH_ParamAccess.list);
            pManager.AddTextParameter("ACtiveViews", "ACtive", "ACtiveViews", GH_ParamAccess.list);
            pManager.AddTextParameter("CurrentViews", "Curent", "CurrentViews", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            dynamic result;
            if (doc != null)
            {
                // Named views are listed by name only, in the order the document's named view
                // table enumerates them.
                result = doc.NamedViews.Select(n => n.Name).ToList();
            }
            else
            {
                result = "No active document found.";
            }

            da.SetDataList(0, result);

            ViewTable views3 = RhinoDoc.ActiveDoc.Views;
            List<string> list = new List<string>();
            // Each open view contributes its main viewport's name, so the order follows the
            // document's view table.
            foreach (RhinoView item in views3)
            {
                list.Add(item.MainViewport.Name);
            }
            List<string> value2 = list;
            da.SetDataList(1, value2);

            // Unlike output 1, which holds every view, this gives a single name: the viewport
            // currently active in the active view.
            da.SetData(2, RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.Name);

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.camera;

        public override Guid ComponentGuid => new Guid("7F7F3DF1-8D55-4FF8-B8FF-CE671639F218");
    }
}
