/*
 * Grasshopper component that computes plane-aligned bounding boxes for a list of geometry, either
 * one per item or one merged box, and outputs the boxes with an outline curve for each. Incoming
 * goo is unwrapped to Rhino geometry and boxed against the input plane. Each box is then reduced
 * to a closed curve: a face outline for solid boxes or a corner polyline for flat ones. The
 * outlines are also queued for a custom preview that BeforeSolveInstance resets.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Flexibility.Gh.action
{
  public class BondingBox_ : Grasshopper.Kernel.GH_Component
  {
    /// <summary>
    /// Preview state filled by prvc. The three lists are parallel: entry i of each describes one
    /// drawn segment, and _clip encloses all of them.
    /// </summary>
    private BoundingBox _clip;
    private readonly List<Curve> _curves = new List<Curve>();
    private readonly List<Color> _colors = new List<Color>();
    private readonly List<int> _widths = new List<int>();
    public BondingBox_() : base
      (
          "BondingBox+",//Component Name
          "BondingBox+",// Nickname
          "Flexibility.Gh\n\u000C BondingBox+",
          "Flexibility.Gh", //TabName
          "Action" //PanelName
      )
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", Grasshopper.Kernel.GH_ParamAccess.list);
      pManager.AddPlaneParameter("Plane", "Plane", "Plane", Grasshopper.Kernel.GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddBooleanParameter("union ", "union ", "union ", Grasshopper.Kernel.GH_ParamAccess.item, true);
      pManager.AddIntegerParameter("index", "index", "index for Curve 2d BoundingBox", Grasshopper.Kernel.GH_ParamAccess.item, 4);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("BBx", "BBx", "BoundingBox", Grasshopper.Kernel.GH_ParamAccess.list);
      pManager.AddCurveParameter("CurveBx", "CurveBx", "Curve BoundingBox", Grasshopper.Kernel.GH_ParamAccess.list);
    }

    /// <summary>
    /// Runs once before all iterations of a solution, so the preview gathers curves across the
    /// iterations of one solution but not across solutions.
    /// </summary>
    protected override void BeforeSolveInstance()
    {
      _clip = BoundingBox.Empty;
      _curves.Clear();
      _colors.Clear();
      _widths.Clear();
    }
    protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
    {
      
      List<GeometryBase> geo = new List<GeometryBase>();
      List<IGH_GeometricGoo> geo_clone = new List<IGH_GeometricGoo>();
      if (!da.GetDataList(0, geo_clone))
        return;
      List<GeometryBase> listg = new List<GeometryBase>();
      
      //Based on the Rhino Geometry
      foreach (var item in geo_clone)
      {
        // Only the listed goo types are converted, and other items are dropped, so there can be
        // fewer boxes than inputs. Primitives become NURBS curves or breps so that every item has
        // GeometryBase.GetBoundingBox.
        switch (item)
        {
          case GH_Circle circle:
            listg.Add(circle.Value.ToNurbsCurve());
            break;
          case GH_Rectangle rectangle:
            {
              listg.Add(rectangle.Value.ToNurbsCurve());
              break;
            }
          case GH_Arc arc:
            {
              listg.Add(arc.Value.ToNurbsCurve());
              break;
            }
          case GH_Line line:
            {
              listg.Add(line.Value.ToNurbsCurve());
              break;
            }
          case GH_Box box:
            {
              listg.Add(box.Value.ToBrep());
              break;
            }
          case GH_Surface surface:
            {
              listg.Add(surface.Value);
              break;
            }
          case GH_Point point:
            {
              listg.Add(new Rhino.Geometry.Point(point.Value));
              break;
            }
          case GH_Curve curve:
            {
              listg.Add(curve.Value);
              break;
            }
          case GH_Mesh mesh:
            {
              listg.Add(mesh.Value);
              break;
            }
          case GH_Brep brep:
            {
              listg.Add(brep.Value);
              break;
            }
          case GH_SubD subD:
            {
              listg.Add(subD.Value);
              break;
            }
        }
        geo = listg;
      }

      Plane bplane = default(Plane);
      bool union = false;
      int num = 4;
      da.GetData(1, ref bplane);
      da.GetData(2, ref union);
      da.GetData(3, ref num);

      
      //Some Parameter Flags
      // num: The index of the box face that generates the 2D BoundingBox
      
      List<GeometryBase> boundig_geo = geo;



      Box b3Dbx = new Box();
      BoundingBox b2dbx = BoundingBox.Unset;
      List<Box> bbxList = new List<Box>();
      BoundingBox bAbx = BoundingBox.Unset;
      List<Box> boundingboxList = new List<Box>();
      int counter = 0;
      
      for (counter = 0; counter < boundig_geo.Count; counter++)
      {
        // The return value is the box in the plane's own coordinates, and the out parameter is the
        // world-space oriented box. Plane-space boxes are merged into bAbx, while the oriented
        // boxes are kept per item.
        b2dbx = boundig_geo[counter].GetBoundingBox(bplane, out b3Dbx);
        bAbx.Union(b2dbx);
        bbxList.Add(b3Dbx);
      }

      // The merged plane-space box is built as a WorldXY box and mapped onto the first oriented
      // box's plane, which moves plane coordinates back into world space.
      if (union)// union the bounding box list
      {
        Plane tmPlane = bbxList[0].Plane;
        Box abx = new Box(bAbx);
        abx.Transform(Transform.PlaneToPlane(Plane.WorldXY, tmPlane));
        boundingboxList.Add(abx);
      }
      else// if not,it will output a list seperatly boundingbox
      {
        boundingboxList = bbxList;
      }

      List<Box> outboudingbx = boundingboxList;
      
      List<Curve> bxcrv = new List<Curve>(); 
      List<Point3d> p3d = new List<Point3d>();
      for(counter = 0; counter < boundingboxList.Count; counter++)
      {
        // Zero volume marks a flat box, such as that of a planar curve lying in the plane. Those
        // boxes take the corner polyline branch instead of a face extraction.
        double boundingboxlength = boundingboxList[counter].Volume;
        if(boundingboxlength != 0)
        {
          //Based the the Rhino2d boundingbox

          Rhino.Geometry.Collections.BrepEdgeList bedgelist = boundingboxList[counter].ToBrep().Faces.ExtractFace(num).Edges;
          // Only the first joined curve is kept as the outline of face num (default 4).
          Curve[] abcrv = Curve.JoinCurves(bedgelist);
        
          bxcrv.Add(abcrv[0]);
        }
        else
        {
          Point3d[] bbxcorners = boundingboxList[counter].GetCorners();
          // Takes five corners outlining the face that spans the box's two non-flat directions.
          Box flatbx = boundingboxList[counter];
          // Corners 0 to 3 run around the low-Z side, and 4 to 7 sit above them in the same order.
          // With X flat, 0,3,7,4 trace the YZ face. With Y flat, 0,1,5,4 trace the XZ face.
          // Otherwise Z is flat, corner 4 coincides with corner 0, and 0,1,2,3,4 closes the loop.
          int[] cornerIdx = flatbx.X.Length == 0 ? new int[] { 0, 3, 7, 4, 0 }
            : flatbx.Y.Length == 0 ? new int[] { 0, 1, 5, 4, 0 }
            : new int[] { 0, 1, 2, 3, 4 };
          for(int cnt = 0;cnt < 5; cnt++)
          {
            p3d.Add(bbxcorners[cornerIdx[cnt]]);
          }
          Polyline p = new Polyline(p3d);
          bxcrv.Add(p.ToNurbsCurve());
          p3d = new List<Point3d>();//clear the list when counter out of the loop
        }
      }

      List<Curve> out1 = new List<Curve>(bxcrv);
      
      da.SetDataList(0, outboudingbx);
      da.SetDataList(1, out1);
      // Mode 0 gives no dash pattern, so each outline is previewed whole, blue, five pixels wide.
      foreach(var i in out1)
      {
        prvc(i, 0, Color.Blue, 5);
      }
      
    }

    /// <summary>
    /// Mode selects a dash pattern string, with mode 0 meaning solid. The curve is cut into drawn
    /// pieces, each piece is appended with its colour and width, and the clip box grows by the
    /// whole curve.
    /// </summary>
    private void prvc(Curve curve,int mode,Color Colour,int Width)
    {
      string lineCode = "";
      if (mode == 0)
      {
        lineCode = "";
      }
      else if (mode == 1)
      {
        lineCode = "0.1 1.0";
      }
      else if (mode == 2)
        lineCode = "1.0";
      else
      {
        lineCode = "1.0 1.0 0.1 1.0";
      }

      double[] dashLine = ParseDashPattern(lineCode);
      IEnumerable<Curve> lines = ApplyDashPattern(curve, dashLine);
      _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
      foreach (var i in lines)
      {
        _curves.Add(i);
        _colors.Add(Colour);
        _widths.Add(Width);
      }
    }

    double[] ParseDashPattern(string pattern)
    {
      // Space-separated lengths alternate dash and gap. double.TryParse follows the current
      // culture's decimal separator. Non-positive values are rejected so that the dash loop always
      // moves forward.
      if (string.IsNullOrWhiteSpace(pattern)) return null;
      var parts = pattern.Split(' ');

      if (parts == null || parts.Length == 0) return null;

      var result = new double[parts.Length];
      for (int i = 0; i < parts.Length; i++)
      {
        if (!double.TryParse(parts[i], out var val))
          throw new Exception(parts[i] + " is a not a valid number.");

        if (val <= 0)
          throw new Exception("Dashes or gaps must have a strictly positive length.");

        result[i] = val;
      }

      return result;
    }


    /// <summary>
    /// Walks the curve by arc length, cycling through the pattern. Example: pattern 1.0 1.0 0.1 1.0
    /// on a length-5 curve gives dashes 0–1, 2–2.1 and 3.1–4.1. The next start is then 5.1, which
    /// stops the loop. A pattern of odd length still alternates, because the index wraps.
    /// </summary>
    IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
    {
      if (pattern == null || pattern.Length == 0) return new Curve[] { curve };
      double len = curve.GetLength();

      List<Curve> lines = new List<Curve>();

      double start = 0; int partIdx = 0;
      while (true)
      {
        double dashLen = pattern[partIdx++];
        if (partIdx >= pattern.Length) partIdx = 0;

        double end = start + dashLen;
        if (end > len) end = len;

        // LengthParameter turns arc-length distances into curve parameters for Trim. The last dash
        // is clamped to the curve end, and a null trim is skipped.
        curve.LengthParameter(start, out double startT);
        curve.LengthParameter(end, out double endT);

        Curve segment = curve.Trim(startT, endT);
        if (segment != null) lines.Add(segment);

        double gapLen = pattern[partIdx++];
        if (partIdx >= pattern.Length) partIdx = 0;

        start = end + gapLen;
        if (start >= len) break;
      }

      return lines;
    }






    /// <summary>
    /// Keeps the custom preview within the viewport clipping range by covering every curve queued
    /// in the current solution.
    /// </summary>
    public override BoundingBox ClippingBox
    {
      get
      {
        return _clip;
      }
    }
    public override void DrawViewportWires(Grasshopper.Kernel.IGH_PreviewArgs args)
    {
      for (int i = 0; i < _curves.Count; i++)
        args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
    }


    protected override System.Drawing.Bitmap Icon => Properties.Resources.BondingBox;


    public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.senary;
    public override Guid ComponentGuid
    {
      get { return new Guid("A958F2FF-8E8B-4C2F-B445-D5AAF3815382"); }
    }
  }
}
