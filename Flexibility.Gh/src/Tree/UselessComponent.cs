/*
 * Grasshopper component with a variable number of inputs that groups each wired input's items into
 * branches by a shared key list. SolveInstance only reads the sort toggle and the key list and
 * stores them in _key and _sort. AfterSolveInstance then uses them to write output i from input i
 * through SortKey. Input i and output i must stay paired, so creating or removing an input also
 * inserts or removes the output at the same index.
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

namespace Flexibility.Gh.Tree
{
    public class UselessComponent : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Set in SolveInstance and read in AfterSolveInstance. With several branches on the key
        /// input, this holds the keys from the last solve.
        /// </summary>
        List<string> _key;
        bool _sort;


        public UselessComponent()
            : base("Branch by key", "Branch by key", "Flexibility.Gh\n\f Branchby keyList", "Flexibility.Gh", "Tree")
        {
        }




        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("sort", "Sort", "sort key?", GH_ParamAccess.item, true);
            pManager.AddTextParameter("key", "key", "key", GH_ParamAccess.list);
            // The key and List inputs keep fixed nicknames, while inputs added later get
            // MutableNickName = true.
            Params.Input[1].MutableNickName = false;
            Params.Input[1].Optional = false;

            pManager.AddGenericParameter("List", "List", "List", GH_ParamAccess.list);
            Params.Input[2].MutableNickName = false;
            Params.Input[2].Optional = true;


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("none", "none", "none", GH_ParamAccess.list);
            pManager.AddGenericParameter("key", "key", "key", GH_ParamAccess.list);
            pManager.AddGenericParameter("List", "List", "List", GH_ParamAccess.list);


        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<string> key = new List<string>();
            bool sort = true;
            DA.GetData(0, ref sort);
            DA.GetDataList(1, key);
            // These lists are not kept. AfterSolveInstance reads each input's volatile data
            // directly.
            for (int i = 2; i < base.Params.Input.Count; i++)
            {
                List<object> values = new List<object>();
                DA.GetDataList(i, values);
            }
            _key = key;
            _sort = sort;
        }

        protected override void AfterSolveInstance()
        {
            // Starts at 1, so the key input is grouped by itself into output 1. Output 0 gets no
            // data in this method.
            for (int i = 1; i < base.Params.Input.Count; i++)
            {
                if (base.Params.Input[i].SourceCount != 0)
                {
                    base.Params.Output[i].ClearData();
                    // AllData(false) flattens every branch of input i, nulls included, so its j-th
                    // item pairs with key[j] regardless of its original branch.
                    base.Params.Output[i].AddVolatileDataTree(SortKey(_key, Params.Input[i].VolatileData.AllData(false).ToList(), _sort));
                }
            }
        }
#region IGH_VariableParameterComponent

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;

            // Index 0 is the sort toggle and index 1 the key list; both stay fixed. Inputs may be
            // added only after them.
            if (index <= 1) return false;

            return true;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;

            // Only the sort toggle is protected here; the key input and any later input may be
            // removed.
            if (index == 0) return false;

            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            Params.OnParametersChanged();
            // Picks a letter not already used as a nickname among the current inputs.
            var nickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Params.Input);
            // Inserts an output at the same index as the new input, which keeps input i paired
            // with output i for AfterSolveInstance.
            Params.RegisterOutputParam(new Param_GenericObject
            {
                Name = nickName,
                NickName = nickName,
                Description = nickName,
                Access = GH_ParamAccess.item
            }, index);
            return new Param_GenericObject
            {
                Name = nickName,
                NickName = nickName,
                Description = nickName,
                MutableNickName = true,
                Optional = true,
                Access = GH_ParamAccess.list
            };
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Removes the output at the same index as the removed input to keep the pairing
            // aligned.
            Params.UnregisterOutputParameter(Params.Output[index]);
            return true;
        }

        public void VariableParameterMaintenance()
        {
        }

        #endregion
        /// <summary>
        /// Puts data[j] on branch {i}, where i is the position of key[j] among the distinct keys,
        /// sorted ordinally if requested. For example, keys [b, a, b] with data [1, 2, 3] and sort
        /// on give {0}:[2] and {1}:[1, 3]. Keys beyond the end of data are skipped.
        /// </summary>
        public static IGH_Structure SortKey(List<string> key, List<IGH_Goo> data, bool sort)
        {
            // Union of the list with itself yields the distinct keys in first-seen order, so [b,
            // a, b] gives [b, a].
            var groups = key.Union(key).ToList();
            // List.Sort with no comparer uses the default string comparer. Without sorting, branch
            // numbers follow first appearance: [b, a, b] would put b on {0} and a on {1}.
            if (sort) groups.Sort();
            GH_Structure<IGH_Goo> ret = new GH_Structure<IGH_Goo>();
            for (int i = 0; i < groups.Count; i++)
            {
                // Scans the whole key list once per distinct key. Items keep their input order
                // within each branch.
                for (int j = 0; j < key.Count && j < data.Count; j++)
                    if (key[j] == groups[i]) ret.Append(data[j], new GH_Path(i));
            }
            return ret;
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.Sort_ket_sep;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("8CA4BBD4-AC9A-41DC-95D9-3F7E3117876B"); }
        }

    }
}
