/*
 * Cuts each input brep, or their boolean union when Union is on, with every plane. The first
 * closed or closable section curve of each cut becomes planar faces. Those faces and the breps go
 * to Brep.CreateSolid so it can build closed solids from the pieces. Planes and breps are looped
 * over in full, so P planes and B breps give up to P × B section faces. The resulting solids form
 * one flat output list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Flexibility.Gh.Properties;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Flexibility.Gh.surface
{
    public class BrepSplitPlan_solid_ : GH_Component
    {
        public BrepSplitPlan_solid_()
            : base("BrepSplitPlan",
                "BrepSplitPlanS",
                "Flexibility.Gh\n " + '\f' + "BrepSplitPlan(solid)",
                "Flexibility.Gh", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("brep", "brep", "brep To Split it", GH_ParamAccess.list);
            pManager.AddPlaneParameter("plane", "Pl", "plane", GH_ParamAccess.list);
            pManager.AddNumberParameter("Tolerance", "tol", "Tolerance", GH_ParamAccess.item,
                GH_Component.DocumentTolerance());
            pManager.AddBooleanParameter("Union", "Union", "First Union then Split Brep?", GH_ParamAccess.item, false);
            // Grafts the tolerance input (index 2), so each tolerance value gets its own branch.
            pManager[2].DataMapping = GH_DataMapping.Graft;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("brep", "brep", "brep To Split it", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var brep = new List<Brep>();
            var pl = new List<Plane>();
            var tol = 0.001;
            var union = false;

            da.GetDataList(0, brep);
            da.GetDataList(1, pl);
            da.GetData(2, ref tol);
            da.GetData(3, ref union);

            var tree = new DataTree<Brep>();
            var bb = new List<Brep>();
            if (union)
            {
                var a = Brep.CreateBooleanUnion(brep, tol);
                // CreateBooleanUnion returns null when the union fails; the original breps are
                // then kept so the split still runs.
                bb = a != null ? a.ToList() : brep;
            }
            else
                bb = brep;


            Curve[] crvs = null;
            Point3d[] pts;

            var res = false;

            var tree2 = new DataTree<Brep>();

            // Planes form the outer loop: 2 planes and 3 breps run 6 intersections.
            for (var j = 0; j < pl.Count; j++)
                for (var i = 0; i < bb.Count; i++)
                {
                    res = Intersection.BrepPlane(bb[i], pl[j], tol, out crvs, out pts);
                    if (res)
                        if (crvs.Length != 0)
                            if (crvs[0].IsClosed || crvs[0].IsClosable(tol))
                                {
                                    crvs[0].MakeClosed(tol);
                                    // The planar faces are built with a fixed 0.001 tolerance, not
                                    // with tol.
                                    var b = Brep.CreatePlanarBreps(crvs[0].ToNurbsCurve(),
                                        0.001);

                                    tree2.AddRange(b);
                                }
                }

            // Section faces and breps end up in one flattened list, so CreateSolid receives every
            // face and volume in a single call.
            tree2.Flatten();
            tree2.AddRange(bb);
            var lst = tree2.AllData();
            var a1 = Brep.CreateSolid(lst, tol);
            da.SetDataList(0, a1.ToList());
        }

        protected override Bitmap Icon => Resources.splitplan_brep;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("468AF222-F087-4C58-BDE6-82FB96358FEE");
    }
}
