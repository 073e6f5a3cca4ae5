using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public class RemoveHoles : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public RemoveHoles()
          : base("RemoveHoles", "RemoveHoles"
              , "Flexibility.Gh\n\u000C RemoveHoles in  Brep",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
             pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("indices", "indices", "indices if  null! All Holes Removed", GH_ParamAccess.list);
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // The new Brep is replaced by the input; if no input arrives, the empty Brep is the
            // one processed.
            Rhino.Geometry.Brep Brep = new Rhino.Geometry.Brep();
            List<int> indices = new List<int>();
            da.GetData(0, ref Brep);
            // The return value of GetDataList tells apart an empty indices input, which removes
            // every hole, from a given list of indices.
            bool inputfirst = da.GetDataList(1, indices);
            if (!inputfirst)
                da.SetData(0, Brep.RemoveHoles(DocumentTolerance()));
            else
            {
                var loopList = Brep.Loops;
                List<int> srfIndices = new List<int>();
                // Collects the positions of inner loops only, so index 0 means the first hole and
                // not the first loop.
                for (int i = 0; i < loopList.Count; i++)
                    if (loopList[i].LoopType == BrepLoopType.Inner)
                        srfIndices.Add(i);

                var Ids = new List<ComponentIndex>();
                // Each user index must be below the number of holes, because srfIndices is indexed
                // directly; a duplicate index adds the same loop twice.
                foreach (var ind in indices) Ids.Add(loopList[srfIndices[ind]].ComponentIndex());
                // Removes only the chosen holes, using the document tolerance as in the remove-all
                // branch.
                var BrepRc = Brep.RemoveHoles(Ids, DocumentTolerance());
                da.SetData(0, BrepRc);
             }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.RemoveHoles;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("88A85AD3-385A-4887-9C39-063530980ECF"); }
        }
    }
}
