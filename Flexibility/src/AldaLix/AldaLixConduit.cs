using System.Collections.Generic;
using System.Linq;
using Flexibility.arch.Items;
using Grasshopper.Kernel;
using Rhino.Display;

namespace AldaLix
{
    /// <summary>
    /// Draws the display items the components hand it, each component's latest ones: those with a
    /// higher priority after the others and above the scene.
    /// </summary>
    public class AldaLixConduit : DisplayConduit
    {
        private readonly Dictionary<IGH_Component, List<DisplayItem>> _items = new Dictionary<IGH_Component, List<DisplayItem>>();

        /// <summary>Forgets the items the component handed on before.</summary>
        public void Clear(IGH_Component owner) => _items.Remove(owner);

        public void Add(IGH_Component owner, DisplayItem item)
        {
            if (!_items.TryGetValue(owner, out var list)) _items[owner] = list = new List<DisplayItem>();
            list.Add(item);
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            foreach (var item in _items.Where(kv => !kv.Key.Hidden && !kv.Key.Locked).SelectMany(kv => kv.Value).OrderBy(i => i.Priority))
            {
                if (item.Priority > 0) e.Display.PushDepthTesting(false);
                item.Draw(e.Display);
                if (item.Priority > 0) e.Display.PopDepthTesting();
            }
        }
    }
}
