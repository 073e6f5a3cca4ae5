using Flexibility.arch;
using Grasshopper;
using Grasshopper.Kernel;

namespace AldaLix
{
    public class AldaLixInfo : GH_AssemblyInfo
    {
        /// <summary>
        /// The assembly reports itself as "Flexibility", the same string the components use as
        /// their tab category.
        /// </summary>
        public override string Name => "Flexibility";

        /// <summary>
        /// Conduit object used to display objects in the Viewports.
        /// </summary>
        internal static readonly AldaLixConduit Conduit = new AldaLixConduit { Enabled = true };
    }
}
