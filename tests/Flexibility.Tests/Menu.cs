using Grasshopper.Kernel;

namespace Flexibility.Tests
{
    internal static class Menu
    {
        /// <summary>Opens the component's context menu and clicks the item with the text, as the host's menu= does.</summary>
        public static void Click(this GH_Component c, string text) => FlexibilityHost.Host.Click(c, text);
    }
}
