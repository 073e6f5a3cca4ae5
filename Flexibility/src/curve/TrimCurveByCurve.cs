using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Flexibility.Properties;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.Display;
using System.Linq;
using Rhino.Geometry.Intersect;
using System.Windows.Forms;
using Rhino.NodeInCode;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Drawing;
using System;

namespace Flexibility.curve
{
  /// <summary>
  /// Grasshopper component that splits each input curve at every point where it meets any of the
  /// cutters, keeping one output branch per input curve.
  /// </summary>
  public class TrimCurveByCurve : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the TrimCurveByCurve class.
    /// </summary>
    public TrimCurveByCurve()
      : base("Trim Curve By Curve", "TrimCRV",
          " TrimCurveByCurve",
          "Flexibility", "Curve")
    { 
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.list);
      pManager.AddCurveParameter("Cutters", "C?", "Cutters", GH_ParamAccess.list);

    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Trimmed", "T", "TrimmedCrv", GH_ParamAccess.tree);
      pManager.AddCurveParameter("Untrimmed", "Unt", "UntrimmedCrv",GH_ParamAccess.list);

    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess da)
    {

      var param = new List<double>();
      var un = new List<Curve>();
      var tw = new DataTree<Curve>();
      var curves = new List<Curve>();
      var cutters = new List<Curve>();

      da.GetDataList(0, curves);
      da.GetDataList(1, cutters);

      CurveIntersections inti;



      double tol = Grasshopper.Kernel.GH_Component.DocumentTolerance();

      for (int i = 0; i < curves.Count; i++)
      {
        param.Clear();

        foreach (Curve x in cutters)
        {
          // Only ParameterA is kept, because it lies on curves[i]; the cutter parameters are not
          // used.
          inti = Intersection.CurveCurve(curves[i], x, tol, tol);
          foreach (IntersectionEvent y in inti)
            param.Add(y.ParameterA);
        }

        // Branch {i} matches the index of the input curve, so an empty or shorter result still
        // lines up with its source.
        GH_Path path = new GH_Path(i);
        tw.AddRange(curves[i].Split(param), path);

        // Curve.Split returns an empty array when no usable parameter lies inside the domain, so a
        // curve that no cutter touches ends up here as well as having an empty branch.
        if (curves[i].Split(param).Length == 0)
          un.Add(curves[i]);
      }

      da.SetDataTree(0, tw);
      da.SetDataList(1, un);

    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.TRIM;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("63AC38E9-F55F-4DB4-8B57-97BE4E26599A"); }
    }
  }
}
