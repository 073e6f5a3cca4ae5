/*
 * Builds a constant-radius fillet between the first face of each of two Breps. SolveInstance reads
 * inputs by the positions registered in RegisterInputParams, so the order of the Add calls and the
 * GetData indices must stay in step. The two faces, their uv seed points, the radius, the trim and
 * extend flags and the tolerance go to Brep.CreateFilletSurface. The fillet and the first piece
 * returned for each face are then output, either joined or as a separate list.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.surface
{
    public class FilletSurface : GH_Component
    {
        public FilletSurface()
          : base("FilletSurface", "FilletSrf",
              "Flexibility.Gh\n\f FilletSurface",
              "Flexibility.Gh", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("SurfaceA", "SurfaceA", "SurfaceA", GH_ParamAccess.item);
            pManager.AddBrepParameter("SurfaceB", "SurfaceB", "SurfaceB", GH_ParamAccess.item);
            // X and Y become the u and v parameters on face A, and Z is dropped. These are raw
            // parameters, so 0.5 lands mid-face only on a face whose domain runs about 0 to 1.
            pManager.AddPointParameter("uvA", "uvA", "uvPoint in Surface A", GH_ParamAccess.item, new Point3d(0.5, 0.5, 0));
            pManager.AddPointParameter("uvB", "uvB", "uvPoint in Surface B", GH_ParamAccess.item, new Point3d(0.5, 0.5, 0));
            pManager.AddNumberParameter("radius", "radius", "radius", GH_ParamAccess.item, 2.55);
            pManager.AddBooleanParameter("trim", "trim", "trim", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("extend", "extend", "extend", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("joint?", "joint?", "joint? Surface", GH_ParamAccess.item, true);
        }
  
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep srfA=null;
            Brep srfB = null;
            Point3d uvA = new Point3d(0, 0.5,0);
            Point3d uvB = new Point3d(0, 0.5,0);
            double radius = 2.55;
            bool trim = true;
            bool extend = true;
            double tolerance = 0.001;
            bool joint = true;
            // When an input has no data, GetData returns false and leaves the local as it was, so
            // the values above act as fallbacks.
            da.GetData(0, ref srfA);
            da.GetData(1, ref srfB);
            da.GetData(2, ref uvA);
            da.GetData(3, ref uvB);
            da.GetData(4, ref radius);
            da.GetData(5, ref trim);
            da.GetData(6, ref extend);
            da.GetData(7, ref tolerance);
            da.GetData(8, ref joint);
       
            Brep[] capsA = null;
            Brep[] capsB = null;
            // Only Faces[0] of each Brep is filleted, so any further faces are ignored. capsA and
            // capsB receive the pieces RhinoCommon returns for face A and face B under the trim
            // and extend settings.
            Brep[] fillets = Brep.CreateFilletSurface(srfA.Faces[0], new Point2d(uvA.X, uvA.Y), srfB.Faces[0], new Point2d(uvB.X, uvB.Y), radius, trim, extend, tolerance, out capsA, out capsB);     
                    List<Brep> list = new List<Brep>();
            // A null or empty result stops here with a warning and leaves the output empty.
            if (fillets == null || fillets.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet surface could not be created.");
                return;
            }
            // Only the first fillet and the first piece per side are kept. For example, two
            // fillets and two pieces per face still give a list of three Breps.
            list.Add(fillets[0]);
            if (capsA != null && capsA.Length > 0)
                list.Add(capsA[0]);
            if (capsB != null && capsB.Length > 0)
                list.Add(capsB[0]);
            // Joining reuses the fillet tolerance, so pieces whose edges meet within it can merge
            // into fewer Breps.
            if (joint)
                da.SetDataList(0, Brep.JoinBreps(list, tolerance));
            else
                da.SetDataList(0, list);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
               return Properties.Resources.filletSurfacew;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("37DE94A5-C329-47B7-954E-162F7DB9F27A"); }
        }
    }
}
