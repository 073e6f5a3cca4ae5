/*
 * Defines two Grasshopper components that turn a text string into outline curves with
 * Curve.CreateTextOutlines. Both then translate the curves so that a chosen justification point of
 * their bounding rectangle lands on the input plane's origin. TextOutlines keeps its Persian fix
 * flag as a context-menu toggle saved with the file, and can boolean-union the overlapping
 * outlines after the move through OptimizeIntersections. TextOutlines_OBSOLETE is hidden from the
 * toolbar, takes the fix flag as an optional input instead, and has no union step. Both publish
 * the curves on output 0 and the text after the fix step on output 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Types;
using System.Windows.Forms;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using GH_IO.Serialization;

using Rhino.NodeInCode;

namespace Flexibility.action
{
  /// <summary>
  /// SolveInstance reads eight inputs, optionally fixes the text, outlines it, anchors it by
  /// justification and then optionally unions the result.
  /// </summary>
  public class TextOutlines : GH_Component
  {
    /// <summary>
    /// Stored through the Read and Write overrides, so the toggle keeps its state when a file is
    /// reopened.
    /// </summary>
    private bool _fix = true;
    public override bool Write(GH_IWriter writer)
    {
      // Writes the field directly; Read restores it under the same "Fix" key.
      writer.SetBoolean("Fix", _fix);
      return base.Write(writer);
    }
    public override bool Read(GH_IReader reader)
    {
      // The ItemExists guard lets files saved without this key keep the default of true.
      if (reader.ItemExists("Fix")) Fix = reader.GetBoolean("Fix");
      return base.Read(reader);
    }
    public TextOutlines() : base("Text Outlines", "TextOutlines", "Flexibility\n\f CreateTextOutlines", "Flexibility", "Action")
    {
      // Called here so the message appears as soon as the component is placed, not only after the
      // first toggle or load.
      UpdateMessage();
    }
    public bool Fix
    {
      get => _fix;
      set { _fix = value; UpdateMessage(); }
    }

    private void UpdateMessage()
    {
      Message = $"Fix: {(Fix ? "Yes" : "No")}";
    }

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
      Menu_AppendSeparator(menu);
      // Create a ToggleItem for "Fix"
      ToolStripMenuItem fixItem = new ToolStripMenuItem("Fix", null, (sender, e) =>
      {
        Fix = !Fix;
        // Recomputes at once so the outlines reflect the new flag.
        ExpireSolution(true);
      })
      {
        Checked = Fix, // Set the initial state based on the boolean value
        BackColor = Fix ? System.Drawing.Color.LightBlue : System.Drawing.Color.LightCoral // Initial color based on state
      };
      // Add event handlers to manage visual state on hover
      fixItem.MouseEnter += (sender, e) =>
      {
        fixItem.BackColor = System.Drawing.Color.Orange; // Color when mouse hovers
      };

      fixItem.MouseLeave += (sender, e) =>
      {
        // Revert to the actual state color on mouse leave
        fixItem.BackColor = Fix ? System.Drawing.Color.LightBlue : System.Drawing.Color.LightCoral;
      };

      // Add the toggle item to the context menu
      menu.Items.Add(fixItem);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // The indices here differ from those in Text: 0 text, 1 font, 2 size, 3 style, 4 plane, 5
      // small, 6 justification, 7 union. SolveInstance reads them in exactly that order.
      pManager.AddTextParameter("text", "text", "text", GH_ParamAccess.item, "YourText\n in field");
      pManager.AddTextParameter("font", "font", "font", GH_ParamAccess.item);
      pManager[1].Optional = true;
      pManager.AddNumberParameter("Size", "Size", "Size", GH_ParamAccess.item, 2.55);
      pManager.AddIntegerParameter("style", "style", "0==normal\n1=Bold\n2=italic\n3=Bold Italic\n\nRightClick on Style and Select which one!", GH_ParamAccess.item, 2);
      // The cast depends on index 3 being the integer style parameter registered just above.
      Grasshopper.Kernel.Parameters.Param_Integer p0 = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[3];
      p0.AddNamedValue("normal", 0);
      p0.AddNamedValue("Bold", 1);
      p0.AddNamedValue("Italic", 2);
      p0.AddNamedValue("BoldItalic", 3);

      pManager.AddPlaneParameter("plane", "plane", "plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddNumberParameter("small", "small", "Set to create small caps out of lower case letters.", GH_ParamAccess.item, 1);
      pManager.AddIntegerParameter("Justification", "j", "Text justification options.", GH_ParamAccess.item, 4);
      // Index 6 is justification here because small sits at 5; moving either breaks this cast.
      Grasshopper.Kernel.Parameters.Param_Integer p1 = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[6];
      p1.AddNamedValue("Top Left", 0);
      p1.AddNamedValue("Top Center ", 1);
      p1.AddNamedValue("Top Right", 2);
      p1.AddNamedValue("Middle Left ", 3);
      p1.AddNamedValue("Middle Center ", 4);
      p1.AddNamedValue("Middle Right", 5);
      p1.AddNamedValue("Bottom Left", 6);
      p1.AddNamedValue("Bottom Center ", 7);
      p1.AddNamedValue("Bottom Right ", 8);
      pManager.AddBooleanParameter("union", "Unin?", "Union Text result?", GH_ParamAccess.item, false);

    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.list);
      pManager.AddTextParameter("text", "text", "text", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess da)
    {
      // These values apply only when an input delivers nothing. Several differ from the registered
      // defaults: small 0.65 against 1, j 2 against 4, and uni true against false.
      string text = "";
      string fonttype = "";
      double size = 2.5;
      int style = 2;
      Plane pl = Plane.WorldXY;
      double small = 0.65;
      int j = 2;
      bool uni = true;


      da.GetData(0, ref text);
      da.GetData(1, ref fonttype);
      da.GetData(2, ref size);
      da.GetData(3, ref style);
      da.GetData(4, ref pl);
      da.GetData(5, ref small);
      da.GetData(6, ref j);
      da.GetData(7, ref uni);
      // Output 1 shows the text after the optional Fix step, which is the string that gets
      // outlined.
      if (Fix) text = PersianMap.FixPersian(text);
      da.SetData(1, text);


      // The style number is passed straight to CreateTextOutlines, unlike Text, which turns it
      // into bold and italic calls. The outlines are placed in plane pl with small-caps scale
      // small and a tolerance of 0.001.
      Curve[] curvesarray = Curve.CreateTextOutlines(text, fonttype, size, style, true, pl, small, 0.001);

      List<GeometryBase> outtext = new List<GeometryBase>();
      List<GeometryBase> inouttext = new List<GeometryBase>();

      List<double> wi = new List<double>();
      List<double> he = new List<double>();
      // The curves are copied into a GeometryBase list because that is the element type
      // bbxRectangle.brec is called with.
      foreach (Curve c in curvesarray)
      {
        inouttext.Add(c);
      }
      var rect = bbxRectangle.brec(inouttext, pl, 0, 0, true, out wi, out he);

      // rect[0] is taken as the outlines' bounding rectangle in plane pl.
      Rectangle3d mR = rect[0];

      // Nine anchors by row (1 top, 3 bottom) and column (1 left, 3 right), given as fractions of
      // the rectangle's width and height.
      Point3d textbox11 = mR.PointAt(0.0, 1.0);
      Point3d textbox12 = mR.PointAt(1.0 / 2.0, 1.0);
      Point3d textbox13 = mR.PointAt(1.0, 1.0);
      Point3d textbox21 = mR.PointAt(0.0, 1.0 / 2.0);
      Point3d textbox22 = mR.PointAt(1.0 / 2.0, 1.0 / 2.0);
      Point3d textbox23 = mR.PointAt(1.0, 1.0 / 2.0);
      Point3d textbox31 = mR.PointAt(0.0, 0.0);
      Point3d textbox32 = mR.PointAt(1.0 / 2.0, 0.0);
      Point3d textbox33 = mR.PointAt(1.0, 0.0);

      Point3d justf = new Point3d();    //justifi
      // Each j from 0 to 7 picks one anchor; every other value, negatives included, picks the
      // bottom-right corner.
      if (j == 0) { justf = textbox11; }  /*adding jubtification */  //TextJustification buildinTEXT //(131073 )MiddleLeft  (65537)BottomLeft    (262145) TopLeft
      else if (j == 1) { justf = textbox12; } //(65538)BottomCenter  (262146)TopCenter       (131074)MiddleCenter     
      else if (j == 2) { justf = textbox13; } //(262148) TopRight      (131076)MiddleRight    (65540)BottomRight  
      else if (j == 3) { justf = textbox21; }
      else if (j == 4) { justf = textbox22; }
      else if (j == 5) { justf = textbox23; }
      else if (j == 6) { justf = textbox31; }
      else if (j == 7) { justf = textbox32; }
      else { justf = textbox33; }


      // Shifts the chosen anchor onto the plane origin; for example, an origin at (5,5,0) and an
      // anchor at (9,6,0) give a move of (-4,-1,0).
      Vector3d move = new Vector3d(pl.Origin - justf);
      Transform trans = Transform.Translation(move);
      // The curves are transformed in place, so curvesarray, outcurves and cexact all refer to the
      // moved curves.
      foreach (Curve c in curvesarray) c.Transform(trans);

      Curve[] outcurves = curvesarray;

      List<Curve> intersectingCurves = new List<Curve>();
      List<Curve> nonIntersectingCurves = new List<Curve>();

      double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

      List<Curve> cexact = outcurves.ToList();

      // The union runs after the move, so the united regions are already in their justified
      // position. They come first in the output, followed by the loops that touch nothing.
      if (uni)
      {
        OptimizeIntersections(curvesarray.ToList(), out intersectingCurves, out nonIntersectingCurves);

        var UnitedCurves = Curve.CreateBooleanUnion(intersectingCurves, tolerance).ToList();
        UnitedCurves.AddRange(nonIntersectingCurves);
        cexact = UnitedCurves;
      }

      da.SetDataList(0, cexact);

    }
    /// <summary>
    /// Partitions curves the same way as Text.OptimizeIntersections, using the model tolerance for
    /// both the intersection and the overlap tolerance. It keeps input order in each list, and an
    /// empty input gives two empty lists.
    /// </summary>
    public void OptimizeIntersections(List<Curve> curves, out List<Curve> intersectingCurves, out List<Curve> nonIntersectingCurves)
    {
      intersectingCurves = new List<Curve>();
      nonIntersectingCurves = new List<Curve>();
      double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

      for (int i = 0; i < curves.Count; i++)
      {
        bool hasIntersection = false;
        for (int j = 0; j < curves.Count; j++)
        {
          if (i != j)
          {
            // The break after the first hit means a curve is tested only until one neighbor meets
            // it.
            var intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(curves[i], curves[j], tolerance, tolerance);
            if (intersections.Count > 0)
            {
              hasIntersection = true;
              break;
            }
          }
        }

        if (hasIntersection)
        {
          intersectingCurves.Add(curves[i]);
        }
        else
        {
          nonIntersectingCurves.Add(curves[i]);
        }
      }
    }

    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.text; } }

    public override Guid ComponentGuid
    {
      // The Guid identifies TextOutlines in saved definitions and must stay distinct from
      // TextOutlines_OBSOLETE's.
      get { return new Guid("70B0A06F-5EED-4A40-A2C0-F06225083EE7"); }
    }
  }

  /// <summary>
  /// Produces the same justified outlines as TextOutlines, with the fix flag as input 7 and no
  /// union.
  /// </summary>
  public class TextOutlines_OBSOLETE : GH_Component
  {
    public TextOutlines_OBSOLETE() : base("Text Outlines", "TextOutlines", "Flexibility\n\f CreateTextOutlines", "Flexibility", "Action") { }
    /// <summary>
    /// Hidden exposure keeps the component off the toolbar, while definitions that already contain
    /// it still load by its Guid.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddTextParameter("text", "text", "text", GH_ParamAccess.item, "YourText\n in field");
      pManager.AddTextParameter("font", "font", "font", GH_ParamAccess.item);
      pManager.AddNumberParameter("Size", "Size", "Size", GH_ParamAccess.item, 2.55);
      pManager.AddIntegerParameter("style", "style", "0==normal\n1=Bold\n2=italic\n3=Bold Italic\n\nRightClick on Style and Select which one!", GH_ParamAccess.item, 2);
      Grasshopper.Kernel.Parameters.Param_Integer p0 = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[3];
      p0.AddNamedValue("normal", 0);
      p0.AddNamedValue("Bold", 1);
      p0.AddNamedValue("Italic", 2);
      p0.AddNamedValue("BoldItalic", 3);

      pManager.AddPlaneParameter("plane", "plane", "plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddNumberParameter("small", "small", "small", GH_ParamAccess.item, 1);
      pManager.AddIntegerParameter("Justification", "j", "Top Left= 0\nTop Center = 1\nTop Right = 2\nMiddle Left = 3\nMiddle Center = 4\nMiddle Right = 5\nBottom Left = 6\nBottom Center = 7\nBottom Right = 8", GH_ParamAccess.item, 4);
      Grasshopper.Kernel.Parameters.Param_Integer p1 = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[6];
      p1.AddNamedValue("Top Left", 0);
      p1.AddNamedValue("Top Center ", 1);
      p1.AddNamedValue("Top Right", 2);
      p1.AddNamedValue("Middle Left ", 3);
      p1.AddNamedValue("Middle Center ", 4);
      p1.AddNamedValue("Middle Right", 5);
      p1.AddNamedValue("Bottom Left", 6);
      p1.AddNamedValue("Bottom Center ", 7);
      p1.AddNamedValue("Bottom Right ", 8);
      pManager[1].Optional = true;
      // Input 7 is optional; when it is left unconnected, SolveInstance keeps its local fix value
      // of true.
      pManager.AddBooleanParameter("Fix", "Fx?", "Fix Arabic(Farsi) ", GH_ParamAccess.item);
      pManager[7].Optional = true;

    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.list);
      pManager.AddTextParameter("text", "text", "text", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess da)
    {
      string text = "";
      string fonttype = "";
      double size = 2.5;
      int style = 2;
      Plane pl = Plane.WorldXY;
      // As in TextOutlines, these values apply only when an input delivers nothing; small 0.65 and
      // j 2 differ from the registered defaults of 1 and 4.
      double small = 0.65;
      int j = 2;
      bool fix = true;


      da.GetData(0, ref text);
      da.GetData(1, ref fonttype);
      da.GetData(2, ref size);
      da.GetData(3, ref style);
      da.GetData(4, ref pl);
      da.GetData(5, ref small);
      da.GetData(6, ref j);
      da.GetData(7, ref fix);

      if (fix) text = PersianMap.FixPersian(text);
      da.SetData(1, text);


      // The call is the same as in TextOutlines: the style number is passed through unchanged,
      // with a tolerance of 0.001.
      Curve[] curvesarray = Curve.CreateTextOutlines(text, fonttype, size, style, true, pl, small, 0.001);

      List<GeometryBase> outtext = new List<GeometryBase>();
      List<GeometryBase> inouttext = new List<GeometryBase>();

      List<double> wi = new List<double>();
      List<double> he = new List<double>();
      foreach (Curve c in curvesarray)
      {
        inouttext.Add(c);
      }
      // The anchor rectangle comes from the unmoved outlines in plane pl.
      var rect = bbxRectangle.brec(inouttext, pl, 0, 0, true, out wi, out he);

      Rectangle3d mR = rect[0];

      Point3d textbox11 = mR.PointAt(0.0, 1.0);
      Point3d textbox12 = mR.PointAt(1.0 / 2.0, 1.0);
      Point3d textbox13 = mR.PointAt(1.0, 1.0);
      Point3d textbox21 = mR.PointAt(0.0, 1.0 / 2.0);
      Point3d textbox22 = mR.PointAt(1.0 / 2.0, 1.0 / 2.0);
      Point3d textbox23 = mR.PointAt(1.0, 1.0 / 2.0);
      Point3d textbox31 = mR.PointAt(0.0, 0.0);
      Point3d textbox32 = mR.PointAt(1.0 / 2.0, 0.0);
      Point3d textbox33 = mR.PointAt(1.0, 0.0);

      Point3d justf = new Point3d();    //justifi
      // Same mapping as in TextOutlines: 0 to 7 select an anchor, and any other j selects the
      // bottom-right corner.
      if (j == 0) { justf = textbox11; }  /*adding jubtification */  //TextJustification buildinTEXT //(131073 )MiddleLeft  (65537)BottomLeft    (262145) TopLeft
      else if (j == 1) { justf = textbox12; } //(65538)BottomCenter  (262146)TopCenter       (131074)MiddleCenter     
      else if (j == 2) { justf = textbox13; } //(262148) TopRight      (131076)MiddleRight    (65540)BottomRight  
      else if (j == 3) { justf = textbox21; }
      else if (j == 4) { justf = textbox22; }
      else if (j == 5) { justf = textbox23; }
      else if (j == 6) { justf = textbox31; }
      else if (j == 7) { justf = textbox32; }
      else { justf = textbox33; }


      Vector3d move = new Vector3d(pl.Origin - justf);
      Transform trans = Transform.Translation(move);
      // The translation is applied in place, so the array sent to output 0 holds the moved curves.
      foreach (Curve c in curvesarray) c.Transform(trans);

      Curve[] curves = curvesarray;

      da.SetDataList(0, curves);

    }
    /// <summary>
    /// Looks up a component named "Flexibility.BondingBox" through NodeInCode and evaluates it with
    /// the geometry list, the plane, true and 4, returning its first output. It returns null when
    /// the lookup finds nothing; the true flag passed to Evaluate makes failures throw instead of
    /// only filling errormessages.
    /// </summary>
    private Object bbx(List<GeometryBase> g, Plane plane)
    {
      ComponentFunctionInfo comp = Components.FindComponent("Flexibility.BondingBox");
      object[] args = new object[] { g, plane, true, 4 };

      if (comp != null)
      {
        string[] errormessages;
        // second parameter = true means: in case of error throw exception, please
        object[] output = comp.Evaluate(args, true, out errormessages);
        object OUT_Text = output[0];

        return OUT_Text;
      }
      else return null;
    }
    /// <summary>
    /// Returns the area centroid of the Brep, computed with AreaMassProperties.Compute.
    /// </summary>
    private Point3d center(Brep b)
    {
      AreaMassProperties amp = AreaMassProperties.Compute(b);
      return amp.Centroid;

    }

    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.text; } }

    public override Guid ComponentGuid
    {
      // Distinct from TextOutlines' Guid, so both components can be present in the same
      // definition.
      get { return new Guid("20B0A06F-5EED-4A40-A2C0-F06225083EE7"); }
    }
  }

}
