/*
 * Turns the input curve into a polyline with curve.pl.topoly, then calls avg.AvragePointOffset
 * twice with the same parameter: once around the polyline's CenterPoint and once around
 * avg.avragepoint of its distinct vertices. Both resulting polylines are output, and they differ
 * only in the centre handed to the offset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Render.ChangeQueue;

namespace Flexibility.Gh.curve
{
    public class OffsetPointAvg : GH_Component
    {

        public OffsetPointAvg() : base("OffsetPointAvg", "OffsetPtAvg", "Flexibility.Gh\n\f OffsetPointAvg", "Flexibility.Gh", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("polyLine", "Pline", "polyLine To Offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("param", "p", "parameter If 0 <p<1 internal Offset if p>1 external ", GH_ParamAccess.item, 0.5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("AvrageSegment", "AvrageS", "AvrageSegment", GH_ParamAccess.item);
            pManager.AddCurveParameter("AvrageVertex", "AvrageV", "AvrageVertex", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve pln = null;
            double P = 0.5;
            da.GetData(0, ref pln);
            da.GetData(1, ref P);

            Polyline Pl = curve.pl.topoly(pln);
            // The first centre is the Polyline's own CenterPoint, not an average of the vertex
            // list built below, so it can differ from the centre used for the second output.
            Polyline OffsetAvrageSegment = avg.AvragePointOffset(Pl, P, Pl.CenterPoint());

            // The vertices are copied into a list so they can be averaged; for a closed polyline
            // the repeated end point is skipped so it is counted once.
            var PloiList = new List<Point3d>();
            // For example, a closed square stored as five points, the last repeating the first,
            // gives a vertexCount of four.
            int vertexCount = Pl.IsClosed ? Pl.Count - 1 : Pl.Count;
            for (int i = 0; i < vertexCount; i++){
                PloiList.Add(Pl[i]);
            }

            var avragePoly = avg.avragepoint(PloiList);
            Polyline OffsetAvrageVertex = avg.AvragePointOffset(Pl,P, avragePoly);

            da.SetData(0, OffsetAvrageSegment);
            da.SetData(1, OffsetAvrageVertex);
        }

        protected override Bitmap Icon => Properties.Resources.avrageoffset;

        public override Guid ComponentGuid => new Guid("24CF6FE5-B922-44C7-9237-6DA4054893A2");
    }
}
