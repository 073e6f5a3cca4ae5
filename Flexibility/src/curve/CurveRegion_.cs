/*
 * Splits a set of curves into boolean regions on a plane and outputs their boundary curves, as a
 * Grasshopper component. SolveInstance reads the curves, plane, points and a combine flag. It
 * passes them with the document tolerance to Curve.CreateBooleanRegions and flattens the boundary
 * curves of every region into one list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;

namespace Flexibility.curve
{
    public class CurveRegion_ : GH_Component
    {
        public CurveRegion_()
          : base("Curve Region 2", "CurveRegion+",
              "Flexibility\n\f CurveRegion+ pts",
              "Flexibility", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.list);
            // The plane defaults to world XY when left unconnected.
            pManager.AddPlaneParameter("plane", "Pl", "plane", GH_ParamAccess.item, Plane.WorldXY);
            // These points go to the region call, where they select which regions are built.
            pManager.AddPointParameter("Points", "Pts", "Points in boundry", GH_ParamAccess.list);

            pManager.AddBooleanParameter("combineRegions", "comb?", "combineRegions", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("curves", "C", "curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curves = new List<Curve>();
            Plane plane = new Plane();
            List<Point3d> pts = new List<Point3d>();

            bool combineRegions = false;

            da.GetDataList(0, curves);
            da.GetData(1, ref plane);
            da.GetDataList(2, pts);

            da.GetData(3, ref combineRegions);

            // The tolerance comes from the document, not from an input.
            CurveBooleanRegions regions = Curve.CreateBooleanRegions(curves, plane, pts, combineRegions, DocumentTolerance());

            List<Curve> regionCrvs = new List<Curve>();
            // When the call returns null, nothing is written to the output.
            if (regions != null)
            {
                for (int i = 0; i < regions.RegionCount; i++)
                {
                    // A region may have more than one boundary curve; all are appended in region
                    // order, so the flat output does not mark where one region ends.
                    regionCrvs.AddRange(regions.RegionCurves(i));
                }

                da.SetDataList(0, regionCrvs.ToArray());
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.CurveRegion_;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("A3C9C917-4690-42C4-B672-240AC5D5E389"); }
        }
    }
}
