/*
 * Tests one point against a list of closed curves, reduces the per-curve containment results to
 * one code and label, and draws the label as text at the point in the viewport. The four private
 * lists act as parallel arrays. BeforeSolveInstance empties them before each solution, and each
 * SolveInstance call appends one label with its point, size and colour. DrawViewportWires then
 * reads them back by shared index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;

// ReSharper disable PossibleMultipleEnumeration

namespace Flexibility.Gh.curve
{
  
  public class Point_in_Curves_: GH_Component
  {
    /// <summary>
    /// Entries in these four lists must stay aligned by index, so any new append has to add to all
    /// four together.
    /// </summary>
    private readonly List<string> _text = new List<string>();
    private readonly List<Rhino.Geometry.Point3d> _point = new List<Rhino.Geometry.Point3d>();
    private readonly List<double> _size = new List<double>();
    private readonly List<Color> _color = new List<Color>();
    
    public Point_in_Curves_()

      : base("Point in Curves+", "Pts in Curves", " Flexibility.Gh\n\f Point in Curves+\n Test a point for multiple closed curve containment", "Flexibility.Gh","Curve")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "Point", "Point for inclusion test", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curves", "Curves", "Boundary regions (closed curves only)", GH_ParamAccess.list);
      pManager.AddNumberParameter("TextSize", "Text Size", "Text Size", GH_ParamAccess.item, 10.55);
      pManager.AddColourParameter("Color", "Color", "Color of Text", GH_ParamAccess.item, Color.Red);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddIntegerParameter("Relationship", "Relationship",
        "Point/Region relationship (0 = outside, 1 = coincident, 2 = inside,3=coincident and inside)",GH_ParamAccess.item);
        pManager.AddTextParameter("side", "side", " (0 = outside, 1 = coincident, 2 = inside,3=coincident And inside)",GH_ParamAccess.item);
    }

    protected override void BeforeSolveInstance()
    {
      _text.Clear();
      _point.Clear();
      _size.Clear();
      _color.Clear();
    }

    /// <summary>
    /// Tests one point against every curve and reduces the results to one code: 2 inside, 1
    /// coincident, 0 outside, 3 when more than one curve is inside or coincident.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess da)
    {
      var p = new Rhino.Geometry.Point3d();
      var curves = new List<Rhino.Geometry.Curve>();
      var textsize = 2.5;
      var color = new Color();
      color = Color.Azure;
      
      da.GetData(0, ref p);
      da.GetDataList(1, curves);
      da.GetData(2, ref textsize);
      da.GetData(3, ref color);

      var interval = new Rhino.Geometry.Interval(0, 1);
      var Sets = new List<Rhino.Geometry.PointContainment>();
      var SetsMain = new List<Rhino.Geometry.PointContainment>();
      var SideIndex = new List<int>();
      
      foreach (var crv in curves)
      {
        // Setting the domain to 0..1 lets the fixed parameters 0, 0.25 and 0.75 below pick three
        // points along each curve, which define the plane for the containment test.
        crv.Domain = interval;
        var pln = new Rhino.Geometry.Plane(crv.PointAt(0.0), crv.PointAt(0.25), crv.PointAt(0.75));
        var test = crv.Contains(p, pln, DocumentTolerance());
        Sets.Add(test);
      }

      var outsideCount = 0;
      foreach (var S in Sets)
      {
        if (S == Rhino.Geometry.PointContainment.Inside)
        {
          SetsMain.Add(S);
          SideIndex.Add(2);
        }
        else if (S == Rhino.Geometry.PointContainment.Coincident)
        {
          SetsMain.Add(S);
          SideIndex.Add(1);
        }
        else
        {
          // outsideCount counts earlier results that were neither Inside nor Coincident, so this
          // holds only at the last curve when every curve was outside; code 0 is recorded only
          // then.
          if (outsideCount == Sets.Count - 1)
          {
            SetsMain.Add(S);
            SideIndex.Add(0);
            break;
          }
          outsideCount++;
        }

      }

      string text;
      int side;
      
      // Example: results Inside, Outside, Outside leave one entry, giving 2 and "Inside"; results
      // Inside and Coincident leave two entries, giving 3.
      if (SetsMain.Count == 1)
      {
        text = SetsMain[0].ToString();
        side = SideIndex[0];
      }
      else
      {
        text = "Coincident and Inside";
         side = 3;
      }
      da.SetData(0, side);
      da.SetData(1, text);

      if (string.IsNullOrWhiteSpace(text))
        return;

      _text.Add(text);
      _point.Add(p);
      _size.Add(textsize);
      _color.Add(color);
    }



    public override Rhino.Geometry.BoundingBox ClippingBox
    {
      get { return Rhino.Geometry.BoundingBox.Empty; }
    }

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      if (_text.Count == 0) return;

      // The far frustum plane supplies an orientation facing the view; only its origin is moved to
      // each point.
      Rhino.Geometry.Plane pln;
      args.Viewport.GetFrustumFarPlane(out pln);

      for (int i = 0; i < _text.Count; i++)
      {
        string txt = _text[i];
        double sz = _size[i];
        Rhino.Geometry.Point3d pt = _point[i];
        Color clr = _color[i];

        pln.Origin = pt;

        // GetWorldToScreenScale gives pixels per world unit at the point, so dividing turns the
        // size into world units that keep a steady screen height. With size 10.55 and 2 pixels per
        // unit, the text is 5.275 units tall.
        double area;
        var vp = args.Viewport;
        vp.GetWorldToScreenScale(pt, out area);
        sz = sz / area;

        var t3d = new Rhino.Display.Text3d(txt, pln, sz);
        args.Display.Draw3dText(t3d, clr);
        t3d.Dispose();
      }
    }

    protected override System.Drawing.Bitmap Icon => Properties.Resources.Point_in_Curves;

    public override Guid ComponentGuid => new Guid("AD9CDA6E-FE4F-4081-9628-F22725B1D914");


   
  }
}
