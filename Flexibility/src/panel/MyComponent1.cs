/*
 * Given a list of points and a list of mixed geometry, finds for each point the nearest point on
 * every geometry item and the distance to it, and outputs both as trees. SolveInstance reads the
 * inputs and loops over the points; for each geometry item it calls closestPoints, which picks a
 * closest-point routine by the item's Grasshopper wrapper type. When "Closest?" is on, only the
 * nearest hit per point is kept, its distance may be replaced using the optional "Minimum" list,
 * and both trees are flattened into one list. When it is off, each point gets its own branch
 * holding one result per geometry item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Flexibility.Panel
{
    public class MyComponent1 : GH_Component
    {
        /// <summary>
        /// Arguments are name, nickname, description, tab and panel, so the component appears under
        /// the Flexibility tab in the Panel group.
        /// </summary>
        public MyComponent1()
          : base("Pull Point", "Pull Point", "Flexibility\n" + "\u000C" + " RemoveDuplicate Geometry"
              , "Flexibility", "Panel") { }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Points List", GH_ParamAccess.list);
            pManager.AddGenericParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Closest?", "Clo?", "Closest Only"
                , GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Minimum", "Min?", "Minimum Distance for each Geometries"
                , GH_ParamAccess.list);
            pManager.AddBooleanParameter("func?", "func?", "func"
                , GH_ParamAccess.item, true);

            // Only "Minimum" may be left unconnected; the other inputs either need data or carry
            // defaults.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Closest Point", "Pts",
                "Closest Point", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Distance", "Dist?",
                "Distance", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var pts = new List<Point3d>();
            var geo = new List<object>();
            var first = true;
            var minmi = new List<double>();
             var span = false;

            da.GetDataList(0, pts);
            da.GetDataList(1, geo);
            da.GetData(2, ref first);
            // min_ holds whether the Minimum list was read, and it decides whether the distance
            // adjustment below runs.
            var min_ = da.GetDataList(3, minmi);
            da.GetData(4, ref span);

            var numb = new DataTree<double>();
            var Pt = new DataTree<Point3d>();
            var iter = 0;

            // iter counts the points, so with "Closest?" off, the results for point k land on
            // branch {k}.
            foreach (var p in pts)
            {
                var numbers = new List<double>();
                var Points = new List<Point3d>();

                foreach (var g in geo)
                {
                    var close = closestPoints(p, g);
                    Points.Add(close);
                    numbers.Add(p.DistanceTo(close));
                }

                // With "Closest?" on, every point's single result is added to branch {0}.
                if (first)
                {
                    // numbers.Min throws on an empty list, so this branch needs at least one
                    // geometry item.
                    var minT = numbers.Min();

                    var gg = minT;

                    var Siter = 0;
                    if (min_)
                    {
                        // The test inside matches only i equal to the first index of the minimum,
                        // so the body runs once. Example: distances {5, 2, 7} and Minimum {1, 3}
                        // give i = 1 and minmi[1] = 3. With "func?" on, the output is the larger
                        // value, 3; with it off, it is the smaller value, 2.
                        for (var i = 0; i < numbers.Count; i++)
                        {
                            if (numbers.IndexOf(gg) == i)
                            {
                                // The Minimum index is clamped to the list's last entry, so a
                                // one-entry list such as {4} serves every geometry item.
                                Siter = i < minmi.Count ? i : minmi.Count - 1;

                                if (span) minT = minmi[Siter] > minT ? minmi[Siter] : minT;
                                else minT = minmi[Siter] < minT ? minmi[Siter] : minT;
                                
                            }
                        }
                    }


                    // The distance written may be the Minimum value rather than the measured one,
                    // while the point stays the true nearest point.
                    numb.Add(minT, new GH_Path(0));
                    Pt.Add(Points[numbers.IndexOf(gg)], new GH_Path(0));

                    Points.Clear();
                    numbers.Clear();
                }
                else numb.AddRange(numbers, new GH_Path(iter));

                Pt.AddRange(Points, new GH_Path(iter));
                Points.Clear();
                numbers.Clear();
                iter++;
            }

            // Flattening merges all branches into one list, which gives one entry per input point.
            if (first) { Pt.Flatten(); numb.Flatten(); }

                var outPts = Pt;
                var outdistance = numb;
                da.SetDataTree(0, outPts);
                da.SetDataTree(1, outdistance);
        }

        /// <summary>
        /// Returns Point3d.Unset for null input or any wrapper type not listed. A GH_Point returns
        /// its own value, whatever pt is.
        /// </summary>
        public static Point3d closestPoints(Point3d pt, object geo)
        {
            double t;
            Point3d cp;


            if (geo == null) { return Point3d.Unset; }
            if (geo is GH_Point) { var x = (GH_Point)geo; return x.Value; }
            if (geo is GH_Plane) { var x = (GH_Plane)geo; return x.Value.ClosestPoint(pt); }
            // The true argument limits the search to the line segment, so points past an end snap
            // to that endpoint.
            if (geo is GH_Line) { var x = (GH_Line)geo; return x.Value.ClosestPoint(pt, true); }
            if (geo is GH_Arc) { var x = (GH_Arc)geo; return x.Value.ClosestPoint(pt); }
            if (geo is GH_Rectangle) { var x = (GH_Rectangle)geo; return x.Value.ClosestPoint(pt); }
            if (geo is GH_Circle) { var x = (GH_Circle)geo; return x.Value.ClosestPoint(pt); }
            if (geo is GH_Box) { var x = (GH_Box)geo; return x.Value.ClosestPoint(pt); }
            // The SubD is meshed first, so the result lies on that mesh rather than on the exact
            // limit surface.
            if (geo is GH_SubD) { var x = (GH_SubD)geo; return Mesh.CreateFromSubD(x.Value, 0).ClosestPoint(pt); }
            // The curve search gives a parameter t, and the point is then evaluated at t.
            if (geo is GH_Curve) { var x = (GH_Curve)geo; x.Value.ClosestPoint(pt, out t); cp = x.Value.PointAt(t); return cp; }
            if (geo is GH_Surface)
            {
                var x = (GH_Surface)geo;
                // Only the first face is used, and its surface is searched as a whole, so any
                // other faces of the input are ignored.
                var nurS = x.Value.Faces[0].DuplicateSurface();
                nurS.ClosestPoint(pt, out var u, out var v);
                cp = nurS.PointAt(u, v);
                return cp;
            }
            if (geo is GH_Brep) { var x = (GH_Brep)geo; return x.Value.ClosestPoint(pt); }
            if (geo is GH_Mesh) { var x = (GH_Mesh)geo; return (geo as GH_Mesh).Value.ClosestPoint(pt); }
            return Point3d.Unset;
        }

        /// <summary>
        ///   Provides an Icon for every component that will be visible in the User Interface.
        ///   Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Pull_Point; }
        }

        /// <summary>
        ///   Each component must have a unique Guid to identify it.
        ///   It is vital this Guid doesn't change otherwise old ghx files
        ///   that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("39F5DB1B-3E04-46D5-BBF0-0DA73E32BDA3"); }
        }
    }
}
