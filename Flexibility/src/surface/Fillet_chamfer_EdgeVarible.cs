/*
 * Fillets, chamfers or blends chosen edges of a brep through Brep.CreateFilletEdges, with a start
 * and an end radius per edge. SolveInstance removes duplicate edge indices and zero radii, then
 * pads each radius list to the number of edges by repeating its last value before handing
 * everything to RhinoCommon. The blend and rail type inputs are integers cast straight to
 * BlendType and RailType, with named values offered in the Grasshopper UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// grasshopper
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
// rhino
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino;
// extra
using static Rhino.Display.DisplayModeDescription;
using Grasshopper;
using Rhino.Render;
using Grasshopper.Kernel.Parameters;

namespace Flexibility.surface
{
    public class Fillet_chamfer_EdgeVarible : GH_Component
    {
        public Fillet_chamfer_EdgeVarible()
          : base("FilletChamferEdge", "Fillet(ch)EdgeVar",
              "Flexibility\n\u000C" + " Fillet(chamfer)(blend)EdgeVarible",
              "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep To Fillet", GH_ParamAccess.item);
            pManager.AddIntegerParameter("EdgeIndeces", "EdgeIndeces", "Flexibility", GH_ParamAccess.list, new List<int>(0));
            pManager.AddNumberParameter("StartRadii", "StartRadii", "StartRadius of fillet or chamfe", GH_ParamAccess.list, 2.85);
            pManager.AddNumberParameter("EndRadii", "EndRadii", "EndRadius of fillet or chamfer", GH_ParamAccess.list, 0.150);

            pManager.AddIntegerParameter("blendType", "blendType", "blendType-Chamfer=0/ Fillet=1/ Blend=2  ", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("railType", "railType", "DistanceBetweenRails=0/DistanceFromEdge =1/RollingBall=2", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, 0.001);

            // pManager[4] and pManager[5] are the blendType and railType inputs registered above,
            // so these casts depend on that registration order.
            Param_Integer blistparam = (Param_Integer)pManager[4];
            blistparam.AddNamedValue("*Chamfer ", 0);
            blistparam.AddNamedValue("*Fillet ", 1);
            blistparam.AddNamedValue("*Blend", 2);


            Param_Integer railistparam = (Param_Integer)pManager[5];
            railistparam.AddNamedValue("#DistanceFromEdge ", 0);
            railistparam.AddNamedValue("#RollingBall", 1);
            railistparam.AddNamedValue("#DistanceBetweenRails", 2);

        }


        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            List<int> eF = new List<int>(0);
            List<double> r = new List<double>(8);
            List<double> r2 = new List<double>(2);

            int e = 0;
            int r3 = 0;
            double tolx = 0.001;

            da.GetData(0, ref brep);
            da.GetDataList(1, eF);
            da.GetDataList(2, r);
            da.GetDataList(3, r2);


            da.GetData(4, ref e);
            da.GetData(5, ref r3);
            da.GetData(6, ref tolx);


            // A union with itself drops repeated edge indices while keeping first-occurrence
            // order, e.g. {3, 1, 3} becomes {3, 1}.
            eF = eF.Union(eF).ToList();
            List<double> r_0 = new List<double>();
            List<double> r2_0 = new List<double>();
            // Zero radii are filtered out before counting, so they neither count toward the
            // padding nor reach the fillet call.
            r = r.Where(x => x != 0).ToList();
            r2 = r2.Where(x => x != 0).ToList();


            int count = eF.Count;
            int countR1 = r.Count;
            int countR2 = r2.Count;


            // A radius list whose count differs from the edge count is cut or padded to that count
            // by repeating its last value. Example: edges {0, 4, 7} with start radii {2, 1} give
            // r_0 = {2, 1, 1}, and with five radii only the first three are used.
            if (!(count == countR1 & count == countR2))
            {
                for (int i = 0; i < count; i++)
                {
                    if (!(count == countR1)) { if (i < countR1) r_0.Add(r[i]); else r_0.Add(r[countR1 - 1]); }
                    if (!(count == countR2)) { if (i < countR2) r2_0.Add(r2[i]); else r2_0.Add(r2[countR2 - 1]); }


                }
            }

            // A list that already matches the edge count is used as it is.
            if (count == countR1) r_0 = r;
            if (count == countR2) r2_0 = r2;

            // The integer inputs are cast to the enum types, and the call can return several
            // breps, which is why the output is a list.
            Brep[] b = Brep.CreateFilletEdges(brep, eF, r_0, r2_0, (BlendType)e, (RailType)r3, tolx);

            da.SetDataList(0, b);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.filletSrf__;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("05432DB0-8882-44D3-9064-33AC000A78E9"); }
        }
    }


}
