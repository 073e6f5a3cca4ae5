/*
 * Grasshopper component that lists the installed font families and can also pick one by index or
 * filter them by a name fragment. Names are read from InstalledFontCollection on each solve, and
 * the full list always goes to the first output. The index and name inputs each drive their own
 * output, and only when a value is supplied.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using Grasshopper.Kernel;

namespace Flexibility.Action
{
    public class Font : GH_Component
    {
        public Font()
          : base("Font", "Font", "Flexibility\n\f Font List of Windows", "Flexibility", "Action")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index Font", "index F", "Index for select Font From List", GH_ParamAccess.item);
            pManager[0].Optional = true;
            pManager.AddTextParameter("Name", "Name", "Name to search in font list", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Font Names", "List", "List of all installed font names", GH_ParamAccess.list);
            pManager.AddTextParameter("Font", "Font", "Font index selection", GH_ParamAccess.list);
            pManager.AddTextParameter("iFont", "iFont", "Fonts matching the search name", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int index = 0;
            string searchName = string.Empty;

            // The GetData results record whether each optional input has a value, which decides
            // whether its output is set at all.
            bool hasIndex = DA.GetData(0, ref index);
            bool hasName = DA.GetData(1, ref searchName);

            InstalledFontCollection fontsCollection = new InstalledFontCollection();
            FontFamily[] fontFamilies = fontsCollection.Families;

            List<string> fontNames = new List<string>();
            List<string> filteredFonts = new List<string>();

            foreach (FontFamily fontFamily in fontFamilies)
            {
                fontNames.Add(fontFamily.Name ?? "");
            }

            DA.SetDataList(0, fontNames);

            if (hasIndex)
            {
                // The index refers to the same array the List output is built from, so index 0
                // returns the first name in that list. An out-of-range index leaves the Font
                // output unset and raises a warning.
                if (index >= 0 && index < fontFamilies.Length)
                {
                    DA.SetData(1, fontFamilies[index].Name ?? "");
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Index is out of range.");
                }
            }

            if (hasName)
            {
                foreach (string name in fontNames)
                {
                    // Case-insensitive substring match: a fragment such as "sans" keeps any name
                    // containing "Sans". An empty search text keeps every name.
                    if (name.IndexOf(searchName, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        filteredFonts.Add(name);
                    }
                }

                DA.SetDataList(2, filteredFonts);
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.FontYZ;

        public override Guid ComponentGuid => new Guid("2E483A80-1770-426F-AAF1-8C6108D2D547");
    }
}
