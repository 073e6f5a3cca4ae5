/*
 * Grasshopper component that pulls chosen branches out of a data tree. Every branch is first
 * copied into cull. For each requested index n, the path {n} is removed from cull and, if it
 * existed, copied into branch from an untouched copy. Both trees can then be renumbered, and
 * output 0 carries the picked branches while output 1 carries the rest.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Flexibility.domain
{
    public class DispatchBranch :
        GH_Component
    {
        public DispatchBranch() : base("Dispatch Branch 🌿 ", "Dispatch Branch 🌿 ",
            "Flexibility\n\u000C DivideBranch", "Flexibility", "Tree")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            //1
            pManager.AddGenericParameter("Tree", "T", "Tree", GH_ParamAccess.tree);
            //2
            pManager.AddIntegerParameter("path", "p", "path", GH_ParamAccess.list, 0);
            //3
            pManager.AddBooleanParameter("RenumberedData?", "RD?",
                "RenumberedData", GH_ParamAccess.item, false);

            // Simplify strips shared leading path indices, so a tree like {0;0},{0;1} arrives as
            // {0},{1} and can match the single-index paths built below.
            pManager[0].Simplify = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            //1
            pManager.AddGenericParameter("Branch", "B", "Branch", GH_ParamAccess.tree);
            //2
            pManager.AddGenericParameter("CullBranch", "Cl", "CullBranch", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            //1
            GH_Structure<IGH_Goo> tree;
            da.GetDataTree(0, out tree);
            //2
            List<int> indices = new List<int>();
            //3
            bool renumber = false;

            da.GetDataList(1, indices);
            da.GetData(2, ref renumber);

            DataTree<object> cull = new DataTree<object>();
            DataTree<object> branch;

            for (int i = 0; i < tree.PathCount; i++)
            {
                cull.AddRange(tree.Branches[i], new GH_Path(tree.Paths[i]));
            }

            branch = new DataTree<object>();
            // build is a snapshot taken before any removal, so branch can still find paths already
            // deleted from cull, e.g. on a repeated index.
            DataTree<object> build = new DataTree<object>(cull);
            for (int i = 0; i < indices.Count; i++)
            {
                // Only one-level paths {n} can match; indices with no such path are ignored, and a
                // repeated index adds that branch's items again.
                GH_Path path = new GH_Path(indices[i]);
                cull.RemovePath(path);
                if (build.PathExists(path))
                    branch.AddRange(build.Branch(path), path);
            }

            if (renumber)
            {
                cull.RenumberPaths();
                branch.RenumberPaths();
            }

            da.SetDataTree(1, cull);
            da.SetDataTree(0, branch);
        }
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.divide_branch;

        public override Guid ComponentGuid
        {
            get { return new Guid("984E356D-334D-48FA-8170-39D0F388C7FC"); }
        }
    }
}
