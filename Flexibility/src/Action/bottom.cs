/*
 * Adds or removes five buttons on the Grasshopper editor toolbar that run undo, redo, delete, the
 * enable toggle and the preview toggle on the active document. On each solve it finds the toolbar,
 * removes the buttons when Remove is true, then adds them when Add is true. With both true, the
 * buttons are removed and put back. Each button carries a fixed Name, which lets adding skip
 * buttons already present and lets removal find them.
 */
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Flexibility.action
{
    public class bottom : GH_Component
    {
        #region data
        /// <summary>
        /// These names are the toolbar keys. Buttons added under an earlier value would no longer
        /// be found by RemoveFlexibilityButtons if one is changed.
        /// </summary>
        private const string BtnUndoName = "Flexibility_Undo";
        private const string BtnRedoName = "Flexibility_Redo";
        private const string BtnDeleteName = "Flexibility_Delete";
        private const string BtnEnableName = "Flexibility_EnableDisable";
        private const string BtnPreviewName = "Flexibility_PreviewOnOff";
        #endregion

        public bottom()
          : base("bottom", "bottom", "Flexibility\n\f Add bottom to Canvas Toolbar", "Flexibility", "Action")
        {
        }

        #region Register Input Params
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("addBottom---", "add-B-----", "addBottoms", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("RemoveBottom--", "remove-B-----", "RemoveBottoms", GH_ParamAccess.item, false);

            pManager[0].Optional = true; // Make the value optional
            pManager[1].Optional = true; // Make the value optional
        }
        #endregion

        #region Register Output Params
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("----", "-----", "Add bottom to Canvas Toolbar", GH_ParamAccess.item);
        }
        #endregion

        #region In/Out
        protected override void SolveInstance(IGH_DataAccess da)
        {
            bool add = true; // Default value
            bool remove = false; // Default value
            da.GetData(0, ref add);
            da.GetData(1, ref remove);

            da.SetData(0, "Add or remove bottom to Canvas Toolbar\nUndo\nRedo\nEnable\nPreview On/Off\nDelete");

            // When no toolbar is found, the solve stops with an error after the text output has
            // already been set.
            ToolStrip toolbar = FindGrasshopperToolStrip();

            if (toolbar == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "Grasshopper toolbar was not found. UI structure may have changed.");
                return;
            }

            if (remove)
            {
                RemoveFlexibilityButtons(toolbar);
            }

            if (add)
            {
                AddFlexibilityButtons(toolbar);
            }
        }
        #endregion

        #region Toolbar Helpers
        /// <summary>
        /// Returns null when no document editor window exists.
        /// </summary>
        private ToolStrip FindGrasshopperToolStrip()
        {
            if (Instances.DocumentEditor == null)
                return null;

            return FindToolStripRecursive(Instances.DocumentEditor);
        }

        /// <summary>
        /// Depth-first search through nested controls that returns the first ToolStrip that is
        /// neither a MenuStrip nor a StatusStrip, so menu and status bars are skipped. Which
        /// toolbar is found depends on the order of the controls.
        /// </summary>
        private ToolStrip FindToolStripRecursive(Control parent)
        {
            if (parent == null)
                return null;

            foreach (Control ctrl in parent.Controls)
            {
                if (ctrl is ToolStrip ts &&
                    !(ts is MenuStrip) &&
                    !(ts is StatusStrip))
                {
                    return ts;
                }

                var found = FindToolStripRecursive(ctrl);
                if (found != null)
                    return found;
            }

            return null;
        }

        private void AddFlexibilityButtons(ToolStrip toolbar)
        {
            if (toolbar == null)
                return;

            AddButtonIfMissing(toolbar, BtnUndoName, "Undo", Properties.Resources.undoo, OnUndoClick);
            AddButtonIfMissing(toolbar, BtnRedoName, "Redo", Properties.Resources.Redoo, OnRedoClick);
            AddButtonIfMissing(toolbar, BtnDeleteName, "Delete", Properties.Resources.deleteAAAA, OnDeleteClick);
            AddButtonIfMissing(toolbar, BtnEnableName, "Enable/Disable", Properties.Resources.enable, OnEnableDisableClick);
            AddButtonIfMissing(toolbar, BtnPreviewName, "Preview On/Off", Properties.Resources.Previwes, OnPreviewOnOffClick);
        }

        /// <summary>
        /// ContainsKey checks item names, so solving again adds no duplicates. Image display style
        /// shows only the icon and leaves the text as the tooltip.
        /// </summary>
        private void AddButtonIfMissing(ToolStrip toolbar, string name, string text, Image image, EventHandler clickHandler)
        {
            if (toolbar.Items.ContainsKey(name))
                return;

            var button = new ToolStripButton(text, image, clickHandler, name)
            {
                Name = name,
                ToolTipText = text,
                CheckOnClick = false,
                Checked = false,
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };

            toolbar.Items.Add(button);
        }

        private void RemoveFlexibilityButtons(ToolStrip toolbar)
        {
            if (toolbar == null)
                return;

            string[] names =
            {
                BtnUndoName,
                BtnRedoName,
                BtnDeleteName,
                BtnEnableName,
                BtnPreviewName
            };

            // Matches are collected first and removed afterwards. Find with false searches only
            // top-level items, which is where AddButtonIfMissing places the buttons. Dispose
            // releases each removed button.
            List<ToolStripItem> itemsToRemove = new List<ToolStripItem>();

            foreach (string name in names)
            {
                ToolStripItem[] found = toolbar.Items.Find(name, false);
                foreach (ToolStripItem item in found)
                {
                    itemsToRemove.Add(item);
                }
            }

            foreach (ToolStripItem item in itemsToRemove)
            {
                toolbar.Items.Remove(item);
                item.Dispose();
            }
        }
        #endregion

        #region Button Actions
        /// <summary>
        /// Each handler returns without action when there is no active canvas or document, since a
        /// click can arrive with nothing loaded.
        /// </summary>
        private void OnUndoClick(object sender, EventArgs e)
        {
            if (Instances.ActiveCanvas == null || Instances.ActiveCanvas.Document == null)
                return;

            Instances.ActiveCanvas.Document.Undo();
        }

        private void OnRedoClick(object sender, EventArgs e)
        {
            if (Instances.ActiveCanvas == null || Instances.ActiveCanvas.Document == null)
                return;

            Instances.ActiveCanvas.Document.Redo();
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            if (Instances.ActiveCanvas == null || Instances.ActiveCanvas.Document == null)
                return;

            var doc = Instances.ActiveCanvas.Document;

            // Recording the removal before deleting lets Undo restore the selected objects.
            doc.UndoUtil.RecordRemoveObjectEvent("Delete", doc.SelectedObjects());
            doc.RemoveSelection(true);
        }

        private void OnEnableDisableClick(object sender, EventArgs e)
        {
            if (Instances.ActiveCanvas == null || Instances.ActiveCanvas.Document == null)
                return;

            Instances.ActiveCanvas.Document.ToggleEnabledFlags();
        }

        private void OnPreviewOnOffClick(object sender, EventArgs e)
        {
            if (Instances.ActiveCanvas == null || Instances.ActiveCanvas.Document == null)
                return;

            Instances.ActiveCanvas.Document.TogglePreviewFlags();
        }
        #endregion

        #region Properties
        protected override Bitmap Icon => Properties.Resources.all;
        /// <summary>
        /// The fixed GUID ties saved definitions to this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C8272195-3C08-48DD-8BAD-B7A0177808A7");
        #endregion
    }
}
