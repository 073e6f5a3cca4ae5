/*
 * Builds a chamfer between the first face of each of two input Breps. A UV point picks the spot on
 * each face, and each face has its own distance. CreateChamferSurface returns the chamfer and
 * fills two more Brep arrays. The first item of the chamfer and of each out array is collected.
 * The collected Breps are then joined within tolerance or output separately, as the joint? input
 * says.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;



namespace Flexibility.surface
{
    public class ChamferSurface : GH_Component
    {
        public ChamferSurface()
          : base("Chamfer Surface", "ChamferSrf", "Flexibility\n\u000CChamferSurface", "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("SurfaceA", "SrfA", "SurfaceA", GH_ParamAccess.item);
            pManager.AddBrepParameter("SurfaceB", "SrfB", "SurfaceB", GH_ParamAccess.item);
            // Only X and Y of these points are used, passed straight to the face as U and V
            // parameters; Z is ignored.
            pManager.AddPointParameter("uvA", "uvA", "uvPoint in Surface A", GH_ParamAccess.item, new Point3d(0.5, 0.5, 0.0));
            pManager.AddPointParameter("uvB", "uvB", "uvPoint in Surface B", GH_ParamAccess.item, new Point3d(0.5, 0.5, 0.0));
            pManager.AddNumberParameter("radiusA", "R-A", "radiusA", GH_ParamAccess.item, 2.55);
            pManager.AddNumberParameter("radiusB", "R-B", "radiusB", GH_ParamAccess.item, 2.55);
            // trim and extend are passed unchanged to CreateChamferSurface.
            pManager.AddBooleanParameter("trim", "trim", "trim", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("extend", "ext?", "extend", GH_ParamAccess.item, true);
            // The same tolerance is used for the chamfer and for joining.
            pManager.AddNumberParameter("tolerance", "tol", "tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("joint?", "j?", "joint? Surface", GH_ParamAccess.item, true);


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep bA = null;
            Brep bB = null;
            Point3d uvA = new Point3d(0.0, 0.5, 0.0);
            Point3d uvB = new Point3d(0.0, 0.5, 0.0);
            double radiusA = 2.55;
            double radiusB = 2.55;
            bool trim = true;
            bool extend = true;
            double tolerance = 0.001;
            bool joinS = true;
            da.GetData(0, ref bA);
            da.GetData(1, ref bB);
            da.GetData(2, ref uvA);
            da.GetData(3, ref uvB);
            da.GetData(4, ref radiusA);
            da.GetData(5, ref radiusB);
            da.GetData(6, ref trim);
            da.GetData(7, ref extend);
            da.GetData(8, ref tolerance);
            da.GetData(9, ref joinS);




            Brep[] outTrim = null;

            Brep[] outExt=null;
            // Face 0 of each input Brep is used, so other faces of a polysurface input are
            // ignored.
            Brep[] breps = Brep.CreateChamferSurface(bA.Faces[0], new Point2d(uvA.X, uvA.Y), radiusA, bB.Faces[0], new Point2d(uvB.X, uvB.Y), radiusB, trim, extend, tolerance, out outTrim, out outExt);
            var breList =new List<Brep>();
            // Only the first item of each result array is kept; with no chamfer the solve stops.
            if (breps == null || breps.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Chamfer surface could not be created."); return; }
            breList.Add(breps[0]);
            if (outTrim != null && outTrim.Length > 0) breList.Add(outTrim[0]);
            if (outExt != null && outExt.Length > 0) breList.Add(outExt[0]);
            // Joining combines pieces that meet within tolerance; otherwise the collected Breps
            // are output as they are.
            if (joinS)
                da.SetDataList(0, Brep.JoinBreps(breList, tolerance));
            else
                da.SetDataList (0,breList);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.CanferSurfacw;

        public override Guid ComponentGuid => new Guid("76059C63-F4C3-417D-9392-C3862584E580");
    }
}
