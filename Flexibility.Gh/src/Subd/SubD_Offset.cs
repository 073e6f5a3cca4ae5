/*
 * Offsets a SubD by a distance and returns one or two SubDs. With Bothside, the SubD is first
 * offset to minus the distance and then offset by twice the distance from there. That second step
 * gives either one solid or two separate sheets, depending on the solid flag. Without Bothside, a
 * single offset uses the distance and solid flag as given. MergeAllFace merges coplanar faces in
 * place before output, using the active document's absolute and angle tolerances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    public class SubD_offset : GH_Component
    {
        public SubD_offset()
          : base("SubdOffset", "SubdOffset",
              "Flexibility.Gh\n\f SubdOffset",
              "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.item);
            pManager.AddNumberParameter("distance", "distance", "distance", GH_ParamAccess.item,2.55);
            pManager.AddBooleanParameter("solid?", "solid?", "solid?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Bothside?", "BothS?", "Bothside?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("MergeAllFace?", "MergeF?", "MergeAllFace?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            SubD Subd = null;
            double distance = 2.55;
            bool solid = false;
            bool Bothside = true;
            bool MergeAllFace = true;
            // A missing or null SubD ends the solve quietly with no output.
            if (!da.GetData(0, ref Subd) || Subd == null) { return; }
            da.GetData(1, ref distance);
            da.GetData(2, ref solid);
            da.GetData(3, ref Bothside);
            da.GetData(4, ref MergeAllFace);

            List<SubD> merged = new List<SubD>();
            List<SubD> sides = new List<SubD>();
            if (Bothside && solid)
            {
                // Example with distance 2.55: the first offset lies at -2.55, and the solid offset
                // of 5.1 from it reaches back past the input to +2.55.
                SubD mysubd = Subd.Offset(-distance, false);
                mysubd = mysubd?.Offset(2.0 * distance, true);
                if (mysubd == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                if (MergeAllFace) { mysubd.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians); }
                da.SetData(0, mysubd);
            }
            else if (Bothside && !solid)
            {
                // Two separate sheets: the first at minus the distance, the second offset twice
                // the distance from the first, so they lie on either side of the input.
                SubD mysubd = Subd.Offset(-distance , false);
                if (mysubd == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                sides.Add(mysubd);
                mysubd = mysubd.Offset(2.0 * distance , false);
                if (mysubd == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                sides.Add(mysubd);
                List<SubD> output = sides.ToList();
                // The unmerged pair is set first. When merging is on, output 0 is set again from
                // merged, which replaces that first result.
                da.SetDataList(0, output);
                if (MergeAllFace)
                {
                    foreach (SubD item in sides)
                    {
                        // MergeAllCoplanarFaces changes each SubD in place, so merged holds the
                        // same objects as sides.
                        item.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                        merged.Add(item);
                    }
                    da.SetDataList(0, merged);
                }
                
            }
            else
            {
                // Single side: a negative distance offsets the other way, and solid connects the
                // offset to the input to form a closed shell.
                SubD mysubd = Subd.Offset(distance, solid);
                if (mysubd == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed."); return; }
                if (MergeAllFace) { mysubd.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians); }
                da.SetData(0, mysubd);
            }
            
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubdOffset;

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("A587153E-E07B-401B-84CA-1EC9965FB76E");
            }
        }
    }
}
