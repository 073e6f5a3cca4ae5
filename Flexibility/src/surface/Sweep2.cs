/*
 * Sweeps section curves along two rails, or along one when only one is given, with optional start
 * and end points, rebuild or refit of sections, height preservation and face splitting. Before
 * sweeping, seam.seams can re-seat the section seams, and the rails are turned so they run from
 * the first section toward the last. Only the first brep of the sweep result is output.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Rhino;
using Grasshopper.Kernel.Types;
using System.Windows.Forms;

namespace Flexibility.surface

{
    public class Sweep2 : GH_Component
    {
        public Sweep2()
          : base("Sweep 2point", "Sweep2",
                "Flexibility"+MainForm.ReadMe+@" Sweep2+Point",
                "Flexibility", "Surface")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("rail1", "r1", "rail1", GH_ParamAccess.item);
            pManager.AddCurveParameter("rail2", "r2", "rail2", GH_ParamAccess.item);
            pManager.AddCurveParameter("sections", "sec", "sections", GH_ParamAccess.list);
            pManager.AddPointParameter("StrarPoint", "S-Pt", "Start Point", GH_ParamAccess.item);
            pManager.AddPointParameter("EndPoint", "E-pt", "End Point", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Closed", "C?", "CloseSurface?", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("rebuild?", "rebuild?", "The rebuild style.None=0 // Do not simplify cross section curves.\r\nRebuild=1// Rebuild cross section curves through points.\r\nRefit=2", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("rebuildPointCoun", "rbPtsCount?", "If rebuild == SweepRebuild.Rebuild, the number of points. Otherwise specify= 0", GH_ParamAccess.item, 15);
            pManager.AddNumberParameter("refitTolerance", "ref tol?", "If rebuild == SweepRebuild.Refit, the refit tolerenace. Otherwise, specify =0", GH_ParamAccess.item, 0.0001);
            pManager.AddBooleanParameter("preserveHeight", "Prshight", "Removes the association between the height scaling from the width scaling", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SplitFaces", "Splitf?", "SplitFaces?", GH_ParamAccess.item, true);
            var rebuild = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[6];
            rebuild.AddNamedValue("None=0 ", 0);
            rebuild.AddNamedValue("Rebuild=1 ", 1);
            rebuild.AddNamedValue("Refit=2", 2);
            // Both rails and both end points are optional, so the solve can pick a one- or
            // two-rail sweep and pass unset points when none are given.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            // This input is registered after the optional flags, so it takes index 11, which
            // SolveInstance reads last.
            pManager.AddBooleanParameter("AlignSections","AlignSections","Align Sections Curves", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Geometry", "g", "Geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
#pragma warning disable 618
            Brep[] brep = null;
            Curve rail1 = null; Curve rail2 = null;
            List<Curve> sections = new List<Curve>();
            Point3d pts;
            pts= new Point3d();
            Point3d pte;
            pte = new Point3d();
            bool isClosed = false;
            int rebuildStyle = 0;
            int rebuildPointCount = 0;
            double refitTolerance = 0.0;
            bool preserveHeight = false;
            bool split = false;
            bool alignSections = true;

            bool hasRail1 = da.GetData(0, ref rail1);
            bool hasRail2 = da.GetData(1, ref rail2);
            da.GetDataList(2, sections);
            bool hasPtS = da.GetData(3, ref pts);
            bool hasPtE = da.GetData(4, ref pte);
            da.GetData(5, ref isClosed);
            da.GetData(6, ref rebuildStyle);
            da.GetData(7, ref rebuildPointCount);
            da.GetData(8, ref refitTolerance);
            da.GetData(9, ref preserveHeight);
            da.GetData(10, ref split);
            da.GetData(11,ref alignSections);
            // Points that are not supplied stay Point3d.Unset, and the sweep calls receive that as
            // no start or end point.
            Point3d ptS = Point3d.Unset; Point3d ptE = Point3d.Unset;
            if (hasPtS) ptS = pts;
            if (hasPtE) ptE = pte;

            // The sections are aligned here for both branches, so each later branch works on the
            // re-seamed, reparameterised copies.
            if(alignSections) sections = seam.seams(sections, 0);

            if (hasRail1 & hasRail2)
            {
               
                if (alignSections)
                {
                    // The rails go through the same helper. As a result, rail2 is reversed if its
                    // direction differs from rail1, and both rails get a 0 to 1 domain and a moved
                    // seam.
                    List<Curve> rail = seam.seams(new List<Curve>() { rail1, rail2 }, 0);
                    rail1 = rail[0]; rail2 = rail[1];
                    var ptA = sections[0].PointAt(0);
                    var ptB = sections[sections.Count-1].PointAt(0);
                    var pts2 = new Line(ptA, ptB).ToNurbsCurve();
                    // The line from the first section's start to the last section's start gives
                    // the expected travel direction. With starts at (0,0,0) and (10,0,0), a rail
                    // running from x=10 to x=0 fails the match, and both rails are then reversed
                    // together so they stay consistent.
                    if (!Curve.DoDirectionsMatch(pts2, rail1)) { rail1.Reverse(); rail2.Reverse(); }
                }

                // The integer rebuild input is cast straight to SweepRebuild, so 0, 1 and 2 map to
                // None, Rebuild and Refit. alignSections is also passed through as the last
                // argument.
                brep = Brep.CreateFromSweep(rail1, rail2, sections, ptS, ptE, isClosed, DocumentTolerance(), (SweepRebuild)rebuildStyle,
                      rebuildPointCount, refitTolerance, preserveHeight,alignSections);
            }
            // The exclusive or runs this branch only when exactly one rail is given; with neither
            // rail, brep stays null and a warning is reported below.
            if (hasRail1 ^ hasRail2)
            {
                // Whichever rail was supplied ends up in rail1, so the code below handles a single
                // variable.
                if (hasRail2) rail1 = rail2;
                 if (alignSections)
                {
                    
                    var ptA = sections[0].PointAt(0);
                    var ptB = sections[sections.Count - 1].PointAt(0);
                    var pts2 = new Line(ptA, ptB).ToNurbsCurve();
                    if (!Curve.DoDirectionsMatch(pts2, rail1)) rail1.Reverse();
                }

                // The one-rail sweep uses a fixed freeform frame, global blending, trimmed miters
                // and no rebuild, so the rebuild, refit and preserveHeight inputs have no effect
                // here.
                brep = Brep.CreateFromSweep(rail1, sections, ptS, ptE, SweepFrame.Freeform, Vector3d.Unset,
            isClosed, SweepBlend.Global, SweepMiter.Trimmed, DocumentTolerance(), SweepRebuild.None, 0, 0);
            }

            // A failed sweep is reported as a warning rather than an error.
            if (brep == null || brep.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sweep failed."); return; }
            if (split) brep[0].Faces.SplitKinkyFaces();

            // Although the output uses list access, only the first brep is sent.
            Brep breps = brep[0];
            da.SetData(0, breps);
        
#pragma warning restore

        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.SurfaceComponents_SurfaceComponents_Component_Sweep2 ; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("888EE8CA-03BA-88DE-894B-597C36CD5C3C"); }
        }
    }
}
