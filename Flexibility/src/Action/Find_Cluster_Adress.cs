/*
 * Outputs one text line for each selected object in the document hosting this component, giving
 * its nickname, name, category and subcategory, which show the tab and panel the object belongs
 * to.
 */
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Flexibility.action
{
    public class Find_Cluster_Adress : GH_Component
    {
        public Find_Cluster_Adress()
          : base("Find Cluster Adress", "Find Cluster",
                "Flexibility\n\f Find Cluster Adress",
            "Flexibility", "Action") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Nessun input
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Adress", "Adress",
              "Adress of Cluster", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {

            GH_Document doc = OnPingDocument();

            // Only objects whose canvas attributes are selected are listed, so with nothing
            // selected the output is empty. Each line reads as "NickName (Name) | Category >
            // SubCategory".
            var list = doc.Objects
                    .Where(o => o.Attributes.Selected)
                    .Select(o =>
                        $"{o.NickName} " +
                        $"({o.Name}) | {o.Category} > {o.SubCategory}")
                    .ToList();

            da.SetDataList(0, list);
        }


        /// <summary>
        /// Returns the hosting document's objects as an array, or an empty array when the component
        /// has no document.
        /// </summary>
        private IGH_DocumentObject[] AllCanvasObjects()
        {
            GH_Document activedoc = OnPingDocument();
            if (activedoc == null)
                return new IGH_DocumentObject[0];

          return activedoc.Objects.ToArray();

        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.findCluster;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("0FEF0599-2B3C-46B3-B42C-7688C20336B0"); }
        }
    }
}
