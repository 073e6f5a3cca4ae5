/*
 * Connects two Breps with the same Rhino 8 extend-to-connect call as the edge-index component.
 * Here the join is located by a point near each face instead of a face and edge index. Only the
 * first face of each Brep is used. All four inputs must be present or the solve returns early.
 * Tolerances fall back to fixed values when Rhino has no active document.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace Flexibility.Rhno8
{
    public class Connect_Surface_Points : GH_Component
    {
        public Connect_Surface_Points()
          : base("Connect Surface by Points", "ConnectSrfPts",
              "Flexibility\n\f"  +
              "Connect two single-face Breps by specified points (only for Rhino8)",
              "Flexibility", "Rhino8")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep0", "A", "First Brep (single face)", GH_ParamAccess.item);
            pManager.AddPointParameter("Point0", "P0", "Connection point on Brep0", GH_ParamAccess.item);
            pManager.AddBrepParameter("Brep1", "B", "Second Brep (single face)", GH_ParamAccess.item);
            pManager.AddPointParameter("Point1", "P1", "Connection point on Brep1", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("OutBrep0", "A", "Brep0 after connection", GH_ParamAccess.item);
            pManager.AddBrepParameter("OutBrep1", "B", "Brep1 after connection", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep0 = null;
            // Point3d.Unset marks the points as not yet read; a successful GetData replaces it.
            Point3d point0 = Point3d.Unset;
            Brep brep1 = null;
            Point3d point1 = Point3d.Unset;
            
            if (!DA.GetData(0, ref brep0)) return;
            if (!DA.GetData(1, ref point0)) return;
            if (!DA.GetData(2, ref brep1)) return;
            if (!DA.GetData(3, ref point1)) return;

            Brep out0, out1;
            if (brep0 != null && brep1 != null)
            {
                // Faces[0] is fixed, so a multi-face Brep contributes only its first face and the
                // point is matched against that face alone.
                Brep.ExtendBrepFacesToConnect(brep0.Faces[0], point0, brep1.Faces[0], point1,
                    Rhino.RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 1e-3,
                    Rhino.RhinoDoc.ActiveDoc?.ModelAngleToleranceRadians ?? (Math.PI / 180.0),
                    out out0, out out1);
                // Both outputs come from the one connect call; if either Brep is null, neither
                // output is set.
                DA.SetData(0, out0);
                DA.SetData(1, out1);
            }

           
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.Connect_surfaces_pts; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("16E82BF8-32A6-4972-9BA4-01F6F9FFEA89"); }
        }
    }


}
