/*
 * Lists the name, nickname and description of compiled Grasshopper components known to the
 * ComponentServer, filtered by tab category and optionally by the component types placed on the
 * active canvas, plus their count. A static snapshot of all compiled component proxies is built
 * lazily and shared by every instance, and filtered results are stored in a static dictionary
 * keyed by the input combination. The Refresh input drops both caches so they are rebuilt from the
 * server in the same solution. Canvas-restricted queries bypass the result cache because their
 * outcome depends on what is currently placed.
 */
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Flexibility.action
{
    /*****************************               Count Component Count Plugin            ******************************/
    public class Countcomponentplugin : GH_Component
    {

        /// <summary>
        /// Filtered lists keyed by BuildCacheKey; the OrdinalIgnoreCase comparer makes
        /// "flexibility" and "Flexibility" share one entry, matching the case-insensitive category
        /// filter.
        /// </summary>
        private static readonly Dictionary<string, List<ComponentInfo>> _resultCache =
            new Dictionary<string, List<ComponentInfo>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Null until EnsureAllComponentsCache fills it, and set back to null by ClearCaches.
        /// </summary>
        private static List<ComponentInfo> _allComponentsCache;
        /// <summary>
        /// Taken around every write to both caches.
        /// </summary>
        private static readonly object CacheLock = new object();

        /// <summary>
        /// Flattened copy of one proxy's description; ComponentType is what ties an entry to
        /// objects on the canvas.
        /// </summary>
        private sealed class ComponentInfo
        {
            public string Name { get; set; }
            public string Nick { get; set; }
            public string Desc { get; set; }
            public string Category { get; set; }
            public Type ComponentType { get; set; }
        }


        public Countcomponentplugin()
          : base("Component plugins", "Components",

                "Flexibility \U000023E9 List of descriptions (name, number,...) of all components of this Category Tab or plugin in Grasshopper",
              "Flexibility",
              "Action") //usually use submenu name of your plugin
        { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Plugin.Name", "P.Name?",
            "Plugin category/tab name. Example: Flexibility",
            GH_ParamAccess.item, "Flexibility");


            pManager.AddBooleanParameter("Current", "Current",
               "Include only components used on the active canvas",
              GH_ParamAccess.item, false); // default

            pManager.AddBooleanParameter("AllComponent", "AllComponent",
               "List all components from all categories/plugins",
              GH_ParamAccess.item, false); // default
            pManager.AddBooleanParameter("Refresh", "R",
                "Rebuild cache from Grasshopper ComponentServer",
                GH_ParamAccess.item, false);

        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("ComponentName", "N",
                  "List of all component names", GH_ParamAccess.list);
            pManager.AddTextParameter("ComponentNickName", "NickN",
                "List of all component nicknames", GH_ParamAccess.list);
            pManager.AddTextParameter("ComponentDescription", "Ds",
                                "List of all component descriptions", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "Count",
                            "Number of listed components", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // inputs received
            string pluginCategory = "Flexibility";
            bool currentOnly=false;
            bool allComponent=false;
            bool refresh=false;

            // initally take value from da
            if (!da.GetData(0, ref pluginCategory))
                return;
            da.GetData(1, ref currentOnly);
            // allComponent is radio for all. if true pluginCategory value is ignored and 
            // take all any plugin or category
            da.GetData(2, ref allComponent);
            da.GetData(3, ref refresh);

            // just in case pluginCategory has space or not etra space  trim (focus of that name only)
            pluginCategory = (pluginCategory ?? string.Empty).Trim();


            // Optional: clear cache if user wants refresh
            if (refresh)
                ClearCaches();



            // descriptions list
            EnsureAllComponentsCache();



            // Stays null unless currentOnly, and only the filter guarded by that flag reads it.
            // With no active canvas the set stays empty, every component is filtered out and Count
            // is 0.
            HashSet<Type> currentComponentTypes = null;
            if (currentOnly)
            {
                currentComponentTypes = new HashSet<Type>();

                GH_Document activeDoc = Instances.ActiveCanvas?.Document;
                if (activeDoc != null)
                {
                    foreach (IGH_DocumentObject obj in activeDoc.Objects)
                    {
                        GH_Component comp = obj as GH_Component;
                        if (comp != null)
                            currentComponentTypes.Add(comp.GetType());
                    }
                }
            }


            // With category "Flexibility" and both flags off, the key is
            // "Flexibility|False|False".
            string cacheKey = BuildCacheKey(pluginCategory, currentOnly, allComponent);
            List<ComponentInfo> resultCached;
            if (!currentOnly && _resultCache.TryGetValue(cacheKey, out resultCached))
            {
                SetOutputs(da, resultCached);
                return;
            }

            IEnumerable<ComponentInfo> query = _allComponentsCache;

            // When allComponent is true the category filter is skipped entirely, although the
            // category still enters the cache key.
            if (!allComponent)
            {
                query = query.Where(x =>
                    string.Equals(x.Category, pluginCategory, StringComparison.OrdinalIgnoreCase));
            }

            if (currentOnly)
            {
                query = query.Where(x =>
                    x.ComponentType != null && currentComponentTypes.Contains(x.ComponentType));
            }

            // ToList materializes the lazy query, so the cached result is a fixed list rather than
            // a filter evaluated again on each read.
            var results = query
                .OrderBy(x => x.Category)
                .ThenBy(x => x.Name)
                .ToList();

            if (!currentOnly)
            {
                lock (CacheLock)
                {
                    _resultCache[cacheKey] = results;
                }
            }

            SetOutputs(da, results);

        }




        private static void EnsureAllComponentsCache()
        {
            // Unlocked fast path; the second check inside the lock keeps two concurrent callers
            // from both building the list.
            if (_allComponentsCache != null)
                return;

            lock (CacheLock)
            {
                if (_allComponentsCache != null)
                    return;

                var list = new List<ComponentInfo>();

                foreach (IGH_ObjectProxy proxy in Instances.ComponentServer.ObjectProxies)
                {
                    if (proxy == null) continue;
                    // Only compiled objects are kept; proxies of any other kind are skipped.
                    if (proxy.Kind != GH_ObjectType.CompiledObject) continue;

                    Type type = proxy.Type;
                    // Abstract types and types not derived from GH_Component, such as plain
                    // parameters, are excluded.
                    if (type == null || !typeof(GH_Component).IsAssignableFrom(type) || type.IsAbstract)
                        continue;


                    list.Add(new ComponentInfo
                    {
                        Name = proxy.Desc?.Name ?? string.Empty,
                        Nick = proxy.Desc?.NickName ?? string.Empty,
                        Desc = proxy.Desc?.Description ?? string.Empty,
                        Category = proxy.Desc?.Category ?? string.Empty,
                        ComponentType = type
                    });
                }

                // Assigned only after the full list is built, so the unlocked check never sees a
                // partial list.
                _allComponentsCache = list;
            }
        }

        private static void ClearCaches()
        {
            lock (CacheLock)
            {
                _allComponentsCache = null;
                // Cached results are cleared as well, since they were derived from the old
                // snapshot.
                _resultCache.Clear();
            }
        }

        private static string BuildCacheKey(string pluginCategory, bool currentOnly, bool allComponent)
        {
            return $"{pluginCategory ?? string.Empty}|{currentOnly}|{allComponent}";
        }

        private static void SetOutputs(IGH_DataAccess da, List<ComponentInfo> components)
        {
            da.SetDataList(0, components.Select(x => x.Name));
            da.SetDataList(1, components.Select(x => x.Nick));
            da.SetDataList(2, components.Select(x => x.Desc));
            // Count is the list size, so it equals the length of each of the three text lists.
            da.SetData(3, components.Count);
        }





        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.food;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("3A5F6CF8-1DE8-7678-AAE4-682612B4D5AC"); }
        }
    }
}
