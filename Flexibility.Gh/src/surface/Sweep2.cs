/*
 * Builds a swept Brep from section curves along one or two rails, with optional start and end
 * points. When both rails arrive, RhinoCommon's two-rail Brep.CreateFromSweep runs; otherwise a
 * one-rail sweep runs on whichever rail was supplied. Input 11 picks which of the start and end
 * points reach the sweep, and the component Message shows that choice together with the rebuild
 * style. Only the first Brep of a successful sweep is output, and its kinked faces can be split
 * first.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;


namespace Flexibility.Gh.surface
{
    public class Sweep2 : GH_Component
    {
        public Sweep2()
          : base("Sweep2point", "Sweep2",
              "Flexibility.Gh\n\f Sweep2+Point",
              "Flexibility.Gh", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("rail1", "r1", "rail1", GH_ParamAccess.item);//0
            pManager.AddCurveParameter("rail2", "r2", "rail2", GH_ParamAccess.item);//1
            pManager.AddCurveParameter("sections", "sec", "sections", GH_ParamAccess.list);//2
            // The start point defaults to the world origin and the end point to (8,8,0); each is
            // used only when input 11 selects it.
            pManager.AddPointParameter("StrarPoint", "S-Pt", "Start Point", GH_ParamAccess.item, Point3d.Origin);//3
            pManager.AddPointParameter("EndPoint", "E-pt", "End Point", GH_ParamAccess.item, new Point3d(8, 8, 0));//4
            pManager.AddBooleanParameter("Closed", "Close?", "CloseSurface?", GH_ParamAccess.item, false);//5
            // This integer is later cast straight to SweepRebuild, so 0, 1 and 2 stand for None,
            // Rebuild and Refit.
            pManager.AddIntegerParameter("rebuild?", "rebuild?", $"The rebuild style.None=0 // Do not simplify cross section curves.\r\nRebuild=1// Rebuild cross section curves through points.\r\nRefit=2", GH_ParamAccess.item, 0);//6
            // This input has no default and is made optional below; when it is empty,
            // SolveInstance keeps its local value of 0.
            pManager.AddIntegerParameter("rebuildPointCoun", "rbPtsCount?", $"If rebuild == SweepRebuild.Rebuild, the number of points. Otherwise specify= 0", GH_ParamAccess.item);//7
            pManager.AddNumberParameter("refitTolerance", "ref tol?", $"If rebuild == SweepRebuild.Refit, the refit tolerenace. Otherwise, specify =0", GH_ParamAccess.item, 0.0001);//8
            pManager.AddBooleanParameter("preserveHeight", "Prshight", $"Removes the association between the height scaling from the width scaling",GH_ParamAccess.item, false);//9
            pManager.AddBooleanParameter("SplitFaces", "Splitf?", $"SplitFaces?", GH_ParamAccess.item, true);//10
            // Any value other than 0, 1 or 2 acts like 3 (no points), because the last branch in
            // SolveInstance is a plain else.
            pManager.AddIntegerParameter("by Point?", "byPoint?", $"0=by start,1=by End,2=by Start and End,3=withoutPoint", GH_ParamAccess.item, 3);//11

            
            // Indexes 6 and 11 follow the registration order above, so reordering the inputs means
            // updating these casts; the named values give the two integer inputs a pick list in
            // the interface.
            Param_Integer rebuildParam = (Param_Integer)pManager[6];
            rebuildParam.AddNamedValue("None=0 ", 0);
            rebuildParam.AddNamedValue("Rebuild=1 ", 1);
            rebuildParam.AddNamedValue("Refit=2", 2);
            Param_Integer byPointParam = (Param_Integer)pManager[11];
            byPointParam.AddNamedValue("by start =0", 0);
            byPointParam.AddNamedValue("by End=1 ", 1);
            byPointParam.AddNamedValue("Start and End=2", 2);
            byPointParam.AddNamedValue("withoutPoint=3 ", 3);

            // Both rails are optional so the component can solve with a single rail; which rails
            // arrived decides between the two-rail and one-rail paths.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[7].Optional = true;


        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Geometry", "geo", "Geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Each local is overwritten by its input; the starting values matter only where an
            // input supplies nothing, such as the optional point count.
            Brep[] brep = null;
            Curve rail1 = null;
            Curve rail2 = null;
            List<Curve> Sections = new List<Curve>();
            Point3d starPnt = new Point3d();
            Point3d endpnt = new Point3d();
            bool isclose=false;
            int rebuild=0;
            int rebuildpntcount = 0;
            double refittol=0;
            bool preserveHeight=false;
            bool splitFace = false;
            int bypntchose=3;

            // The return values record whether each rail arrived, and the branch below needs both
            // to be true.
            bool getRail1 = da.GetData<Curve>(0, ref rail1);
            bool getRail2 = da.GetData<Curve>(1, ref rail2);
            da.GetDataList<Curve>(2, Sections);
            da.GetData<Point3d>(3, ref starPnt);
            da.GetData<Point3d>(4, ref endpnt);
            da.GetData<bool>(5, ref isclose);
            da.GetData<int>(6, ref rebuild);
            da.GetData<int>(7, ref rebuildpntcount);
            da.GetData<double>(8, ref refittol);
            da.GetData<bool>(9, ref preserveHeight);
            da.GetData<bool>(10, ref splitFace);
            da.GetData<int>(11, ref bypntchose);

            // Example: with both rails connected and input 11 at 2, the two-rail sweep gets both
            // points; with only rail1 connected, the else branch runs a one-rail sweep.
            if (getRail1&&getRail2)
            {
                //Get by start and end point and without points
                if(bypntchose==0)//by Start Point
                {
                    // Point3d.Unset stands for an omitted end constraint, so this call fixes only
                    // the start point; DocumentTolerance supplies the fitting tolerance of the
                    // active document.
                    brep = Brep.CreateFromSweep(rail1, rail2, Sections, starPnt, Point3d.Unset, isclose, GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol, preserveHeight);

                    // The Message joins the point mode with the rebuild style; any rebuild value
                    // other than 0 or 1 is labelled Refit.
                    if (rebuild==0)
                    { this.Message = $"by startPoint\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"by startPoint\n Rebuild"; }
                    else
                    { this.Message = $"by startPoint\n Refit"; }
                }
                else if(bypntchose == 1)//By End Point
                {
                    brep = Brep.CreateFromSweep(rail1, rail2, Sections, Point3d.Unset, endpnt, isclose, GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol, preserveHeight);
                    if (rebuild == 0)
                    { this.Message = $"By EndPoint\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"By EndPoint\n Rebuild"; }
                    else
                    { this.Message = $"By EndPoint\n Refit"; }
                }
                else if (bypntchose == 2)//by Start and End Point
                {
                    // Both points are passed, so the sweep is constrained at each end.
                    brep = Brep.CreateFromSweep(rail1, rail2, Sections, starPnt, endpnt, isclose, GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol, preserveHeight);
                    if (rebuild == 0)
                    { this.Message = $"byStart and End Point\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"byStart and End Point\n Rebuild"; }
                    else
                    { this.Message = $"byStart and End Point\n Refit"; }
                }
                else//withoutPoints
                {
                    // Both points are Unset, so the sweep is shaped only by the rails and
                    // sections.
                    brep = Brep.CreateFromSweep(rail1, rail2, Sections, Point3d.Unset, Point3d.Unset, isclose, GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol, preserveHeight);
                    if (rebuild == 0)
                    { this.Message = $"withoutPoint\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"withoutPoint\n Rebuild"; }
                    else
                    { this.Message = $"withoutPoint\n Refit"; }
                }
                // The sweep may return null or an empty array; this guard stops before brep[0] is
                // read, and the Message set above stays on the component.
                if (brep == null || brep.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sweep failed.");
                    return;
                }
                if (splitFace == true)
                {
                    // SplitKinkyFaces changes the first Brep in place before it is written, so the
                    // output carries the split faces.
                    brep[0].Faces.SplitKinkyFaces();
                }
                // Any further Breps in the returned array are dropped; only index 0 is output.
                Brep brp0 = brep[0];
                da.SetData(0, brp0);
            }
            else
            {

                // One rail or none reaches this branch; rail2 replaces rail1 when it was read, and
                // if neither arrived the null check warns and stops.
                Curve rail = rail1;
                if (getRail2) { rail = rail2; }
                if (rail == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No rail curve supplied.");
                    return;
                }
                // The point selection matches the two-rail branch: 0 passes only the start point,
                // 1 only the end point, 2 both, and any other value neither.
                if (bypntchose == 0)//by Start Point
                {
                    // The one-rail sweep uses a roadlike frame with world Z as up, global blending
                    // and no mitering, and passes the same document distance tolerance as the
                    // two-rail branch.
                    brep = Brep.CreateFromSweep(rail, Sections,starPnt,Point3d.Unset, SweepFrame.Roadlike, Vector3d.ZAxis, isclose, SweepBlend.Global, SweepMiter.None, GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol);
                    if (rebuild == 0)
                    { this.Message = $"by startPoint\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"by startPoint\n Rebuild"; }
                    else
                    { this.Message = $"by startPoint\n Refit"; }
                }
                else if (bypntchose == 1)//By End Point
                {
                    brep = Brep.CreateFromSweep(rail, Sections, Point3d.Unset, endpnt, SweepFrame.Roadlike, Vector3d.ZAxis, isclose, SweepBlend.Global, SweepMiter.None,GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol);
                    if (rebuild == 0)
                    { this.Message = $"By EndPoint\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"By EndPoint\n Rebuild"; }
                    else
                    { this.Message = $"By EndPoint\n Refit"; }
                }
                else if (bypntchose == 2)//by Start and End Point
                {
                    brep = Brep.CreateFromSweep(rail, Sections, starPnt, endpnt, SweepFrame.Roadlike, Vector3d.ZAxis, isclose, SweepBlend.Global, SweepMiter.None, GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol);
                    if (rebuild == 0)
                    { this.Message = $"byStart and End Point\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"byStart and End Point\n Rebuild"; }
                    else
                    { this.Message = $"byStart and End Point\n Refit"; }
                }
                else//withoutPoints
                {
                    brep = Brep.CreateFromSweep(rail, Sections, Point3d.Unset, Point3d.Unset, SweepFrame.Roadlike, Vector3d.ZAxis, isclose, SweepBlend.Global, SweepMiter.None, GH_Component.DocumentTolerance(), (SweepRebuild)rebuild, rebuildpntcount, refittol);
                    if (rebuild == 0)
                    { this.Message = $"withoutPoint\n None"; }
                    else if (rebuild == 1)
                    { this.Message = $"withoutPoint\n Rebuild"; }
                    else
                    { this.Message = $"withoutPoint\n Refit"; }
                }
                // This is the same failure guard as on the two-rail path, checked before any Brep
                // is indexed.
                if (brep == null || brep.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sweep failed.");
                    return;
                }
                if (splitFace == true)
                {
                    brep[0].Faces.SplitKinkyFaces();
                }
                Brep brp0 = brep[0];
                da.SetData(0, brp0);
            }
           
            
        }

        /// <summary>
        /// Tertiary exposure places the component in the third group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SurfaceComponents_SurfaceComponents_Component_Sweep2;
        /// <summary>
        /// This GUID must stay fixed, since Grasshopper uses it to reconnect saved definitions to
        /// this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("888EE8CA-03BA-88DE-894B-597C36CD5C3C");


      
    }
}
