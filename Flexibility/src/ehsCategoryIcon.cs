/*
 * Registers the Flexibility category's ribbon icon and the symbol 'F' before components load, then
 * lets loading continue.
 */
using Grasshopper.Kernel;

namespace Flexibility
{
    public class ehsCategoryIcon : GH_AssemblyPriority
    {
        public override GH_LoadingInstruction PriorityLoad()
        {
            Grasshopper.Instances.ComponentServer.AddCategoryIcon("Flexibility", Flexibility.Properties.Resources.ehs);
            Grasshopper.Instances.ComponentServer.AddCategorySymbolName("Flexibility", 'F');
            return GH_LoadingInstruction.Continue;
        }
    }
}
