/*
 * Lists the names and nicknames of every object in the document that hosts this component, as two
 * separate text outputs. The optional boolean input only gives a wire that can trigger a new
 * solution; its value is read but does not change the result.
 */
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Flexibility.action
{
    public class Component_Name : GH_Component
    {
        public Component_Name() : base("Component Name", "Component Name",
          "Flexibility\n\f Component Name and NickName", "Flexibility",
          "Action")
        { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Update", "Update", "Refresh", GH_ParamAccess.item);
            // Optional so the component still solves with nothing connected; state then stays
            // false.
            pManager[0].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("NickName", "NiName", "NickName", GH_ParamAccess.list);
            pManager.AddTextParameter("Name", "Name", "Name", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            bool state = false;
            da.GetData(0, ref state);

            GH_Document doc = OnPingDocument();
            var actObj = doc.Objects;
            List<string> nickNameList = new List<string>();
            List<string> nameList = new List<string>();

            for (int i = 0; i < actObj.Count; i++)
            {
                // Empty strings are skipped separately for each list, so the two outputs can
                // differ in length and the item at one index need not belong to the same object in
                // both.
                if (actObj[i].Name.Length != 0) nameList.Add(actObj[i].Name);
                if (actObj[i].NickName.Length != 0) nickNameList.Add(actObj[i].NickName);
            }

            List<string> nickNameWithO = nickNameList;
            List<string> nameWithO = nameList;

            // ToList hands Grasshopper a new list built from the local one.
            da.SetDataList(0, nickNameWithO.ToList());
            da.SetDataList(1, nameWithO.ToList());
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Name;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("26C3DBF2-D0DC-439F-B9B5-D80AD569B4F1"); }
        }
    }
}
