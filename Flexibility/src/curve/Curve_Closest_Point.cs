/*
 * Grasshopper component that walks a set of points across an ordered list of curves, projecting
 * the points onto each curve in turn. For every curve the current points are replaced by their
 * closest points on that curve, so the projection onto one curve becomes the input for the next.
 * Points and parameters are collected per curve in trees. The final points and parameters, from
 * the last curve, are also output as flat lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using Flexibility.Properties;

namespace Flexibility.curve
{
    public class Curve_Closest_Point : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Curve_Closest_Point class.
        /// </summary>
        public Curve_Closest_Point()
          : base("Curve Closest Point", "Crv CP",
              "Flexibility\n\f  The purpose of this component is to find the closest points between two curves through intermediate (tween) curves.  \r\nIt is typically used for spiral-type curves where the points on the first curve are not perpendicular to the second curve.  \r\nIn such cases, it is recommended that the input Curves for this component be the tween curves between the two main curves,  \r\nand the input Points can be points lying on one of those curves.\r\n",
              "Flexibility","Curve")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Input curves", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Sample points", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("ClosestPointsDataTree", "CTre", "Tree of closest points for each curve.", GH_ParamAccess.tree);
            pManager.AddPointParameter("AllClosestPoints", "Pts", "List of all closest points.", GH_ParamAccess.list);
            pManager.AddNumberParameter("ParamsDataTree", "PTre", "Tree of curve parameters for closest points.", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Params", "P", "Parameters of points on last curve iteration.", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curve = new List<Curve>();
            List<Point3d> points = new List<Point3d>();

            // Nothing is output when either list is missing, so both trees stay unset.
            if (!DA.GetDataList(0, curve)) return;
            if (!DA.GetDataList(1, points)) return;

            List<double> currentCPParam = new List<double>();
            DataTree<double> cptsParam = new DataTree<double>();
            DataTree<Point3d> cPoints = new DataTree<Point3d>();

            int j = 0;
            // Branch {j} matches the curve's index in the input list. For example, three curves
            // and five points give branches {0}, {1} and {2}, each holding five points, and Pts
            // equals branch {2}.
            foreach (var crv in curve)
            {
                currentCPParam = new List<double> { };
                List<Point3d> currentCP = new List<Point3d>();
                foreach (var pt in points)
                {
                    double param;
                    // The point is rebuilt from the returned parameter with PointAt.
                    crv.ClosestPoint(pt, out param);
                    currentCPParam.Add(param);
                    currentCP.Add(crv.PointAt(param));
                }
                cptsParam.AddRange(currentCPParam, new GH_Path(j));
                cPoints.AddRange(currentCP, new GH_Path(j));
                // Copying the projected points here is what chains the curves: the next curve
                // measures from these points, not from the original inputs.
                points = currentCP.ToList();
                j++;
            }

            DA.SetDataTree(0, cPoints);
            // After the loop, points and currentCPParam hold the last curve's results, matching
            // its branch in the trees.
            DA.SetDataList(1, points);
            DA.SetDataTree(2, cptsParam);
            DA.SetDataList(3, currentCPParam);


        }
        protected override System.Drawing.Bitmap Icon => Resources.CurveClosesPoints_;

        public override Guid ComponentGuid
        {
            get { return new Guid("9CD82E96-70AE-424D-8E28-DE97907E3615"); }
        }
    }
}
