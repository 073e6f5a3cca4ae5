/*
 * A Grasshopper component that gathers a list of geometry, turns each item into a RhinoCommon
 * GeometryBase, and hands that list, with a plane, a union flag, an index and a step, to the bbx,
 * bbxfast or bbxRectangle routines that return boxes and outline polylines. Right-click menu items
 * switch between these routines and are saved with the document. BeforeSolveInstance empties the
 * preview store, SolveInstance refills it through prvc, and DrawViewportWires and ClippingBox read
 * it back. prvc may split each curve into dashes and records a colour and width for every piece.
 */
using Flexibility.Properties;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace Flexibility.Panel
{
    #region Bounding Box Component -----------------------------------------------------------------    
    /// <summary>
    /// Component that computes bounding boxes and outline curves for a geometry list; which routine
    /// runs depends on the menu flags and the union input.
    /// </summary>
    public class BondingBox__OBSOLETE : GH_Component
    {
        /// <summary>
        /// Running union of the bounding boxes of every previewed curve, reported through
        /// ClippingBox. It starts empty and is reset on each solution.
        /// </summary>
        private BoundingBox _clip = BoundingBox.Empty;
        private bool _useParallel = false;
        /// <summary>
        /// Menu toggle. When set, the old branch runs MinCrv, and the union input decides whether
        /// that happens once for all geometry or once per object. When clear, the old branch runs
        /// bx.
        /// </summary>
        private bool min = false;
        /// <summary>
        /// Menu toggle. When set, SolveInstance skips the old branch and calls bbxRectangle.brec.
        /// </summary>
        private bool method = false;
        /// <summary>
        /// Axis chosen from the "dir" submenu, held as 0, 1 or 2. It is passed to brec only when
        /// the Method toggle is on.
        /// </summary>
        private int _axis = 0;
        /// <summary>
        /// Background colours for the context menu items; they do not affect the viewport preview.
        /// </summary>
        private Color cor1 = Color.FromArgb(249, 103, 160);
        private Color corMin = Color.Yellow;
        private Color corMinNot = Color.LightYellow;
        private Color corMethod = Color.Green;
        private Color corMethodNot = Color.LightGreen;
        private Color cor2 = Color.FromArgb(240, 50, 117);
        private Color cor3 = Color.FromArgb(240, 50, 117);
        private Color cor4 = Color.FromArgb(240, 20, 117);
        private Color cor5 = Color.FromArgb(150, 20, 117);
        // Armazenamento para desenho com estilos
        private readonly List<Curve> _curves = new();
        /// <summary>
        /// _curves, _colors and _widths are parallel lists: entry i of each describes one drawn
        /// segment. prvc appends to all three together so their counts match, which the index loop
        /// in DrawViewportWires depends on.
        /// </summary>
        private readonly List<Color> _colors = new();
        private readonly List<int> _widths = new();
        /// <summary>
        /// Registers name, nickname, description, category "Flexibility" and subcategory "Panel".
        /// </summary>
        public BondingBox__OBSOLETE()
          : base("Bounding Box", "Bounding Box +", "Flexibility\n\fBounding Box +", "Flexibility", "Panel") { }
        /// <summary>
        /// Chooses bbxfast instead of bbx in the old branch. The new Method branch ignores it.
        /// </summary>
        public bool UseParallel
        {
            get { return _useParallel; }
            set
            {
                _useParallel = value;
            }
        }
        /// <summary>
        /// Grasshopper rebuilds this menu each time it opens, so the checked states and colours
        /// always reflect the current field values. "Use Parallel" and "Use Normal" write the same
        /// flag, so exactly one of them shows as checked.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            //Use Parallel
            var menuItemParalelo = GH_DocumentObject.Menu_AppendItem(menu, "Use Parallel", Menu_ParallelClicked, true, UseParallel);
            var menuItemNormal = GH_DocumentObject.Menu_AppendItem(menu, "Use Normal", Menu_NormalClicked, true, !UseParallel);
            var menu1 = new System.Windows.Forms.ToolStripMenuItem("dir");
            // Cria itens de menu para seleção de eixo
            var uItem = new System.Windows.Forms.ToolStripMenuItem("U (0)");
            var vItem = new System.Windows.Forms.ToolStripMenuItem("V (1)");
            var wItem = new System.Windows.Forms.ToolStripMenuItem("W (2)");

            // Each axis handler stores its axis, refreshes the check marks and recomputes. Unlike
            // the other menu toggles, these handlers record no undo event.
            uItem.Click += (s, e) =>
            {
                _axis = 0;
                UpdateAxisMenuItems(uItem, vItem, wItem);
                ExpireSolution(true);
            };
            vItem.Click += (s, e) =>
            {
                _axis = 1;
                UpdateAxisMenuItems(uItem, vItem, wItem);
                ExpireSolution(true);
            };
            wItem.Click += (s, e) =>
            {
                _axis = 2;
                UpdateAxisMenuItems(uItem, vItem, wItem);
                ExpireSolution(true);
            };
            // Inicializa o estado dos itens de menu
            uItem.Checked = _axis == 0;
            vItem.Checked = _axis == 1;
            wItem.Checked = _axis == 2;
            // Adiciona os itens de menu ao submenu
            menu1.DropDownItems.Add(uItem);
            menu1.DropDownItems.Add(vItem);
            menu1.DropDownItems.Add(wItem);
            // Adiciona o submenu ao menu principal
            menu.Items.Add(menu1);
            menu1.BackColor = cor5;
            menuItemParalelo.ToolTipText = "Use System.Threading.Tasks.Parallel for faster results if your computer supports a multi-core system.";
            menuItemParalelo.BackColor = cor1;
            menuItemNormal.ToolTipText = "Use traditional method.";
            menuItemNormal.BackColor = cor2;

            //min-max
            var menuMin = GH_DocumentObject.Menu_AppendItem(menu, "Min", Menu_MinClicked, true, min);
            menuMin.BackColor = min ? corMin : corMinNot;
            //method
            var menuMethod = GH_DocumentObject.Menu_AppendItem(menu, "Method", Menu_MethodClicked, true, method);
            menuMethod.BackColor = method ? corMethod : corMethodNot;
        }
        /// <summary>
        /// Checks an item only if its text matches one of the three labels built from the current
        /// axis. For example, _axis = 1 builds "U (1)", "V (1)" and "W (1)", and only the V item
        /// carries one of those labels. Changing the item labels would break this match.
        /// </summary>
        private void UpdateAxisMenuItems(params System.Windows.Forms.ToolStripMenuItem[] items)
        {
            foreach (var item in items) { item.Checked = item.Text == $"U ({_axis})" || item.Text == $"V ({_axis})" || item.Text == $"W ({_axis})"; }
        }
        /// <summary>
        /// RecordUndoEvent runs before the flag changes so that undo restores the previous value.
        /// ExpireSolution(true) then recomputes with the new setting.
        /// </summary>
        private void Menu_ParallelClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Use Parallel");
            UseParallel = true;
            ExpireSolution(true);
        }
        private void Menu_NormalClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Use Normal");
            UseParallel = false;
            ExpireSolution(true);
        }
        /// <summary>
        /// Min and Method are flipped on each click rather than set, because each is a single
        /// checkable item.
        /// </summary>
        private void Menu_MinClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Toggle Min");
            min = !min;
            ExpireSolution(true);
        }
        private void Menu_MethodClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Toggle Method");
            method = !method;
            ExpireSolution(true);
        }

        /// <summary>
        /// Reads back the four keys written by Write. The key names and types must stay identical
        /// in both methods, or saved files will not restore these settings.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            _useParallel = reader.GetBoolean("UseParallel");
            min = reader.GetBoolean("Min");
            method = reader.GetBoolean("Method");
            _axis = reader.GetInt32("Axis");
            return base.Read(reader);
        }
        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("UseParallel", _useParallel);
            writer.SetBoolean("Min", min);
            writer.SetBoolean("Method", method);
            writer.SetInt32("Axis", _axis);
            return base.Write(writer);
        }
        // Registrar parâmetros de entrada e saída
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads these inputs by position, 0 to 4, so reordering them means
            // changing the indices in its GetData calls. The defaults are the XY world plane,
            // union true, index 4 and step 100.
            pManager.AddGeometryParameter("Geometry", "G", "Geometry", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddBooleanParameter("union ", "un ", "union ", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("index", "ix", "index for Curve 2d BoundingBox", GH_ParamAccess.item, 4);
            pManager.AddIntegerParameter("Step", "St", "Step", GH_ParamAccess.item, 100);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 is filled only by the old branch. The Method branch sets only output 1.
            pManager.AddGeometryParameter("BBx", "Bx", "BoundingBox", GH_ParamAccess.list);
            pManager.AddCurveParameter("CBx", "Cx", "Curve BoundingBox", GH_ParamAccess.list);
        }
        // Antes de resolver a instância, limpe os dados anteriores
        protected override void BeforeSolveInstance()
        {
            // Limpeza dos dados antes de cada solução
            _clip = BoundingBox.Empty;
            // Clearing here, not in SolveInstance, matters because SolveInstance can run several
            // times in one solution, once per data iteration. Previews from those runs accumulate,
            // while previews from earlier solutions are discarded.
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<GeometryBase> _Curve = new List<GeometryBase>();
            List<IGH_GeometricGoo> AllGeometry = new List<IGH_GeometricGoo>();
            // With no geometry list, the method returns before any output or preview is produced.
            if (!da.GetDataList(0, AllGeometry)) return;
            List<GeometryBase> recivedObj = new List<GeometryBase>();

            // Processar todos os objetos
            foreach (var obj in AllGeometry)
            {
                // A geometry group becomes a single Brep box covering all its members. Nested
                // groups are flattened by AddAsGeometryBase, and an empty group adds nothing.
                if (obj is GH_GeometryGroup group)
                {
                    var subObjects = new List<GeometryBase>();
                    if (group.Objects != null)
                    {
                        foreach (var subitem in group.Objects)
                        {
                            AddAsGeometryBase(subitem, subObjects);
                        }
                    }
                    if (subObjects.Count > 0)
                    {
                        // The box starts Empty so that the first member's box sets the extent.
                        // GetBoundingBox(true) asks for the accurate, tight box rather than the
                        // fast estimate.
                        BoundingBox box = BoundingBox.Empty;
                        foreach (var geometryBase in subObjects)
                        {
                            if (geometryBase != null)
                            {
                                BoundingBox itemBBox = geometryBase.GetBoundingBox(true);
                                box.Union(itemBBox);
                            }
                        }
                        recivedObj.Add(box.ToBrep());
                    }
                }
                else
                {
                    // Goo wrappers are unwrapped, and circles, rectangles, arcs and lines become
                    // NURBS curves, boxes become Breps and points become Point objects. Any type
                    // not listed here is silently dropped.
                    switch (obj)
                    {
                        case GH_Circle circle:
                            recivedObj.Add(circle.Value.ToNurbsCurve());
                            break;
                        case GH_Rectangle rect:
                            recivedObj.Add(rect.Value.ToNurbsCurve());
                            break;
                        case GH_Arc arc:
                            recivedObj.Add(arc.Value.ToNurbsCurve());
                            break;
                        case GH_Line line:
                            recivedObj.Add(line.Value.ToNurbsCurve());
                            break;
                        case GH_Box box:
                            recivedObj.Add(box.Value.ToBrep());
                            break;
                        case GH_Surface surf:
                            recivedObj.Add(surf.Value);
                            break;
                        case GH_Point pt:
                            recivedObj.Add(new Rhino.Geometry.Point(pt.Value));
                            break;
                        case GH_Curve crv:
                            recivedObj.Add(crv.Value);
                            break;
                        case GH_Mesh mesh:
                            recivedObj.Add(mesh.Value);
                            break;
                        case GH_Brep brep:
                            recivedObj.Add(brep.Value);
                            break;
                        case GH_SubD subd:
                            recivedObj.Add(subd.Value);
                            break;
                        case GH_Extrusion extrusion:
                            recivedObj.Add(extrusion.Value);
                            break;
                    }
                }
            }
            _Curve = recivedObj;
            // These starting values apply only if the matching GetData call fails. Otherwise they
            // are overwritten by the input or its default, so the union flag normally arrives as
            // true.
            Plane pl = new Plane();
            bool mi = false;
            int ix = 4;
            int stp = 100;
            // Recuperar índice, plano e mínimo do dataAccess
            da.GetData(1, ref pl);
            da.GetData(2, ref mi);
            da.GetData(3, ref ix);
            da.GetData(4, ref stp);
            // Listas para armazenar resultados
            List<Polyline> crvObj = new List<Polyline>();
            List<Box> boxObj = new List<Box>();
            List<Box> boxObj2 = new List<Box>();
            List<Polyline> crvObj2 = new List<Polyline>();
            List<Polyline> crvObj3 = new List<Polyline>();
            List<Box> boxObj4 = new List<Box>();
            if (!method)
            {
                #region Old
                // Min with union on makes one MinCrv call for all geometry together, so every
                // object shares one result.
                if (min && mi == true)
                {
                    if (!UseParallel) { crvObj = bbx.MinCrv(_Curve, pl, mi, ix, min, stp, out boxObj); } else { crvObj = bbxfast.MinCrv(_Curve, pl, mi, ix, min, stp, out boxObj); }
                    crvObj3 = crvObj;
                    boxObj4 = boxObj;
                }
                else if (min && mi == false)
                {
                    // Min with union off calls MinCrv once per object, each time with a
                    // one-element list. Because the out parameter boxObj is replaced on every
                    // call, its boxes are copied into boxObj2 after each iteration. For three
                    // objects this makes three calls, and the results are concatenated in input
                    // order.
                    foreach (var curve in _Curve)
                    {
                        if (!UseParallel)
                        {
                            crvObj.AddRange(bbx.MinCrv(new List<GeometryBase> { curve }, pl, mi, ix, min, stp, out boxObj));
                            boxObj2.AddRange(boxObj);
                        }
                        else
                        {
                            crvObj.AddRange(bbxfast.MinCrv(new List<GeometryBase> { curve }, pl, mi, ix, min, stp, out boxObj));
                            boxObj2.AddRange(boxObj);
                        }
                    }
                    crvObj3 = crvObj;
                    boxObj4 = boxObj2;
                }
                else if (!min)
                {
                    // Without Min, bx receives all the geometry and the union flag unchanged, so
                    // any per-object handling is left to bx.
                    if (!UseParallel) { crvObj3 = bbx.bx(_Curve, pl, mi, ix, out boxObj); boxObj4 = boxObj; } else { crvObj3 = bbxfast.bx(_Curve, pl, mi, ix, out boxObj); boxObj4 = boxObj; }
                }

                da.SetDataList(0, boxObj4);
                da.SetDataList(1, crvObj3);

                // Each outline is previewed as a solid (mode 0) hot-pink curve of width 5.
                foreach (var polyline in crvObj3)
                {
                    prvc(polyline.ToNurbsCurve(), 0, Color.HotPink, 5);
                }
                foreach (var polyline in crvObj2)
                {
                    prvc(polyline.ToNurbsCurve(), 2, Color.Azure, 5);
                }
                #endregion
            }
            else
            {
                #region new
                var listElemtns = new List<double>();
                var listInterval = new List<double>();
                int intAxis = _axis;
                // Converts the integer step to a fraction with floating division. The default 100
                // gives 1.0 and 25 gives 0.25, whereas integer division would turn 25 into 0.
                double dblStep = stp / 100d;
                // brec receives the geometry, plane, chosen axis, fractional step and union flag,
                // and returns the curves that go to output 1.
                var newRes = bbxRectangle.brec(_Curve, pl, intAxis, dblStep, mi, out listElemtns, out listInterval);

                da.SetDataList(1, newRes);
                foreach (var res in newRes)
                {
                    prvc(res.ToNurbsCurve(), 0, Color.HotPink, 5);
                }
                #endregion
            }
            // Mensagem final do componente
            if (min) Message = "Minimum BBx\n→Right-click Component:\nChange Option";
            else Message = "BBx\n→Right-click On Component:\nChange Option";
        }
        /// <summary>
        /// Adds an item to the result list if it is a GeometryBase, a boxed RhinoCommon value (box,
        /// point, line, arc, circle, rectangle) or a Grasshopper goo wrapper. It converts the item
        /// the same way SolveInstance converts top-level items. Null items and unmatched types add
        /// nothing.
        /// </summary>
        private void AddAsGeometryBase(object item, List<GeometryBase> result)
        {
            if (item == null) return;
            // GeometryBase is tested first, so curves, Breps, meshes and other geometry objects
            // are added as they are, without conversion.
            if (item is GeometryBase geometry) { result.Add(geometry); }
            else
            {
                switch (item)
                {
                    case Box box:
                        result.Add(box.ToBrep());
                        break;

                    case Point3d point:
                        result.Add(new Rhino.Geometry.Point(point));
                        break;

                    case Line line:
                        result.Add(line.ToNurbsCurve());
                        break;

                    case Arc arc:
                        result.Add(arc.ToNurbsCurve());
                        break;

                    case Circle circle:
                        result.Add(circle.ToNurbsCurve());
                        break;

                    case Rectangle3d rect:
                        result.Add(rect.ToNurbsCurve());
                        break;

                    case GH_Box ghBox:
                        result.Add(ghBox.Value.ToBrep());
                        break;

                    case GH_Point ghPoint:
                        result.Add(new Rhino.Geometry.Point(ghPoint.Value));
                        break;

                    case GH_Line ghLine:
                        result.Add(ghLine.Value.ToNurbsCurve());
                        break;

                    case GH_Arc ghArc:
                        result.Add(ghArc.Value.ToNurbsCurve());
                        break;

                    case GH_Circle ghCircle:
                        result.Add(ghCircle.Value.ToNurbsCurve());
                        break;

                    case GH_Rectangle ghRect:
                        result.Add(ghRect.Value.ToNurbsCurve());
                        break;

                    case GH_Curve ghCurve:
                        result.Add(ghCurve.Value);
                        break;

                    case GH_Brep ghBrep:
                        result.Add(ghBrep.Value);
                        break;

                    case GH_Mesh ghMesh:
                        result.Add(ghMesh.Value);
                        break;

                    case GH_Surface ghSurface:
                        result.Add(ghSurface.Value);
                        break;

                    case GH_Extrusion ghExtrusion:
                        result.Add(ghExtrusion.Value);
                        break;

                    case GH_SubD ghSubD:
                        result.Add(ghSubD.Value);
                        break;
                    // Recursion adds the members of a nested group straight into the same list, so
                    // a group of groups yields one flat list and, in SolveInstance, one box.
                    case GH_GeometryGroup ghGeo:
                        if (ghGeo.Objects != null)
                        {
                            foreach (var geoSubitem in ghGeo.Objects)
                            { AddAsGeometryBase(geoSubitem, result); }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Mode 0 is solid, because the empty pattern parses to null and the curve is kept whole.
        /// Mode 1 is a short 0.1 dash with a 1.0 gap. Mode 2 uses 1.0 for both dash and gap, since
        /// the index wraps. Any other mode uses a four-value pattern. Every resulting piece is
        /// stored with the given colour and width.
        /// </summary>
        private void prvc(Curve curve, int mode, System.Drawing.Color Colour, int Width)
        {
            string Pattern = "";
            if (mode == 0) { Pattern = ""; }
            else if (mode == 1) { Pattern = "0.1 1.0"; }
            else if (mode == 2) { Pattern = "1.0"; }
            else Pattern = "1.0 1.0 0.1 1.0";
            double[] pattern = ParseDashPattern(Pattern);
            // Aplica o padrão de tracejado na curva
            var dashedPolylines = ApplyDashPattern(curve, pattern);

            // Atualiza o bounding box geral
            _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (Curve crv in dashedPolylines)
            {
                // Armazena para redesenho em DrawViewportWires
                _curves.Add(crv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        // Converte "0.01 0.5 0.05 0.5" → double[4]
        double[] ParseDashPattern(string pattern)
        {
            // Null means "no dashes" to ApplyDashPattern, which then returns the curve unchanged.
            if (string.IsNullOrWhiteSpace(pattern)) return null;
            // Splitting on single spaces means a doubled space creates an empty token, which fails
            // parsing and throws.
            string[] tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0) return null;
            double[] result = new double[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                if (!double.TryParse(tokens[i], out double val)) throw new Exception(tokens[i] + " is a not a valid number.");
                // Zero or negative lengths are rejected because ApplyDashPattern needs each gap to
                // move forward along the curve, or its loop would never end.
                if (val <= 0.0) throw new Exception("Dashes or gaps must have a strictly positive length.");
                result[i] = val;
            }
            return result;
        }
        // Cria dashes ao longo da curva com o comprimento indicado
        IEnumerable<Rhino.Geometry.Curve> ApplyDashPattern(Rhino.Geometry.Curve curve, double[] pattern)
        {
            // se não houver padrão, devolve a própria curva
            if (pattern == null || pattern.Length == 0) return new[] { curve };

            // The loop walks along the curve by arc length, alternating dash and gap values and
            // wrapping through the pattern. For a curve of length 2.5 with pattern {0.1, 1.0}, it
            // cuts dashes at 0–0.1, 1.1–1.2 and 2.2–2.3, then traveled reaches 3.3 and the loop
            // stops with three pieces.
            double total = curve.GetLength();
            var dashes = new List<Rhino.Geometry.Curve>();

            double traveled = 0.0;
            int index = 0;
            while (true)
            {
                // dash
                double dashLen = pattern[index++];
                // Wrapping the index lets odd-length patterns cycle. With a single value, that
                // same value serves as both dash and gap.
                if (index >= pattern.Length) index = 0;
                double end = traveled + dashLen;
                // Clamps the last dash to the curve end so its length parameter stays within the
                // curve.
                if (end > total) end = total;

                // encontra parâmetros para o comprimento dado
                // esses métodos interpolam na curva para achar os parâmetros para um certo comprimento
                curve.LengthParameter(traveled, out double t0);
                curve.LengthParameter(end, out double t1);

                // corta a curva entre os parâmetros t0 e t1
                Rhino.Geometry.Curve seg = curve.Trim(t0, t1);
                // Trim can return null, for example for a degenerate span. Such pieces are
                // skipped, so fewer dashes than steps may be returned.
                if (seg != null) dashes.Add(seg);

                // gap
                double gapLen = pattern[index++];
                if (index >= pattern.Length) index = 0;
                traveled = end + gapLen;
                // Stops once the next dash would start at or past the curve end. Strictly positive
                // gaps ensure this point is reached.
                if (traveled >= total) break;
            }
            return dashes;
        }

        /// <summary>
        /// Reports the preview extent so the Rhino viewport does not clip the drawn curves. It
        /// stays empty when nothing was previewed.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get { return _clip; }
        }
        /// <summary>
        /// Draws the stored curves in the Rhino viewport.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Desenha cada curva com sua cor/espessura armazenada
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.Bounding_Box; }
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while existing instances still
        /// load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// This GUID identifies the component in saved definitions. Changing it would stop existing
        /// files from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A958F2FF-8E8B-4C2F-B446-D5AAF3815382"); }
        }
    }
    #endregion
}
