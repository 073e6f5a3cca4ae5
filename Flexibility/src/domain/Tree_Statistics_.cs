using System;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Flexibility.Properties;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Runtime.InteropServices;
using Grasshopper.Kernel.Special;
using System.Collections.Generic;

// In order to load the result of this wizard, you will also need to
// add the output bin/ folder of this project to the list of loaded
// folder in Grasshopper.
// You can use the _GrasshopperDeveloperSettings Rhino command for that.

namespace Flexibility.domain
{
    public class Tree_Statistics_ : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Tree_Statistics_()
          : base("Tree Statistics", "Tree Statistics",
              "Flexibility\n\x0c Tree Statistics+ ",
              "Flexibility", "Tree") {}


        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("tree", "t", "t", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("RenumberedData?", "RData?","RenumberedData",GH_ParamAccess.item,false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("itemCount", "i-Count", "itemCount", GH_ParamAccess.item);
            pManager.AddGenericParameter("BranchCount", "B-Count", "BranchCount", GH_ParamAccess.item);
            pManager.AddGenericParameter("Paths", "PathsC", "P-Count", GH_ParamAccess.list);
            pManager.AddTextParameter("Topolog", "Topo", "Topolog", GH_ParamAccess.item);
            pManager.AddGenericParameter("lenghtbranch", "len-b", "lenghtbranch", GH_ParamAccess.list);
            pManager.AddGenericParameter("RenumberedTree", "RTree", "RenumberedTree", GH_ParamAccess.tree);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_Goo> tree;
            DA.GetDataTree(0, out tree);

            DataTree<object> data = new DataTree<object>();

            // When false, the data tree below is never filled, so the RenumberedTree output stays
            // empty.
            bool rData = false;

            DA.GetData(1, ref rData);

            int itemCount = 2;
            // dynamic lets each of the two cases below assign its own results before the shared
            // SetData calls.
            dynamic BranchCount;
            dynamic path;
            dynamic topo;
            dynamic lb;

            if (rData)
            {
                for (int i = 0; i < tree.PathCount; i++)
                {
                    data.AddRange(tree.Branches[i], new GH_Path(tree.Paths[i]));
                }

                // Paths become {0}, {1}, {2}, ... in branch order, so {0;3} and {1;0} turn into
                // {0} and {1}. Item and branch counts stay the same; only paths and topology
                // change.
                data.RenumberPaths();

                // Overwrites the initial 2, as the other case does, so that starting value is
                // never output.
                itemCount = data.DataCount;
                BranchCount = data.Branches.Count;
                path = data.Paths;
                topo = data.TopologyDescription;

                List<object> Lenght = new List<object>();
                // One length per branch, in the same order as the Paths output, so index i in both
                // refers to the same branch.
                for (int i = 0; i < BranchCount; i++)
                {
                    Lenght.Add(data.Branches[i].Count);
                }
                lb = Lenght;

            }
            else
            {
                itemCount = tree.DataCount;
                BranchCount = tree.Branches.Count;
                path = tree.Paths;
                topo = tree.TopologyDescription;

                List<object> Lenght = new List<object>();
                for (int i = 0; i < BranchCount; i++)
                {
                    Lenght.Add(tree.Branches[i].Count);
                }
                lb = Lenght;
            }
            

            DA.SetData(0, itemCount);
            DA.SetData(1, BranchCount);
            DA.SetDataList(2, path);
            DA.SetData(3, topo);
            DA.SetDataList(4, lb);
            DA.SetDataTree(5, data);


        }

        /// <summary>
        /// Builds a new tree without empty branches, null items or invalid items, and numbers the
        /// kept branches {0}, {1}, ... in order. For example, an empty {0;0} and a {0;1} holding
        /// two valid items give a single branch {0}. The input tree is not modified.
        /// </summary>
        public GH_Structure<T> CleanTree<T>(GH_Structure<T> tree) where T : IGH_Goo
        {
            var clone = new GH_Structure<T>();
            int pathIndex = 0;

            for (int i = 0; i < tree.PathCount; i++)
            {
                var list = tree.Branches[i];

                if (list.Count == 0)
                    continue;

                // Copies the branch so RemoveAll does not change the branch in the source tree.
                list = new List<T>(list);
                // Nulls must go first, because the IsValid check in the next step would throw on a
                // null item.
                list.RemoveAll(goo => goo == null);
                list.RemoveAll(goo => !goo.IsValid);

                // A branch that held only null or invalid items is dropped as well, and it takes
                // no path index.
                if (list.Count == 0)
                    continue;

                clone.AppendRange(list, new GH_Path(pathIndex++));
            }

            return clone;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Resources.TreeStatistics;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("24707A2C-A69B-4616-92BB-908321A7CC19"); }
        }
    }
}
