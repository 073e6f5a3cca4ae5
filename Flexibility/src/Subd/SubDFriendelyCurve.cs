/*
 * Rebuilds a list of points as a SubD-friendly NURBS curve through NurbsCurve.CreateSubDFriendly,
 * with toggles for a periodic curve and for passing through the points. Inputs are fetched by
 * index, so reading index 2 before index 1 does not change which toggle is which.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Subd
{
    public class SubDFriendelyCurve : GH_Component
    {
        public SubDFriendelyCurve()
          : base("SubDFriendelyCurve", "SubDFriendelyCrv",
              "Flexibility\n\f SubDFriendelyCurve",
              "Flexibility", "SubD")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Points", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Periodic?", "P?", "PeriodicCurve?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("InterpolatePoints", "intpts?", "InterpolatePoints", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure
        {
            get
            {
                // Senary exposure places the component in the sixth section of its subcategory
                // panel.
                return GH_Exposure.senary;
            }
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Rhino.Geometry.Point3d> pts = new List<Rhino.Geometry.Point3d>();
            // These defaults apply only if GetData leaves the variables unchanged; the registered
            // defaults are interpolate true and periodic false.
            bool InterpolatePoints=true;
            bool Periodic=true;
            da.GetDataList(0, pts);
            da.GetData(2, ref InterpolatePoints);
            da.GetData(1, ref Periodic);
            // The two booleans are passed as interpolate then periodic. Both are bool, so swapping
            // them would compile and silently exchange their meaning.
            var curve = NurbsCurve.CreateSubDFriendly(pts, InterpolatePoints, Periodic);




            da.SetData(0, curve);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Subd_Curvefriendly;}

        }

        public override Guid ComponentGuid
        {
            get { return new Guid("97B0D354-BDCF-49F4-933F-03AFDAEFC088"); }
        }
    }
}
