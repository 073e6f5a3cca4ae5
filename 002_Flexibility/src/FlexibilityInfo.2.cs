using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper;
using Rhino.Geometry;
namespace Flexibility
{
    /// <summary>
    /// Registers the plug-in assembly with Grasshopper; the Id must stay fixed or saved definitions
    /// lose track of this library.
    /// </summary>
    public class FlexibilityInfo : GH_AssemblyInfo
    {

        public override string Name => "Flexibility";
        public override Bitmap Icon => null;
        public override string Description => "Flexibility";
        public override Guid Id => new Guid("9b40c164-b43d-4545-8c5d-385d30034877");
        public override string AuthorName => "Cynetro";
        public override string AuthorContact => "";
        public override string AssemblyVersion => "35.6.6";
    }

}
