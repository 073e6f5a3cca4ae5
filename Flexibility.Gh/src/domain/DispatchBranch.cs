/*
 * Grasshopper component that splits an input tree using a list of single-integer paths: matching
 * branches go to Branch, and everything else goes to CullBranch. The tree is copied into a working
 * DataTree, and a second copy serves lookups while paths are removed from the working one. An
 * optional flag renumbers both results.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.domain
{
    public class DispatchBranch : GH_Component
    {
        public DispatchBranch()
          : base("Dispatch Branch 🌿 ", "Dispatch Branch 🌿 ",
            "Flexibility.Gh\n\f DivideBranch", "Flexibility.Gh", "Tree")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Tree", "Tree", "Tree", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("path", "path", "path", GH_ParamAccess.list);
            pManager.AddBooleanParameter("RenumberedData?", "RData?", "RenumberedData", GH_ParamAccess.item, false);

            // Simplify is set on the tree input, so the paths that the integers are matched
            // against are the simplified ones.
            pManager[0].Simplify = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Branch", "Branch", "Branch", GH_ParamAccess.tree);
            pManager.AddGenericParameter("CullBranch", "CullBranch", "CullBranch", GH_ParamAccess.tree);
  

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            GH_Structure<IGH_Goo> t;
            da.GetDataTree(0, out t);
            List<int> Ipath = new List<int>();
            bool RenumForm = false;




            da.GetDataList(1, Ipath);
            da.GetData(2, ref RenumForm);

            DataTree<object> treeValues = new DataTree<object>();

            for (int i = 0; i <t.PathCount; i++)
            {
                treeValues.AddRange(t.Branches[i], new GH_Path(t.Paths[i]));
            }

            DataTree<object> sortedValues = new DataTree<object>();
            // Copy taken before any removal, so lookups still see every branch; if an integer
            // repeats in the path list, its branch is found again and its items are appended to
            // Branch a second time.
            DataTree<object> min=new DataTree<object>(treeValues);
            for (int i = 0; i < Ipath.Count; i++)
            {
                // Each integer forms a one-level path: 3 becomes {3}, so a branch at {0;3} does
                // not match.
                GH_Path path = new GH_Path(Ipath[i]);
                treeValues.RemovePath(path);




                if (min.PathExists(path))
                    sortedValues.AddRange(min.Branch(path), path);
            }

            if (RenumForm)
            {
                treeValues.RenumberPaths();
                sortedValues.RenumberPaths();
            }

            // Output 1 receives the remainder and output 0 receives the selected branches.
            da.SetDataTree(1, treeValues);
            da.SetDataTree(0, sortedValues);

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.divide_branch;



        public override Guid ComponentGuid
        {
            get { return new Guid("984E356D-334D-48FA-8170-39D0F388C7FC"); }
        }


    }
}
