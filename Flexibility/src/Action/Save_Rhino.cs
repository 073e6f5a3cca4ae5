/*
 * Saves the active Rhino document from inside Grasshopper when the boolean input is true, and
 * reports the outcome as text on its single output. SolveInstance reads the toggle, checks that a
 * document exists and already has a file path, then calls Save. Each stop along the way, including
 * a thrown exception, becomes a message, so the output is always set.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.IO;
using Rhino;

namespace Flexibility.action
{
    /// <summary>
    /// Componente per salvare l'attuale file Rhino.
    /// </summary>
    public class Save_Rhino : GH_Component
    {
        /// <summary>
        /// Costruttore del Standard Component.
        /// </summary>
        public Save_Rhino()
          : base("Save Rhino", "Save Rhino",
              "Flexibility\n" +
              "\f Save from Grasshopper Rhino Current File",
              "Flexibility", "Action")
        {
        }

        /// <summary>
        /// Registra gli input del componente.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default of false means an unconnected input never triggers a save.
            pManager.AddBooleanParameter("Save", "S", "Set to true to save the current Rhino file", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registra gli output del componente.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("a", "A", "Save message", GH_ParamAccess.item);
        }

        /// <summary>
        /// Aggiunge al Solver il programma da svolgere.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get the Save input
            bool save = false;
            // The return value is ignored; if nothing is read, save stays false and the idle
            // message is output.
            DA.GetData(0, ref save);

            string message = "";

            // The save runs each time the component is solved while the input stays true, not only
            // once when it turns true.
            if (save)
            {
                // Get the active Rhino document
                var doc = RhinoDoc.ActiveDoc;
                if (doc == null)
                {
                    message = "No active Rhino document found!";
                }
                else
                {
                    string currentFilePath = doc.Path;
                    // A document that was never written to disk has no path and so no save target,
                    // so the user is pointed to Save As instead.
                    if (string.IsNullOrEmpty(currentFilePath))
                    {
                        message = "The file has not been saved yet! Use Rhino's 'Save As' to provide a save location.";
                    }
                    else
                    {
                        try
                        {
                            // A false return and a thrown exception are both turned into text, so
                            // a failed save still produces output rather than a component error.
                            if (doc.Save())
                            {
                                message = "Rhino file successfully saved!";
                            }
                            else
                            {
                                message = "Failed to save the Rhino file.";
                            }
                        }
                        catch (Exception ex)
                        {
                            message = "Error while saving: " + ex.Message;
                        }
                    }
                }
            }
            else
            {
                message = "Set 'Save' to true to save the current Rhino file.";
            }

            // Set output message
            DA.SetData(0, message);
        }

        /// <summary>
        /// Il Bitmap dell'icona da visualizzare.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Save;
            }
        }

        /// <summary>
        /// Collega l'ID del Grasshopper.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this fixed value, so
            // changing it breaks existing files that use it.
            get { return new Guid("11ACB732-2AF9-448D-9F22-700FFBFD5BD5"); }
        }
    }
}
