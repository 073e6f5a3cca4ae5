/*
 * Adds five buttons (Undo, Redo, Delete, Enable/Disable and Preview On/Off) to the Grasshopper
 * editor's canvas toolbar, or removes them, according to two boolean inputs. SolveInstance reaches
 * the toolbar through fixed control indices and adds the buttons when asked to and when they are
 * absent. It then removes any item whose Name matches one of the five. Each button acts on the
 * active canvas document at click time, not on the document that holds this component.
 */
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Flexibility.Gh.action
{
    public class bottom : GH_Component
    {
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("addBottom---", "add-B-----", "addBottoms",GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("RemoveBottom--", "remove-B-----", "RemoveBottoms", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // This output only carries a fixed help text.
            pManager.AddTextParameter("----", "-----", "Add bottom to Canvas Toolbar" ,GH_ParamAccess.item);
        }
        public bottom() : base("bottom", "bottom", "Flexibility.Gh\n\u000C Add bottom to Canvas Toolbar", "Flexibility.Gh", "Action") { }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            bool isAdd = true;
            bool isRemove = false;
            // Both inputs default to false, so with nothing connected neither branch runs.
            da.GetData(0, ref isAdd);
            da.GetData(1, ref isRemove);
            da.SetData(0, "Add or remove bottom to Canvas Toolbar\nUndo\n Redo\nEnable\nPreview On/Off\n delete");
            // Takes the second child of the editor's first control; if that child is not a
            // ToolStrip, the cast throws.
            var toolStrip = (ToolStrip)Instances.DocumentEditor.Controls[0].Controls[1];
            ToolStripButton tsbUndo = new ToolStripButton("t");
            // Buttons are added only when they are not already on the toolbar, so repeated solves
            // with add on give no duplicates; remove clears them all because it matches by Name.
            if (toolStrip.Items.ContainsKey("Undo")) isAdd = false;
            // Adding runs before removing, so with both inputs true the buttons end up absent.
            if (isAdd)
            {
                tsbUndo = new ToolStripButton("Undo", Properties.Resources.undoo, (sender, e) => Instances.ActiveCanvas.Document.Undo(), "Undo");
                // The duplicate check and the remove step match on Name, and each button's Name
                // equals its text.
                tsbUndo.Name = "Undo";
                tsbUndo.CheckOnClick = false;
                tsbUndo.Checked = false;
                tsbUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStrip.Items.Add(tsbUndo);
            }
            if (isAdd)
            {
                tsbUndo = new ToolStripButton("Redo", Properties.Resources.Redoo, (sender, e) => Instances.ActiveCanvas.Document.Redo(), "Redo");
                tsbUndo.Name = "Redo";
                tsbUndo.CheckOnClick = false;
                tsbUndo.Checked = false;
                tsbUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStrip.Items.Add(tsbUndo);
            }
            toolStrip = (ToolStrip)Instances.DocumentEditor.Controls[0].Controls[1];
            if (isAdd) 
            {
                // Uses onClick instead of a lambda so that deletion goes through undo recording.
                tsbUndo = new ToolStripButton("Delete", Properties.Resources.deleteAAAA, onClick, "Delete");
                tsbUndo.Name = "Delete";
                tsbUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStrip.Items.Add(tsbUndo);
            }
            if (isAdd)
            {
                tsbUndo = new ToolStripButton("Enable/Disable", Properties.Resources.enable, (sender, e) => Instances.ActiveCanvas.Document.ToggleEnabledFlags(), "Enable/Disable");
                tsbUndo.Name = "Enable/Disable";
                tsbUndo.CheckOnClick = false;
                tsbUndo.Checked = false;
                tsbUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStrip.Items.Add(tsbUndo);
            }
            if (isAdd)
            {
                tsbUndo = new ToolStripButton("Preview On/Off", Properties.Resources.Previwes, (sender, e) => Instances.ActiveCanvas.Document.TogglePreviewFlags(), "Preview On/Off");
                tsbUndo.Name = "Preview On/Off";
                tsbUndo.CheckOnClick = false;
                tsbUndo.Checked = false;
                tsbUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStrip.Items.Add(tsbUndo);
            }
            if (isRemove)
            {
                // Matches are gathered first and removed in a second loop, because removing items
                // while enumerating the collection would break the enumeration.
                List<ToolStripItem> buttonsToRemove = new List<ToolStripItem>();

                foreach (ToolStripItem item in toolStrip.Items)
                {
                    if (item.Name == "Redo" || item.Name == "Undo" || item.Name == "Delete" || item.Name == "Preview On/Off" || item.Name == "Enable/Disable")
                    {
                        buttonsToRemove.Add(item);
                    }
                }

                foreach (ToolStripItem itemToRemove in buttonsToRemove)
                {
                    toolStrip.Items.Remove(itemToRemove);
                }
            }
        }
        /// <summary>
        /// Records the removal of the selected objects as an undoable "Delete" event and then
        /// removes them; the record must come first, while the objects are still selected.
        /// </summary>
        void onClick(object sender, EventArgs e)
        {
            Instances.ActiveCanvas.Document.UndoUtil.RecordRemoveObjectEvent("Delete", Instances.ActiveCanvas.Document.SelectedObjects());
            Instances.ActiveCanvas.Document.RemoveSelection(true);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.all;

            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("C8272195-3C08-48DD-8BAD-B7A0177808A7"); }
        }
    }
}
