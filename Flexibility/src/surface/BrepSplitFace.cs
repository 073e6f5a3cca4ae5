/*
 * Splits chosen faces of a Brep with the same curve set, one face index at a time, and outputs the
 * final Brep. Each split uses the active Rhino document's absolute tolerance. A null split keeps
 * the previous Brep, so a face that cannot be split is passed over. If any of the three inputs has
 * no data, the solve stops with no output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class BrepSplitFace : GH_Component
    {
        public BrepSplitFace()
            : base("Brep Split Face", "Brep SplitFace", "Flexibility\nSplit faces of Brep by Curves and index of faces", "Flexibility", "Surface")

        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Input Brep", GH_ParamAccess.item);
            // Indices are applied in list order; a repeated index splits that face number again in
            // the current Brep.
            pManager.AddIntegerParameter("Indices", "I", "Indices of Brep faces", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves", "C", "Split curves", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Result", "R", "Split Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep myBrep = null;
            List<int> myindex = new List<int>();
            List<Curve> myCurve = new List<Curve>();

            // GetData and GetDataList return false when an input has no data, and then nothing is
            // set.
            if (!DA.GetData(0, ref myBrep)) return;
            if (!DA.GetDataList(1, myindex)) return;
            if (!DA.GetDataList(2, myCurve)) return;

            // Each successful split replaces the whole Brep, and face numbers can shift after a split, so
            // later indices refer to the new Brep's faces.
            for (int i = 0; i < myindex.Count; i++)
            {
                // All the curves are passed to each face; those that miss the face add no split
                // there.
                Brep split = myBrep.Faces[myindex[i]].Split(myCurve, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                if (split != null) myBrep = split;
            }

            DA.SetData(0, myBrep);
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BrepSplitFace;

        public override Guid ComponentGuid => new Guid("E9999984-7B89-4D73-A906-9BACBDE35F0A");
    }
}
