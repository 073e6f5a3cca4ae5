/*
 * Grasshopper component that cuts each input curve wherever it meets any cutter curve. The pieces
 * of the i-th input curve go into branch {i} of the output tree. Curves whose split yields no
 * pieces are listed separately as untrimmed.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Flexibility.Gh.curve
{
  public class TrimCurveByCurve : Grasshopper.Kernel.GH_Component
  {
    public TrimCurveByCurve() : base
      (
          "TrimCurveByCurve",//Component Name
          "TrimCRV",// Nickname
          "Flexibility.Gh\n\u000C TrimCurveByCurve",
          "Flexibility.Gh", //TabName
          "Curve" //PanelName
      )
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "Crv", "Curve", Grasshopper.Kernel.GH_ParamAccess.list);
      pManager.AddCurveParameter("Cutters", "Cutters", "Cutters", Grasshopper.Kernel.GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("TrimmedCrv", "TrimCrv", "TrimmedCrv", Grasshopper.Kernel.GH_ParamAccess.tree);
      pManager.AddCurveParameter("UntrimmedCrv", "UntrmCrv", "UntrimmedCrv", Grasshopper.Kernel.GH_ParamAccess.list);
    }

    protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
    {
      List<Double> trimPara = new List<double>();
      List<Curve> curves = new List<Curve>();
      Grasshopper.DataTree<Curve> outputCurve = new Grasshopper.DataTree<Curve>();
      List<Curve> srcList = new List<Curve>();
      List<Curve> cutterList = new List<Curve>();

      da.GetDataList(0, srcList);
      da.GetDataList(1, cutterList);
      Rhino.Geometry.Intersect.CurveIntersections intersections;

      double _tol = GH_Component.DocumentTolerance();
      int pathNum = 0;
      foreach (var item in srcList)
      {
        //Clear the List
        trimPara.Clear();
        foreach (var cutteritem in cutterList)
        {
          //Trim Preparation
          intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(item, cutteritem, _tol, _tol);
          foreach (var i in intersections)
          {
            trimPara.Add(i.ParameterA);
          }
        }
        // The branch number follows the source order and advances whether or not the curve was
        // split.
        GH_Path outputPath = new GH_Path(pathNum);

        outputCurve.AddRange(item.Split(trimPara), outputPath);
        // Split runs a second time here. An empty result sends the original curve to the untrimmed
        // output instead.
        if (item.Split(trimPara).Length < 1)
          curves.Add(item);

        pathNum++;
      }
      da.SetDataTree(0, outputCurve);
      da.SetDataList(1, curves);
    }

    protected override System.Drawing.Bitmap Icon => Properties.Resources.TRIM;

    public override Guid ComponentGuid
    {
      get { return new Guid("63AC38E9-F55F-4DB4-8B57-97BE4E26599A"); }
    }
  }
}
