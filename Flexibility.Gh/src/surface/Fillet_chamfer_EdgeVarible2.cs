/*
 * Applies a separate fillet, chamfer or blend to each chosen edge of one brep, one edge at a time,
 * so blend types can be mixed on a single object. Each pass feeds the first brep from the previous
 * CreateFilletEdges call into the next. Each pass uses that edge's own start radius, end radius
 * and blend type, while rail type and tolerance are shared by all passes. Per-edge lists shorter
 * than the edge list are extended by reusing their last value.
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
    public class Fillet_chamfer_EdgeVarible2 : GH_Component
    {
        public Fillet_chamfer_EdgeVarible2()
            : base("FilletChamferEdge1",
                "Fillet(ch)EdgeVar2",
                "Flexibility.Gh\n" + '\f' + " Fillet(chamfer)(blend)EdgeVarible fillet and chamfer together in one object!",
                "Flexibility.Gh", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep To Fillet", GH_ParamAccess.item);
            pManager.AddIntegerParameter("EdgeIndeces", "EdgeIndeces", "Flexibility.Gh", GH_ParamAccess.list,
                new List<int>());
            // Unlike the single-call version, neither radius input has a default value.
            pManager.AddNumberParameter("StartRadii", "StartRadii", "StartRadius of fillet or chamfe", GH_ParamAccess.list);
            pManager.AddNumberParameter("EndRadii", "EndRadii", "EndRadius of fillet or chamfer", GH_ParamAccess.list);
            // blendType is a list here, one entry per edge, with 0 as its default.
            pManager.AddIntegerParameter("blendType", "blendType", "blendType-Chamfer=0/ Fillet=1/ Blend=2  ",
                GH_ParamAccess.list, 0);
            pManager.AddIntegerParameter("railType", "railType", "DistanceBetweenRails=0/DistanceFromEdge =1/RollingBall=2",
                GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, 0.001);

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
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = null;
            var edgeIndice = new List<int>();

            var startRaddi = new List<double>();
            var endRaddi = new List<double>();
            var blendTypeList = new List<int>();
            var railType = 0;
            var tolerance = 0.001;

            da.GetData(0, ref brep);
            da.GetDataList(1, edgeIndice);
            da.GetDataList(2, startRaddi);
            da.GetDataList(3, endRaddi);
            da.GetDataList(4, blendTypeList);
            da.GetData(5, ref railType);
            da.GetData(6, ref tolerance);


            // Repeated edge indices are dropped in first-seen order, so each edge gets only one
            // pass.
            edgeIndice = edgeIndice.Union(edgeIndice).ToList();

            // The working brep is held in a one-element array so each pass can replace it with the
            // array CreateFilletEdges returns.
            var brp = new Brep[1];
            brp[0] = brep;
            for (var a = 0; a < edgeIndice.Count; a++)
            {
                var ei = new List<int> {edgeIndice[a]};
                // Per-edge lookup reuses the last value: edges [0, 4, 7] with start radii [1, 2]
                // use 1, 2 and 2.
                var sr = a < startRaddi.Count ? startRaddi[a] : startRaddi[startRaddi.Count - 1];
                var er = a < endRaddi.Count ? endRaddi[a] : endRaddi[endRaddi.Count - 1];
                // Blend types [1, 0] on three edges give 1, 0 and 0; each value is cast to
                // BlendType for its own pass.
                var bt = a < blendTypeList.Count ? blendTypeList[a] : blendTypeList[blendTypeList.Count - 1];

                var sList = new List<double> {sr};
                var eList = new List<double> {er};
                // Only the first brep from each pass goes on; an empty result stops the solve.
                brp = Brep.CreateFilletEdges(brp[0], ei, sList, eList, (BlendType) bt, (RailType) railType,
                    tolerance);
                if (brp == null || brp.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fillet failed.");
                    return;
                }
            }

            // After all passes, the first brep of the last result is output. With no edges, the
            // input brep comes out unchanged.
            da.SetData(0, brp[0]);
        }

        protected override System.Drawing.Bitmap Icon => Resources.chanfr_fillet;

        public override Guid ComponentGuid
        {
            get { return new Guid("08882DB0-8882-44D3-9064-33AC000A78E9"); }
        }
    }
}
