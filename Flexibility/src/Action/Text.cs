/*
 * Builds a Grasshopper component that turns a text string into outline curves and into flat or
 * extruded Brep text. SolveInstance reads eleven inputs and runs the string through
 * PersianMap.FixPersian when the Fix toggle is on. It then fills a TextEntity with font, height,
 * plane, justification and style, and explodes it into curves, which may be boolean-unioned with
 * the help of OptimizeIntersections. Surfaces or polysurfaces are then built from the same entity
 * and moved so that the chosen justification point of their bounding rectangle sits on the plane
 * origin. The Fix flag is shared by the context menu, the component message and file save and
 * load.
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

using Rhino.NodeInCode;

namespace Flexibility.action
{
  /// <summary>
  /// Publishes three outputs: exploded curves on 0, the text after the optional Fix step on 1, and
  /// the Brep text on 2.
  /// </summary>
  public class Text : GH_Component
  {
    /// <summary>
    /// Defaults to true, so a freshly placed component applies PersianMap.FixPersian until the user
    /// unchecks it in the context menu.
    /// </summary>
    private bool _fix = true;

    public Text() : base("Text Outlines+", "Text", "Flexibility\n\f CreateTexOutlines MultiLine", "Flexibility", "Action") { }

    public bool Fix
    {
      get => _fix;
      // Every assignment refreshes the message under the component, so menu toggles and file loads
      // keep the label in step with the value.
      set { _fix = value; UpdateMessage(); }
    }

    private void UpdateMessage()
    {
      Message = $"Fix: {(Fix ? "Yes" : "No")}";
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Assigning through the property rather than the field also refreshes the message once a
      // saved file is opened.
      Fix = reader.GetBoolean("Fix");
      return base.Read(reader);
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The key "Fix" is the one Read looks up, so both must change together.
      writer.SetBoolean("Fix", Fix);
      return base.Write(writer);
    }

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
      Menu_AppendSeparator(menu);
      // Create a ToggleItem for "Fix"
      ToolStripMenuItem fixItem = new ToolStripMenuItem("Fix", null, (sender, e) =>
      {
        Fix = !Fix;
        // Passing true recomputes at once, so the outputs show the new Fix state without waiting
        // for an upstream change.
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
      // Registration order fixes the indices used by pManager[...] below and by GetData in
      // SolveInstance: 0 text, 1 font, 2 size, 3 style, 4 plane, 5 justification, 6 height, 7
      // small, 8 spacing, 9 underline, 10 union. Inserting a parameter shifts all later ones.
      pManager.AddTextParameter("text", "txt", "text", GH_ParamAccess.item, "YourText\n in field");
      pManager.AddTextParameter("font", "f?", "font", GH_ParamAccess.item);
      pManager.AddNumberParameter("Size", "S?", "Size", GH_ParamAccess.item, 2.55);
      pManager.AddIntegerParameter("style", "style", "0==normal\n1=Bold\n2=italic\n3=Bold Italic\n\nRightClick on Style and Select which one!", GH_ParamAccess.item, 2);
      // The cast depends on index 3 being the integer style parameter just added; the named values
      // let users pick a style from its right-click menu.
      Grasshopper.Kernel.Parameters.Param_Integer p0 = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[3];
      p0.AddNamedValue("normal", 0);
      p0.AddNamedValue("Bold", 1);
      p0.AddNamedValue("Italic", 2);
      p0.AddNamedValue("BoldItalic", 3);

      pManager.AddPlaneParameter("plane", "pl", "plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddIntegerParameter("Justification", "j", "Top Left= 0\nTop Center = 1\nTop Right = 2\nMiddle Left = 3\nMiddle Center = 4\nMiddle Right = 5\nBottom Left = 6\nBottom Center = 7\nBottom Right = 8", GH_ParamAccess.item, 4);
      // Index 5 is the justification parameter; its values 0 to 8 must match both if-chains in
      // SolveInstance.
      Grasshopper.Kernel.Parameters.Param_Integer p1 = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[5];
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
      pManager[1].Optional = true;
      pManager.AddNumberParameter("height", "h?", "Extrude height? ", GH_ParamAccess.item);
      // Index 6 is the height parameter; when it is left unconnected, SolveInstance keeps its
      // local value of 1.588 and still extrudes.
      pManager[6].Optional = true;
      pManager.AddNumberParameter("small", "smal", "Set to create small caps out of lower case letters.0<small<1.000", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("spacing", "spce", "Set to add additional spacing between glyph output.", GH_ParamAccess.item, 0);
      pManager.AddBooleanParameter("Underline", "Undl", "Underline Text?", GH_ParamAccess.item, false);
      pManager.AddBooleanParameter("union", "Unin?", "union Text result? ", GH_ParamAccess.item, false);

    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      // The indices 0, 1 and 2 registered here are the ones SetData and SetDataList write to in
      // SolveInstance.
      pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.list);
      pManager.AddTextParameter("text", "text", "text", GH_ParamAccess.item);
      pManager.AddGeometryParameter("Extrusion", "Ext", "Extrusion Text", GH_ParamAccess.list);
    }
    protected override void SolveInstance(IGH_DataAccess da)
    {
      // These local values only matter for inputs that deliver no data, such as the optional font
      // and height.
      string text = "";
      string fonttype = "";
      double size = 2.5;
      int style = 2;
      Plane pl = Plane.WorldXY;
      bool fix = Fix;
      da.GetData(0, ref text);
      da.GetData(1, ref fonttype);
      da.GetData(2, ref size);
      da.GetData(3, ref style);
      da.GetData(4, ref pl);
      int j = 2;
      da.GetData(5, ref j);
      double h = 1.588;
      double small = 1;
      double spacing = 0;
      bool unDerline = false;
      da.GetData(6, ref h);

      da.GetData(7, ref small);
      da.GetData(8, ref spacing);
      da.GetData(9, ref unDerline);
      bool uni = false;
      da.GetData(10, ref uni);
      // Output 1 shows the string that is actually rendered, after the optional Fix step.
      if (fix) text = PersianMap.FixPersian(text);
      da.SetData(1, text);
      TextEntity textEntity = new TextEntity();
      textEntity.TextHeight = size;
      // The same Font object is given to the DimensionStyle below, so the curves and the Breps use
      // one face.
      Font fo = new Font(fonttype);
      textEntity.Font = fo;

      // Any j outside 0 to 7, including negatives and anything above 8, falls through to
      // BottomRight.
      if (j == 0)  // Justification i.e. TopLeft=0 TopCenter=1 TopRight=2   MiddleLefrt=3  MiddleCenter=4   MiddleRight=5   BottomLeft=6   BottomCenter=7   BottomRight=8
      { textEntity.Justification = TextJustification.TopLeft; }  // TextJustification buildinTEXT //(131073 )MiddleLeft  (65537)BottomLeft    (262145) TopLeft
      else if (j == 1) { textEntity.Justification = TextJustification.TopCenter; } //(65538)BottomCenter  (262146)TopCenter       (131074)MiddleCenter     
      else if (j == 2) { textEntity.Justification = TextJustification.TopRight; } //(262148) TopRight      (131076)MiddleRight    (65540)BottomRight  
      else if (j == 3) { textEntity.Justification = TextJustification.MiddleLeft; }
      else if (j == 4) { textEntity.Justification = TextJustification.MiddleCenter; }
      else if (j == 5) { textEntity.Justification = TextJustification.MiddleRight; }
      else if (j == 6) { textEntity.Justification = TextJustification.BottomLeft; }
      else if (j == 7) { textEntity.Justification = TextJustification.BottomCenter; }
      else { textEntity.Justification = TextJustification.BottomRight; }


      textEntity.Plane = pl;
      textEntity.RichText = text;
      // Any style other than 1, 2 or 3 clears both bold and italic, so 0 and out-of-range numbers
      // give normal text.
      if (style == 1)
      {
        textEntity.SetBold(true);
        textEntity.SetItalic(false);
      }
      else if (style == 2)
      {
        textEntity.SetBold(false);
        textEntity.SetItalic(true);
      }
      else if (style == 3)
      {
        textEntity.SetBold(true);
        textEntity.SetItalic(true);
      }
      else
      {
        textEntity.SetBold(false);
        textEntity.SetItalic(false);
      }

      if (unDerline) textEntity.SetUnderline(true);
      else textEntity.SetUnderline(false);
      // Explode turns the formatted entity into curves lying in plane pl; these become output 0.
      var curves = textEntity.Explode().ToList();

      List<Curve> intersectingCurves = new List<Curve>();
      List<Curve> nonIntersectingCurves = new List<Curve>();

      // Reading the tolerance needs an open Rhino document, as does OptimizeIntersections.
      double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

      // Only curves that touch another curve go to CreateBooleanUnion. Free-standing loops are
      // appended afterwards unchanged, so the united regions come first in the output and the rest
      // follow.
      if (uni)
      {
        OptimizeIntersections(curves.ToList(), out intersectingCurves, out nonIntersectingCurves);
        var UnitedCurves = Curve.CreateBooleanUnion(intersectingCurves, tolerance).ToList();
        UnitedCurves.AddRange(nonIntersectingCurves);
        curves = UnitedCurves;
      }

      da.SetDataList(0, curves);

      DimensionStyle dimensionStyle = new DimensionStyle();
      dimensionStyle.TextHeight = size;
      dimensionStyle.Font = fo;
      Brep[] sur;
      // Only a height of exactly 0 gives flat surfaces; any other value is passed to
      // CreatePolySurfaces as the extrusion height.
      if (h != 0) sur = textEntity.CreatePolySurfaces(dimensionStyle, h, small, spacing);
      else sur = textEntity.CreateSurfaces(dimensionStyle, small, spacing);
      List<double> wi = new List<double>();
      List<double> he = new List<double>();
      List<GeometryBase> br = new List<GeometryBase>();

      // br holds the same Brep objects as sur, so the in-place Transform on sur below also moves
      // what output 2 returns.
      foreach (Brep b in sur)
      {
        br.Add(b);
      }
      // rect[0] is taken as the bounding rectangle of the Breps in plane pl, and supplies the
      // anchor points below.
      var rect = bbxRectangle.brec(br, pl, 0, 0, true, out wi, out he);

      Rectangle3d mR = rect[0];

      // Nine anchors on a 3x3 grid of the rectangle, named by row (1 top, 3 bottom) and column (1
      // left, 3 right). PointAt takes fractions of width and height, so (0.5, 1) is top center.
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
      // Uses the same index mapping as the TextEntity justification above; any j outside 0 to 7
      // picks the bottom-right corner.
      if (j == 0) { justf = textbox11; }  /*adding jubtification */  //TextJustification buildinTEXT //(131073 )MiddleLeft  (65537)BottomLeft    (262145) TopLeft
      else if (j == 1) { justf = textbox12; } //(65538)BottomCenter  (262146)TopCenter       (131074)MiddleCenter     
      else if (j == 2) { justf = textbox13; } //(262148) TopRight      (131076)MiddleRight    (65540)BottomRight  
      else if (j == 3) { justf = textbox21; }
      else if (j == 4) { justf = textbox22; }
      else if (j == 5) { justf = textbox23; }
      else if (j == 6) { justf = textbox31; }
      else if (j == 7) { justf = textbox32; }
      else { justf = textbox33; }


      // Moves the chosen anchor onto the plane origin; for example, origin (0,0,0) and anchor
      // (12,3,0) give a move of (-12,-3,0).
      Vector3d move = new Vector3d(pl.Origin - justf);
      Transform trans = Transform.Translation(move);
      foreach (Brep b in sur) b.Transform(trans);

      da.SetDataList(2, br);

    }
    /// <summary>
    /// Sorts curves into those that meet at least one other curve within model tolerance and those
    /// that meet none, keeping the input order in each list. Each curve is tested against the
    /// others until the first hit, so n curves cost up to n·(n−1) intersection calls. An empty list
    /// gives two empty lists, and a lone curve always lands in nonIntersectingCurves.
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
   
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.textM; } }

    public override Guid ComponentGuid
    {
      // The Guid identifies this component in saved definitions; changing it stops existing files
      // from finding it. It is distinct from both Guids in Text_old.cs.
      get { return new Guid("CB1186ED-694D-71F7-A9F2-06815C20956D"); }
    }
  }


}
