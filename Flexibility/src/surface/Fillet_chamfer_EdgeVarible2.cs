/*
 * Fillets, chamfers or blends chosen edges of one brep, one edge at a time. Each edge has its own
 * start radius, end radius and blend type, and one rail type applies to all edges. Radius and
 * blend-type lists shorter than the edge list reuse their last entry. Zero radii are removed
 * first, which shifts how later radii pair with edges. Each edge index refers to the input brep.
 * The matching edge on the brep being built is found by distance from the input edge's midpoint.
 */
using Flexibility.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class Fillet_chamfer_EdgeVarible2 : GH_Component
    {
        public Fillet_chamfer_EdgeVarible2()
          : base("FilletChamferEdge2", "Fillet(ch)EdgeVar2", "Flexibility\n\f Fillet(chamfer)(blend)EdgeVarible fillet and chamfer together in one object!", "Flexibility", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep To Fillet", GH_ParamAccess.item);
            // new List<Int32>(0) is an empty list with capacity zero, not a list holding the index
            // 0.
            pManager.AddIntegerParameter("EdgeIndeces", "EdgeIndeces", "Flexibility", GH_ParamAccess.list, new List<Int32>(0));
            pManager.AddNumberParameter("StartRadii", "StartRadii", "StartRadius of fillet or chamfe", GH_ParamAccess.list);
            pManager.AddNumberParameter("EndRadii", "EndRadii", "EndRadius of fillet or chamfer", GH_ParamAccess.list);
            pManager.AddIntegerParameter("blendType", "blendType", "blendType-Chamfer=0/ Fillet=1/ Blend=2  ", GH_ParamAccess.list, 0);
            pManager.AddIntegerParameter("railType", "railType", "DistanceBetweenRails=0/DistanceFromEdge =1/RollingBall=2", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, 0.001);
            (pManager[4] as Param_Integer).AddNamedValue("*Chamfer ", 0);
            (pManager[4] as Param_Integer).AddNamedValue("*Fillet ", 1);
            (pManager[4] as Param_Integer).AddNamedValue("*Blend", 2);
            (pManager[5] as Param_Integer).AddNamedValue("#DistanceFromEdge ", 0);
            (pManager[5] as Param_Integer).AddNamedValue("#RollingBall", 1);
            (pManager[5] as Param_Integer).AddNamedValue("#DistanceBetweenRails", 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }

  
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep _inputbrep = null;
            List<int> _IntList_edgelist = new List<int>(0);
            // The constructor arguments are capacities; both lists start empty.
            List<double> _NumList_startradius = new List<double>(8);
            List<double> _NumList_endradius = new List<double>(2);
            List<int> _IntList_blendtype = new List<int>(0);
            int _railtypemode = 0;
            double _tolerance = 0.001;
        

            da.GetData<Brep>(0, ref _inputbrep);
            da.GetDataList(1, _IntList_edgelist);
            da.GetDataList(2, _NumList_startradius);
            da.GetDataList(3, _NumList_endradius);
            da.GetDataList(4, _IntList_blendtype);
            da.GetData(5, ref _railtypemode);
            da.GetData<double>(6, ref _tolerance);

            //filleting
            _NumList_startradius = _NumList_startradius.Where(x => x != 0).ToList();
            _NumList_endradius = _NumList_endradius.Where(x => x != 0).ToList();
            // Union of a list with itself removes duplicates and keeps first-seen order: [3, 1, 3,
            // 5] becomes [3, 1, 5].
            _IntList_edgelist = _IntList_edgelist.Union(_IntList_edgelist).ToList();

            Brep[] Breps = new Brep[1];
            Breps[0] = _inputbrep;
            // Each pass fillets one edge of the brep produced by the previous pass. A fillet
            // numbers the edges anew, so each input edge is found again on that brep as the edge
            // nearest the input edge's midpoint.
            for (int i = 0; i < _IntList_edgelist.Count; i++)
            {
                // The index is read against the unchanged input brep, so indices always mean the
                // input's edge numbering.
                Curve _inputEdge = _inputbrep.Edges[_IntList_edgelist[i]];
                Point3d _mid = _inputEdge.PointAt(_inputEdge.Domain.Mid);
                // Every edge of the current brep is measured from its closest point to the
                // midpoint, and the nearest wins. OrderBy is stable, so a tie goes to the lower
                // edge index.
                List<int> _edges = new List<int>() { Enumerable.Range(0, Breps[0].Edges.Count).OrderBy(k => { Breps[0].Edges[k].ClosestPoint(_mid, out double t); return Breps[0].Edges[k].PointAt(t).DistanceTo(_mid); }).First() };
                // An entry is used when it exists, otherwise the last one. Start radii [1, 2] over
                // four edges give 1, 2, 2, 2.
                double _startRadius = i < _NumList_startradius.Count ? _NumList_startradius[i]
                    : _NumList_startradius[_NumList_startradius.Count - 1];
                double _endRadius = i < _NumList_endradius.Count ? _NumList_endradius[i] : _NumList_endradius[_NumList_endradius.Count - 1];
                // The blend type follows the same rule and is cast straight to BlendType, as the
                // rail type is to RailType, so the enums' numbering decides their meaning.
                int _blendType = i < _IntList_blendtype.Count ? _IntList_blendtype[i] : _IntList_blendtype[_IntList_blendtype.Count - 1];
                List<double> _startRadii = new List<double>() { _startRadius };
                List<double> _endRadii = new List<double>() { _endRadius };

                // The result replaces the array, so the next pass reads Breps[0] from this fillet.
                Breps = Brep.CreateFilletEdges(Breps[0],
                    _edges,
                    _startRadii,
                    _endRadii,
                    (BlendType)_blendType,
                    (RailType)_railtypemode,
                    _tolerance);
                // A failure on any edge discards all earlier passes, since no output is set.
                if (Breps == null || Breps.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fillet failed."); return; }

            }

            Breps.ToList();

            // With an empty edge list the loop never runs, and the input brep is output unchanged.
            da.SetData(0, Breps[0]);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.chanfr_fillet; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("08882DB0-8882-44D3-9064-33AC000A78E9"); }
        }
    }
}
