/*
 * Grasshopper component that filters a list of strings down to those containing a search string,
 * and outputs the matches together with their original positions. The two outputs are parallel
 * lists, so the k-th index belongs to the k-th matching text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace Flexibility.Action
{
    public class Find_Text : GH_Component
    {
        public Find_Text()
          : base("Find Text", "Find Text", "Flexibility\n\f Find List of texts containing the search string", "Flexibility", "Action")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text List", "T", "List of text strings to search in", GH_ParamAccess.list);
            pManager.AddTextParameter("Find", "F", "Text to find", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Ignore Case", "IC", "Ignore case in the search", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Matching Texts", "Texts", "List of texts containing the search string", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "Indices", "Indices of the matching texts", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> textList = new List<string>();
            string findText = string.Empty;
            bool ignoreCase = false;

            // If any input yields no data, the solve returns early and both outputs stay unset.
            if (!DA.GetDataList(0, textList)) return;
            if (!DA.GetData(1, ref findText)) return;
            if (!DA.GetData(2, ref ignoreCase)) return;

            List<int> matchingIndices = new List<int>();
            List<string> matchingTexts = new List<string>();

            for (int i = 0; i < textList.Count; i++)
            {
                // Ignoring case uses an ordinal case-insensitive search; otherwise Contains
                // compares case-sensitively. For ["Wall", "wallpaper", "Door"] and "wall", the
                // first finds indices 0 and 1, the second only 1. An empty search string matches
                // every item.
                bool isMatch = ignoreCase
                    ? textList[i].IndexOf(findText, StringComparison.OrdinalIgnoreCase) >= 0
                    : textList[i].Contains(findText);

                if (isMatch)
                {
                    // Recording i rather than a match counter keeps each index pointing into the
                    // input list.
                    matchingIndices.Add(i);
                    matchingTexts.Add(textList[i]);
                }
            }

            DA.SetDataList(0, matchingTexts);
            DA.SetDataList(1, matchingIndices);
        }

        protected override Bitmap Icon => Properties.Resources.findText;

        public override Guid ComponentGuid => new Guid("DB3E8399-A182-414C-8514-D3BD11F03D38");
    }
}
