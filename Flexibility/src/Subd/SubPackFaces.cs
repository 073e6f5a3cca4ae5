/*
 * Packs the faces of an input SubD with SubD.PackFaces and outputs two things: a text report of
 * the pack count it returns, and the SubD itself.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Subd
{
    public class SubPackFaces : GH_Component
    {
        public SubPackFaces()
          : base("SubPackFaces", "SubPackFaces",
              "Flexibility\n\f SubD Sphere",
              "Flexibility", "Subd")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subd", GH_ParamAccess.item);
       

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("n", "n", "n", GH_ParamAccess.item);
            pManager.AddSubDParameter("SubD", "S", "Subd", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Rhino.Geometry.SubD subd = new Rhino.Geometry.SubD();
            da.GetData(0,ref subd);
            // PackFaces is called on the object received from the input, and its uint return value
            // is the number of face packs.
            uint result=subd.PackFaces();
            // For a return value of 3, the text reads "Number of face packs = 3".
            string text = "Number of face packs = " + result.ToString();
           // s refers to the same object as subd, so output 1 is the SubD that PackFaces was just
           // called on.
           var s= subd;

            da.SetData(0, text );
            da.SetData(1, s);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.subd_PackFaces;

        public override Guid ComponentGuid => new Guid("50E46587-D023-47AC-9852-8945D9086053");
    }
}
