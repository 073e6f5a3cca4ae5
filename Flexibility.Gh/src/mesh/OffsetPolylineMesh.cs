/*
 * Builds inset panels and frame strips from closed polylines. Each curve gets an inner outline in
 * one of four ways: offset in a plane, scaled about its centre, or moved by one of two averaging
 * methods. The distance, plane and mode lists are matched to curves by index, and the last entry
 * is reused when a list is shorter. The inner outline, or the original when the inset is rejected,
 * becomes a panel mesh. Each original segment is bridged to the matching inner segment by a quad
 * to form the frame, returned joined or as one mesh per curve.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Flexibility.Gh.mesh
{
    public class OffsetPolylineMesh : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the OffsetPolylineMesh class.
        /// </summary>
        public OffsetPolylineMesh()
          : base("OffsetPolylineMesh", 
              "OffsetPolyMesh",
              "Flexibility.Gh\n"+"\f OffsetPolylineMesh",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", 
                "Polyline", 
                "Polyline", 
                GH_ParamAccess.list);
            // Curve i uses entry i, and curves past the end reuse the last distance. In mode 1
            // this value is a scale factor, not a length.
            pManager.AddNumberParameter("dist", 
                "dist", 
                "dist", 
                GH_ParamAccess.list, 
                0.5);
            pManager.AddPlaneParameter("plane",
                "pln", 
                "Plane For mode=0 only used",
                GH_ParamAccess.list,
                Plane.WorldXY);
            pManager.AddBooleanParameter("join", 
                "join", 
                "join?", 
                GH_ParamAccess.item,
                true);
            pManager.AddNumberParameter("tolerance",
                "tol",
                "tolerance",
                GH_ParamAccess.item,
                GH_Component.DocumentTolerance());
            // Also matched to curves by index, with the last value reused; the default 2 selects
            // the averaging move about the polyline centre.
            pManager.AddIntegerParameter("mode",
                "mode",
                "0=Offset/1=scale/2=AvrageEdge/3=AvrageVertex",
                GH_ParamAccess.list,
                2);
            
            var sett = (Param_Integer)pManager[5];
            sett.AddNamedValue("#0=Offset ", 0);
            sett.AddNamedValue("#1=scale ", 1);
            sett.AddNamedValue("#2=AvrageEdg ", 2);
            sett.AddNamedValue("#3=AvrageVertex ", 3);
            pManager[2].Optional = true;


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("InsetFrame ", 
                "InsetFrame ", 
                "InsetFrame ", 
                GH_ParamAccess.list);
            pManager.AddMeshParameter("InsetPanel ", 
                "InsetPanel ", 
                "InsetPanel", 
                GH_ParamAccess.list);
           
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var polys = new List<Curve>(); // get items
            var insetdist = new List<double>();
            var frame = new List<Plane>();
            var join = true;
            var tol = 0.001;
            var modes = new List<int>();
            da.GetDataList(0, polys);
            da.GetDataList(1, insetdist);
            da.GetDataList(2, frame);
            da.GetData(3, ref join);
            da.GetData(4, ref tol);
            da.GetDataList(5, modes);


            var panels = new List<Mesh>();//set items
            var panel = new List<Mesh>();
            var pnlJ = new Mesh();
            var framJ = new Mesh();

            List<Curve> polysl = new List<Curve>();
            List<int> modesl = new List<int>() { 0 }; ;
            var framelist = new List<Mesh>();
            //create item

            polysl = polys.ToList();
            // i0, i1 and index pick the distance, plane and mode entries for curve i. For example,
            // with three curves and distances {0.2, 0.4}, the third curve uses 0.4.
            for (int index = 0, i0 = 0, i1 = 0, i = 0; i < polysl.Count; i++)
            {
                var plinesDS = new DataTree<Point3d>();
                var plinesCS = new DataTree<Point3d>();
                //get index
                i0 = (i >= insetdist.Count) ? insetdist.Count - 1 : i;
                i1 = (i >= frame.Count) ? frame.Count - 1 : i;
                index = (i >= modes.Count) ? modes.Count - 1 : i;



                //seting make offset and scale
                var crv = new Curve[30];
                Polyline plD = null;
                var pl = polysl[i].topoly();
                var cenPl = pl.CenterPoint();

                if (modes[index] == 0)
                {
                    // Mode 0 offsets the curve in the chosen plane with sharp corners and the
                    // document tolerance, keeping only the first resulting curve. A failed offset
                    // skips the curve with a warning, so that curve adds no panel and no frame.
                    crv = polysl[i].Offset(frame[i1], insetdist[i0], GH_Component.DocumentTolerance(), CurveOffsetCornerStyle.Sharp);
                    if (crv == null || crv.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed for polyline " + i);
                        continue;
                    }
                    plD = crv[0].topoly();


                }
                else if (modes[index] == 1)
                {
                    // Mode 1 scales a copy about the polyline centre by the distance value, so 0.5
                    // halves each vertex's distance from that centre.
                    var moveto = Transform.Scale(cenPl, insetdist[i0]);
                    var moveout = polysl[i].DuplicateCurve();
                    moveout.Transform(moveto); plD = moveout.topoly();
                }

                else if (modes[index] >= 2){ pl = polysl[i].topoly();
                    var vertext = new List<Point3d>();
                    // Mode 2 works toward cenPl, and mode 3 toward the average of every point of
                    // the polyline; any mode above 3 takes the mode 3 path.
                    if (modes[index] == 2)
                    {
                        plD = pl.AvragePointOffset(insetdist[i0], cenPl);
                    }
                    else
                    {
                        for (int p = 0; p < pl.Count; p++) vertext.Add(pl[p]);
                        plD = pl.AvragePointOffset(insetdist[i0], vertext.avragepoint());
                    }
                }



                //check dupl handling->last item when length is not enough
                var plinesDSlist = new List<Point3d>();
                var pointOrginal = polysl[i].topoly();
                var pointMoved = plD;

                // The panel falls back to the original outline when a non-offset mode has a
                // distance above 1, or when the moved outline is longer than the original. For
                // example, mode 1 with 1.5 would enlarge the curve, so the original is used
                // instead. The frame below still uses plD.
                if ((insetdist[i0] > 1 && modes[index]!=0) || (plD.Length > pointOrginal.Length))
                {
                    pointMoved = pointOrginal.Duplicate(); 
                }

                // Only closed outlines make a panel. pointMoved.Count includes the closing point,
                // so a closed triangle has Count 4 and a closed quad Count 5; the list below then
                // repeats the first point once more.
                if (pointMoved.IsClosed)
                {
                    for (int y = 0; y < pointMoved.Count; y++)
                    {
                        plinesDSlist.Add(pointMoved[y]);
                    }
                    plinesDSlist.Add(pointMoved[0]);

                    var tempPnl = new Mesh();
                    if (pointMoved.Count <6 )
                    {
                        tempPnl.Vertices.AddVertices(plinesDSlist);

                        // Count 5 gives one quad from the first four points and Count 4 gives one
                        // triangle; the repeated points stay as vertices no face uses.
                        if (pointMoved.Count < 6 && pointMoved.Count >= 5) tempPnl.Faces.AddFace(0, 1, 2, 3);
                        else tempPnl.Faces.AddFace(0, 1, 2);
                        tempPnl.UnifyNormals();
                        tempPnl.RebuildNormals(); panels.Add(tempPnl);
                    }

                    if (pointMoved.Count >= 6 || !pointMoved.IsClosed)
                    {
                        var p = new Polyline(plinesDSlist);
                        // Outlines with five or more corners are meshed by CreatePatch with the
                        // document angle tolerance, no pullback surface or inner curves, trimming
                        // on and 5 divisions.
                        var m = Mesh.CreatePatch(p, GH_Component.DocumentAngleTolerance(), null, null, null, null, true, 5);
                        m.UnifyNormals();
                        m.RebuildNormals(); panels.Add(m);
                    }
                }

                //make item to framelist
                var Framee = new Mesh();
                // One quad per segment of the original outline: the start and end of the original
                // segment, then the end and start of the matching plD segment, so the vertices run
                // round the strip without crossing. Reparametrizing to 0..1 makes PointAt(0) and
                // PointAt(1) the segment ends. The loop expects plD to have at least as many
                // segments as pl.
                for (int d = 0; d < pl.SegmentCount; d++)
                {
                    var r = pl.SegmentAt(d).ToNurbsCurve();
                    r.ReparametrizeCurve();
                    // Each segment's four points sit in their own branch d of a tree made fresh
                    // for every curve, so Branch(d) returns exactly those four.
                    var pts = new GH_Path(d);
                    plinesDS.Add(r.PointAt(0.0), pts);
                    plinesDS.Add(r.PointAt(1.0), pts);

                    r = plD.SegmentAt(d).ToNurbsCurve();
                    r.ReparametrizeCurve();
                    plinesDS.Add(r.PointAt(1.0), pts);
                    plinesDS.Add(r.PointAt(0.0), pts);

                    var framePnl = new Mesh();
                    framePnl.Vertices.AddVertices(plinesDS.Branch(d));
                    framePnl.Faces.AddFace(0, 1, 2, 3);
                    framePnl.UnifyNormals();
                    framePnl.RebuildNormals();
                    Framee.Append(framePnl);

                }

                // framelist keeps one frame mesh per curve for the unjoined output, while framJ
                // collects all frames for the joined output.
                framelist.Add(Framee);
                framJ.Append(Framee);//make 1mesh Frame.
            }

            da.SetDataList(1, panels);



            // Joined output is one mesh with normals unified across all frames; otherwise the
            // per-curve frames go out as a list. Panels are output in both cases.
            if (join)
            {//check join or not
                framJ.UnifyNormals();
                framJ.RebuildNormals();
                da.SetData(0, framJ);
            }
            else
            {
                da.SetDataList(0, framelist);
            }
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.OffsetPolylineMesh;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("5C2AA74A-6C7A-403F-89F7-B17AA522C277"); }
        }
    }
}
