using Flexibility.arch.Items;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace Flexibility.Mat
{
    /// <summary>
    /// Builds a point display item from a location, colour, marker size, marker style and draw
    /// priority.
    /// </summary>
    public class Component_PointDisplayItem : Component_BaseDisplayItem
    {

        public Component_PointDisplayItem()
          : base("Point Preview", "Pts Prv", "Point Display Item. Includes 3 components from ArchVision (LGPL-3.0).")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Target Point", "Pt", "The point location to be displayed", GH_ParamAccess.item);
            pManager.AddColourParameter("Display Colour", "Col", "Colour applied to the point marker", GH_ParamAccess.item, Color.White);
            pManager.AddNumberParameter("Marker Size", "Rad", "The display radius (or size) of the point marker", GH_ParamAccess.item, 5);
            // Style is an integer with one named value per PointStyle member, so the right-click
            // menu lists every style the display supports.
            Param_Integer param_Integer = (Param_Integer)pManager[pManager.AddIntegerParameter("Marker Style", "Sty", "The shape/style used to display the point", GH_ParamAccess.item, 4)];
            Array values = Enum.GetValues(typeof(PointStyle));
            string[] names = Enum.GetNames(typeof(PointStyle));
            for (int i = 0; i < values.Length; i++)
            {
                param_Integer.AddNamedValue(names[i], (int)values.GetValue(i));
            }
            // Boolean input, even though its description talks about numeric levels; it maps to
            // priority 0 or 1.
            pManager.AddBooleanParameter("Draw Priority", "Lvl", "Render priority level; higher numbers draw above lower ones", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            Grasshopper.Kernel.Types.GH_Point point = null;
            Color colour = new Color();
            double size = 0;
            int pStyle = 0;
            bool drawPriority = false;

            DA.GetData<Grasshopper.Kernel.Types.GH_Point>(0, ref point);
            DA.GetData<Color>(1, ref colour);
            DA.GetData(2, ref size);
            DA.GetData(3, ref pStyle);
            DA.GetData(4, ref drawPriority);

            // The integer is cast without a range check, so a value outside PointStyle still
            // becomes a style. The message shows its name, or the number when it has none.
            PointStyle pointStyle = (PointStyle)pStyle;
            base.Message = pointStyle.ToString();
            int priority = 0;


            if (drawPriority == true)
                priority = 1;
            else
                priority = 0;

            // Output 0 is written, yet no output is registered here; the base display-item class
            // has to supply it.
            DA.SetData(0, new PointDisplayItem(this, point, colour, (PointStyle)pStyle, (float)size, priority));
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;




        /// <summary>
        /// Returns the Icon (24x24 pixels) for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Point_Display_Item;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("BEBECEE7-2FA7-474B-B377-77D877E6B1AA"); }
        }
    }
}
