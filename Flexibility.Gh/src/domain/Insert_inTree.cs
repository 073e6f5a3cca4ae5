/*
 * Grasshopper component that copies an input tree and adds a list of items at a one-level path
 * given by an integer, then outputs the result. Items are read as generic goo and copied into a
 * plain object list before they are added.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Data;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;

namespace Flexibility.Gh.domain
{
    public class Insert_inTree : GH_Component
    {
        public Insert_inTree()
          : base("Insert inTree", "Insert inTree",
            "Flexibility.Gh\n\f Insert data branch in Tree", "Flexibility.Gh", "Tree")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "Tree", "Tree", GH_ParamAccess.tree);
            pManager.AddGenericParameter("items", "items", "items", GH_ParamAccess.list);
            // Defaults to 2, so when this input is unset the items go to branch {2}.
            pManager.AddIntegerParameter("path", "path", "path", GH_ParamAccess.item, 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("Tree", "Tree", "Tree", GH_ParamAccess.tree);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<IGH_Goo> items = new List<IGH_Goo>();
            GH_Structure<IGH_Goo> tree;
            da.GetDataTree(0, out tree);
            da.GetDataList(1, items);
            int path = 2;
            da.GetData(2, ref path);
            List<object> Items = new List<object>();


            foreach (IGH_Goo r in items) Items.Add(r);


            DataTree<object> Values = new DataTree<object>();
            for (int i = 0; i < tree.PathCount; i++)
            {
                Values.AddRange(tree.Branches[i], new GH_Path(tree.Paths[i]));
            }
            GH_Path pp = new GH_Path(path);



            // If the tree already has this path, the items are appended after its existing items;
            // otherwise a new branch is created. For example, path 5 on a tree with {0} and {1}
            // adds {5}.
            Values.AddRange(Items, pp);
            da.SetDataTree(0, Values);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Insert_inTree;

        public override Guid ComponentGuid => new Guid("DE2FC741-EEE2-40A4-A779-ABDDAD3E1D5D");
    }
}
