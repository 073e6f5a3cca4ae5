/*
 * Passes a list of Breps and a guide Brep to uvns.UnifyUVN and outputs the list that call returns
 * through its out parameter. With Auto on, it also calls UnifyUVN once for each input Brep, using
 * that Brep as the guide and reassigning the input list each time.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.surface
{
    public class Unify_UVN : GH_Component
    {
        public Unify_UVN() :base("Unify UVN", "Unify UVN","Flexibility.Gh\n\f Unify UVN Surface u and V and normal to guide Surface",
              "Flexibility.Gh", "Surface")
        {
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface to Unify U, V and Normal directtion", GH_ParamAccess.list);
            pManager.AddBrepParameter("Guide", "Guide", "Guide Surface for Unify \u000CU, \u000CV and \u000CNormal directtion", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Auto", "Auto", "Automatic unify uvn", GH_ParamAccess.item, false);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface to Unify U, V and Normal directtion", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> GSurfs = new List<Brep>();
            Brep GUiSurf = null;
            // The input's registered default of false normally replaces this starting value of
            // true.
            bool autoUni = true;

            da.GetDataList(0, GSurfs);
            da.GetData(1, ref GUiSurf);
            da.GetData(2, ref autoUni);

            List<Brep> ListUni = new List<Brep>();
            // ListUni is filled before the Auto loop runs, and this list is the one written at the
            // end.
            uvns.UnifyUVN(GSurfs, GUiSurf, out ListUni);

            if (autoUni)
            {
                foreach (Brep surf in GSurfs)
                {
                    // foreach keeps enumerating the list it started with, so reassigning GSurfs
                    // through the out parameter does not change which Breps the loop visits.
                    uvns.UnifyUVN(GSurfs, surf, out GSurfs);
                }
            }

            da.SetDataList(0, ListUni);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.uvn;
        public override Guid ComponentGuid => new Guid("F7879C08-B5B1-4787-933D-C408B4AB78DA");
    }
}
