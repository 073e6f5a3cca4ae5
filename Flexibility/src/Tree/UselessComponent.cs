using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Flexibility.Properties;


namespace Flexibility.Tree
{
    /// <summary>
    /// Component to group list items into branches by key.
    /// </summary>
    public class UselessComponent : GH_Component, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Initializes a new instance of the UselessComponent class.
        /// </summary>
        public UselessComponent()
          : base("Branch by key", "Branch by key",
              "Flexibility\n\x0c Branchby keyList",
              "Flexibility", "Tree")
        {
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("sort", "S?", "sort key?", GH_ParamAccess.item, true);
            pManager.AddTextParameter("key", "k", "key", GH_ParamAccess.list);
            pManager[1].MutableNickName = false;
            pManager[1].Optional = false;
            pManager.AddGenericParameter("List", "List", "List", GH_ParamAccess.list);
            pManager[2].MutableNickName = false;
            pManager[2].Optional = true;
            
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("none", "_", "none", GH_ParamAccess.list);
            pManager.AddGenericParameter("key", "k", "key", GH_ParamAccess.list);
            pManager.AddGenericParameter("List", "L", "List", GH_ParamAccess.list);
        }

        private List<string> _key;
        private bool _sort;

        protected override void SolveInstance(IGH_DataAccess da)
        {
            
            List<string> key = new List<string>();
            bool sort = true;

            da.GetData(0, ref sort);
            da.GetDataList(1, key);
            // Inputs from index 2 on are only read here. The grouping uses their volatile data in
            // AfterSolveInstance.
            for (int i = 2;i < Params.Input.Count; i++)
            {
                List<object> data = new List<object>();
                da.GetDataList(i, data);
            }
           
            
            // Stored in fields so AfterSolveInstance can group every input with the key from the
            // last solve.
            _key = key;
            _sort = sort;
        }


        protected override void AfterSolveInstance()
        {
            // Output i is filled from input i. Input 1 is the key itself, so output 1 holds the
            // keys grouped by their own value. Output 0 is never filled.
            for (int i = 1; i < Params.Input.Count; i++)
            {
                if (Params.Input[i].SourceCount != 0)
                {
                    Params.Output[i].ClearData();
                    // Each connected input is flattened into one list without nulls, so items
                    // match keys by position across all of its branches.
                    Params.Output[i].AddVolatileDataTree(SortKey(_key, Params.Input[i].VolatileData.AllData(false).ToList(),_sort));
                }
            }
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Outputs only change together with inputs, through CreateParameter and
            // DestroyParameter, so their indices stay paired.
            if (side == GH_ParameterSide.Output) return false;

            // Index 0 holds the sort toggle and index 1 the key list; both must stay first.
            if (index <= 1) return false;

            return true;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;

            if (index == 0) return false;

            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            Params.OnParametersChanged();

            // The nickname is a letter that no current input uses yet. The output and the new
            // input get the same name.
            string variableName = GH_ComponentParamServer.InventUniqueNickname("ABCDEFGHIJKLMNOPQRSTUVWXYZ", Params.Input);
            // Registers the matching output at the same index, so input i keeps feeding output i.
            Params.RegisterOutputParam(new Param_GenericObject { Name = variableName, NickName = variableName, Description = variableName, Access = GH_ParamAccess.item }, index);
            Param_GenericObject _param = new Param_GenericObject { Name = variableName, NickName = variableName, Description = variableName, MutableNickName = true, Optional = true, Access = GH_ParamAccess.list };
            
            

            return _param;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // Removes the paired output so the input and output indices stay aligned.
            Params.UnregisterOutputParameter(Params.Output[index]);
            return true;
        }

        public void VariableParameterMaintenance()
        {
        }

        /// <summary>
        /// Groups data by key position. For key [b, a, b], data [x, y, z] and sort = true, the
        /// result is {0}: y and {1}: x, z. Keys beyond the end of data are skipped.
        /// </summary>
        public static IGH_Structure SortKey(List<string> key, List<IGH_Goo> data, bool sort)
        {
            // Remove duplicates
            List<string> Unik_Key = key.Union(key).ToList();

            // With sort off, branches follow the order in which each key first appears. In the
            // example above, that gives {0}: x, z and {1}: y.
            if (sort) Unik_Key.Sort();

            GH_Structure<IGH_Goo> New_tree= new GH_Structure<IGH_Goo>();
            for (int i = 0; i < Unik_Key.Count; i++)
            {
                // Items with the same key keep their original order inside the branch.
                for (int d = 0; d < key.Count && d < data.Count; d++) if (key[d] == Unik_Key[i]) New_tree.Append(data[d], new GH_Path(i));
            }
            return New_tree;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Resources.Sort_ket_sep;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8CA4BBD4-AC9A-41DC-95D9-3F7E3117876B"); }
        }
    }
}
