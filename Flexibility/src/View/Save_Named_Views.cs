/*
 * Grasshopper component that stores the active view of the active Rhino document as a named view
 * when Save is true, and passes the name through. Problems are written to the Rhino command line
 * rather than raised as component messages, and in those cases no output is set.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;

namespace Flexibility.View
{
    public class Save_Named_Views : GH_Component
    {
        public Save_Named_Views() : base("Save Named Views", "Save Named Views", "Flexibility\n\u000C Named Views List ", "Flexibility", "View") { }
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("ViewName", "VName", "View Name?", GH_ParamAccess.item);
            // Defaults to false, so the component only forwards the name until it is switched on.
            pManager.AddBooleanParameter("saveView?", "SView", "saveView?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("ViewName", "VName", "View Name", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string viewName = "";
            bool save = false;
            DA.GetData(0, ref viewName);
            DA.GetData(1, ref save);
            // A missing or empty name stops here with only a command-line message.
            if (string.IsNullOrEmpty(viewName))
            {
                Rhino.RhinoApp.WriteLine("Please provide a valid name for the view.");
            }
            else
            {
                Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
                if (doc == null)
                {
                    Rhino.RhinoApp.WriteLine("No active Rhino document found.");
                }
                else
                {
                    Rhino.Display.RhinoView view = doc.Views.ActiveView;
                    if (view == null)
                    {
                        Rhino.RhinoApp.WriteLine("No active view found.");
                    }
                    else
                    {
                        if (save)
                        {
                            // Add returns the new entry's index, or a negative value when the view
                            // cannot be added; the branch below reports which.
                            int savePerspectiveView = doc.NamedViews.Add(viewName, view.ActiveViewportID);
                            if (savePerspectiveView >= 0)
                            {
                                Rhino.RhinoApp.WriteLine("View '" + viewName + "' saved successfully.");
                            }
                            else
                            {
                                Rhino.RhinoApp.WriteLine("Failed to save view '" + viewName + "'. It may already exist.");
                            }
                        }
                        // The name is output whether or not a save happened or succeeded, as long
                        // as a name, a document and an active view exist.
                        DA.SetData(0, viewName);
                    }
                }
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Scamera;

        public override Guid ComponentGuid
        {
            get { return new Guid("AE5E7697-B267-4350-B30B-37EE004D5945"); }
        }
    }
}
