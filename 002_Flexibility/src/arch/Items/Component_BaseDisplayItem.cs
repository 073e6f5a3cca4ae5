using System.Collections.Generic;
using System.Linq;
using AldaLix;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;

namespace Flexibility.arch.Items
{
    /// <summary>
    /// Base of the components whose one output is a display item: the items it holds are drawn in
    /// the viewport, those with a higher priority after the others and above the scene.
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

        public override BoundingBox ClippingBox => Items.Aggregate(BoundingBox.Empty, (box, item) => BoundingBox.Union(box, item.Boundingbox));

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (var item in Items.OrderBy(i => i.Priority))
            {
                if (item.Priority > 0) args.Display.PushDepthTesting(false);
                item.Draw(args.Display);
                if (item.Priority > 0) args.Display.PopDepthTesting();
            }
        }
    }
}
