/*
 * Fillets, chamfers or blends chosen edges of one brep in a single Brep.CreateFilletEdges call,
 * with a start and an end radius per edge. Repeated edge indices are removed first. Both radius
 * lists are then brought to the edge count by repeating their last value, so short radius lists
 * can drive many edges. One blend type and one rail type apply to every edge alike, and every brep
 * CreateFilletEdges returns is output.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

#endregion

namespace Flexibility.Gh.surface
{
    public class Fillet_chamfer_EdgeVarible : GH_Component
    {
        public Fillet_chamfer_EdgeVarible()
            : base("FilletChamferEdge1",
                "Fillet(ch)EdgeVar",
                "Flexibility.Gh\n" + '\f' + " Fillet(chamfer)(blend)EdgeVarible",
                "Flexibility.Gh", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep To Fillet", GH_ParamAccess.item);
            pManager.AddIntegerParameter("EdgeIndeces", "EdgeIndeces", "Flexibility.Gh", GH_ParamAccess.list,
                new List<int>());
            pManager.AddNumberParameter("StartRadii", "StartRadii", "StartRadius of fillet or chamfe",
                GH_ParamAccess.list, 2.85);
            pManager.AddNumberParameter("EndRadii", "EndRadii", "EndRadius of fillet or chamfer", GH_ParamAccess.list,
                .15);
            pManager.AddIntegerParameter("blendType", "blendType", "blendType-Chamfer=0/ Fillet=1/ Blend=2  ",
                GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("railType", "railType", "DistanceBetweenRails=0/DistanceFromEdge =1/RollingBall=2",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, 0.001);

            // The named values below let the user pick blendType and railType by label. The chosen
            // integer is later cast directly to the RhinoCommon enums.
            var bT = pManager[4] as Param_Integer;
            bT.AddNamedValue("*Chamfer ", 0);
            bT.AddNamedValue("*Fillet ", 1);
            bT.AddNamedValue("*Blend", 2);
            var rT = pManager[5] as Param_Integer;
            rT.AddNamedValue("#DistanceFromEdge ", 0);
            rT.AddNamedValue("#RollingBall", 1);
            rT.AddNamedValue("#DistanceBetweenRails", 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            var edgeIndice = new List<int>();
            var startRaddi = new List<double>();
            var endRadii = new List<double>();
            var blendType = 0;
            var railType = 0;
            var tolerance = 0.001;

            da.GetData(0, ref brep);
            da.GetDataList(1, edgeIndice);
            da.GetDataList(2, startRaddi);
            da.GetDataList(3, endRadii);
            da.GetData(4, ref blendType);
            da.GetData(5, ref railType);
            da.GetData(6, ref tolerance);


            // Uniting the list with itself drops repeats and keeps first-seen order: [3, 5, 3]
            // becomes [3, 5].
            edgeIndice = edgeIndice.Union(edgeIndice).ToList();

            var startRadius = new List<double>();
            var endRadius = new List<double>();

            // le, lr and ls count the edges, start radii and end radii; both radius lists must
            // have le entries before the fillet call.
            var le = edgeIndice.Count;
            var lr = startRaddi.Count;
            var ls = endRadii.Count;

            // Padding example: 3 edges with start radii [1, 2] give [1, 2, 2]. With more radii
            // than edges, only the first le are taken.
            if (le != lr || le != ls)
            {
                for (var a = 0; a < le; a++)
                {
                    if (le != lr)
                        if (a < lr)
                            startRadius.Add(startRaddi[a]);
                        else
                            startRadius.Add(startRaddi[lr - 1]);
                    if (le != ls)
                        if (a < ls)
                            endRadius.Add(endRadii[a]);
                        else
                            endRadius.Add(endRadii[ls - 1]);
                }
            }

            // A list that already matches the edge count is used as given, in place of a padded
            // copy.
            if (le == lr)
                startRadius = startRaddi;
            if (le == ls)
                endRadius = endRadii;


            // Both integers are cast straight to BlendType and RailType, so their numeric value
            // passes through unchanged.
            var brp = Brep.CreateFilletEdges(brep, edgeIndice, startRadius, endRadius, (BlendType) blendType,
                (RailType) railType, tolerance);


            da.SetDataList(0, brp);
        }

        protected override System.Drawing.Bitmap Icon => Resources.filletSrf__;

        public override Guid ComponentGuid
        {
            get { return new Guid("05432DB0-8882-44D3-9064-33AC000A78E9"); }
        }
    }
}
