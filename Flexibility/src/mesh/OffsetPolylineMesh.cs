/*
 * Builds inset meshes from each input curve. An inner polyline is derived per curve by offsetting,
 * scaling or one of two reference-point methods. Each segment of the outer polyline and the
 * matching inner segment are then joined into a quad for the frame, and one loop is filled to make
 * a panel. Distance, plane and mode lists are matched to curves by index, reusing their last entry
 * when shorter. Panels always go out as a list, while the frame goes out as one merged mesh or one
 * mesh per curve, depending on the join input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Grasshopper;
using Grasshopper.Kernel.Data;
using System.Linq;


namespace Flexibility.mesh
{
    public class OffsetPolylineMesh : GH_Component
    {
        public OffsetPolylineMesh()
          : base("Offset Polyline Mesh", "OffsetPolyMesh",
              "Flexibility\n\f" + " OffsetPolylineMesh", "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "Poly", "Polyline", GH_ParamAccess.list);
            pManager.AddNumberParameter("dist", "d?", "dist", GH_ParamAccess.list, 0.5);
            pManager.AddPlaneParameter("plane", "pln", "Plane For mode=0 only used", GH_ParamAccess.list, Plane.WorldXY);
            pManager.AddBooleanParameter("join", "j?", "join?", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("tolerance", "tol", "tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
            // The mode names are attached as named values to the integer input at index 5, so that
            // input must stay in position 5.
            pManager.AddIntegerParameter("mode", "m?", "0=Offset/1=scale/2=AvrageEdge/3=AvrageVertex", GH_ParamAccess.list, 2);
            ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[5]).AddNamedValue("#0=Offset ", 0);
            ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[5]).AddNamedValue("#1=scale ", 1);
            ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[5]).AddNamedValue("#2=AvrageEdg ", 2);
            ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[5]).AddNamedValue("#3=AvrageVertex ", 3);
            // Only the plane may be left unconnected, and it is read only in mode 0.
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Frame ", "F ", "InsetFrame ", GH_ParamAccess.list);
            pManager.AddMeshParameter("Panel ", "P ", "InsetPanel", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> poly = new List<Curve>();
            List<double> dist = new List<double>();
            List<Plane> pln = new List<Plane>();
            bool join=true;
            double tol = 0.001;
            List<int> mode = new List<int>();
            da.GetDataList(0, poly);
            da.GetDataList(1, dist);
            da.GetDataList(2, pln);
            da.GetData(3, ref join);
            da.GetData(4, ref tol);
            da.GetDataList(5, mode);

            //INPUT

            List<Mesh> InsetFrame = new List<Mesh>();
             List<Mesh> InsetPanel = new List<Mesh>();



            // Collects every curve's frame so the join option can emit a single merged mesh.
            Mesh joinInsetFrame = new Mesh();
            Mesh joinInsetPanel = new Mesh();

            List<Curve> polyNew = new List<Curve>();
            List<int> f = new List<int>() { 0 };
            List<Mesh> wl = new List<Mesh>(); 

            List<Curve> crz = new List<Curve>();
            List<Curve> crz1 = new List<Curve>();

            polyNew = poly.ToList();

            // c, d and n index the distance, plane and mode lists, and a shorter list repeats its
            // last item. With three curves and one distance, all three curves use dist[0].
            for (int c = 0, d = 0,n=0, counter = 0; counter < polyNew.Count; counter++)
            {
              // Created anew for each curve so that branch {i} holds only this curve's four corner
              // points for segment i.
              DataTree<Point3d> ptslist = new DataTree<Point3d>();
                DataTree<Point3d> ptslist1 = new DataTree<Point3d>();

                //INPUT parameter
               c = counter < dist.Count ? counter : dist.Count - 1;
               d = counter < pln.Count ? counter : pln.Count - 1;
                n = counter < mode.Count ? counter : mode.Count - 1;
                Curve[] os = new Curve[30];
                Polyline polyline1 = null;
                Polyline polyline2 = polyNew[counter].topoly();
                Point3d polylineCenter = polyline2.CenterPoint();

                if (mode[n]==0)
                {
                    // Mode 0 offsets in the given plane with sharp corners and keeps only the
                    // first resulting curve.
                    os = polyNew[counter].Offset(pln[d], dist[c], GH_Component.DocumentTolerance(), CurveOffsetCornerStyle.Sharp);
                    // A failed offset skips the curve entirely, so it yields neither a panel nor a
                    // frame.
                    if (os == null || os.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed for curve " + counter); continue; }
                    polyline1 = os[0].topoly();
                }else if (mode[n] == 1)
                {
                    // Mode 1 scales uniformly about the polyline center with the distance as the
                    // factor, so 0.8 gives a loop at 80% size. The curve is duplicated first so
                    // the input curve is not transformed.
                    var scaleCentrPoint = Transform.Scale(polylineCenter, dist[c]);
                    var scaleCrv = polyNew[counter].DuplicateCurve();
                    scaleCrv.Transform(scaleCentrPoint);
                    polyline1 = scaleCrv.topoly();

                }
                else if (mode[n] >=2 )
                {
                    polyline2 = polyNew[counter].topoly();
                    List<Point3d> allpt = new List<Point3d>();
                    
                    // Mode 2 passes the polyline's CenterPoint as the reference point to
                    // avg.AvragePointOffset. Mode 3 instead passes the point avg.avragepoint
                    // returns for all vertices, which for a closed polyline include the repeated
                    // closing point.
                    if ( mode[n]==2)
                    {
                        polyline1 = avg.AvragePointOffset(polyline2, dist[c], polylineCenter);
                    }
                    else
                    {

                        for (int i = 0; i < polyline2.Count; i++)   allpt.Add(polyline2[i]);

                        polyline1 = avg.AvragePointOffset(polyline2, dist[c], avg.avragepoint(allpt));
                    }

                }
                //DOING the STUFF
                List<Point3d> avglist = new List<Point3d>();

                var l1 = polyNew[counter].topoly();
                var l2 = polyline1;
                // The panel normally fills the inner loop but uses a copy of the outer polyline in
                // two cases: a non-offset mode with distance above 1, or an inner loop longer than
                // the outer one. Because && binds tighter than ||, the length check applies in
                // every mode. Example: mode 1 with distance 1.5 panels the original outline.
                if (dist[c] > 1 && mode[n] != 0 || polyline1.Length > l1.Length ) l2 = l1.Duplicate();

                if (l2.IsClosed)
                {
                    //frameTheStuff for closed crvs
                    for (int i = 0; i < l2.Count; i++) { avglist.Add(l2[i]); }
                    avglist.Add(l2[0]);
                    Mesh mq1 = new Mesh();
                    // A closed polyline repeats its first point, so Count 4 is a triangle and
                    // Count 5 a quad. These get one face directly from the first three or four
                    // vertices, while Count 6 and up (pentagons and larger) go to
                    // Mesh.CreatePatch.
                    if (l2.Count < 6)
                    {
                        mq1.Vertices.AddVertices(avglist);
                        if (!(l2.Count < 5)) mq1.Faces.AddFace(0, 1, 2, 3);
                        else mq1.Faces.AddFace(0, 1, 2);
                        mq1.UnifyNormals();
                        mq1.RebuildNormals();
                        InsetPanel.Add(mq1);
                    }
                    if (l2.Count >= 6 || !(l2.IsClosed) )
                    {
                        Polyline n1 = new Polyline(avglist);
                        // The patch uses the document angle tolerance with no pullback surface,
                        // holes or inner points, and trims back with 5 divisions.
                        Mesh nl = Mesh.CreatePatch(n1, GH_Component.DocumentAngleTolerance(),
                            null, null, null, null, true, 5);
                        nl.UnifyNormals();
                        nl.RebuildNormals();
                        InsetPanel.Add(nl);
                    }


                }
                Mesh mm1 = new Mesh();

                // Frame quads follow the outer polyline's segments, so the inner polyline needs at
                // least as many segments for SegmentAt(i) to find a match.
                for (int i = 0; i < l1.SegmentCount; i++) //frame
                {

                    //Joinframe
                    NurbsCurve seg1 = l1.SegmentAt(i).ToNurbsCurve();
                    rp.ReparametrizeCurve(seg1);
                    GH_Path path1 = new GH_Path(i);
                    ptslist.Add(seg1.PointAt(0), path1);
                    ptslist.Add(seg1.PointAt(1), path1);
                    // Inner points are added end first so the four corners run around the quad
                    // (outer start, outer end, inner end, inner start) instead of crossing into a
                    // bow tie.
                    NurbsCurve seg2 = polyline1.SegmentAt(i).ToNurbsCurve();
                    rp.ReparametrizeCurve(seg2);
                    ptslist.Add(seg2.PointAt(1), path1);
                    ptslist.Add(seg2.PointAt(0), path1);
                    //JoinIMesh and add with the rest
                    Mesh m = new Mesh();
                    m.Vertices.AddVertices(ptslist.Branch(path1));
                    m.Faces.AddFace(0, 1, 2, 3);
                    m.UnifyNormals(); m.RebuildNormals();

                    mm1.Append(m);
                }
                InsetFrame.Add(mm1);

                joinInsetFrame.Append(mm1);

            }
                // Panels are set regardless of the join input.
                da.SetDataList(1, InsetPanel);

            //OUTPUT
            if (join)
            {
                // Normals are recomputed after merging so the combined frame faces consistently.
                joinInsetFrame.UnifyNormals();
                joinInsetFrame.RebuildNormals();
                // With join on, output 0 receives a single mesh instead of a list.
                da.SetData(0, joinInsetFrame);

            }
            else
            {
                da.SetDataList(0, InsetFrame);


            }

        }






        protected override Bitmap Icon => Properties.Resources.OffsetPolylineMesh;
        public override Guid ComponentGuid => new Guid("5C2AA74A-6C7A-403F-89F7-B17AA522C277");
    }
}
