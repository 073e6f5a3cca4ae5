/*
 * Merges edges of a Brep: the single edge at the given index when an index is supplied, otherwise
 * every edge that can be merged. The angle tolerance comes from the tol input or else from the
 * active document. After either merge, the Brep's data is refreshed and compacted, and the merge
 * count and the Brep are output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class Brep_Merge_Edge : GH_Component
    {
        public Brep_Merge_Edge()
          : base("Brep Merge Edge", "Merge Edge", "Flexibility\n \u000CBrep Merge Edge\n{all edges ot by index}", "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Br", "Brep", GH_ParamAccess.item);
            // Optional: leaving it empty switches the component to merging all edges.
            pManager.AddIntegerParameter("index", "indx", "Index of Brep to Merge Edge\n if null then Merge.AllEdges", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("tol", "t", "AngleTolerance", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 is the count the merge returns, and output 1 is the Brep.
            pManager.AddIntegerParameter("n", "indx", "Index of Brep to Merge Edge", GH_ParamAccess.item);
            pManager.AddBrepParameter("Brep", "Br", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            int index = 0;
            double tol=0.001;
            da.GetData(0, ref brep);
            // a and b record whether the optional index and tol inputs had data; they choose the
            // merge mode and the tolerance source.
            bool a= da.GetData(1, ref index);
            bool b= da.GetData(2, ref tol);
            // Without a tol input, the active document's angle tolerance in radians is used.
            double angleTolerance =    Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            int intVall=0;
            Interval I = brep.Edges[index].Domain;
            if (b)
                angleTolerance = tol;

            // MergeAllEdges and MergeEdge both return an integer count, which goes to output n.
            if (!a)
             intVall = brep.Edges.MergeAllEdges(angleTolerance);
            else
                intVall = brep.Edges.MergeEdge(index,angleTolerance);
            // Only the first two of the flags are true, as in the edge split component.
            brep.SetTolerancesBoxesAndFlags(true, true, false, false, false, false, false, false);
            brep.Compact();
                       
            int out1 =intVall;
            Brep out2 = brep;
            da.SetData(0, out1);
            da.SetData(1,out2);
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Merge_edge;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("52DF1D5D-B4F3-48EC-BA44-6902B659D763");
    }
}
