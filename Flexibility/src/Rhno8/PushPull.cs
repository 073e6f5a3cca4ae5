/*
 * Push-pulls selected faces of a Brep one after another, pairing each face index with a transform
 * from the transform list. The work is done on a duplicate of the input, and each step feeds its
 * result into the next. The final Brep is duplicated again before it is output. The tolerance is
 * read from the active Rhino document.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

using Rhino;

using Rhino.Geometry;

namespace Flexibility.Rhno8
{
    public class PushPull : GH_Component
    {
        public PushPull()
          : base("PushPull", "PushPull",
              "Flexibility plugin only for Rhino8 and above\n" +
                  "PushPull face(s) of a Brep by transforms.",
              "Flexibility", "Rhino8")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Input brep", GH_ParamAccess.item);
            // Defaults to face 0 when nothing is connected.
            pManager.AddIntegerParameter("Face Index", "Ix", "Indices of faces to pushpull", GH_ParamAccess.list, 0);
            pManager.AddTransformParameter("Transform", "Tr", "Transforms per face", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("PushPushed Brep", "A", "Modified Brep after pushpull", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            List<int> index = new List<int>();
            List<Transform> transforms = new List<Transform>();

            if (!DA.GetData(0, ref brep)) return;
            if (!DA.GetDataList(1, index)) return;
            if (!DA.GetDataList(2, transforms)) return;

            int n = 0;
            if (brep != null)
            {
                // Working on a copy keeps the loop's changes off the Brep object read from the
                // input.
                brep = brep.DuplicateBrep();
                for (int i = 0; i < index.Count; i++)
                {
                    // Extra indices reuse the last transform. Indices [0, 3, 5] with two
                    // transforms use T0, T1 and T1.
                    n = Math.Min(i, transforms.Count - 1);
                    // Each call works on the previous result, so later indices address faces of
                    // the already modified Brep.
                    brep = brep.PushPullExtend(index[i], transforms[n],
                                        RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                }
                brep = brep.DuplicateBrep();
                DA.SetData(0, brep);
            }
        }


        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.pushpull; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("23739C42-7450-4C7E-A0D0-EAF65C81EDFB"); }
        }
    }

}
