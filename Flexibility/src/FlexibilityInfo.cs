using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace Flexibility


{
    public partial class FlexibilityInfo : GH_AssemblyInfo
    {
        public override string Name => "Flexibility";
        public override Bitmap Icon => Properties.Resources.ehs;

        public override string Description => "By:Taldatra.Mellelor-Flexibility plugin for Grasshopper";

        /// <summary>
        /// This id identifies the assembly to Grasshopper and must stay fixed across builds.
        /// </summary>
        public override Guid Id => new Guid("FD7B1045-DEAE-4DFA-B15A-B2674B331CAE");

        //Return a string identifying you or your company.
        public override string AuthorName => "Taldatra.Mellelor";

        //Return a string representing your preferred contact details.
        public override string AuthorContact => "Taldatra.Mellelor";

        /// <summary>
        /// The version is reported by the assembly info as written here.
        /// </summary>
        public override string Version => "35.6.6";
    }
}
