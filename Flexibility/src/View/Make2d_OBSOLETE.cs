/*
 * Builds a 2D hidden-line drawing of the given geometry as seen from the active Rhino viewport,
 * with optional section cuts from clipping planes. SolveInstance turns the inputs into Rhino
 * geometry and runs HiddenLineDrawing.Compute. It splits the segments into visible and hidden
 * curves, flattens them onto World XY and, when planes are given, uses the helpers in make to
 * separate, close and fill the section loops. Along the way prvc fills three parallel preview
 * lists and a clip box. BeforeSolveInstance empties them before each solve, and DrawViewportWires
 * and ClippingBox read them back. CorrectFrame travels through Read, Write and the context menu to
 * flag files saved without it.
 */
using Flexibility.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Flexibility.View;

/// <summary>
/// Grasshopper component whose preview state (_clip, _curves, _colors, _widths) is rebuilt on every
/// solve and drawn by DrawViewportWires.
/// </summary>
public class Make2d_OBSOLETE : GH_Component
{
    /// <summary>
    /// Union of the rough bounding boxes of all previewed curves; grows in prvc and is returned by
    /// ClippingBox so the viewport does not clip the preview.
    /// </summary>
    private BoundingBox _clip;

    /// <summary>
    /// Dash pieces to draw; index i here matches index i in _colors and _widths, since prvc always
    /// appends to all three together.
    /// </summary>
    private readonly List<Curve> _curves = new List<Curve>();

    private readonly List<Color> _colors = new List<Color>();

    private readonly List<int> _widths = new List<int>();
    /// <summary>
    /// Starts true for new components; Read sets it false for files saved without the key, which
    /// shows the "Legacy Frame" message and the menu item.
    /// </summary>
    public bool CorrectFrame { get; set; }

    public Make2d_OBSOLETE()
        : base("Make2d+", "Make2d+", "Flexibility\n\u000C Make2d+Section Cliping Plan separate  in Active view Windows Rhino\n best Remove dublicate Curve in Section", "Flexibility", "View")
    {
        CorrectFrame = true;
    }

    /// <summary>
    /// Menu handler: records an undo step first so the switch can be undone, then sets the flag and
    /// expires the solution to force a recompute.
    /// </summary>
    private void CorrectFrameClicked(object sender, EventArgs e)
    {
        RecordUndoEvent("Correct Frame");
        CorrectFrame = true;
        ExpireSolution(true);
    }

    protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
        // The menu item only appears for components loaded in legacy mode; once corrected it
        // disappears.
        if (!CorrectFrame)
        {
            GH_DocumentObject.Menu_AppendItem(menu, "Correct frame", CorrectFrameClicked).ToolTipText = "This component is using old code to compute frames." + Environment.NewLine + "Click here to update it so that surface direction reversal is taken into account.";
        }
    }
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
        // Defaults to false before reading, so any file lacking the "CorrectFrame" entry loads as
        // legacy; Write only stores the key when it is true.
        CorrectFrame = false;
        if (reader.ItemExists("CorrectFrame"))
        {
            CorrectFrame = reader.GetBoolean("CorrectFrame");
        }
        return base.Read(reader);
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        // Input order fixes the indices used with da.GetData below: 0 run, 1 geometry, 2 planes, 3
        // flip, 4 tangent edges, 5 tangent seams, 6 to 8 colours.
        pManager.AddBooleanParameter("ComputRun", "Run?", "ComputRun", GH_ParamAccess.item);
        pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
        pManager.AddPlaneParameter("ClippingPlanes", "ClippingPl", "ClippingPlanes", GH_ParamAccess.list);
        pManager[2].Optional = true;
        pManager.AddBooleanParameter("flipclip", "flipclip", "flipclip", GH_ParamAccess.item);
        pManager[3].Optional = true;
        pManager.AddBooleanParameter("TangentEdges", "TangentEdges", "TangentEdges", GH_ParamAccess.item);
        pManager.AddBooleanParameter("TangentSeams", "TangentSeams", "TangentSeams", GH_ParamAccess.item);
        pManager.AddColourParameter("Viscolor", "Vcolor", "visible Curves color", GH_ParamAccess.item, Color.Black);
        pManager.AddColourParameter("hidcolor", "hcolor", "hidden Curves color", GH_ParamAccess.item, Color.Green);
        pManager.AddColourParameter("Seccolor", "Scolor", "Section Curves color", GH_ParamAccess.item, Color.DarkRed);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        // Output indices: 0 visible, 1 hidden, 2 silhouette type names parallel to output 0, 3
        // section loops, 4 planar section surfaces; 3 and 4 are only set when clipping planes
        // arrive.
        pManager.AddCurveParameter("visibleCurves", "visibleCurves", "visibleCurves", GH_ParamAccess.list);
        pManager.AddCurveParameter("hiddenCurves", "hiddenCurves", "hiddenCurves", GH_ParamAccess.list);
        pManager.AddTextParameter("visibletype", "visibletype", "visibletype", GH_ParamAccess.list);
        pManager.AddCurveParameter("Section", "Section", "Section", GH_ParamAccess.list);
        pManager.AddBrepParameter("SecSrf", "SecSrf", "Section ASurface", GH_ParamAccess.list);
    }

    /// <summary>
    /// In legacy mode this shows a message; the preview lists and clip box are cleared in either
    /// mode.
    /// </summary>
    protected override void BeforeSolveInstance()
    {
        if (!CorrectFrame)
        {
            base.Message = "Legacy Frame";
        }
        else
        {
            base.Message = null;
        }
        // Resetting to Empty matters because prvc unions into it; without this the clip box and
        // preview lists would keep growing across solves.
        _clip = BoundingBox.Empty;
        _curves.Clear();
        _colors.Clear();
        _widths.Clear();
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        bool run = true;
        List<GeometryBase> geo = new List<GeometryBase>();
        List<Plane> clippingplanes = new List<Plane>();
        bool clipflip = false;
        bool tangentedges = false;
        bool tangentseams = false;
        Color viscolor = default(Color);
        Color hidcolor = default(Color);
        Color seccolor = default(Color);
        List<IGH_GeometricGoo> input = new List<IGH_GeometricGoo>();
        // Without geometry the solve stops here, so no outputs or preview are produced.
        if (!da.GetDataList(1, input))
        {
            return;
        }
        List<GeometryBase> geometry = new List<GeometryBase>();
        checked
        {
            foreach (IGH_GeometricGoo item in input)
            {
                // Primitive wrappers are turned into NURBS curves or a Brep so every item becomes
                // a GeometryBase; goo of any other type matches no case and is dropped silently.
                switch (item)
                {
                    case GH_Circle gH_Circle:
                        geometry.Add(gH_Circle.Value.ToNurbsCurve());
                        break;
                    case GH_Rectangle gH_Rectangle:
                        geometry.Add(gH_Rectangle.Value.ToNurbsCurve());
                        break;
                    case GH_Arc gH_Arc:
                        geometry.Add(gH_Arc.Value.ToNurbsCurve());
                        break;
                    case GH_Line gH_Line:
                        geometry.Add(gH_Line.Value.ToNurbsCurve());
                        break;
                    case GH_Box gH_Box:
                        geometry.Add(gH_Box.Value.ToBrep());
                        break;
                    case GH_Surface gH_Surface:
                        geometry.Add(gH_Surface.Value);
                        break;
                    case GH_Curve gH_Curve:
                        geometry.Add(gH_Curve.Value);
                        break;
                    case GH_Mesh gH_Mesh:
                        geometry.Add(gH_Mesh.Value);
                        break;
                    case GH_Brep gH_Brep:
                        geometry.Add(gH_Brep.Value);
                        break;
                    case GH_SubD gH_SubD:
                        geometry.Add(gH_SubD.Value);
                        break;
                    case GH_Extrusion gH_Extrusion:
                        geometry.Add(gH_Extrusion.Value);
                        break;
                }
            }
        }
        geo = geometry;
        da.GetData(0, ref run);
        // getclipplane is true only when at least one plane was supplied; it decides both the
        // section branch and which preview path runs.
        bool getclipplane = da.GetDataList(2, clippingplanes);
        da.GetData(3, ref clipflip);
        da.GetData(4, ref tangentedges);
        da.GetData(5, ref tangentseams);
        da.GetData(6, ref viscolor);
        da.GetData(7, ref hidcolor);
        da.GetData(8, ref seccolor);
        List<Curve> seccurves2d = new List<Curve>();
        List<Curve> visCurves = new List<Curve>();
        List<Curve> hidCurves = new List<Curve>();
        RhinoView activeView = RhinoDoc.ActiveDoc.Views.ActiveView;
        // Hidden curves are always requested, since the hidden output and dashed preview depend on
        // them.
        HiddenLineDrawingParameters hiddenLineDrawingParameters = new HiddenLineDrawingParameters
        {
            AbsoluteTolerance = GH_Component.DocumentTolerance(),
            IncludeTangentEdges = tangentedges,
            IncludeHiddenCurves = true,
            IncludeTangentSeams = tangentseams
        };
        hiddenLineDrawingParameters.IncludeTangentSeams = false;
        // The drawing is computed from the viewport of whichever Rhino view is active at solve
        // time, so changing views and recomputing changes the result.
        hiddenLineDrawingParameters.SetViewport(activeView.ActiveViewport);
        if (getclipplane)
        {
            foreach (Plane item2 in clippingplanes)
            {
                if (clipflip)
                {
                    item2.Flip();
                }
                hiddenLineDrawingParameters.AddClippingPlane(item2);
            }
        }
        foreach (GeometryBase item3 in geo)
        {
            if (item3 != null)
            {
                hiddenLineDrawingParameters.AddGeometry(item3, null);
            }
        }
        List<string> visType = new List<string>();
        List<Curve> visCurves3d = new List<Curve>();
        List<Curve> hidCurves3d = new List<Curve>();
        if (run)
        {
            // Nothing is computed, output or previewed when run is false, though the parameters
            // were already filled.
            HiddenLineDrawing hiddenLineDrawing = HiddenLineDrawing.Compute(hiddenLineDrawingParameters, true);
            if (hiddenLineDrawing != null)
            {
                foreach (HiddenLineDrawingSegment segment in hiddenLineDrawing.Segments)
                {
                    // Null segments and segments whose curve cannot be duplicated are skipped;
                    // duplicating lets the later in-place projection leave the drawing's own
                    // curves untouched.
                    if (segment == null)
                    {
                        continue;
                    }
                    Curve curve = segment.CurveGeometry.DuplicateCurve();
                    if (curve == null)
                    {
                        continue;
                    }
                    if (segment.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Visible)
                    {
                        // The silhouette type name is stored in step with visCurves3d; make.section
                        // depends on this pairing to pick out "SectionCut" curves.
                        string item4 = segment.ParentCurve.SilhouetteType.ToString();
                        visCurves3d.Add(curve);
                        visType.Add(item4);
                    }
                    else if (segment.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Hidden)
                    {
                        hidCurves3d.Add(curve);
                    }
                }
                // Projecting onto World XY flattens every curve to z = 0 in place, so the "3d"
                // lists hold flat curves from here on.
                Transform xform = Transform.PlanarProjection(Plane.WorldXY);
                foreach (Curve item5 in visCurves3d)
                {
                    item5.Transform(xform);
                }
                foreach (Curve item6 in hidCurves3d)
                {
                    item6.Transform(xform);
                }
                // These are aliases, not copies: the 2d names refer to the same lists just
                // projected.
                List<Curve> visCurves2d = visCurves3d;
                List<Curve> hidCurves2d = hidCurves3d;
                List<string> visType2d = visType;
                Interval unitInterval = new Interval(0.0, 1.0);
                if (getclipplane)
                {
                    List<Curve> clipCurves = new List<Curve>();
                    List<Curve> innkcrv = new List<Curve>();
                    // Splits the visible curves into section cuts (seccurves2d) and the rest
                    // (clipCurves), using the parallel visType list.
                    make.section(visCurves3d, visType, out seccurves2d, out clipCurves);
                    seccurves2d = Curve.JoinCurves(seccurves2d).ToList();
                    // Joining first and then closing each joined piece with a straight chord
                    // yields loops that pointinCurve and CreatePlanarBreps can use.
                    seccurves2d = make.closecurve(seccurves2d);
                    foreach (Curve item8 in clipCurves)
                    {
                        item8.Domain = unitInterval;
                        // Each non-section curve is tested by its midpoint, parameter 0.5 after
                        // reparameterising to 0..1; results 2 (inside exactly one loop) and 3
                        // (inside or on several) drop it, while 0 (on a loop) and 1 (outside) keep
                        // it.
                        int ckingCurve = make.pointinCurve(seccurves2d, item8.PointAt(0.5));
                        if (ckingCurve != 2 && ckingCurve != 3)
                        {
                            innkcrv.Add(item8);
                        }
                    }
                    visCurves = innkcrv.ToList();
                    hidCurves = hidCurves3d.ToList();
                    // Output 0 in the section case is the kept curves followed by the section
                    // loops, while visCurves keeps only the filtered curves for preview.
                    innkcrv.AddRange(seccurves2d);
                    visCurves2d = innkcrv;
                    // Fills the closed section loops as planar Breps at the document's absolute
                    // tolerance.
                    Brep[] value = Brep.CreatePlanarBreps(seccurves2d, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    da.SetDataList(3, seccurves2d);
                    da.SetDataList(4, value);
                }
                da.SetDataList(0, visCurves2d);
                da.SetDataList(1, hidCurves2d);
                da.SetDataList(2, visType2d);
            }
            checked
            {
                // Without planes the preview shows the projected visible curves solid and the
                // hidden curves dashed at width 1, then returns before the section path.
                if (!getclipplane)
                {
                    foreach (Curve item9 in visCurves3d)
                    {
                        prvc(item9, 0, viscolor, 1);
                    }
                    {
                        foreach (Curve item10 in hidCurves3d)
                        {
                            prvc(item10, 2, hidcolor, 1);
                        }
                        return;
                    }
                }
                // With planes, section loops are drawn solid at width 2 in the section colour,
                // then the filtered visible and hidden curves as above.
                foreach (Curve item11 in seccurves2d)
                {
                    prvc(item11, 0, seccolor, 2);
                }
                foreach (Curve item12 in visCurves)
                {
                    prvc(item12, 0, viscolor, 1);
                }
                foreach (Curve item13 in hidCurves)
                {
                    prvc(item13, 2, hidcolor, 1);
                }
            }
        }
    }

    /// <summary>
    /// Adds one curve to the preview: mode picks a dash pattern (0 solid, 1 short dash, 2 equal
    /// dash and gap, other a dash-dot), the curve is split into dash pieces and each piece is
    /// stored with the colour and width.
    /// </summary>
    private void prvc(Curve curve, int mode, Color Colour, int Width)
    {
        string pattern = "";
        pattern = checked(mode switch
        {
            0 => "",
            1 => "0.1 1.0",
            2 => "1.0",
            _ => "1.0 1.0 0.1 1.0",
        });
        double[] pattern2 = ParseDashPattern(pattern);
        IEnumerable<Curve> enumerable = ApplyDashPattern(curve, pattern2);
        // The clip box is grown from the whole curve, not the pieces, so gaps never shrink it.
        _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(accurate: false));
        foreach (Curve item in enumerable)
        {
            _curves.Add(item);
            _colors.Add(Colour);
            _widths.Add(Width);
        }
    }

    /// <summary>
    /// Turns a space-separated list of lengths into numbers; blank input returns null, meaning a
    /// solid line.
    /// </summary>
    private double[] ParseDashPattern(string pattern)
    {
        if (string.IsNullOrWhiteSpace(pattern))
        {
            return null;
        }
        // Splitting on single spaces means a doubled space yields an empty entry, which fails
        // TryParse and throws.
        string[] raw = pattern.Split(' ');
        if (raw == null || raw.Length == 0)
        {
            return null;
        }
        checked
        {
            double[] rl = new double[raw.Length - 1 + 1];
            int last = raw.Length - 1;
            for (int i = 0; i <= last; i++)
            {
                double ri;
                // Invariant culture makes "0.1" parse the same on every system locale.
                if (!double.TryParse(raw[i], NumberStyles.Float, CultureInfo.InvariantCulture, out ri))
                {
                    throw new Exception(raw[i] + " is a not a valid number.");
                }
                // Zero or negative lengths are refused, since a zero dash and zero gap would stop
                // the walk in ApplyDashPattern from advancing.
                if (ri <= 0.0)
                {
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                }
                rl[i] = ri;
            }
            return rl;
        }
    }

    /// <summary>
    /// Walks along the curve by arc length, alternating dash and gap lengths from the pattern and
    /// wrapping round it. For "0.1 1.0" on a length 2.5 curve the dashes are 0 to 0.1, 1.1 to 1.2
    /// and 2.2 to 2.3, and the next start at 3.3 ends the loop.
    /// </summary>
    private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
    {
        checked
        {
            if (pattern == null || pattern.Length == 0)
            {
                // A null or empty pattern returns the curve itself unsplit, which gives solid
                // lines for mode 0.
                return new[] { curve };
            }
            double length = curve.GetLength();
            List<Curve> list = new List<Curve>();
            double t0 = 0.0;
            int ip = 0;
            while (true)
            {
                // The index wraps after every read, so a one-value pattern such as "1.0" uses that
                // value for both dash and gap.
                double segmentLength = pattern[ip++];
                if (ip >= pattern.Length)
                {
                    ip = 0;
                }
                double t1 = t0 + segmentLength;
                // The final dash is clamped to the curve's end, so no piece extends past it.
                if (t1 > length)
                {
                    t1 = length;
                }
                // LengthParameter converts arc-length distances into curve parameters so that Trim
                // can cut the piece.
                curve.LengthParameter(t0, out var s0);
                curve.LengthParameter(t1, out var s1);
                Curve trimmed = curve.Trim(s0, s1);
                if (trimmed != null)
                {
                    list.Add(trimmed);
                }
                double gapLength = pattern[ip++];
                if (ip >= pattern.Length)
                {
                    ip = 0;
                }
                t0 = t1 + gapLength;
                // Stops once the next dash would start at or beyond the end; every gap is
                // positive, so t0 grows each pass.
                if (!(t0 < length))
                {
                    break;
                }
            }
            return list;
        }
    }

    public override BoundingBox ClippingBox
    {
        get
        {
            return _clip;
        }
    }

    /// <summary>
    /// Draws each stored piece with its colour and width by shared index; the lists are rebuilt
    /// each solve.
    /// </summary>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
        checked
        {
            for (int i = 0; i < _curves.Count; i++)
            {
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
            }
        }
    }

    protected override Bitmap Icon => Resources.Make2D;

    /// <summary>
    /// Hidden exposure keeps the component off the toolbar while still letting existing files load
    /// it.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    /// <summary>
    /// The key is written only when true, which matches Read treating a missing key as legacy.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
        if (CorrectFrame)
        {
            writer.SetBoolean("CorrectFrame", true);
        }
        return base.Write(writer);
    }

    public override Guid ComponentGuid => new Guid("3E81F52B-BC0C-47C7-AF84-6613669E0868");

    public static class make
    {
        /// <summary>
        /// Splits x into section cuts (A) and everything else (B) by the string at the same index
        /// in z; z must have at least as many entries as x.
        /// </summary>
        public static void section(List<Curve> x, List<string> z, out List<Curve> A, out List<Curve> B)
        {
            List<Curve> A1 = new List<Curve>();
            List<Curve> B2 = new List<Curve>();
            checked
            {
                int i = 0;
                foreach (Curve item in x)
                {
                    if (!(z[i] == "SectionCut"))
                    {
                        B2.Add(item);
                    }
                    else
                    {
                        A1.Add(item);
                    }
                    i++;
                }
                A = A1;
                B = B2;
            }
        }

        /// <summary>
        /// Each curve gets a straight line from its start point to its end point, parameters 0 and
        /// 1 after setting the domain to 0..1, and the two are joined; for an open curve this chord
        /// closes it.
        /// </summary>
        public static List<Curve> closecurve(List<Curve> curve)
        {
            Interval unitInterval = new Interval(0.0, 1.0);
            List<Curve> crvadd = new List<Curve>();
            checked
            {
                foreach (Curve item in curve)
                {
                    List<NurbsCurve> adpCrv = new List<NurbsCurve>();
                    NurbsCurve nurbsCurve = item.ToNurbsCurve();
                    nurbsCurve.Domain = unitInterval;
                    adpCrv.Add(nurbsCurve);
                    adpCrv.Add(new Line(nurbsCurve.PointAt(0.0), nurbsCurve.PointAt(1.0)).ToNurbsCurve());
                    crvadd.AddRange(Curve.JoinCurves(adpCrv).ToList());
                }
                return crvadd;
            }
        }

        /// <summary>
        /// Classifies a point against several loops, each tested in the plane through its points at
        /// parameters 0, 0.25 and 0.75. Inside exactly one loop gives 2 and on one loop gives 0.
        /// Outside all gives 1, and so does an empty list. When two or more loops report inside or
        /// on, the result is 3.
        /// </summary>
        public static int pointinCurve(List<Curve> crv, Point3d pts)
        {
            List<PointContainment> ckin = new List<PointContainment>();
            List<PointContainment> clip = new List<PointContainment>();
            List<int> cr = new List<int>();
            int val;
            Interval unitInterval = new Interval(0.0, 1.0);
            checked
            {
                foreach (Curve item in crv)
                {
                    item.Domain = unitInterval;
                    PointContainment crvpt = item.Contains(pts, new Plane(item.PointAt(0.0), item.PointAt(0.25), item.PointAt(0.75)), RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    ckin.Add(crvpt);
                }
                int ix = 0;
                foreach (PointContainment ci in ckin)
                {
                    // Inside and Coincident entries continue without advancing ix, so ix counts
                    // only the other results.
                    if (ci == PointContainment.Inside)
                    {
                        clip.Add(ci);
                        cr.Add(2);
                        continue;
                    }
                    if (ci == PointContainment.Coincident)
                    {
                        clip.Add(ci);
                        cr.Add(0);
                        continue;
                    }
                    // This branch fires only when ix reaches the last index; e.g. two loops both
                    // outside give ix 0 on the first and ix 1 on the second, adding the single
                    // code 1.
                    if (ix == ckin.Count - 1)
                    {
                        clip.Add(ci);
                        cr.Add(1);
                        break;
                    }
                    ix++;
                }
                // Exactly one recorded entry gives its code; e.g. inside the first of two loops
                // and outside the second records only 2.
                if (clip.Count == 1)
                {
                    val = cr[0];
                }
                else if (ckin.Count == 0)
                {
                    val = 1;
                }
                else
                {
                    val = 3;
                }
                return val;
            }
        }
    }
}
