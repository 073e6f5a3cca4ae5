/*
 * Grasshopper component that splits a set of curves into closed boolean regions with Rhino's
 * Curve.CreateBooleanRegions. With AutoPlan off, all curves are solved together on one plane and
 * the region curves are returned as one flat list. With AutoPlan on, CurveIntersectionGrouper
 * first splits the curves into branches, each branch is solved on its own derived plane, and the
 * results keep that branch index. When a guide curve is given, region curves are reordered by
 * their area centroids through the SortAlongCurve component run via NodeInCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flexibility.Intersections;
using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.NodeInCode;

namespace Flexibility.curve
{
  public class CurveRegion : GH_Component
  {
    /// <summary>
    /// Registers the display name, nickname, description, and the "Flexibility" tab with its
    /// "Curve" panel.
    /// </summary>
    public CurveRegion()
      : base("CurveRegion", "CrvRegion", "Flexibility\n\f CurveRegion", "Flexibility", "Curve") { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.list);
      pManager.AddPlaneParameter("plane", "Plane", "plane", GH_ParamAccess.item);
      pManager.AddBooleanParameter("combineRegions", "combineRg", "combineRegions", GH_ParamAccess.item, false);
      pManager.AddCurveParameter("Guidecurves", "GuideCrvs", "Guide curves To Sort result if availble", GH_ParamAccess.item);
      // Parameters are indexed in registration order, so inputs 3 and 1 can be made optional here,
      // but inputs 4 and 5 only after they are added.
      pManager[3].Optional = true;
      pManager[1].Optional = true;
      pManager.AddPointParameter("Points", "Pts", "“If boundary points are null, use all boundary curves to analyze and generate the region;\n otherwise, generate regions based on the provided points.”", GH_ParamAccess.list);
      pManager[4].Optional = true;
      pManager.AddBooleanParameter("AutoPlan", "Auto", "Cplan automatically detects the intersecting curves that form the regions.\r\nNote: Processing a large number of curves may significantly impact performance.\r\n", GH_ParamAccess.item,true);
      pManager[5].Optional= true;
      }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.tree);
      // Both outputs are trees, but output 1 is only filled in AutoPlan mode.
      pManager.AddCurveParameter(",Unused", "UnCrvs", "UnUsed curves", GH_ParamAccess.tree);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
      List<Curve> curves = new List<Curve>();
      Curve guidecurve = null;
      Plane plane = new Plane();
      bool combineRegions = false;
      da.GetDataList(0, curves);
      // The return value records whether a plane was supplied. If none was, the manual branch
      // derives one from the curves with plan.
      bool combine = da.GetData(1, ref plane);
      da.GetData(2, ref combineRegions);

      bool hasguidecurves= da.GetData(3, ref guidecurve);
      List<Point3d>boundeary_points = new List<Point3d>();
      
      // False when no points arrive. All boundary curves are then used; otherwise the points
      // overload of CreateBooleanRegions is called.
      bool hasboundeary_points=da.GetDataList(4, boundeary_points);
      bool autoplan=true;
      da.GetData(5,ref autoplan);
      if (!autoplan) {
        Plane p = plane;
        if (!combine) p = plan(curves);
        CurveBooleanRegions regions = null;
        if (!hasboundeary_points) regions = Curve.CreateBooleanRegions(curves, p, combineRegions, GH_Component.DocumentTolerance());
        else regions = Curve.CreateBooleanRegions(curves, p, boundeary_points, combineRegions, GH_Component.DocumentTolerance());

        List<Curve> outplaycrvs = new List<Curve>();
        Message = "not Sort";

        // A null result from CreateBooleanRegions leaves output 0 unset in this mode.
        if (regions != null)
        {
          for (int j = 0; j < regions.RegionCount; j++)
          {
            outplaycrvs.AddRange(regions.RegionCurves(j));
          }
         if (!hasguidecurves) da.SetDataList(0, outplaycrvs.ToArray());
          else
          {
            Message = " Sort by Center";

            var L1 = outplaycrvs.ToList();
            var points = new List<Point3d>();

            foreach (var crv in L1)
              points.Add(Center(crv));

            // Each item of the flattened SortAlongCurve result is used as an index into L1. For
            // example, results 2, 0, 1 produce L1[2], L1[0], L1[1].
            dynamic dict = sort(points, guidecurve).AllData();
            var output = new List<Curve>();

            foreach (var item in (dict))
              output.Add(L1[item]);

            var output2 = output.ToList();

            da.SetDataList(0, output2);
          }
        }

      }
      else {
        DataTree<Curve> outplaycrvs_d = new DataTree<Curve>();
        // Each branch of the returned tree is solved below as one independent group.
        DataTree<Curve> unoutplaycrvs_d = CurveIntersectionGrouper.GroupIntersectingCurves(curves, true);
        DataTree<Curve> unoutplaycrvs_trim_curves_d = new DataTree<Curve>();
        for (int i=0;i<unoutplaycrvs_d.BranchCount;i++) {
          List<Curve> unoutplaycrvs = unoutplaycrvs_d.Branches[i];
          // A one-curve group is copied to output 1 under path i, but it still goes through region
          // creation below.
          if (unoutplaycrvs.Count==1) { 
            unoutplaycrvs_trim_curves_d.AddRange(unoutplaycrvs.ToArray(),new GH_Path(i));
          }
          // In this mode the input plane is ignored, and every group gets its own plane from plan.
          Plane p =plan(unoutplaycrvs);
          CurveBooleanRegions regions = null;
          if (!hasboundeary_points) regions = Curve.CreateBooleanRegions(unoutplaycrvs, p, combineRegions, GH_Component.DocumentTolerance());
          else regions = Curve.CreateBooleanRegions(unoutplaycrvs, p, boundeary_points, combineRegions, GH_Component.DocumentTolerance());

          List<Curve> outplaycrvs = new List<Curve>();
          Message = "not Sort";

          if (regions != null)
          {
            for (int j = 0; j < regions.RegionCount; j++)
            {
              outplaycrvs.AddRange(regions.RegionCurves(j));
            }
          }
          // Path i keeps each group's regions aligned with its group index. A null region result
          // still adds an empty branch.
          if (!hasguidecurves) outplaycrvs_d.AddRange(outplaycrvs.ToArray(),new GH_Path(i));
          else
          {
            Message = " Sort by Center";

            var L1 = outplaycrvs.ToList();
            var points = new List<Point3d>();

            foreach (var crv in L1)
              points.Add(Center(crv));

            dynamic dict = sort(points, guidecurve).AllData();
            var output = new List<Curve>();

            foreach (var item in (dict))
              output.Add(L1[item]);

            var output2 = output.ToList();

            outplaycrvs_d.AddRange(output2.ToArray(),new GH_Path(i));
          }

        }
      da.SetDataTree(0, outplaycrvs_d);
      da.SetDataTree(1, unoutplaycrvs_trim_curves_d);

      }
    }

    /// <summary>
    /// Looks up SortAlongCurve by name, evaluates it with the points and the guide curve, and
    /// returns its second output (index 1). It returns null when the component cannot be found.
    /// </summary>
    private dynamic sort(List<Point3d> B, Curve D)
    {
      var component = Rhino.NodeInCode.Components.FindComponent("SortAlongCurve");

      object[] inputs = { B, D };

      if (component != null)
      {
        string[] messages;

        object[] outputs = component.Evaluate(inputs, true, out messages);

        dynamic A = outputs[1];
        return A;
      }
      else
      {
        return null;
      }
    }

    private Point3d Center(Curve crv)
    {
      // The centroid of the area enclosed by each region curve stands in for that region's
      // position when sorting.
      AreaMassProperties compute = AreaMassProperties.Compute(crv);
      return compute.Centroid;
    }

    /// <summary>
    /// Requires at least one curve. A single curve is duplicated before it is reparameterized to
    /// 0..1. With several curves, the domains of the passed curves themselves are reset, so the
    /// caller's list is modified.
    /// </summary>
    public static Plane plan(List<Curve> curves)
    {
      Plane worldXy = Plane.WorldXY;

      if (curves.Count==1) {
        Interval newInterval = new Interval(0.0, 1.0);
        Curve curve = curves[0].DuplicateCurve();
        curve.Domain=newInterval;
        // The plane passes through the curve's start point and the points at parameters 0.5 and
        // 0.75.
        worldXy = new Plane(curve.PointAt(0),curve.PointAt(0.5), curve.PointAt(0.75));
      }
      else {
        Interval newInterval = new Interval(0.0, 1.0);
        foreach (Curve curve in curves)
          curve.Domain=newInterval;

        // The plane passes through the first curve at parameters 0 and 0.95 and the second curve
        // at 0.5. These are fractions of each curve's parameter range, not of its length.
        worldXy = new Plane(curves[0].PointAt(0.0), curves[1].PointAt(0.5), curves[0].PointAt(0.95));
      }
      return worldXy;
    }

    protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.CurveRegion;

    public override Guid ComponentGuid
    {
      get
      {
        // Grasshopper identifies the component in saved definitions by this value.
        return new Guid("CF29BF6C-E9ED-457B-8730-B987ECC1B789");
      }
    }
  }
}
