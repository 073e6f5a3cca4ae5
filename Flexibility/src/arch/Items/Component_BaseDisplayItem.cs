using System.Collections.Generic;
using System.Linq;
using AldaLix;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.arch.Items
{
    /// <summary>
    /// Base of the components whose one output is a display item, which the item hands to the
    /// AldaLix conduit to draw.
    /// </summary>
    public abstract class Component_BaseDisplayItem : Component_AldaLix
    {
        protected Component_BaseDisplayItem(string name, string nickname, string description)
          : base(name, nickname, description, Subcategory.Mat)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Display Item", "Item", "The item drawn in the viewport", GH_ParamAccess.item);
        }

        private IEnumerable<DisplayItem> Items => Params.Output[0].VolatileData.AllData(true).OfType<DisplayItem>();

        /// <summary>Each solution hands the conduit a fresh set of items.</summary>
        protected override void BeforeSolveInstance() => AldaLixInfo.Conduit.Clear(this);

        public override BoundingBox ClippingBox => Items.Aggregate(BoundingBox.Empty, (box, item) => BoundingBox.Union(box, item.Boundingbox));
    }
}
