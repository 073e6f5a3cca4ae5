/*
 * Computes a hidden-line drawing of the input geometry as seen from a viewport, using Rhino's
 * HiddenLineDrawing, and previews the result with colours and dash patterns. SolveInstance first
 * turns the geometry inputs into GeometryBase values and can add their mutual intersection curves.
 * It then collects the visible and hidden segments, flattens them onto world XY and can move them
 * onto an input plane. With clipping planes, the make helpers split out the section loops and use
 * them to decide which visible curves to keep. The computation runs only when AutoCompute or
 * ComputeOverride is set. Each solve refills the preview cache through prvc, and DrawViewportWires
 * draws that cache. The nested goo and parameter types carry a ViewportInfo and draw its frustum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Attributes;
using GH_IO.Serialization;
using ZalmeRel;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using Drawing = System.Drawing;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.NodeInCode;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using System.Collections;
using Rhino.Geometry.Intersect;
using Rhino.DocObjects;
using Flexibility.Properties;
using System.Globalization;

namespace Flexibility.View
{
    public class Make2dC : GH_Component
    {
        /// <summary>
        /// Grows by the bounding box of every previewed curve. It is reset to Empty before each
        /// solution and returned as ClippingBox, so the viewport's zoom and clipping take in the
        /// preview.
        /// </summary>
        private BoundingBox _clip;
        /// <summary>
        /// These three lists are index-aligned: prvc appends one colour and one width for each dash
        /// piece, and DrawViewportWires reads all three by the same index.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        /// <summary>
        /// Registers the component under category "Flexibility" and subcategory "View".
        /// </summary>
        public Make2dC()
            : base(
                  "Make2d+",
                  "Make2d+",
                  "Flexibility\n" +
                  "\f Make2d+Section Cliping Plan separate  in Active view Windows Rhino\n best Remove dublicate Curve in Section",
                  "Flexibility", "View")
        {
        }

        /// <summary>
        /// SolveInstance reads every input by its index (0–16), so inserting or reordering
        /// parameters here shifts each da.GetData call. Only Geometry (1) has to be supplied.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "pl?", "plane to insert Make2d", GH_ParamAccess.item);  //0
            pManager[0].Optional = true;
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry now only Brep or Mesh or Curve\n" +
                                                                "\f  (for Subd you must first Convert to Mesh or Breps", GH_ParamAccess.list);  //1
            pManager.AddPlaneParameter("ClippingPlanes", "ClipP", "ClippingPlanes", GH_ParamAccess.list); //2
            pManager[2].Optional = true;
            pManager.AddBooleanParameter("flipclip", "flipC?", "flipclip", GH_ParamAccess.item, false);//3
            pManager[3].Optional = true;
            pManager.AddBooleanParameter("TangentEdges", "T-Edges", "TangentEdges", GH_ParamAccess.item, false);//4
            pManager.AddBooleanParameter("TangentSeams", "T-Seams", "TangentSeams", GH_ParamAccess.item, false);//5
            pManager.AddColourParameter("Viscolor", "V-Cl", "visible Curves color", GH_ParamAccess.item, System.Drawing.Color.Black);//6
            pManager.AddColourParameter("hidcolor", "h-Cl", "hidden Curves color", GH_ParamAccess.item, System.Drawing.Color.Green); //7
            pManager.AddColourParameter("Seccolor", "S-Cl", "Section Curves color", GH_ParamAccess.item, System.Drawing.Color.DarkRed);//8
            
            pManager.AddBooleanParameter("Refresh?", "Refrs?", "Refresh  Compute", GH_ParamAccess.item, false);//9
            pManager.AddBooleanParameter("Intersect?","Intersect", "Compute the intersection of meshes or burps together as a (curve). if isn,t Union", GH_ParamAccess.item,false);//10
            // The list is read by position: [0] visible, [1] hidden, [2] section. The preview
            // needs entries 0 and 1 without clipping planes, and all three with them.
            pManager.AddIntegerParameter("Thicknesss?", "thick", "thickness of \n Viscolor ,\nhidcolor,\nScolor as List of integer", GH_ParamAccess.list,
                new List<int> { 2, 1, 2 });//11
            
            // Density and EdgeL are used only to mesh Breps for the intersection step, as
            // MeshingParameters(density, minimumEdgeLength).
            pManager.AddNumberParameter("density", "d", "density", GH_ParamAccess.item, 1.0000);//12
            pManager.AddNumberParameter("EdgeL", "EdgeL", "minimumEdgeLength", GH_ParamAccess.item, 0.7500);//13         
            pManager.AddBooleanParameter("clipmethod", "ClipM", "clipmethod if clip not real Curve", GH_ParamAccess.item, false);//14           
            // Carries a ViewportInfo. When it has no value, the active viewport of the active
            // document is used instead.
            pManager.AddParameter(new Make2DViewInfoGoo.Make2DViewParameter("View", "V", "Make2D projection details(only for Rhino8)\n" +
                                                                                              " if View=null or Rhino Version=Rhino7 then Current ActiveViewport Make Make2d!", "Display", "Dimensions", GH_ParamAccess.item));//15
            // The default is the document tolerance taken when the parameter is registered.
            // SolveInstance uses the supplied value when there is one.
            pManager.AddNumberParameter("tolerance", "tol", "toleranc", GH_ParamAccess.item, GH_Component.DocumentTolerance());//16

            pManager[9].Optional = true;
            pManager[12].Optional = true;
            pManager[13].Optional = true;
            pManager[15].Optional = true;
            pManager[16].Optional = true;
        }

        /// <summary>
        /// Output indices used by SolveInstance: 0 visible, 1 hidden, 2 visible types, 3 section
        /// loops, 4 section surfaces, 5 intersection curves. Outputs 3 and 4 are filled only when
        /// clipping planes are given.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("visibleCurves", "VCurves", "visibleCurves", GH_ParamAccess.list);
            pManager.AddCurveParameter("hiddenCurves", "HCurves", "hiddenCurves", GH_ParamAccess.list);
            pManager.AddTextParameter("visibletype", "type", "visibletype", GH_ParamAccess.list);
            pManager.AddCurveParameter("Section", "Sec", "Section", GH_ParamAccess.list);
            pManager.AddBrepParameter("SecSrf", "SecSrf", "Section ASurface", GH_ParamAccess.list);
            pManager.AddCurveParameter("intersect", "intCrv", "intersectCurves on 3d Geometry", GH_ParamAccess.list);
        }

        // متغیرهای auto-compute به صورت auto-property
        public bool AutoCompute { get; set; }
        /// <summary>
        /// Set when the solution expires while automatic mode is off, and cleared once a solve
        /// actually computes. AutomaticClicked checks it to decide whether to recompute at once.
        /// </summary>
        public bool AwaitingTrigger { get; private set; }
        /// <summary>
        /// Lets one solution compute while automatic mode is off. AfterSolveInstance clears it, so
        /// it lasts for a single solution.
        /// </summary>
        public bool ComputeOverride { get; set; }

        protected override void AfterSolveInstance()
        {
            ComputeOverride = false;
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Automatic", AutomaticClicked, true, AutoCompute);
        }

        /// <summary>
        /// The undo record is taken before the flag flips, so the toggle can be undone.
        /// ExpireLayout lets the attributes redraw for the new mode.
        /// </summary>
        private void AutomaticClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Automatic Make2D solution");
            AutoCompute = !AutoCompute;
            Attributes.ExpireLayout();

            // Trace: switching on while AwaitingTrigger is true takes the else branch.
            // ExpireSolution then sees AutoCompute true and does not set AwaitingTrigger again,
            // and the solve clears it. Every other case only redraws.
            if (!AwaitingTrigger || !AutoCompute)
            {
                OnDisplayExpired(true);
            }
            else
            {
                ComputeOverride = true;
                ExpireSolution(recompute: true);
            }
        }

        public override void CreateAttributes()
        {
            if (m_attributes == null)
            {
                // The custom attributes are created only once per component.
                m_attributes = new Make2DComponentAttributes(this);
            }
        }

        /// <summary>
        /// While automatic mode is off, each expiry marks a pending compute. The base call still
        /// runs, so downstream objects expire as usual.
        /// </summary>
        public override void ExpireSolution(bool recompute)
        {
            if (!AutoCompute)
            {
                AwaitingTrigger = true;
            }
            base.ExpireSolution(recompute);
        }

        /// <summary>
        /// Files without the key load with automatic mode off.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            AutoCompute = false;
            if (reader.ItemExists("AutoComputeMake2D"))
            {
                AutoCompute = reader.GetBoolean("AutoComputeMake2D");
            }
            return base.Read(reader);
        }

        /// <summary>
        /// Empties the preview cache before every solution. A solve that skips computing therefore
        /// leaves nothing to draw.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep[] thickSrf = default, thickSrf2 = default;
            var Fidelity = 0.7550;
            var Density = 1.0000;
            // Neither flag is set: gap logic is turned off for this iteration, nothing is
            // computed, and the outputs receive no data.
            if (!AutoCompute && !ComputeOverride)
            {
                da.DisableGapLogic();
            }
            else
            {
                // Cleared before any input is read, so an early return below still counts as the
                // triggered compute.
                AwaitingTrigger = false;

                Plane plane = Plane.WorldXY;
                var geo = new List<GeometryBase>();
                var clipplane = new List<Plane>();
                bool flipclip = default, tangentedges = default, tangentseams = default;
                System.Drawing.Color viscolor = default, hidcolor = default, Scolor = default;
                bool refresh = default, Intersect = default;
                var thickness = new List<int>();

                var inputs = new List<IGH_GeometricGoo>();
                if (!da.GetDataList(1, inputs)) return;

                // تبدیل ورودی‌ها
                var geometory = new List<GeometryBase>();
                // Circles, rectangles, arcs and lines become NURBS curves and boxes become Breps.
                // Surfaces, curves, meshes, Breps, SubDs and extrusions pass through unchanged.
                // Any other goo is dropped without a message.
                foreach (var item in inputs)
                {
                    switch (item)
                    {
                        case GH_Circle ghc:
                            geometory.Add(ghc.Value.ToNurbsCurve());
                            break;

                        case GH_Rectangle ghr:
                            geometory.Add(ghr.Value.ToNurbsCurve());
                            break;

                        case GH_Arc gha:
                            geometory.Add(gha.Value.ToNurbsCurve());
                            break;

                        case GH_Line ghl:
                            geometory.Add(ghl.Value.ToNurbsCurve());
                            break;

                        case GH_Box ghbx:
                            geometory.Add(ghbx.Value.ToBrep());
                            break;

                        case GH_Surface ghs:
                            geometory.Add(ghs.Value);
                            break;

                        case GH_Curve ghc2:
                            geometory.Add(ghc2.Value);
                            break;

                        case GH_Mesh ghm:
                            geometory.Add(ghm.Value);
                            break;

                        case GH_Brep ghb:
                            geometory.Add(ghb.Value);
                            break;

                        case GH_SubD ghsd:
                            geometory.Add(ghsd.Value);
                            break;

                        case GH_Extrusion ghe:
                            geometory.Add(ghe.Value);
                            break;

                        default:
                            break;
                    }
                }
                geo = geometory.ToList();

                // خواندن پارامترها
                bool getPlane = da.GetData(0, ref plane);

                // ورودی‌ها
                bool getclipplane = false;
                bool clipMethod = false;

                // getclipplane chooses between clip mode and non-clip mode for every later branch,
                // including the preview.
                getclipplane = da.GetDataList(2, clipplane);
                da.GetData(3, ref flipclip);
                da.GetData(4, ref tangentedges);
                da.GetData(5, ref tangentseams);
                da.GetData(6, ref viscolor);
                da.GetData(7, ref hidcolor);
                da.GetData(8, ref Scolor);
                da.GetData(9, ref refresh);
                da.GetData(10, ref Intersect);
                da.GetDataList(11, thickness);

                // پارامتر Density و Fidelity
                da.GetData(12, ref Density);
                // Fidelity holds the EdgeL input, which later becomes the minimum edge length for
                // meshing.
                da.GetData(13, ref Fidelity);
                da.GetData(14, ref clipMethod);

                // ViewInfo
                Rhino.DocObjects.ViewportInfo info = null;
                var hasvi = da.GetData(15, ref info);

                // تلورانس
                double tolerance = GH_Component.DocumentTolerance();
                // hasTol records whether a tolerance was supplied, so the document tolerance is
                // used only as a fallback.
                var hasTol = da.GetData(16, ref tolerance);

                // لیست نهایی منحنی
                List<Curve> section = new List<Curve>();
                List<Curve> hidCurves = new List<Curve>();
                List<Curve> visCurves = new List<Curve>();
                List<Curve> intcuv = new List<Curve>();

                // محاسبه تقاطع
                if (Intersect)
                {
                    // Meshes and Brep-like items are gathered into separate lists, because each
                    // pairing uses a different intersection routine.
                    var brepList = new List<Brep>();
                    var meshList = new List<Mesh>();

                    foreach (var item in geo)
                    {
                        // Matching is on the exact runtime type name, so any type not spelled out
                        // here, SubD and curves included, is left out of the intersection.
                        string objType = item.GetType().ToString();
                        if (objType == "Rhino.Geometry.Mesh")
                        {
                            meshList.Add(item as Mesh);
                        }
                        else if (
                            objType == "Rhino.Geometry.Brep" ||
                            objType == "Rhino.Geometry.Surface" ||
                            objType == " Rhino.Geometry.NurbsSurface" ||
                            objType == "Rhino.Geometry.Box" ||
                            objType == "Rhino.Geometry.Extrusion" ||
                            objType == "Rhino.Geometry.Extrusion" ||
                            objType == "Rhino.Geometry.PlaneSurface")
                        {
                            brepList.Add(Brep.TryConvertBrep(item));
                        }
                    }

                    // Brep-Brep intersection
                    for (int p = 0; p < brepList.Count; p++)
                    {
                        // s starts at p + 1, so each unordered pair is intersected once. Pairs for
                        // which Equals holds are skipped.
                        for (int s = p + 1; s < brepList.Count; s++)
                        {
                            if (!brepList[p].Equals(brepList[s]))
                            {
                                Curve[] cv; Point3d[] pt;
                                // Uses a fixed tolerance of 0.000001, not the tolerance input.
                                Intersection.BrepBrep(brepList[p], brepList[s], 0.000001, out cv, out pt);
                                if (cv.Length != 0)
                                    intcuv.AddRange(cv.ToList());
                            }
                        }
                    }

                    // Mesh-Mesh intersection
                    for (int p = 0; p < meshList.Count; p++)
                    {
                        for (int s = p + 1; s < meshList.Count; s++)
                        {
                            if (!meshList[p].Equals(meshList[s]))
                            {
                                // MeshMeshFast returns line segments. Each one becomes its own
                                // single-span NURBS curve, so the output is many short pieces
                                // rather than joined polylines.
                                Rhino.Geometry.Line[] cv = Intersection.MeshMeshFast(meshList[p], meshList[s]);
                                if (cv.Length != 0)
                                {
                                    List<NurbsCurve> ncrv = cv.ToList().ConvertAll(w => w.ToNurbsCurve());
                                    intcuv.AddRange(ncrv);
                                }
                            }
                        }
                    }

                    // Mesh to Brep intersection
                    var meshFromBrep = new Mesh();
                    // Every Brep is meshed and appended into one mesh, so each input mesh needs
                    // only a single MeshMeshFast call. For example, two meshes and three Breps
                    // give two calls.
                    foreach (var h in brepList)
                    {
                        MeshingParameters mp = new MeshingParameters(Density, Fidelity);
                        Mesh[] ms = Mesh.CreateFromBrep(h, mp);
                        meshFromBrep.Append(ms);
                    }

                    foreach (var mesh in meshList)
                    {
                        Rhino.Geometry.Line[] cv = Intersection.MeshMeshFast(mesh, meshFromBrep);
                        if (cv.Length != 0)
                        {
                            List<NurbsCurve> ncrv = cv.ToList().ConvertAll(i => i.ToNurbsCurve());
                            intcuv.AddRange(ncrv.ToList());
                        }
                    }
                }
                // Output 5 is set even when Intersect is off, as an empty list. Appending the
                // curves to geo makes them part of the hidden-line drawing, so they also appear
                // among the visible and hidden curves.
                da.SetDataList(5, intcuv);
                geo.AddRange(intcuv);

                // تنظیم HiddenLineDrawingParameters
                double tol = GH_Component.DocumentTolerance();
                if (hasTol) tol = tolerance;
                var doc = RhinoDoc.ActiveDoc.Views.ActiveView;
                var par = new HiddenLineDrawingParameters
                {
                    AbsoluteTolerance = tol,
                    IncludeTangentEdges = tangentedges,
                    IncludeHiddenCurves = true,
                    IncludeTangentSeams = tangentseams
                };
                par.IncludeTangentSeams = false; // override

                // SetViewport
                if (!hasvi)
                    par.SetViewport(doc.ActiveViewport);
                else
                    par.SetViewport(info);

                // Clipping Planes
                if (getclipplane)
                {
                    foreach (var plx in clipplane)
                    {
                        // Plane is a struct, so Flip changes only this copy, and the clipplane
                        // list stays as it was.
                        var clipPlane = plx;
                        if (flipclip) clipPlane.Flip();
                        par.AddClippingPlane(clipPlane);
                    }
                }

                // اضافه کردن هندسه
                foreach (var geometry in geo)
                {
                    // Null geometry is skipped before it reaches AddGeometry, which is given no
                    // tag object.
                    if (geometry == null) continue;
                    par.AddGeometry(geometry, null);
                }

                // محاسبه Normal 3D
                var visType = new List<string>();
                var visCurves3d = new List<Curve>();
                var hidCurves3d = new List<Curve>();
                // The second argument lets the computation use multiple threads. A null result
                // leaves outputs 0–3 unset.
                var hlinedwg = HiddenLineDrawing.Compute(par, true);

                if (hlinedwg != null)
                {
                    foreach (var segment in hlinedwg.Segments)
                    {
                        if (segment == null) continue;
                        // Each segment's curve is duplicated, so the later projection and
                        // alignment transforms work on copies.
                        var c = segment.CurveGeometry.DuplicateCurve();
                        if (c == null) continue;

                        // Each visible curve and its silhouette-type string are added together, so
                        // visType stays index-aligned with visCurves3d; make.section relies on
                        // that. Segments of any other visibility are ignored.
                        if (segment.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Visible)
                        {
                            string vtxt = segment.ParentCurve.SilhouetteType.ToString();
                            visCurves3d.Add(c);
                            visType.Add(vtxt);
                        }
                        else if (segment.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Hidden)
                        {
                            hidCurves3d.Add(c);
                        }
                    }

                    // Projection to top
                    var projection2top = Transform.PlanarProjection(Plane.WorldXY);
                    // The planar projection onto world XY flattens every curve to z = 0 in place.
                    foreach (var crv in visCurves3d) crv.Transform(projection2top);
                    foreach (var crv in hidCurves3d) crv.Transform(projection2top);

                    // These names are aliases for the same lists. Later transforms therefore also
                    // change visCurves3d, which the non-clip preview draws.
                    var visCurves2d = visCurves3d;
                    var hidCurves2d = hidCurves3d;
                    var visType2d = visType;

                    // Align Curves
                    var tval = new Interval(0, 1);
                    var geoClip = new List<GeometryBase>();
                    foreach (var crv in visCurves2d) geoClip.Add(crv.ToNurbsCurve());
                    foreach (var crv in hidCurves2d) geoClip.Add(crv.ToNurbsCurve());

                    var box = new List<Box>();
                    // The first box returned through box supplies centerPt. yz is a plane at that
                    // point with normal world Z, and rad2 maps it onto the input plane.
                    var box2 = bbx.bx(geoClip, plane, true, 4, out box);
                    var centerPt = box[0].Center;
                    var yz = new Plane(centerPt, Vector3d.ZAxis);
                    var rad2 = Transform.PlaneToPlane(yz, plane);

                    // Runs only for a supplied plane. The curves are moved so that centerPt lands
                    // on the plane's origin, in the plane's orientation.
                    if (getPlane)
                    {
                        foreach (var crv in visCurves2d) crv.Transform(rad2);
                        foreach (var crv in hidCurves2d) crv.Transform(rad2);
                    }

                    // Clip Curves if requested
                    var clip3dPts = new List<Curve>();
                    if (getclipplane)
                    {
                        var seccurves2d = new List<Curve>();
                        var clipCurves = new List<Curve>();

                        // Visible curves typed "SectionCut" become the section candidates; all
                        // other visible curves become clipCurves.
                        make.section(visCurves2d, visType2d,
                            out seccurves2d, out clipCurves);

                        // Section pieces are joined first, then each result is closed with a
                        // chord, so pointinCurve can treat them as loops.
                        seccurves2d = Curve.JoinCurves(seccurves2d).ToList();
                        seccurves2d = make.closecurve(seccurves2d);
                        section = seccurves2d;

                        var innkcrv = new List<Curve>();

                        foreach (var Ccrv in clipCurves)
                        {
                            // With the domain set to 0–1, PointAt(0.5) is the parametric midpoint,
                            // which is not necessarily the midpoint by length.
                            Ccrv.Domain = tval;
                            var ckingCurve = make.pointinCurve(seccurves2d, Ccrv.PointAt(0.5));
                            // Codes: 0 means the midpoint lies on one loop and 1 means it is
                            // outside every loop; both are kept. 2 means inside exactly one loop,
                            // and the curve is dropped. 3 covers inside or on two or more loops,
                            // or no loops at all; those curves are set aside.
                            if (ckingCurve != 2 && ckingCurve != 3) innkcrv.Add(Ccrv);
                            if (ckingCurve == 3) clip3dPts.Add(Ccrv);
                        }

                        visCurves = innkcrv.ToList();
                        // Hidden curves are not tested against the section loops.
                        hidCurves = hidCurves2d.ToList();
                        visCurves2d = innkcrv;
                        // The planar surfaces from the section loops go to output 4 and serve as
                        // the bases of the clipMethod test. They use the document's model
                        // tolerance, not tol.
                        var thickSrf2_ = Brep.CreatePlanarBreps(seccurves2d,
                            RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) ?? new Brep[0];
                        var clip3dPtsc = clip3dPts.ToList();

                        if (clipMethod)
                        {
                            // The loop enumerates the copy taken before it started, so removing
                            // items from clip3dPts is allowed. Reassigning clip3dPtsc inside the
                            // loop does not change the running enumeration.
                            foreach (var p in clip3dPtsc)
                            {
                                // inside starts true only when there are no section surfaces, so
                                // every set-aside curve is then kept.
                                bool inside = thickSrf2_.Length == 0;
                                foreach (var srf in thickSrf2_)
                                {
                                    // Offsetting by -1 and then by 2 as a solid gives a slab about
                                    // 2 model units thick around each surface, from roughly -1 to
                                    // +1 along its normal. Only the first Brep of each result is
                                    // used.
                                    var brp = Brep.CreateOffsetBrep(srf, -1 * 1, false, true, true, 0.00000001, out thickSrf, out thickSrf2);
                                    var brp2 = Brep.CreateOffsetBrep(brp[0], 1 * 2, true, true, true, 0.00000001, out thickSrf, out thickSrf2);

                                    p.Domain = new Interval(0, 1);
                                    // The clip curve is sampled at a fixed parameter 0.1535 of its
                                    // normalised domain; curves whose sample lies outside every
                                    // thickened section solid are removed.
                                    if (brp2[0].IsPointInside(p.PointAt(0.1535), 0.0000000001, true))
                                        inside = true;
                                }
                                // A set-aside curve is dropped unless its sample point lies inside
                                // at least one slab.
                                if (!inside) clip3dPts.Remove(p);
                                clip3dPtsc = clip3dPts.ToList();
                            }
                            // The surviving set-aside curves join the kept curves.
                            innkcrv.AddRange(clip3dPts);
                        }
                        else innkcrv.AddRange(clip3dPtsc);

                        visCurves2d = innkcrv;
                        visCurves = innkcrv.ToList();

                        // Outputs 3 and 4 are set only in clip mode.
                        da.SetDataList(3, seccurves2d);
                        da.SetDataList(4, thickSrf2_);
                    }

                    // Final outputs 2D + Values
                    da.SetDataList(0, visCurves2d);
                    da.SetDataList(1, hidCurves2d);
                    da.SetDataList(2, visType2d);
                }
                // Non-clip mode
                if (!getclipplane)
                {
                    // Visible curves are drawn continuous (mode 0) and hidden curves dashed (mode
                    // 2), using the projected and aligned curves through the alias.
                    foreach (var z in visCurves3d) prvc(z, 0, viscolor, thickness[0]);
                    foreach (var z in hidCurves3d) prvc(z, 2, hidcolor, thickness[1]);
                }
                // Clip mode
                else
                {
                    // Clip mode draws the section loops continuous, in the section colour with
                    // width thickness[2], followed by the filtered visible curves and all hidden
                    // curves.
                    foreach (var z in section) prvc(z, 0, Scolor, thickness[2]);
                    foreach (var x in visCurves) prvc(x, 0, viscolor, thickness[0]);
                    foreach (var c in hidCurves) prvc(c, 2, hidcolor, thickness[1]);
                }
            }
        }

        /// <summary>
        /// Saves the automatic flag under the key that Read looks for.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("AutoComputeMake2D", AutoCompute);
            return base.Write(writer);
        }

        #region Golden
        /// <summary>
        /// Static helpers for the clip step, working on flattened curves.
        /// </summary>
        public static class make
        {
            /// <summary>
            /// z is read by position and must have at least x.Count entries. A receives curves
            /// typed "SectionCut", B receives the rest, both in their input order.
            /// </summary>
            public static void section(List<Curve> x, List<string> z, out List<Curve> A, out List<Curve> B)
            {
                var A1 = new List<Curve>();
                var B2 = new List<Curve>();
                int i = 0;
                foreach (var cuve in x)
                {
                    if (z[i] == "SectionCut") A1.Add(cuve);
                    else B2.Add(cuve);
                    i += 1;
                }
                A = A1; B = B2;
            }

            /// <summary>
            /// Adds a straight segment from each curve's end back to its start, then joins the two.
            /// For example, an open arc becomes a closed D shape. Each join result is added, so one
            /// input curve can yield more than one output curve.
            /// </summary>
            public static List<Curve> closecurve(List<Curve> curve)
            {
                var myditval = new Interval(0, 1);
                var crvadd = new List<Curve>();
                foreach (var item in curve)
                {
                    var adpCrv = new List<NurbsCurve>();
                    var x1 = item.ToNurbsCurve(); x1.Domain = myditval; adpCrv.Add(x1);
                    adpCrv.Add(new Rhino.Geometry.Line(x1.PointAt(0), x1.PointAt(1)).ToNurbsCurve());
                    var jjoins = Curve.JoinCurves(adpCrv);
                    crvadd.AddRange(jjoins.ToList());
                }
                return crvadd;
            }

            /// <summary>
            /// Sets each loop's domain to 0–1 as a side effect. Containment is tested in a plane
            /// through the points at 0, 0.25 and 0.75, which is the plane of a flat closed loop.
            /// </summary>
            public static int pointinCurve(List<Curve> crv, Point3d pts)
            {
                var ckin = new List<PointContainment>();
                var clip = new List<PointContainment>();
                var cr = new List<int>();
                var myditval = new Interval(0, 1);
                foreach (var crvx in crv)
                {
                    crvx.Domain = myditval;
                    var plane = new Plane(crvx.PointAt(0), crvx.PointAt(0.25), crvx.PointAt(0.75));
                    var crvpt = crvx.Contains(pts, plane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    ckin.Add(crvpt);
                }
                int ix = 0; //to count clipingCurve item
                // ix counts results that are neither Inside nor Coincident. Code 1 is recorded
                // only when that count reaches the last index, which happens only when every loop
                // reports outside.
                foreach (var ci in ckin)
                {
                    if (ci == PointContainment.Inside) { clip.Add(ci); cr.Add(2); }
                    else if (ci == PointContainment.Coincident) { clip.Add(ci); cr.Add(0); }
                    else
                    {
                        if (ix == (ckin.Count) - 1) { clip.Add(ci); cr.Add(1); break; }
                        ix = ix + 1; continue;
                    }
                }
                int val;
                // Example: three loops with the point inside just one gives a clip count of 1, so
                // the result is 2. Nested loops both containing the point give a count of 2, so
                // the result is 3. An empty loop list gives 3.
                if (clip.Count == 1)
                {
                    val = cr[0];
                }
                else
                {
                    val = 3;
                }
                return val;
            }
        }

        #endregion

        #region Dars
        /// <summary>
        /// mode picks a dash pattern: 0 continuous, 1 short dashes, 2 equal one-unit dashes and
        /// gaps, anything else dash-dot. Each piece is cached with the colour and width.
        /// </summary>
        private void prvc(Curve curve, int mode, System.Drawing.Color Colour, int Width)
        {
            string pattern = "";
            switch (mode)
            {
                case 0:
                    pattern = "";
                    break;
                case 1:
                    pattern = "0.1 1.0";
                    break;
                case 2:
                    pattern = "1.0";
                    break;
                default:
                    pattern = "1.0 1.0 0.1 1.0";
                    break;
            }

            var dash = ParseDashPattern(pattern);
            var crv = ApplyDashPattern(curve, dash);
            // The box is taken from the undashed curve, so gaps do not shrink it.
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (var cc in crv)
            {
                _curves.Add(cc);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }

        /// <summary>
        /// Returns null for a blank pattern, which means the curve is drawn undivided. Tokens are
        /// split on single spaces, so two spaces in a row give an empty token that fails to parse
        /// and throws.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            var raw = pattern.Split(' ');
            if (raw == null || raw.Length == 0)
                return null;

            var rl = new double[raw.Length];
            for (int i = 0; i < raw.Length; i++)
            {
                // Parsing uses the invariant culture, so "0.1" is one tenth in every locale.
                if (!double.TryParse(raw[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double ri))
                    throw new Exception(raw[i] + " is a not a valid number.");
                if (ri <= 0.0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                rl[i] = ri;
            }
            return rl;
        }

        /// <summary>
        /// Walks the curve by arc length, taking a dash and then a gap, with ip wrapping around the
        /// pattern. Example for {1.0} on length 2.5: dash 0–1, gap to 2, dash 2–2.5 clamped, then
        /// t0 = 3.5 ends the loop with two pieces.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new Curve[] { curve };

            double length = curve.GetLength();
            var result = new List<Curve>();

            double t0 = 0.0;
            int ip = 0;
            while (true)
            {
                double segmentLength = pattern[ip++];
                if (ip >= pattern.Length) ip = 0;
                double t1 = t0 + segmentLength;
                if (t1 > length) t1 = length;

                // LengthParameter turns a distance along the curve into a curve parameter, so Trim
                // cuts by length. A null trim adds nothing.
                curve.LengthParameter(t0, out double s0);
                curve.LengthParameter(t1, out double s1);
                var trimmed = curve.Trim(s0, s1);
                if (trimmed != null)
                    result.Add(trimmed);

                double gapLength = pattern[ip++];
                if (ip >= pattern.Length) ip = 0;
                t0 = t1 + gapLength;
                if (t0 >= length)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Hands Grasshopper the box that prvc built up, so the preview is not clipped away.
        /// </summary>
        public override BoundingBox ClippingBox => _clip;

        /// <summary>
        /// Draws each cached piece with the colour and width stored at the same index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }

        #endregion

        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.Make2D;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("3E81F58B-BC0C-46C8-AF84-6613669E0868");

        /// <summary>
        /// Wraps a ViewportInfo. A null Value counts as invalid and draws nothing.
        /// </summary>
        public class Make2DViewInfoGoo : GH_Goo<ViewportInfo>, IGH_PreviewData
        {
            /// <summary>
            /// Covers the near and far plane corners, plus the camera point for perspective views,
            /// which lies outside the near rectangle.
            /// </summary>
            public BoundingBox ClippingBox
            {
                get
                {
                    if (Value == null)
                    {
                        return BoundingBox.Empty;
                    }
                    Point3d[] nearPlaneCorners = Value.GetNearPlaneCorners();
                    Point3d[] farPlaneCorners = Value.GetFarPlaneCorners();
                    BoundingBox result = new BoundingBox(nearPlaneCorners);
                    result = BoundingBox.Union(result, new BoundingBox(farPlaneCorners));
                    if (Value.IsPerspectiveProjection)
                    {
                        result.Union(Value.CameraLocation);
                    }
                    return result;
                }
            }

            public override bool IsValid => Value != null;

            public override string TypeDescription => "Make2D projection";

            public override string TypeName => "Projection";

            public Make2DViewInfoGoo()
            {
            }

            public Make2DViewInfoGoo(ViewportInfo info)
                : base(info)
            {
            }

            /// <summary>
            /// Stores a copy of the source ViewportInfo, so later changes to the source do not
            /// reach this goo.
            /// </summary>
            public override bool CastFrom(object source)
            {
                ViewportInfo val = source as ViewportInfo;
                if (val == null)
                {
                    return false;
                }

                Value = new ViewportInfo(val);
                return true;
            }

            /// <summary>
            /// Hands out Value itself, not a copy.
            /// </summary>
            public override bool CastTo<TQ>(ref TQ target)
            {
                if (typeof(ViewportInfo).IsAssignableFrom(typeof(TQ)))
                {
                    target = (TQ)(object)Value;
                    return true;
                }
                return false;
            }

            public void DrawViewportMeshes(GH_PreviewMeshArgs args)
            {
            }

            public void DrawViewportWires(GH_PreviewWireArgs args)
            {
                if (Value == null)
                {
                    return;
                }
                Point3d p;
                Point3d[] nearPlaneCorners = Value.GetNearPlaneCorners();
                Point3d[] farPlaneCorners = Value.GetFarPlaneCorners();
                if (!Value.IsPerspectiveProjection)
                {
                    // The rectangle is drawn 0-1-3-2, so corners 0 and 3 are opposite each other
                    // and their midpoint is the centre of the near rectangle.
                    p = 0.5 * (nearPlaneCorners[0] + nearPlaneCorners[3]);
                }
                else
                {
                    p = Value.CameraLocation;
                }
                args.Pipeline.DrawPoint(p, Rhino.Display.PointStyle.Heart, 4, args.Color);
                args.Pipeline.DrawPoints(nearPlaneCorners, Rhino.Display.PointStyle.Heart, 4, args.Color);
                args.Pipeline.DrawLine(nearPlaneCorners[0], nearPlaneCorners[1], args.Color, 1);
                args.Pipeline.DrawLine(nearPlaneCorners[1], nearPlaneCorners[3], args.Color, 1);
                args.Pipeline.DrawLine(nearPlaneCorners[3], nearPlaneCorners[2], args.Color, 1);
                args.Pipeline.DrawLine(nearPlaneCorners[2], nearPlaneCorners[0], args.Color, 1);
                args.Pipeline.DrawDottedLine(nearPlaneCorners[0], farPlaneCorners[0], args.Color);
                args.Pipeline.DrawDottedLine(nearPlaneCorners[1], farPlaneCorners[1], args.Color);
                args.Pipeline.DrawDottedLine(nearPlaneCorners[2], farPlaneCorners[2], args.Color);
                args.Pipeline.DrawDottedLine(nearPlaneCorners[3], farPlaneCorners[3], args.Color);
                Plane frustumNearPlane = Value.FrustumNearPlane;
                // Both arrows are scaled by the distance between corners 0 and 2: the Y arrow gets
                // half of it, and the arrow along the negative Z of the near plane gets all of it.
                Rhino.Geometry.Line dir = new Rhino.Geometry.Line(frustumNearPlane.Origin, frustumNearPlane.YAxis, 0.5 * nearPlaneCorners[2].DistanceTo(nearPlaneCorners[0]));
                Rhino.Geometry.Line camz = new Rhino.Geometry.Line(frustumNearPlane.Origin, -frustumNearPlane.ZAxis, 1 * nearPlaneCorners[2].DistanceTo(nearPlaneCorners[0]));
                args.Pipeline.DrawArrow(dir, args.Color, 15.0, 0.0);
                args.Pipeline.DrawArrow(camz, args.Color, 15.0, 0.0);
                if (Value.IsPerspectiveProjection)
                {
                    args.Pipeline.DrawDottedLine(Value.CameraLocation, nearPlaneCorners[0], args.Color);
                    args.Pipeline.DrawDottedLine(Value.CameraLocation, nearPlaneCorners[1], args.Color);
                    args.Pipeline.DrawDottedLine(Value.CameraLocation, nearPlaneCorners[2], args.Color);
                    args.Pipeline.DrawDottedLine(Value.CameraLocation, nearPlaneCorners[3], args.Color);
                }
            }

            /// <summary>
            /// Copies the ViewportInfo, so the duplicate can change without affecting the original.
            /// </summary>
            public override IGH_Goo Duplicate()
            {
                if (Value == null)
                {
                    return new Make2DViewInfoGoo();
                }
                return new Make2DViewInfoGoo(new ViewportInfo(Value));
            }

            public override bool Read(GH_IReader reader)
            {
                return false;
            }

            public override object ScriptVariable()
            {
                if (Value == null)
                {
                    return null;
                }
                return new ViewportInfo(Value);
            }

            /// <summary>
            /// Perspective types are checked before parallel ones, and parallel views are then
            /// named by the axis the camera direction lies along.
            /// </summary>
            public override string ToString()
            {
                if (Value == null)
                {
                    return "null view";
                }

                if (Value.IsTwoPointPerspectiveProjection)
                {
                    return "Two-point perspective";
                }
                if (Value.IsPerspectiveProjection)
                {
                    return "Perspective";
                }
                if (!Value.IsParallelProjection)
                {
                    return "Unrecogized projection";
                }

                // IsParallelTo returns -1 for opposite direction and 1 for same direction. A
                // camera direction of (0,0,-1), looking down, gives -1, which is "Top view".
                int num = Value.CameraDirection.IsParallelTo(Vector3d.ZAxis);
                if (num == -1)
                {
                    return "Top view";
                }
                if (num == 1)
                {
                    return "Bottom view";
                }
                num = Value.CameraDirection.IsParallelTo(Vector3d.YAxis);
                if (num == -1)
                {
                    return "Back view";
                }
                if (num == 1)
                {
                    return "Front view";
                }
                num = Value.CameraDirection.IsParallelTo(Vector3d.XAxis);
                if (num == -1)
                {
                    return "Right view";
                }
                if (num == 1)
                {
                    return "Left view";
                }
                return "Parallel";
            }

            /// <summary>
            /// Grasshopper parameter holding Make2DViewInfoGoo items. It previews each view's
            /// frustum.
            /// </summary>
            public class Make2DViewParameter : GH_Param<Make2DViewInfoGoo>, IGH_PreviewObject
            {
                public BoundingBox ClippingBox => Preview_ComputeClippingBox();

                public override Guid ComponentGuid => new Guid("{7069208C-C471-4B82-BAE6-E938F16DACB0}");

                public override GH_Exposure Exposure => GH_Exposure.hidden;

                public bool Hidden { get; set; }

                protected override Drawing.Bitmap Internal_Icon_24x24 => Flexibility.Properties.Resources.mkpar;

                public bool IsPreviewCapable => true;

                public Make2DViewParameter(IGH_InstanceDescription tag)
                    : base(tag)
                {
                }

                public Make2DViewParameter(IGH_InstanceDescription tag, GH_ParamAccess access)
                    : base(tag, access)
                {
                }

                public Make2DViewParameter(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
                    : base(name, nickname, description, category, subcategory, access)
                {
                }

                public void DrawViewportMeshes(IGH_PreviewArgs args)
                {
                }

                /// <summary>
                /// Nothing is drawn for empty, locked or hidden parameters.
                /// </summary>
                public void DrawViewportWires(IGH_PreviewArgs args)
                {
                    if (m_data.IsEmpty)
                    {
                        return;
                    }

                    if (Locked | Hidden)
                    {
                        return;
                    }

                    // Selected parameters use the selected wire colour and default thickness;
                    // others draw in SeaGreen at width 2.
                    GH_PreviewWireArgs args2 = base.Attributes.GetTopLevel.Selected ? new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour_Selected, args.DefaultCurveThickness) : new GH_PreviewWireArgs(args.Viewport, args.Display, Color.SeaGreen, 2);
                    foreach (Make2DViewInfoGoo allDatum in m_data.AllData(true))
                    {
                        allDatum.DrawViewportWires(args2);
                    }
                }
            }
        }
    }
}
