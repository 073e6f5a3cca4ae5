/*
 * Reports what a definition uses by writing into two panels on the active canvas. When Run is
 * true, SolveInstance asks Libraries for the non-core assemblies behind the document's objects and
 * formats them as "Name Version" lines into the formatted field.
 * ShouldRemoveFlexibilityFromPluginsUsed and RemoveFlexibilityLine may then drop the Flexibility
 * line. On every solve CheckCanvas and CheckCanvas2 find panels by nickname, refreshing them or
 * creating them with the Make methods; AnalyzeActiveGhDoc fills the components panel. formatted
 * must be set before CheckCanvas2 reads it.
 */
using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using System.Drawing;
using Flexibility;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

    namespace Flexibility
    {
        public class PluginList : GH_Component
        {
            /// <summary>
            /// Last plug-in list text; it persists across solves, so a solve with Run false still
            /// writes the previous list to the panel.
            /// </summary>
            string formatted;

            public PluginList() : base("PluginList", "PluginList", "Flexibility\n\x0CPlugin List in Panel", "Flexibility", "Action") { }
            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                pManager.AddBooleanParameter("Run", "Run", "Run", GH_ParamAccess.item, false);
                // Defaults to true, so the list hides Flexibility whenever this component is the
                // document's only Flexibility component.
                pManager.AddBooleanParameter("Expect", "Expect", "If true, removes Flexibility from the plugins list if only this component is present.", GH_ParamAccess.item, true);
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

            protected override void SolveInstance(IGH_DataAccess DA)
            {
                bool Run = true;
                DA.GetData("Run", ref Run);

                bool EXPECT = false;
                DA.GetData("Expect", ref EXPECT);

                if (Run == true)
                {
  

                // Only non-core assemblies are listed; the core dictionary is not used here.
                var (corePlugins, plugins) = Libraries();
                List<string> names = new List<string>();
                foreach (GH_AssemblyInfo info in plugins.Values)
                {
                    // Assemblies without a name are left out of the list.
                    if (!string.IsNullOrEmpty(info.Name))
                    {
                        names.Add(info.Name + " " + info.Version);
                    }
                }
                formatted = string.Join("\n", names);


                if (EXPECT == true)
                {

                    if (ShouldRemoveFlexibilityFromPluginsUsed())
                    {
                        formatted = RemoveFlexibilityLine(formatted);
                    }
            }

            // Both panels are refreshed on every solve, outside the Run check.
            CheckCanvas();
            CheckCanvas2();


            }

            }


        /// <summary>
        /// Only the first panel with that nickname is updated; if the user renames it, a new panel
        /// is created on the next solve. Its expiry goes through ScheduleSolution, so it happens in
        /// a following solution rather than inside the one now solving this component.
        /// </summary>
        private void CheckCanvas()
        {
            bool found = false;
            GH_Document doc = Instances.ActiveCanvas.Document;
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                if (obj is GH_Panel panel && panel.NickName == "All Components Used")
                {
                    panel.UserText = AnalyzeActiveGhDoc();
                    doc.ScheduleSolution(1, d => panel.ExpireSolution(false));
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                MakeCompsPanel();
            }
        }
        private void CheckCanvas2()
        {
            bool found = false;
            GH_Document doc = Instances.ActiveCanvas.Document;
            foreach (IGH_DocumentObject obj in doc.Objects)
            {
                if (obj is GH_Panel panel && panel.NickName == "PlugIns Used")
                {
                    panel.UserText = formatted;
                    // This panel is expired at once, within the current solution, unlike the
                    // components panel.
                    panel.ExpireSolution(true);
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                MakePlugInsPanel();
            }
        }



        private void MakeCompsPanel()
        {
            GH_Panel newPanel = new GH_Panel();


            newPanel.Name = "All Components Used";
            newPanel.NickName = "All Components Used";
            newPanel.Description = "All Components Used";
            newPanel.MutableNickName = true;

     
            newPanel.UserText = AnalyzeActiveGhDoc();
            newPanel.Properties.Colour = Color.HotPink;
            newPanel.Properties.Font = new Font("Trebuchet MS", 10f);
            newPanel.Properties.Multiline = false;


            // CreateAttributes must run before Pivot and Bounds are set, since a new panel has no
            // attributes object until then.
            newPanel.CreateAttributes();

            // Pivots at x −345 here and x −690 for the plug-ins panel place the two panels side by
            // side, left of the canvas origin.
            newPanel.Attributes.Pivot = new PointF(-345f, 0f);
            newPanel.Attributes.Bounds = new RectangleF(-330f, 0f, 330f, 450f);

            Instances.ActiveCanvas.Document.AddObject(newPanel, false);


        }


        private void MakePlugInsPanel()
        {
            GH_Panel newPanel = new GH_Panel();


            newPanel.Name = "PlugIns Used";
            newPanel.NickName = "PlugIns Used";
            newPanel.Description = "PlugIns Used";
            newPanel.MutableNickName = true;


            newPanel.UserText = formatted;
            newPanel.Properties.Colour = Color.LightPink;
            newPanel.Properties.Font = new Font("Trebuchet MS", 10f);
            newPanel.Properties.Multiline = false;


            newPanel.CreateAttributes();

            newPanel.Attributes.Pivot = new PointF(-690f, 0f);
            newPanel.Attributes.Bounds = new RectangleF(-330f, 0f, 330f, 150f);

            Instances.ActiveCanvas.Document.AddObject(newPanel, false);


        }

        /// <summary>
        /// Walks the objects of this component's own document (OnPingDocument), whereas the panels
        /// use the active canvas document. Objects are first deduplicated by ComponentGuid so each
        /// object type is resolved once; then each assembly is recorded once by its Id and filed as
        /// core or plug-in by IsCoreLibrary.
        /// </summary>
        public (Dictionary<Guid, GH_AssemblyInfo> CorePlugins, Dictionary<Guid, GH_AssemblyInfo> Plugins) Libraries()
        {
        Dictionary<Guid, GH_AssemblyInfo> corePlugins = new Dictionary<Guid, GH_AssemblyInfo>() { };
        Dictionary<Guid, GH_AssemblyInfo> plugins = new Dictionary<Guid, GH_AssemblyInfo>() { };
            // Used as a set of seen ComponentGuids; the stored string is never read.
            Dictionary<Guid, string> uniqueIds = new Dictionary<Guid, string>() { };

            GH_ComponentServer server = Instances.ComponentServer;

                foreach (IGH_DocumentObject obj in base.OnPingDocument().Objects)
                {
                    Guid id = obj.ComponentGuid;
                    if (uniqueIds.ContainsKey(id))
                    {
                        continue;
                    }
                    else
                    {
                        uniqueIds[id] = "";
                    }

                    // Get assembly library
                    GH_AssemblyInfo info = server.FindAssemblyByObject(obj);



                    // Objects whose assembly the component server cannot find are skipped.
                    if (info == null)
                    {
                        
                        continue;
                    }
                    if (plugins.ContainsKey(info.Id) || corePlugins.ContainsKey(info.Id))
                    {
                        continue;
                    }
                    
                    bool isCoreLibrary = info.IsCoreLibrary;


                    if (isCoreLibrary)
                    {

                        corePlugins[info.Id] = info;

                    }
                    else
                    {

                        plugins[info.Id] = info;

                    }
                   

                }
            return (corePlugins, plugins);
        }

        /// <summary>
        /// True only when exactly one component in the document has the category "Flexibility" and
        /// it carries one of the two names checked; objects that are not IGH_Component, such as
        /// parameters and panels, are ignored. With no document it returns false, so nothing is
        /// removed.
        /// </summary>
        private bool ShouldRemoveFlexibilityFromPluginsUsed()
        {
            GH_Document document = OnPingDocument();
            if (document == null) return false;

            List<IGH_Component> flexibilityComponents = new List<IGH_Component>();
            foreach (IGH_DocumentObject obj in document.Objects)
            {
                if (obj is IGH_Component component)
                {
                    if (component.Category == "Flexibility")
                    {
                        flexibilityComponents.Add(component);
                    }
                }
            }

            if (flexibilityComponents.Count != 1) return false;

            var soleComponent = flexibilityComponents[0];
            return soleComponent.Name == "PluginList" || soleComponent.Name == "Flexibility.Action.PluginList - 1";
        }
        /// <summary>
        /// Splits on any newline style, keeps blank lines, and drops each line whose first space-
        /// or tab-separated token is Flexibility in any letter case: "flexibility 1.0" is removed,
        /// "FlexibilityTools 2.0" is kept. Kept lines are rejoined with "\n" only.
        /// </summary>
        private string RemoveFlexibilityLine(string text)
        {
            // Empty or whitespace-only text is returned unchanged.
            if (string.IsNullOrWhiteSpace(text)) return text;

            var filtered = text
                .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Where(line =>
                {
                    string trimmed = line.Trim();
                    if (string.IsNullOrEmpty(trimmed)) return true;

                    string firstToken = trimmed.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                    if (string.IsNullOrEmpty(firstToken)) return true;

                    return !(string.Equals(firstToken, "Flexibility", StringComparison.OrdinalIgnoreCase)
                          || string.Equals(trimmed, "Flexibility vh", StringComparison.OrdinalIgnoreCase)
                          || trimmed.StartsWith("Flexibility vh ", StringComparison.OrdinalIgnoreCase));
                })
                .ToArray();

            return string.Join("\n", filtered);
        }


        /// <summary>
        /// Counts component instances, not loose parameters or panels, in a three-level map of
        /// category, subcategory and name, creating inner maps on first sight. The report holds a
        /// timestamp line, the current Environment.UserName, the total, and one line per name: two
        /// Addition components in Maths, Operators give "Maths.Operators.Addition - 2".
        /// </summary>
        private string AnalyzeActiveGhDoc()
        {
            int totalCount = 0;
            var categoryDict = new Dictionary<string, Dictionary<string, Dictionary<string, int>>>();

            foreach (IGH_DocumentObject doc in Instances.ActiveCanvas.Document.Objects)
            {
                if (doc is IGH_Component)
                {
                    var component = doc as IGH_Component;
                    string category = component.Category;
                    string subCategory = component.SubCategory;
                    string compName = component.Name;

                    if (!categoryDict.ContainsKey(category))
                        categoryDict[category] = new Dictionary<string, Dictionary<string, int>>();

                    if (!categoryDict[category].ContainsKey(subCategory))
                        categoryDict[category][subCategory] = new Dictionary<string, int>();

                    if (!categoryDict[category][subCategory].ContainsKey(compName))
                        categoryDict[category][subCategory][compName] = 0;

                    categoryDict[category][subCategory][compName]++;
                    totalCount++;
                }
            }


            string userName = System.Environment.UserName;
            string explanation = DateTime.Now.ToString("DATE- yyyy.MM.dd TIME- HH:mmh") + "\n";
                 explanation += "Last saved by - " + userName + "\n";

            explanation += string.Format("Total Components - {0}\n", totalCount);
            foreach (var cat in categoryDict)
            {
                foreach (var subCat in cat.Value)
                {
                    foreach (var comp in subCat.Value)
                    {
                        explanation += string.Format("{0}.{1}.{2} - {3}\n", cat.Key, subCat.Key, comp.Key, comp.Value);
                    }
                }
            }



            return explanation;
        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.versionFlxZ;

        /// <summary>
        /// This fixed GUID identifies the component type in saved definitions, so changing it stops
        /// existing files from finding it.
        /// </summary>
        public override Guid ComponentGuid
            {
                get { return new Guid("4A65E3E1-21A8-4794-8480-422C8D67A545"); }
            }
        
    }
}
