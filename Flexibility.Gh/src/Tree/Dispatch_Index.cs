/*
 * Grasshopper component that splits an input list by a list of integer indices. It reads both
 * lists, passes them to dispatch.dispatchIndex, and routes that method's return value and its out
 * list to the two outputs.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Flexibility.Gh.Properties;

namespace Flexibility.Gh.Tree
{
    public class Dispatch_Index : GH_Component
    {

        public Dispatch_Index()
          : base("Dispatch Index", "Dispatch Index", "Flexibility.Gh\n\f Dispatch Index", "Flexibility.Gh", "Tree")
        {
        }



        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "List", "L", GH_ParamAccess.list);
            // Defaults to the single index 0 when nothing is connected.
            pManager.AddIntegerParameter("Indices", "i", "Indices", GH_ParamAccess.list, 0);
            Params.Input[1].Optional = false;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("At in", "At in", "List(index) At in list ", GH_ParamAccess.list);
            pManager.AddGenericParameter("Not in", "Not in", "List(index) Not in list", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
             List<Object> data = new List<Object>();
             List<int> index = new List<int>();
             DA.GetDataList(0, data);
             DA.GetDataList(1, index);

            // This empty list is replaced by the out argument of the call below.
            List<Object> not_in = new List<Object>();
           // The return value goes to output 1 (Not in) and the out list to output 0 (At in). This
           // call must run before the next line, because not_in is only assigned through the out
           // parameter.
           DA.SetDataList(1, dispatch.dispatchIndex(data, index, out not_in));
            DA.SetDataList(0, not_in);

          
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.disatchIndex;
            }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper finds this component in saved definitions by this GUID, so it must stay
            // fixed.
            get { return new Guid("A3837D7F-F6E8-4D0F-BAC1-24DBFF743C3E"); }
        }

    }
}
