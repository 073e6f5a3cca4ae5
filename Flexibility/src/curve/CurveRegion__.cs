using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using Grasshopper.Kernel.Parameters;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Geometry.Collections;
using System.Drawing;
using System.Linq;

namespace Flexibility.curve
{

    public class CurveRegion__ :GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CurveRegion__ class.
        /// </summary>
        public CurveRegion__()
          : base("Curve Region 3", "urveRegion3",
              "Flexibility\n\f CurveRegion doesn't Need CPlane",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crves", "Curves", GH_ParamAccess.list);
            pManager.HideParameter(0);
        }
        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Regions", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);
            // Regions are always taken in the world XY plane, so curves must lie in or near that
            // plane.
            Plane cplane = Plane.WorldXY;

            //Internal Vars
            List<Curve> splitCrvs = new List<Curve>();

            // Split the Curve at InterSectionParm
            for (int l = 0; l <= curves.Count - 1; l++)
            {
                List<double> tList = new List<double>();

                // Collects where every other curve cuts curve l, so curve l splits into edges that
                // meet only at their ends.
                for (int i = 0; i <= curves.Count - 1; i++)
                {
                    if (l != i)
                    {
                        foreach (IntersectionEvent item in Rhino.Geometry.Intersect.Intersection.CurveCurve(curves[l], curves[i], Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                        {
                            tList.Add(item.ParameterA);
                        }
                    }
                }
                Curve[] crvSplits = curves[l].Split(tList);
                splitCrvs.AddRange(crvSplits);
            }

            //Declarations
            List<Point3d> pts = new List<Point3d>();
            List<Curve> crvs = new List<Curve>();
            var cons = new List<int>();
            var opps = new List<int>();
            var nexts = new List<int>();
            var starts = new List<int>();
            var belongs = new List<int>();
            List<Plane> refFrames = new List<Plane>();
            List<bool> lastOnes = new List<bool>();
            DataTree<Curve> crvRegions = new DataTree<Curve>();
            DataTree<int> treeDir = new DataTree<int>();

            foreach (Curve splitcrv in splitCrvs)
            {
                // Each split edge is added twice, i taking 0 and then 2: once as it is and once
                // reversed, so every edge has one copy for each direction.
                for (int i = 0; i <= 2; i += 2)
                {
                    // Both copies hold the same Curve object, and Reverse works in place, so every
                    // entry refers to the final reversed state of that shared curve.
                    crvs.Add(splitcrv);

                    cons.Add(cons.Count);
                    // For the forward copy, i is 0 and opps points to the copy added next; for the
                    // reversed copy, i is 2 and it points back to the forward copy. The two copies
                    // reference each other.
                    opps.Add(cons.Count - i);
                    nexts.Add(-1);
                    belongs.Add(-1);
                    lastOnes.Add(false);
                    int fptInd = -1;
                    for (int j = 0; j <= pts.Count - 1; j++)
                    {
                        // Endpoints within model tolerance are merged into a single node so that
                        // edges ending at the same point share a start index.
                        if (pts[j].DistanceTo(splitcrv.PointAtStart) < Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            fptInd = j;
                            break;
                        }
                    }
                    if (fptInd > -1)
                    {
                        starts.Add(fptInd);
                        // treeDir groups the directed edges by the node they start from, with one
                        // branch per node.
                        treeDir.Add(cons.Last(), new GH_Path(fptInd));
                    }
                    else
                    {
                        starts.Add(pts.Count);
                        treeDir.Add(cons.Last(), new GH_Path(pts.Count));
                        pts.Add(splitcrv.PointAtStart);
                    }

                    //Refrence Farme
                    // Rotate Plane

                    var rf = new Plane(pts[starts.Last()], cplane.ZAxis);
                    // The frame's X axis is turned onto the start tangent, so each directed edge
                    // stores its leaving direction as a frame.
                    var angle = Vector3d.VectorAngle(rf.XAxis, splitcrv.TangentAtStart, rf);
                    rf.Rotate(angle, rf.ZAxis);
                    refFrames.Add(rf);

                    // Reverse the final Curve
                    splitcrv.Reverse();
                }
            }

            // Mark the dangling edges

            foreach (GH_Path path in treeDir.Paths)
            {
                // A node with only one leaving edge is a dead end; that edge and its opposite are
                // marked so neither is used when tracing regions.
                if (treeDir.Branch(path).Count == 1)
                {
                    lastOnes[treeDir.Branch(path)[0]] = true;
                    lastOnes[opps[treeDir.Branch(path)[0]]] = true;
                }
            }

            foreach (var con in cons)
            {
                // At the end node of edge con, leaving edges are measured by their angle from the
                // reversed direction, and the smallest turn is chosen next, which walks one face
                // of the planar graph.
                var ofPlane = refFrames[opps[con]];
                int minInd = -1;
                double minAngle = (2 * Math.PI);

                foreach (var cn in treeDir.Branch(starts[opps[con]]))
                {
                    if ((cn != opps[con]) && !(lastOnes[con]) && !(lastOnes[cn]))
                    {
                        var othPlane = refFrames[cn];
                        double angle = Rhino.Geometry.Vector3d.VectorAngle(ofPlane.XAxis, othPlane.XAxis, ofPlane);

                        if ((angle < minAngle))
                        {
                            minInd = cn;
                            minAngle = angle;
                        }
                    }

                }
                // -1 means that no continuation was found, so the region trace stops at this edge.
                nexts[con] = minInd;
            }

            // Collect the regions
            List<int> heads = new List<int>();
            foreach (var con in cons)
            {
                int count = 0;
                // Each directed edge belongs to a single region; edges already claimed are
                // skipped.
                if (!(belongs[con] == -1))
                {
                    continue;
                }

                // Othewise
                int crvRegionInd = crvRegions.Paths.Count;
                int indx = con;

                // First Add
                crvRegions.Add(crvs[indx], new GH_Path(crvRegionInd));
                belongs[indx] = crvRegionInd;

                while (true)
                {
                    if ((nexts[indx] == -1))
                    {
                        // Traces that stop at a dead end are saved as heads, which keeps them out
                        // of the output.
                        heads.Add(crvRegionInd);
                        break;
                    }
                    indx = nexts[indx];
                    crvRegions.Add(crvs[indx], new GH_Path(crvRegionInd));
                    belongs[indx] = crvRegionInd;

                    // The loop closes once the next edge is the starting edge.
                    if ((nexts[indx] == con))
                    {
                        break;
                    }

                    count += 1;
                    // The count guard stops the walk after cons.Count - 1 steps, so a trace that
                    // never closes still ends.
                    if (!(count == cons.Count-  1))
                    {
                        continue;
                    }

                    break;
                }
            }

            //Get List from DataTree

            List<Curve> crvOut = new List<Curve>();

            foreach (var path in crvRegions.Paths)
            {
                // Make sure it's not the first or last one
                if (!heads.Contains(path.Indices[0]))
                {
                    // Only the first joined curve is kept for each region.
                    Curve loop = Curve.JoinCurves(crvRegions.Branch(path), DocumentTolerance())[0];
                    // Traces keep their region on the right, so inner regions run clockwise in the
                    // XY plane and every outer boundary runs counterclockwise; those are also left
                    // out, so only the inner regions remain.
                    int first = cons.First(e => belongs[e] == path.Indices[0]);
                    if (!IsOuterLoop(loop, crvs[first], first % 2 == 1))
                        crvOut.Add(loop);
                }


            }

            Message = "Regions.Count=" + crvOut.Count;

            //-------------------------------------

            DA.SetDataList(0, crvOut);
        }

        private static bool IsOuterLoop(Curve loop, Curve edge, bool reversed)
        {
            if (!loop.IsClosed)
                return false;
            Rhino.Geometry.CurveOrientation orient = loop.ClosedCurveOrientation(Vector3d.ZAxis);
            if (orient == Rhino.Geometry.CurveOrientation.Undefined)
                return false;
            double mid = edge.Domain.Mid;
            Vector3d dir = edge.TangentAt(mid);
            if (reversed)
                dir.Reverse();
            double t;
            loop.ClosestPoint(edge.PointAt(mid), out t);
            bool sameWay = loop.TangentAt(t) * dir > 0;
            return (orient == Rhino.Geometry.CurveOrientation.CounterClockwise) == sameWay;
        }

        /// <summary>
        /// Resets the domain of every curve to 0 to 1 in place, and builds a plane through points
        /// on the first two curves; at least two curves are needed.
        /// </summary>
        public static Plane plan(List<Curve> curves)
        {
            Interval domain = new Interval(0, 1);

            foreach (Curve crv in curves)
                crv.Domain = domain;

            var plan = new Plane(curves[0].PointAt(0),curves[1].PointAt(0.5), curves[0].PointAt(1));

            return plan;
        }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.CurveRegion24;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("D79ECC01-D4D4-41E6-8E92-ABA0726A3087"); }
        }
    }
}
