/*
 * Exposes a boolean that is flipped from the component's right-click menu rather than by an input,
 * outputs it and shows it as the component message. Clicking the menu item inverts the field and
 * expires the solution, so SolveInstance runs again with the new value. Write and Read store the
 * field in the saved definition under "ToggleState", after the base data.
 */
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flexibility.action
{
    public class BooleanToggle : GH_Component
    {
        private bool toggleState = false;

        public BooleanToggle()
            : base("BooleanToggle", "BooleanToggle", "Flexibility\n\f Add bottom to Canvas Toolbar", "Flexibility", "Action")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Toggle", "T", "Output of toggle state", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            da.SetData(0, toggleState);
            if (toggleState)
                Message = "True\n\f RightClick";
            else
            Message = "False\n\f RightClick";
        }

        /// <summary>
        /// The menu is rebuilt on each right-click, so its color and check mark are set here from
        /// the current state.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);

            var toggleItem = new ToolStripMenuItem("Toggle State");

            if (toggleState)
            {
                toggleItem.BackColor = Color.Green;
            }
            else
            {
                toggleItem.BackColor = Color.LightCoral;
            }

            toggleItem.Checked = toggleState;

            toggleItem.Click += (sender, args) =>
            {
                toggleState = !toggleState;
                toggleItem.BackColor = toggleState ? Color.Green : Color.LightCoral;
                // Passing true re-solves at once, so downstream components get the new value
                // without another trigger.
                ExpireSolution(true);
            };

            menu.Items.Add(toggleItem);
        }


        public override bool Read(GH_IReader reader)
        {
            if (!base.Read(reader))
                return false;

            // The key must match the one used in Write.
            toggleState = reader.GetBoolean("ToggleState");

            return true;
        }
        public override bool Write(GH_IWriter writer)
        {
            if (!base.Write(writer))
                return false;

            writer.SetBoolean("ToggleState", toggleState);

            return true;
        }


        protected override System.Drawing.Bitmap Icon => Properties.Resources.BooleanToggle;
        public override Guid ComponentGuid => new Guid("15B027EB-96EA-43DD-82DF-770C51D65D3E");

    }
}
