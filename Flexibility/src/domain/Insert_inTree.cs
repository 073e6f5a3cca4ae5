using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Flexibility.Properties;
using System.Drawing;

namespace Flexibility.domain
{
    public class Insert_inTree : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Insert_inTree class.
        /// </summary>
        public Insert_inTree() : base("Insert in Tree", "Insert inTree", "Flexibility\n\x0c Insert data branch in Tree", "Flexibility", "Tree")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "T", "Tree", GH_ParamAccess.tree);
            pManager.AddGenericParameter("items", "i", "items", GH_ParamAccess.list);
            pManager.AddIntegerParameter("path", "p", "path", GH_ParamAccess.item,2);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "T", "Tree", GH_ParamAccess.tree);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<IGH_Goo> item = new List<IGH_Goo>();
            GH_Structure<IGH_Goo> tree;
            da.GetDataTree(0, out tree);
            da.GetDataList(1, item);
            int path = 2;
            da.GetData(2, ref path);

            List<object> data = new List<object>();
            foreach (IGH_Goo goo in item) data.Add(goo);     

            DataTree<object> treeO = new DataTree<object>();
            for (int i = 0; i < tree.PathCount; i++)
            {
                // Copies into a DataTree<object> so the output branch can hold the inserted items
                // whatever their type; each original branch keeps its path.
                treeO.AddRange(tree.Branches[i], new GH_Path(tree.Paths[i]));
            }

            // The path integer becomes a one-level path, so the default 2 gives {2}, not a nested
            // path.
            GH_Path Path = new GH_Path(path);
            
            // If the tree already has a branch at this path, the items are appended to the end of
            // that branch rather than replacing it. Otherwise a new branch is created.
            treeO.AddRange(data, Path);

            da.SetDataTree(0, treeO);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Resources.Insert_inTree;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("DE2FC741-EEE2-40A4-A779-ABDDAD3E1D5D"); }
        }
    }
}
