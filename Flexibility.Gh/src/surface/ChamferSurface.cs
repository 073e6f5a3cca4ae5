/*
 * Builds a chamfer between the first faces of two breps, from a picked uv point and a distance on
 * each face. The chamfer comes back from Brep.CreateChamferSurface, and the trimmed or extended
 * versions of both faces arrive through its out arrays. Only the first element of each result is
 * kept. The collected breps are then joined within the tolerance or returned as separate pieces,
 * as the joint input chooses.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Flexibility.Gh.Properties;

namespace Flexibility.Gh.surface
{
    public class ChamferSurface : GH_Component
    {
        public ChamferSurface()
            : base(name: "ChamferSurface",
                   nickname: "ChamferSrf",
                   description: "Flexibility.Gh\n" + '\f' + "ChamferSurface",
                   category: "Flexibility.Gh", subCategory: "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Only Faces[0] of each input brep is used, so a multi-face brep contributes just its
            // first face.
            pManager.AddBrepParameter("SurfaceA", "SurfaceA", "SurfaceA",GH_ParamAccess.item);
            pManager.AddBrepParameter("SurfaceB", "SurfaceB","SurfaceB", GH_ParamAccess.item);
            // A point input used as a 2D parameter pair: X becomes u, Y becomes v, and Z is
            // ignored.
            pManager.AddPointParameter("uvA", "uvA", "uvPoint in Surface A", GH_ParamAccess.item,new Point3d(0.5,0.5,0));
            pManager.AddPointParameter("uvB", "uvB", "uvPoint in Surface B", GH_ParamAccess.item,new Point3d(0.5,0.5,0));
            pManager.AddNumberParameter("radiusA", "radiusA", "radiusA", GH_ParamAccess.item,2.55);
            pManager.AddNumberParameter("radiusB", "radiusB", "radiusB", GH_ParamAccess.item,2.55);
            pManager.AddBooleanParameter("trim", "trim", "trim", GH_ParamAccess.item,true);
            pManager.AddBooleanParameter("extend", "extend", "extend", GH_ParamAccess.item,true);
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("joint?", "joint?", "joint? Surface", GH_ParamAccess.item,true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep",GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep surfaceA = null;

            Brep surfaceB = null;

            // These local values stay in place only when a GetData call yields nothing for its
            // input.
            Point3d uvpointA = new Point3d(0, 0.5, 0);
            Point3d uvpointB = new Point3d(0, 0.5, 0);

            double radiusA = 2.55;
            double radiusB = 2.55;

            bool trim = true;
            bool extend = true;
            double tolerance = 0.001;

            bool Joint = true;

      


            da.GetData(0, ref surfaceA);
            da.GetData(1, ref surfaceB);
            da.GetData(2, ref uvpointA);
            da.GetData(3, ref uvpointB);
            da.GetData(4, ref radiusA);
            da.GetData(5, ref radiusB);
            da.GetData(6, ref trim);
            da.GetData(7, ref extend);
            da.GetData(8, ref tolerance);
            da.GetData<bool>(9,ref Joint);
            Brep[] out_surfA = null;
            Brep[] out_surfB = null;
            // trim and extend decide whether the two faces are cut back to the chamfer or
            // stretched out to meet it.
            var r = Rhino.Geometry.Brep.CreateChamferSurface(surfaceA.Faces[0], new Point2d(uvpointA.X, uvpointA.Y), radiusA, surfaceB.Faces[0], new Point2d(uvpointB.X, uvpointB.Y), radiusB, trim, extend, tolerance, out out_surfA, out out_surfB);
            var a = new List<Brep>();
            // A null or empty chamfer result stops the solve with an error and leaves the output
            // empty.
            if (r == null || r.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Chamfer surface could not be created.");
                return;
            }
            // List order is the chamfer first, then the first piece of face A, then of face B;
            // missing pieces are skipped.
            a.Add(r[0]);
            if (out_surfA != null && out_surfA.Length > 0)
                a.Add(out_surfA[0]);
            if (out_surfB != null && out_surfB.Length > 0)
                a.Add(out_surfB[0]);
           
            // With Joint on, the chamfer and both trimmed faces can be joined within tolerance
            // into one polysurface.
            if (Joint)
                da.SetDataList(0,Brep.JoinBreps(a,tolerance));
            else
                da.SetDataList(0, a);

            
        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Gh.Properties.Resources.CanferSurfacw;

        public override Guid ComponentGuid
        {
            get { return new Guid("76059C63-F4C3-417D-9392-C3862584E580"); }
        }
    }
}
