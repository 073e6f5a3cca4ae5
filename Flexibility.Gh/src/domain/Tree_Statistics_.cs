/*
 * Grasshopper component that reports statistics for a data tree: item count, branch count, paths,
 * topology text and the length of each branch. When the boolean input is true, it first copies the
 * tree into a DataTree with renumbered paths, then reports on and outputs that copy. Otherwise it
 * reports on the input tree and the last output is an empty tree. CleanTree returns a copy without
 * empty branches or null and invalid items, with paths renumbered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Flexibility.Gh.Properties;


namespace Flexibility.Gh.domain
{



   public class Tree_Statistics_ : GH_Component
    {


        public Tree_Statistics_()
          : base("Tree Statistics", "Tree Statistics", "Flexibility.Gh\n\f Tree Statistics+ ", "Flexibility.Gh", "Tree")
        {
        }



        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("tree", "t", "t", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("RenumberedData?", "RData?", "RenumberedData", GH_ParamAccess.item, false);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("itemCount", "itemCount", "itemCount", GH_ParamAccess.item);
            pManager.AddGenericParameter("BranchCount", "BranchCount", "BranchCount", GH_ParamAccess.item);
            pManager.AddGenericParameter("Paths", "itemCount", "itemCount", GH_ParamAccess.list);
            pManager.AddTextParameter("Topolog", "Topolog", "Topolog", GH_ParamAccess.item);
            pManager.AddGenericParameter("lenghtbranch", "lenghtbranch", "lenghtbranch", GH_ParamAccess.list);
            pManager.AddGenericParameter("RenumberedTree", "RenumberedTree", "RenumberedTree", GH_ParamAccess.tree);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            GH_Structure<IGH_Goo> tree1;
            DA.GetDataTree(0, out tree1);


            DataTree<object> RTree = new DataTree<object>();

            bool RenumberedData_ = false;
            DA.GetData(1, ref RenumberedData_);

            // This starting value is overwritten in both branches below.
            int ItemCount = 2;
            // Declared dynamic so the same variables can hold values from either GH_Structure or
            // DataTree.
            dynamic BranchCount, Paths, Topolog, lenghtbranch;

            if (RenumberedData_)
            {



                for (int i = 0; i < tree1.PathCount; i++)
                    RTree.AddRange(tree1.Branches[i], new GH_Path(tree1.Paths[i]));
                // Replaces the copied paths with sequential ones, keeping branch order. The
                // statistics below therefore describe the renumbered tree.
                RTree.RenumberPaths();


                ItemCount = RTree.DataCount;
                BranchCount = RTree.Branches.Count;
                Paths = RTree.Paths;
                Topolog = RTree.TopologyDescription;
                var _output = new List<object>();
                var j = 0;
                // BranchCount was just set to RTree.Branches.Count, so j visits each branch once.
                while (j < BranchCount)
                {
                    _output.Add(RTree.Branches[j].Count);
                    j++;
                }
                lenghtbranch = _output;
            }
            else
            {
                ItemCount = tree1.DataCount;
                BranchCount = tree1.Branches.Count;
                Paths = tree1.Paths;
                Topolog = tree1.TopologyDescription;

                var _output = new List<object>();
                for (int i = 0; i < BranchCount; i++)
                    _output.Add(tree1.Branches[i].Count);

                lenghtbranch = _output;
            }

            DA.SetData(0, ItemCount);
            DA.SetData(1, BranchCount);
            DA.SetDataList(2, Paths);
            DA.SetData(3, Topolog);
            DA.SetDataList(4, lenghtbranch);
            // RTree stays empty when the renumber toggle is false.
            DA.SetDataTree(5, RTree as IGH_DataTree);


        }
        public GH_Structure<T> CleanTree<T>(GH_Structure<T> tree) where T : IGH_Goo
        {
            GH_Structure<T> tempTree = new GH_Structure<T>();

            int pathIndex = 0;
            for (int i = 0; i < tree.PathCount; i++)
            {
                List<T> branch = tree.Branches[i];

                // Empty branches are skipped before any copy is made.
                if (branch.Count == 0) continue;

                // Copies the branch so RemoveAll does not change the input tree's own list.
                branch = new List<T>(branch);
                // Nulls are removed first because the IsValid check on the next line would fail on
                // a null item.
                branch.RemoveAll(goo => goo == null);
                branch.RemoveAll(goo => !goo.IsValid);

                // Branches emptied by filtering are dropped and pathIndex advances only for kept
                // ones. For example, {0;0}:[a], {0;1}:[], {0;2}:[null, b] becomes {0}:[a],
                // {1}:[b].
                if (branch.Count == 0) continue;

                tempTree.AppendRange(branch, new GH_Path(pathIndex++));
            }
            return tempTree;
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Gh.Properties.Resources.TreeStatistics; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("24707A2C-A69B-4616-92BB-908321A7CC19"); }
        }

    }
}
