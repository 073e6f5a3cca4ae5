/*
 * Takes one SubD, runs its face packing, and reports the number of packs as text alongside the
 * SubD itself. Output 0 carries the message and output 1 carries the SubD that PackFaces was
 * called on, matching the order set in RegisterOutputParams.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    public class SubPackFaces : GH_Component
    {
        public SubPackFaces()
          : base("SubPackFaces", "SubPackFaces",
            "Flexibility.Gh\n\f SubD Sphere",
            "Flexibility.Gh", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "Subd", "Subd", GH_ParamAccess.item);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("n", "n", "n", GH_ParamAccess.item);
            pManager.AddSubDParameter("SubD", "Subd", "Subd", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // This empty SubD is replaced by the input whenever the input holds data.
            SubD subd1 = new SubD() ;
            da.GetData(0, ref subd1);

            uint n = subd1.PackFaces();
            // A return value of 3, for example, yields the text "Number of face packs = 3".
            string res = "Number of face packs = " + n;
            SubD subd = subd1;
            da.SetData(0, res);
            da.SetData(1, subd);


        }
 
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.subd_PackFaces;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("50E46587-D023-47AC-9852-8945D9086053"); }
        }
    }
}
