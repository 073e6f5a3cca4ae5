/*
 * Wraps Brep.CreateSolid: it takes a list of breps and returns the closed solids they enclose,
 * within the document tolerance.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Flexibility.Gh.Properties;

namespace Flexibility.Gh.surface
{
    public class CreatedSolide : GH_Component
    {
        public CreatedSolide()
            : base("CreatedSolide", "CreatedSolide",
                   description: "Flexibility.Gh\n" + '\f' + " CreatedSolide from Brep",
                   category: "Flexibility.Gh", subCategory: "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Breps To Created Solide",GH_ParamAccess.list);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Breps To Created Solide", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> brep=new List<Brep>();

             da.GetDataList(0, brep);

            // There is no tolerance input; the document's model tolerance is used, so results
            // follow the Rhino document's settings.
            var r = Brep.CreateSolid(brep, Grasshopper.Kernel.GH_Component.DocumentTolerance());
           
            // Every solid CreateSolid returns becomes one item of the output list.
            da.SetDataList(0,r);

        }

        protected override System.Drawing.Bitmap Icon => Resources.CreatedSolide;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid
        {
            get { return new Guid("C64AF6AC-C971-446B-B879-72B96D2F1DA6"); }
        }
    }
}
