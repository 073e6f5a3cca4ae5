/*
 * Cuts one or more Breps into closed pieces along a list of planes. The Breps may first be joined
 * by a boolean union. For each plane and Brep, the section is capped with a planar Brep when its
 * first intersection curve is closed or can be closed. All the caps and the Breps are then passed
 * to CreateSolid, whose result is the output. The Tolerance input drives the union, intersection,
 * closing and solid steps; cap creation uses a fixed 0.001.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;
using Grasshopper;

namespace Flexibility.surface
{
    public class BrepSplitPlan_solid_ : GH_Component
    {

        public BrepSplitPlan_solid_()
          : base("Brep Split Plan", "BrepSplitPlanS", "Flexibility\n \u000CBrepSplitPlan(solid)", "Flexibility", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("brep", "brep", "brep To Split it", GH_ParamAccess.list);
            pManager.AddPlaneParameter("plane", "Pl", "plane", GH_ParamAccess.list);
            pManager.AddNumberParameter("Tolerance", "tol", "Tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("Union", "Union", "First Union then Split Brep?", GH_ParamAccess.item, false);
            // The Tolerance input is grafted, so each tolerance value gets its own branch when
            // inputs are matched.
            pManager[2].DataMapping = GH_DataMapping.Graft;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("brep", "brep", "brep To Split it", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> breps = new List<Brep>();
            List<Plane> planes = new List<Plane>();
            double Tolerance = 0.001;
            bool union = false;
            da.GetDataList(0, breps);
            da.GetDataList(1, planes);
            da.GetData(2, ref Tolerance);
            da.GetData(3, ref union);

            //Breps
            var UnionBreps = new Brep[0];
            var BreOnUnion = new List<Brep>();
            if (union)
            {
                // CreateBooleanUnion returns null when the union fails, and the unjoined input
                // Breps are used instead.
                UnionBreps = Brep.CreateBooleanUnion(breps, Tolerance);
                BreOnUnion = UnionBreps != null ? UnionBreps.ToList() : breps;
            }
            else
                BreOnUnion = breps;



            //Plane
            Curve[] CurvesOut = null;
            Point3d[] pointsOut;
            Brep[] BrepOut;
            var pD = false;

            DataTree<Brep> tree_B2 = new DataTree<Brep>();
            // Every plane is tried against every Brep, so 2 planes and 3 Breps give 6
            // intersections.
            for (int ip = 0; ip < planes.Count; ip++)
                for (int i = 0; i < BreOnUnion.Count; i++)
                {
                    // A false result means the intersection failed, and this pair adds no cap.
                    pD = Intersection.BrepPlane(BreOnUnion[i], planes[ip], Tolerance, out CurvesOut, out pointsOut);
                    if (pD)
                    {
                        // No curves means the plane misses this Brep.
                        if (CurvesOut.Length == 0) continue;
                        // Only the first section curve is used. A curve whose end gap is within
                        // tolerance is closed first, so CreatePlanarBreps gets a closed boundary.
                        if (CurvesOut[0].IsClosed || CurvesOut[0].IsClosable(Tolerance))
                        {
                            CurvesOut[0].MakeClosed(Tolerance);
                            BrepOut = Brep.CreatePlanarBreps(CurvesOut[0].ToNurbsCurve(), 0.001);
                            tree_B2.AddRange(BrepOut);
                        }
                    }

                }
            // Flatten gathers the caps into one branch, then the Breps are added so that AllData
            // returns caps and Breps in one list.
            tree_B2.Flatten();
            tree_B2.AddRange(BreOnUnion);
            List<Brep> B_list = tree_B2.AllData();
            // Caps and original Breps are passed together so CreateSolid can close each region the
            // planes bound. It is null when no region is closed, and the output is then empty.
            Brep[] out_Brep = Brep.CreateSolid(B_list, Tolerance);

            da.SetDataList(0, out_Brep);

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Brep_split_planr;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("468AF222-F087-4C58-BDE6-82FB96358FEE");
    }

}
