/*
 * Registers the plugin assembly with Grasshopper and supplies the name, icon, description and
 * author fields that Grasshopper displays for it.
 */
using System;

using Grasshopper.Kernel;

namespace Flexibility.Gh
{
    public class Flexibility_GhInfo : GH_AssemblyInfo
    {
        public override string Name => "Flexibility.Gh-by Taldatra";

        public override System.Drawing.Bitmap Icon => global::Flexibility.Gh.Properties.Resources.ehs;

        public override string Description => "taldatra-Flexibility.Gh ";

        /// <summary>
        /// Fixed identifier for this assembly; changing it makes Grasshopper treat the plugin as a
        /// different one.
        /// </summary>
        public override Guid Id => new Guid("FD7B1045-DEAE-4DFA-B15A-B2674B331CAE");

        public override string AuthorName => "taldatra";

        public override string AuthorContact => "taldatra";
    }
}
