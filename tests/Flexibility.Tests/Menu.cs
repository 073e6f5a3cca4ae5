using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace Flexibility.Tests
{
    internal static class Menu
    {
        /// <summary>Opens the component's context menu and clicks the item with the text.</summary>
        public static void Click(this GH_Component c, string text)
        {
            var menu = new ContextMenuStrip();
            c.AppendMenuItems(menu);
            menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == text).PerformClick();
        }
    }
}
