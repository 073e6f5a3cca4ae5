/*
 * Gives Grasshopper the plugin's version string through the partial assembly-info class.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper;
using Rhino.Geometry;
namespace Flexibility
{
    public partial class FlexibilityInfo : GH_AssemblyInfo
    {
        public override string AssemblyVersion => "35.6.6";
    }

}
