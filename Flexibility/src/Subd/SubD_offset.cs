using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;


namespace Flexibility.Subd
{
    /// <summary>
    /// Grasshopper component that offsets a SubD by the given distance, to one side or to both
    /// sides, and can output a solid and merge coplanar faces.
    /// </summary>
    public class SubD_offset : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubD_offset()
          : base("SubdOffset", "SubdOffset",
              "Flexibility" + System.Environment.NewLine + "\u000C SubdOffset",
                  "Flexibility", "Subd")

        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Subd", GH_ParamAccess.item);
            pManager.AddNumberParameter("distance", "d?", "distance", GH_ParamAccess.item, 2.55);
            pManager.AddBooleanParameter("solid?", "solid?", "solid?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Bothside?", "Both", "Bothside?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("MergeAllFace?", "MergF", "MergeAllFace?", GH_ParamAccess.item , false);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd","S", "Subd", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            SubD S = null;
            double distance = 2.55;
            bool solid = false;
            bool boh = true;
            bool isMerge = true;
            if (!da.GetData(0, ref S) || S == null) return;
            da.GetData(1, ref distance);
            da.GetData(2, ref solid);
            da.GetData(3, ref boh);
            da.GetData(4, ref isMerge);
            List<SubD> SubdSigle = new List<SubD>();
            List<SubD> BPList = new List<SubD>();
            // Both-sides solid: step back by distance first, then offset by twice the distance
            // with solid on. This spans the input symmetrically, for example d = 2.55 gives faces
            // from -2.55 to +2.55.
            if (boh&solid)
            {
                SubD A = S.Offset(-distance, false);
                A = A?.Offset(2 * distance,true);
                if (A == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                if(isMerge)
                {
                    // Tolerances come from the active Rhino document, so the merge result depends
                    // on that document's model units and settings.
                    A.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                }
                da.SetData(0, A);
            }
            else if(boh && !solid)
            {
                SubD A = S.Offset(-distance, false);
                if (A == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                BPList.Add(A);
                // The second offset starts from the already shifted copy, so 2 * distance brings
                // it to +distance relative to the input S.
                A = A.Offset(2 * distance, false);
                if (A == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                BPList.Add(A);

                // The unmerged pair goes out unless merging is on; then the merged list does.
                var list = BPList.ToList();
                if (!isMerge) da.SetDataList(0,list);
                if (isMerge)
                {
                    // MergeAllCoplanarFaces modifies each SubD in place, so SubdSigle holds the
                    // same objects as BPList.
                    foreach(SubD As in BPList)
                    {
                        As.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                        SubdSigle.Add(As);
                    }
                    da.SetDataList(0, SubdSigle);
                }

            }
            else 
            {
                // One-sided case: the solid flag goes straight to Offset. With both sides off, the
                // solid input is honoured here.
                SubD A = S.Offset(distance, solid);
                if (A == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                if (isMerge)
                {
                    A.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                }
                da.SetData(0, A);
            }
         
         
          
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                 return Properties.Resources.SubdOffset;
              
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A587153E-E07B-401B-84CA-1EC9965FB76E"); }
        }
    }
}
