/*
 * Computes bounding boxes for Grasshopper geometry, either aligned to a given plane or as the
 * smallest-footprint box found by rotating that plane, and cuts closed rectangular sections
 * ("slides") through each box along the chosen local axes. SolveInstance gathers every input item,
 * keeps each geometry group together as one unit, sets the axis flags from the direction input,
 * normalizes the slide positions, builds the boxes, then turns each box and position pair into a
 * rectangle. The slides go to five outputs and also through prvc into three parallel preview lists
 * and a clipping box, which BeforeSolveInstance empties and DrawViewportWires reads. The min,
 * UseParallel and axis flags are fields that Read and Write keep with the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;

namespace Flexibility.Panel
{
    /// <summary>
    /// Per-solution state lives in the fields below: the axis flags and min are set during solving
    /// and saved with the document, while the clip box and the three preview lists are filled by
    /// prvc and read by the preview overrides.
    /// </summary>
    public class BondingBox_ : GH_Component
    {
        /// <summary>
        /// Backing field for UseParallel, switched by the two context menu items and stored under
        /// the "UseParallel" key.
        /// </summary>
        private bool _useParallel;
        /// <summary>
        /// Axis switches for slides along the box's local X (U), Y (V) and Z (W); SetDirection
        /// rewrites all three from the direction input whenever a solve gets past its early
        /// returns, so values restored by Read hold only until then.
        /// </summary>
        private bool _useU = true;
        private bool _useV;
        private bool _useW;

        /// <summary>
        /// When true, boxes come from the rotating search in TryGetMinimumBox instead of the plain
        /// plane-aligned box; it is read straight from input 4 and also sets the first line of the
        /// component message.
        /// </summary>
        private bool min;

        /// <summary>
        /// Background colours for the two context menu items.
        /// </summary>
        private readonly Color cor1 = Color.FromArgb(249, 103, 160);
        private readonly Color cor2 = Color.FromArgb(240, 50, 117);
        private readonly Color cor5 = Color.FromArgb(150, 20, 117);

        /// <summary>
        /// Running union of every previewed curve's bounding box, reported through ClippingBox so
        /// the viewport does not cut the preview off; reset to Empty before each solution.
        /// </summary>
        private BoundingBox _clip = BoundingBox.Empty;
        /// <summary>
        /// Three parallel lists: index i of each holds one preview curve, its colour and its line
        /// width. prvc appends to all three together, which keeps their lengths equal for
        /// DrawViewportWires.
        /// </summary>
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        /// <summary>
        /// Holds the geometry that must share one bounding box when union is off: a single item, or
        /// all members of a geometry group flattened together.
        /// </summary>
        private sealed class AtomicGeometryUnit
        {
            public List<GeometryBase> Geometry { get; private set; }

            public bool IsGroup { get; private set; }

            public AtomicGeometryUnit(List<GeometryBase> geometry, bool isGroup)
            {
                // A null list becomes an empty one, so later loops over Geometry need no null
                // check.
                Geometry = geometry ?? new List<GeometryBase>();
                IsGroup = isGroup;
            }
        }

        /// <summary>
        /// Registers the name, nickname, description, the Flexibility tab and the Panel sub-panel.
        /// </summary>
        public BondingBox_()
            : base("Bounding Box", "Bounding Box +", "Flexibility\n\fBounding Box +", "Flexibility", "Panel") { }

        /// <summary>
        /// Places the component in the second group of its sub-panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public bool UseParallel
        {
            get { return _useParallel; }

            set { _useParallel = value; }
        }

        /// <summary>
        /// Adds two mutually exclusive checked items; one is ticked when UseParallel is true and
        /// the other when it is false, so exactly one appears ticked.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var use = Menu_AppendItem(menu, "Use Parallel", Menu_ParallelClicked, true, UseParallel);

            use.ToolTipText = @"Use System.Threading.Tasks.Parallel for faster results if your computer supports a multi-core system.";

            use.BackColor = cor1;

            var regular = Menu_AppendItem(menu, "Use Normal", Menu_NormalClicked, true, !UseParallel);
            regular.ToolTipText = @"Use traditional method.";

            regular.BackColor = cor2;
        }

        /// <summary>
        /// Records an undo step before changing the flag, then expires the solution so the
        /// component recomputes.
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
        /// Restores the saved flags; every key is optional, so a value missing from the file keeps
        /// whatever the field already holds.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            if (reader.ItemExists("UseParallel"))
            {
                _useParallel = reader.GetBoolean("UseParallel");
            }

            if (reader.ItemExists("Min"))
            {
                min = reader.GetBoolean("Min");
            }

            if (reader.ItemExists("UseU"))
            {
                _useU = reader.GetBoolean("UseU");

                // The V and W keys are looked at only when the UseU key exists.
                if (reader.ItemExists("UseV"))
                {
                    _useV = reader.GetBoolean("UseV");
                }

                if (reader.ItemExists("UseW"))
                {
                    _useW = reader.GetBoolean("UseW");
                }
            }
            else if (reader.ItemExists("Axis"))
            {
                // Without the UseU key, a single "Axis" integer selects one axis: for example 1
                // turns on V alone, and a value outside 0 to 2 leaves all three off.
                int axis = reader.GetInt32("Axis");
                _useU = axis == 0;
                _useV = axis == 1;
                _useW = axis == 2;
            }

            // The base Read restores the parameters and other standard component data, and its
            // result becomes this method's result.
            return base.Read(reader);
        }

        /// <summary>
        /// Writes every flag as a boolean, so the "Axis" integer handled by Read is never produced
        /// here.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("UseParallel", _useParallel);
            writer.SetBoolean("Min", min);
            writer.SetBoolean("UseU", _useU);
            writer.SetBoolean("UseV", _useV);
            writer.SetBoolean("UseW", _useW);

            return base.Write(writer);
        }

        /// <summary>
        /// Input order matters: SolveInstance reads 0 geometry, 1 plane, 2 union, 3 step, 4 min, 5
        /// slide tree and 6 direction by index.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry", GH_ParamAccess.list);

            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item, Plane.WorldXY);

            pManager.AddBooleanParameter("union ", "un ", "union ", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Step", "St", "Iteration count for Minimum Bounding Box", GH_ParamAccess.item, 100);
            pManager.AddBooleanParameter("minBoundingbo", "min", "Minimum Bounding Box", GH_ParamAccess.item, false);
            // Tree access lets each branch carry positions for a different axis;
            // NormalizeSlideTree decides how branches map to U, V and W.
            pManager.AddNumberParameter("Slide", "Sl", "Normalized slide positions from 0.0 to 1.0. One branch is shared by all active axes. Multiple branches map as {0}=U, {1}=V and {2}=W. If no values are supplied, 0.0 is used.", GH_ParamAccess.tree);
            // Optional, so an unconnected slide input still lets the component solve, falling back
            // to position 0.0.
            pManager[5].Optional = true;
            // Default 2 produces only W slides, which are cut across the plane normal, the box's
            // local Z.
            pManager.AddIntegerParameter("direction", "dr", "U=0\nV=1\nW=2\nUV=3\nUW=4\nVW=5\nUVW=6", GH_ParamAccess.item, 2);
            // Named values let users pick the axis combination by label; they must stay in step
            // with the cases in SetDirection.
            Param_Integer param = (Param_Integer)pManager[6];
            param.AddNamedValue("U", 0);
            param.AddNamedValue("V", 1);
            param.AddNamedValue("W", 2);
            param.AddNamedValue("UV", 3);
            param.AddNamedValue("UW", 4);
            param.AddNamedValue("VW", 5);
            param.AddNamedValue("UVW", 6);
            pManager[6].Optional = true;
        }

        /// <summary>
        /// Output 1 is the concatenation of outputs 2 to 4 in U, V, W order.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("BBx", "Bx", "Final Bounding Box", GH_ParamAccess.list);
            pManager.AddCurveParameter("CBx", "Cx", "Combined slides from all active directions", GH_ParamAccess.list);
            pManager.AddCurveParameter("U Slides", "U", "Slide perpendicular to the U direction", GH_ParamAccess.list);
            pManager.AddCurveParameter("V Slides", "V", "Slide perpendicular to the V direction", GH_ParamAccess.list);
            pManager.AddCurveParameter("W Slides", "W", "Slide perpendicular to the W direction", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs once before all iterations of a solution, so preview data gathered by prvc across
        /// those iterations stays together and data from the previous solution is dropped.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;

            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }

        /// <summary>
        /// Reads geometry straight from the volatile data of input 0 across every branch, rather
        /// than through da, so one call sees every item; then it reads the other inputs, builds
        /// boxes and slides, and publishes outputs and preview.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var units = new List<AtomicGeometryUnit>();

            // Nothing is output when the component has no inputs or input 0 has no data.
            if (Params.Input.Count == 0)
            {
                return;
            }

            if (Params.Input[0].VolatileData == null)
            {
                return;
            }

            // AllData(true) walks every branch and skips nulls; the extra null test guards any
            // item that still arrives as null.
            foreach (object raw in Params.Input[0].VolatileData.AllData(true))
            {
                if (raw == null)
                {
                    continue;
                }

                // A group becomes one unit holding all of its members, including those of nested
                // groups, so with union off the whole group gets a single box.
                GH_GeometryGroup group = raw as GH_GeometryGroup;

                if (group != null)
                {
                    List<GeometryBase> groupGeometry = new List<GeometryBase>();
                    // A fresh guard per top-level group stops repeat visits within this group
                    // while still allowing the same nested group to be collected again under
                    // another top-level group.
                    HashSet<object> guard = new HashSet<object>();

                    CollectGroupGeometryRecursive(group, groupGeometry, guard);
                    // Conversions can leave null entries, which are removed here; a group that
                    // ends up empty produces no unit.
                    RemoveNullGeometry(groupGeometry);

                    if (groupGeometry.Count > 0)
                    {
                        units.Add(new AtomicGeometryUnit(
                            groupGeometry,
                            true));
                    }

                    continue;
                }

                // Any other item is converted by AddAsGeometryBase; each resulting geometry
                // becomes its own single-item unit, and unsupported types add nothing.
                List<GeometryBase> nonGroupGeometry = new List<GeometryBase>();

                AddAsGeometryBase(raw, nonGroupGeometry);
                RemoveNullGeometry(nonGroupGeometry);

                foreach (GeometryBase item in nonGroupGeometry)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    units.Add(new AtomicGeometryUnit(
                        new List<GeometryBase>
                        {
                            item
                        },
                        false));
                }
            }

            // With no usable geometry the outputs stay empty.
            if (units.Count == 0)
            {
                return;
            }

            // Fallback values used when an input yields no data; min is read straight into the
            // field so the message and Write see the current value.
            Plane plane = Plane.WorldXY;
            bool union = true;
            int step = 100;
            int direction = 0;
            GH_Structure<GH_Number> slideTree = null;

            da.GetData(1, ref plane);
            da.GetData(2, ref union);
            da.GetData(3, ref step);
            da.GetData(4, ref min);

            da.GetDataTree(5, out slideTree);
            da.GetData(6, ref direction);
            // Direction must be applied before NormalizeSlideTree, which fills positions for the
            // axes switched on here.
            SetDirection(direction);

            // An invalid plane falls back to World XY rather than stopping the solve.
            if (!plane.IsValid)
            {
                plane = Plane.WorldXY;
            }

            // A step of 0 or below becomes 1, the smallest search the minimum box supports.
            step = Math.Max(1, step);

            // Slides are rectangles defined by the final Bounding Box edges.
            // To avoid an unnecessary data match, the same normalized positions
            // are evaluated against every final Bounding Box. When the Union
            // option is disabled, this generates a set of slides for each
            // input Bounding Box.
            var normalizedPositions = NormalizeSlideTree(slideTree);
            // Step 100 gives 101 trial rotations in TryGetMinimumBox.
            int minimumBoxIterationCount = GetMinimumBoxIterationCount(step);

            // Filled with one box when union is on, or one per unit otherwise; units whose box
            // fails are left out.
            var boundingBoxes = new List<Box>();

            SolveStandardBoundingBoxes(
                units,
                plane,
                union,
                minimumBoxIterationCount,
                boundingBoxes);

            // Per-axis slide lists for U, V and W plus their concatenation; a list stays empty
            // when its axis is off.
            var eslides = new List<Polyline>();
            var sslides = new List<Polyline>();
            var wslides = new List<Polyline>();
            var slidesCombined = new List<Polyline>();

            // The lookup succeeds for every active axis, because NormalizeSlideTree always stores
            // at least one position for it.
            if (_useU && normalizedPositions.TryGetValue(0, out var slideUPositions))
            {
                SolveSlideBoundingBoxes(
                    boundingBoxes,
                    slideUPositions,
                    0,
                    eslides);

                slidesCombined.AddRange(eslides);
            }

            if (_useV && normalizedPositions.TryGetValue(1, out var slideVPositions))
            {
                SolveSlideBoundingBoxes(
                    boundingBoxes,
                    slideVPositions,
                    1,
                    sslides);

                slidesCombined.AddRange(sslides);
            }

            if (_useW && normalizedPositions.TryGetValue(2, out var slideWPositions))
            {
                SolveSlideBoundingBoxes(
                    boundingBoxes,
                    slideWPositions,
                    2,
                    wslides);

                slidesCombined.AddRange(wslides);
            }


            // Output order must match RegisterOutputParams: boxes, combined slides, then U, V and
            // W slides.
            da.SetDataList(0, boundingBoxes);
            da.SetDataList(1, slidesCombined);
            da.SetDataList(2, eslides);
            da.SetDataList(3, sslides);
            da.SetDataList(4, wslides);

            // Only the combined list is previewed, so each rectangle is drawn once.
            AddPreviewPolylines(slidesCombined);

            // For example direction 2 with no slide data gives "BBx" on the first line and "U:
            // Off, V: Off, W: 1" on the second.
            Message = GetComponentMessage(normalizedPositions);
        }

        /// <summary>
        /// Clears all three flags first, so each code leaves exactly the listed axes on; codes 3 to
        /// 6 are the pair and triple combinations matching the input's named values.
        /// </summary>
        private void SetDirection(int direction)
        {
            _useU = false;
            _useV = false;
            _useW = false;

            switch (direction)
            {
                case 0:
                    _useU = true;
                    break;
                case 1:
                    _useV = true;
                    break;
                case 2:
                    _useW = true;
                    break;
                case 3:
                    _useU = true;
                    _useV = true;
                    break;
                case 4:
                    _useU = true;
                    _useW = true;
                    break;
                case 5:
                    _useV = true;
                    _useW = true;
                    break;
                case 6:
                    _useU = true;
                    _useV = true;
                    _useW = true;
                    break;
                // Out-of-range codes warn and fall back to U alone, so every path leaves at least
                // one axis active.
                default:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "direction must be between 0 and 6. U (0) was used.");
                    _useU = true;
                    break;
            }
        }

        /// <summary>
        /// Clamps to at least 1 so the angle step in TryGetMinimumBox never divides by zero.
        /// </summary>
        private int GetMinimumBoxIterationCount(int step)
        {
            return Math.Max(1, step);
        }

        /// <summary>
        /// Turns the optional slide tree into a map from axis index (0 U, 1 V, 2 W) to clamped
        /// positions. Each active axis ends up with at least one position, 0.0 by default; with
        /// several branches, inactive axes may also get entries, which SolveInstance ignores.
        /// </summary>
        private Dictionary<int, List<double>> NormalizeSlideTree(GH_Structure<GH_Number> slideTree)
        {
            var result = new Dictionary<int, List<double>>();

            if (slideTree == null || slideTree.PathCount == 0)
            {
                AddDefaultSlidePositions(result);
                return result;
            }

            int branchCount = slideTree.PathCount;

            // A single branch is shared: each active axis gets its own copy of the same list, so
            // the lists never alias one another.
            if (branchCount == 1)
            {
                var sharedPositions = NormalizeSlideBranch(slideTree.get_Branch(0), 0);

                // An empty or all-invalid branch still yields one slide at 0.0, the lower face of
                // the box along that axis.
                if (sharedPositions.Count == 0)
                {
                    sharedPositions.Add(0.0);
                }

                if (_useU)
                {
                    result[0] = new List<double>(sharedPositions);
                }

                if (_useV)
                {
                    result[1] = new List<double>(sharedPositions);
                }

                if (_useW)
                {
                    result[2] = new List<double>(sharedPositions);
                }

                return result;
            }

            // With two or more branches, the i-th branch in tree order feeds axis i; for example
            // two branches fill U and V, and W, if active, falls back to 0.0 below. Branches past
            // the third are ignored.
            int mappedBranchCount = Math.Min(3, branchCount);

            for (int axis = 0; axis < mappedBranchCount; axis++)
            {
                var positions = NormalizeSlideBranch(slideTree.get_Branch(axis), axis);

                if (positions.Count == 0)
                {
                    positions.Add(0.0);
                }

                result[axis] = positions;
            }

            // Active axes with no branch, such as W when only two branches exist, receive the
            // default position here.
            EnsureActiveAxisDefault(result, 0, _useU);
            EnsureActiveAxisDefault(result, 1, _useV);
            EnsureActiveAxisDefault(result, 2, _useW);

            if (branchCount > 3)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Remark,
                    "Slide contains more than three branches. Only branch 0 for U, branch 1 for V and branch 2 for W were used.");
            }

            return result;
        }

        /// <summary>
        /// Used when there is no slide tree: each active axis gets the single position 0.0.
        /// </summary>
        private void AddDefaultSlidePositions(IDictionary<int, List<double>> result)
        {
            if (result == null)
            {
                return;
            }

            if (_useU)
            {
                result[0] = new List<double> { 0.0 };
            }

            if (_useV)
            {
                result[1] = new List<double> { 0.0 };
            }

            if (_useW)
            {
                result[2] = new List<double> { 0.0 };
            }
        }

        /// <summary>
        /// Adds the 0.0 default only for an active axis whose entry is missing, null or empty;
        /// existing positions are left alone.
        /// </summary>
        private void EnsureActiveAxisDefault(
            IDictionary<int, List<double>> result,
            int axis,
            bool isActive)
        {
            if (!isActive || result == null)
            {
                return;
            }

            if (!result.TryGetValue(axis, out List<double> existingPositions) || existingPositions == null || existingPositions.Count == 0)
            {
                result[axis] = new List<double> { 0.0 };
            }
        }

        /// <summary>
        /// Keeps only GH_Number items with finite values, clamping each into 0.0 to 1.0;
        /// branchIndex appears only in the warning text.
        /// </summary>
        private List<double> NormalizeSlideBranch(IList branch, int branchIndex)
        {
            var result = new List<double>();

            if (branch == null)
            {
                return result;
            }

            bool invalidValues = false;
            bool clampedValues = false;

            // Warnings are raised once per branch after the loop, not once per bad value.
            foreach (object item in branch)
            {
                GH_Number number = item as GH_Number;

                if (number == null)
                {
                    invalidValues = true;
                    continue;
                }

                double value = number.Value;

                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    invalidValues = true;
                    continue;
                }

                // For example 1.4 becomes 1.0 and -0.2 becomes 0.0.
                double normalized = Math.Max(0.0, Math.Min(1.0, value));

                // Values outside the range by no more than a tiny tolerance, such as 1.0 plus a
                // rounding error, are clamped without raising a warning.
                if (Math.Abs(normalized - value) > 2.3283064365386963e-10)
                {
                    clampedValues = true;
                }

                result.Add(normalized);
            }

            if (invalidValues)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Warning,
                    "Invalid Slide values in branch " + branchIndex + " were ignored. Slide positions must be valid numbers.");
            }

            if (clampedValues)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Warning,
                    "Slide values outside the 0.0 to 1.0 range in branch " + branchIndex + " were clamped.");
            }

            return result;
        }

        /// <summary>
        /// Builds a two-line message: the box mode, then the position count for each axis, or Off
        /// for an inactive axis.
        /// </summary>
        private string GetComponentMessage(IDictionary<int, List<double>> normalizedPositions)
        {
            string mode = min ? "Minimum BBx" : "BBx";

            int uCount = GetSlidePositionCount(normalizedPositions, 0);
            int vCount = GetSlidePositionCount(normalizedPositions, 1);
            int wCount = GetSlidePositionCount(normalizedPositions, 2);

            return mode + "\nU: " + (_useU ? uCount.ToString() : "Off") + ", V: " + (_useV ? vCount.ToString() : "Off") + ", W: " + (_useW ? wCount.ToString() : "Off");
        }

        /// <summary>
        /// Returns 0 for a missing map, a missing axis or a null list, so building the message
        /// cannot fail on them.
        /// </summary>
        private int GetSlidePositionCount(
            IDictionary<int, List<double>> normalizedPositions,
            int axis)
        {
            if (normalizedPositions == null)
            {
                return 0;
            }

            if (!normalizedPositions.TryGetValue(axis, out List<double> positions))
            {
                return 0;
            }

            return positions == null ? 0 : positions.Count;
        }

        /// <summary>
        /// Picks one of four paths from min and union: minimum or plane-aligned box, over all
        /// geometry at once or per unit. Failing units are skipped, so boundingBoxes can hold fewer
        /// boxes than there are units.
        /// </summary>
        private void SolveStandardBoundingBoxes(
            List<AtomicGeometryUnit> units,
            Plane plane,
            bool union,
            int iterationCount,
            List<Box> boundingBoxes)
        {
            if (min)
            {
                if (union)
                {
                    // Union flattens every unit into one list, so groups and single items all
                    // share one box.
                    List<GeometryBase> flatGeometry = FlattenUnits(units);

                    if (TryGetMinimumBox(
                        flatGeometry,
                        plane,
                        iterationCount,
                        out Box minimumUnion))
                    {
                        boundingBoxes.Add(minimumUnion);
                    }
                }
                else
                {
                    foreach (AtomicGeometryUnit unit in units)
                    {
                        if (unit == null)
                        {
                            continue;
                        }

                        if (TryGetMinimumBox(
                            unit.Geometry,
                            plane,
                            iterationCount,
                            out Box minimumSeparate))
                        {
                            boundingBoxes.Add(minimumSeparate);
                        }
                    }
                }

                // Returning here keeps the plane-aligned paths below from adding boxes as well.
                return;
            }

            if (union)
            {
                List<GeometryBase> flatGeometry = FlattenUnits(units);

                if (TryGetGeometryUnionBox(
                    flatGeometry,
                    plane,
                    out Box unionBox))
                {
                    boundingBoxes.Add(unionBox);
                }

                return;
            }

            foreach (AtomicGeometryUnit unit in units)
            {
                if (unit == null)
                {
                    continue;
                }

                if (TryGetGeometryUnionBox(
                    unit.Geometry,
                    plane,
                    out Box separateBox))
                {
                    boundingBoxes.Add(separateBox);
                }
            }
        }

        /// <summary>
        /// Appends one rectangle per valid box and position, in box order; for example two boxes
        /// and three positions give six rectangles.
        /// </summary>
        private void SolveSlideBoundingBoxes(
            IEnumerable<Box> finalBoundingBoxes,
            IList<double> normalizedPositions,
            int axis,
            List<Polyline> slideCurves)
        {
            if (finalBoundingBoxes == null || normalizedPositions == null || normalizedPositions.Count == 0 || slideCurves == null)
            {
                return;
            }

            // A common Slide list is intentionally evaluated against every Bounding Box.
            // This creates one rectangle per final Bounding Box and normalized position.
            foreach (Box box in finalBoundingBoxes)
            {
                // An invalid box is skipped without stopping the rest of the list.
                if (!box.IsValid)
                {
                    continue;
                }

                foreach (double normalizedPosition in normalizedPositions)
                {
                    AddBoxSlide(
                        box,
                        normalizedPosition,
                        axis,
                        slideCurves);
                }
            }
        }

        /// <summary>
        /// Maps a normalized position onto the box's local extent along axis 0 (X), 1 (Y) or 2 (Z);
        /// any other axis adds nothing.
        /// </summary>
        private void AddBoxSlide(
            Box box,
            double normalizedPosition,
            int axis,
            List<Polyline> result)
        {
            if (!box.IsValid || result == null)
            {
                return;
            }

            Interval domain;

            switch (axis)
            {
                case 0:
                    domain = box.X;
                    break;
                case 1:
                    domain = box.Y;
                    break;
                case 2:
                    domain = box.Z;
                    break;
                default:
                    return;
            }

            // Clamped again so any caller's value stays inside the box.
            normalizedPosition = Math.Max(
                0.0,
                Math.Min(
                    1.0,
                    normalizedPosition));

            // Linear interpolation: for an X extent of 2 to 10 and position 0.25, the parameter is
            // 2 + 8 * 0.25 = 4.
            double parameter =
                domain.T0 +
                (domain.T1 - domain.T0) * normalizedPosition;

            // The Slide plane is always built from the extents of the resulting final Bounding Box.
            // The U, V and W positions are normalized from 0.0 to 1.0 across that bounding box.
            AddSingleBoxSlide(
                box,
                axis,
                parameter,
                result);
        }

        /// <summary>
        /// Builds the rectangle lying at the given local coordinate and spanning the full extent of
        /// the other two axes.
        /// </summary>
        private void AddSingleBoxSlide(
            Box box,
            int axis,
            double parameter,
            List<Polyline> result)
        {
            if (!box.IsValid || result == null)
            {
                return;
            }

            // The box plane turns local coordinates into world points through PointAt, so the
            // rectangle follows the box orientation, including rotated minimum boxes.
            Plane frame = box.Plane;

            Point3d p0;
            Point3d p1;
            Point3d p2;
            Point3d p3;

            // Corners run around the face in order, first along one free axis and then the other,
            // so the outline does not cross itself.
            switch (axis)
            {
                case 0:
                    p0 = frame.PointAt(parameter, box.Y.T0, box.Z.T0);
                    p1 = frame.PointAt(parameter, box.Y.T1, box.Z.T0);
                    p2 = frame.PointAt(parameter, box.Y.T1, box.Z.T1);
                    p3 = frame.PointAt(parameter, box.Y.T0, box.Z.T1);
                    break;
                case 1:
                    p0 = frame.PointAt(box.X.T0, parameter, box.Z.T0);
                    p1 = frame.PointAt(box.X.T1, parameter, box.Z.T0);
                    p2 = frame.PointAt(box.X.T1, parameter, box.Z.T1);
                    p3 = frame.PointAt(box.X.T0, parameter, box.Z.T1);
                    break;
                case 2:
                    p0 = frame.PointAt(box.X.T0, box.Y.T0, parameter);
                    p1 = frame.PointAt(box.X.T1, box.Y.T0, parameter);
                    p2 = frame.PointAt(box.X.T1, box.Y.T1, parameter);
                    p3 = frame.PointAt(box.X.T0, box.Y.T1, parameter);
                    break;
                default:
                    return;
            }

            // Capacity 5: four corners plus the first corner repeated to close the outline.
            Polyline slide = new Polyline(5);

            slide.Add(p0);
            slide.Add(p1);
            slide.Add(p2);
            slide.Add(p3);
            slide.Add(p0);

            // Kept only if Rhino reports the polyline valid and all five points are present.
            if (slide.IsValid && slide.Count == 5)
            {
                result.Add(slide);
            }
        }

        /// <summary>
        /// Converts each slide polyline to a NURBS curve and hands it to prvc in mode 0, solid, hot
        /// pink and width 1.
        /// </summary>
        private void AddPreviewPolylines(IEnumerable<Polyline> polylines)
        {
            if (polylines == null)
            {
                return;
            }

            foreach (Polyline polyline in polylines)
            {
                // Null and too-short entries are skipped, since a curve needs at least two points.
                if (polyline == null || polyline.Count < 2)
                {
                    continue;
                }

                Curve curve = polyline.ToNurbsCurve();

                if (curve == null)
                {
                    continue;
                }

                prvc(curve, 0, Color.HotPink, 1);
            }
        }

        /// <summary>
        /// Concatenates every unit's geometry in unit order, skipping null units and null items.
        /// </summary>
        private List<GeometryBase> FlattenUnits(IEnumerable<AtomicGeometryUnit> units)
        {
            var result = new List<GeometryBase>();

            if (units == null)
            {
                return result;
            }

            foreach (AtomicGeometryUnit unit in units)
            {
                if (unit == null || unit.Geometry == null)
                {
                    continue;
                }

                foreach (GeometryBase item in unit.Geometry)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Depth-first walk that adds every non-group member to result and descends into nested
        /// groups.
        /// </summary>
        private void CollectGroupGeometryRecursive(
            GH_GeometryGroup group,
            List<GeometryBase> result,
            HashSet<object> guard)
        {
            if (group == null || result == null)
            {
                return;
            }

            // A missing guard is replaced by a local one, which still protects this call and the
            // nested calls it makes.
            if (guard == null)
            {
                guard = new HashSet<object>();
            }

            // HashSet.Add returns false for a group already visited, which ends recursion on a
            // group that contains itself, directly or through nesting, and keeps a group reached
            // twice from adding its members twice.
            if (!guard.Add(group))
            {
                return;
            }

            if (group.Objects == null)
            {
                return;
            }

            foreach (object raw in group.Objects)
            {
                if (raw == null)
                {
                    continue;
                }

                GH_GeometryGroup nested = raw as GH_GeometryGroup;

                if (nested != null)
                {
                    CollectGroupGeometryRecursive(nested, result, guard);
                    continue;
                }

                // Non-group members go through the same conversion as top-level items.
                AddAsGeometryBase(raw, result);
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift the indices still to be checked.
        /// </summary>
        private void RemoveNullGeometry(List<GeometryBase> geometry)
        {
            if (geometry == null)
            {
                return;
            }

            for (int i = geometry.Count - 1; i >= 0; i--)
            {
                if (geometry[i] == null)
                {
                    geometry.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Builds the box aligned to plane that holds all items. Each item is copied, moved into
        /// the plane's local frame, where the plane becomes World XY, measured with an axis-aligned
        /// box, and the combined local extents become the intervals of a Box on the original plane.
        /// </summary>
        private bool TryGetGeometryUnionBox(
            IList<GeometryBase> geometry,
            Plane plane,
            out Box result)
        {
            result = Box.Unset;

            if (geometry == null || geometry.Count == 0)
            {
                return false;
            }

            if (!plane.IsValid)
            {
                return false;
            }

            Transform toPlane = Transform.PlaneToPlane(
                plane,
                Plane.WorldXY);

            BoundingBox localBoundingBox = BoundingBox.Empty;
            bool hasGeometry = false;

            foreach (GeometryBase item in geometry)
            {
                if (item == null)
                {
                    continue;
                }

                // Transform changes geometry in place, so working on a copy leaves the caller's
                // geometry unchanged.
                GeometryBase duplicate = item.Duplicate();

                if (duplicate == null)
                {
                    continue;
                }

                if (!duplicate.Transform(toPlane))
                {
                    continue;
                }

                // Passing true asks for the accurate box rather than the quicker estimate, keeping
                // the extents tight.
                BoundingBox itemBox = duplicate.GetBoundingBox(true);

                if (!itemBox.IsValid)
                {
                    continue;
                }

                // The first valid box seeds the result, and later ones grow it.
                if (!hasGeometry)
                {
                    localBoundingBox = itemBox;
                    hasGeometry = true;
                }
                else
                {
                    localBoundingBox.Union(itemBox);
                }
            }

            if (!hasGeometry || !localBoundingBox.IsValid)
            {
                return false;
            }

            // Local coordinates become intervals on plane directly: an item lying from local x 1
            // to 4 gives an X interval of 1 to 4 measured from the plane origin.
            result = new Box(
                plane,
                new Interval(localBoundingBox.Min.X, localBoundingBox.Max.X),
                new Interval(localBoundingBox.Min.Y, localBoundingBox.Max.Y),
                new Interval(localBoundingBox.Min.Z, localBoundingBox.Max.Z));

            return result.IsValid;
        }

        /// <summary>
        /// Searches rotations of basePlane about its own normal for the box whose X by Y footprint
        /// is smallest. Angles run from 0 to a right angle in iterationCount equal steps, both ends
        /// included; turning past a right angle would only repeat footprints with X and Y swapped.
        /// Height along the normal does not affect the choice.
        /// </summary>
        private bool TryGetMinimumBox(
            IList<GeometryBase> geometry,
            Plane basePlane,
            int iterationCount,
            out Box minBox)
        {
            minBox = Box.Unset;

            if (geometry == null || geometry.Count == 0)
            {
                return false;
            }

            if (!basePlane.IsValid)
            {
                return false;
            }

            iterationCount = Math.Max(1, iterationCount);

            bool hasCandidate = false;
            double bestArea = double.MaxValue;

            // With iterationCount 100 the step is pi/200, about 0.9 degrees, giving 101
            // candidates.
            double angleStep = (Math.PI * 0.5) / iterationCount;

            for (int i = 0; i <= iterationCount; i++)
            {
                // Plane is a struct, so rotating this copy leaves basePlane untouched for the next
                // angle.
                Plane candidatePlane = basePlane;
                double angle = i * angleStep;

                candidatePlane.Rotate(
                    angle,
                    basePlane.Normal,
                    basePlane.Origin);

                Box candidateBox;

                if (!TryGetGeometryUnionBox(
                    geometry,
                    candidatePlane,
                    out candidateBox))
                {
                    continue;
                }

                double width = Math.Abs(candidateBox.X.T1 - candidateBox.X.T0);
                double height = Math.Abs(candidateBox.Y.T1 - candidateBox.Y.T0);
                // Only the footprint area counts, so candidates with equal footprints but
                // different heights tie.
                double area = width * height;

                if (double.IsNaN(area) || double.IsInfinity(area))
                {
                    continue;
                }

                // Only a strictly smaller area replaces the best, so on a tie the smallest angle
                // wins; angle 0 gives the plain plane-aligned box.
                if (hasCandidate && area >= bestArea)
                {
                    continue;
                }

                hasCandidate = true;
                bestArea = area;
                minBox = candidateBox;
            }

            return hasCandidate && minBox.IsValid;
        }

        /// <summary>
        /// Converts one input item to RhinoCommon geometry and appends it. Groups are flattened,
        /// GeometryBase objects are added as they are, Grasshopper wrappers are unwrapped when
        /// their value is set, points become Point objects, lines, arcs, circles and rectangles
        /// become NURBS curves, and boxes become Breps. Checks run in that order and the first
        /// match wins; any other type adds nothing.
        /// </summary>
        private void AddAsGeometryBase(object item, List<GeometryBase> result)
        {
            if (item == null || result == null)
            {
                return;
            }

            GH_GeometryGroup group = item as GH_GeometryGroup;
            if (group != null)
            {
                HashSet<object> guard = new HashSet<object>();
                CollectGroupGeometryRecursive(group, result, guard);
                return;
            }

            GeometryBase geometryBase = item as GeometryBase;
            if (geometryBase != null)
            {
                result.Add(geometryBase);
                return;
            }

            GH_Brep ghBrep = item as GH_Brep;
            if (ghBrep != null && ghBrep.Value != null)
            {
                result.Add(ghBrep.Value);
                return;
            }

            GH_Surface ghSurface = item as GH_Surface;
            if (ghSurface != null && ghSurface.Value != null)
            {
                result.Add(ghSurface.Value);
                return;
            }

            GH_Curve ghCurve = item as GH_Curve;
            if (ghCurve != null && ghCurve.Value != null)
            {
                result.Add(ghCurve.Value);
                return;
            }

            GH_Mesh ghMesh = item as GH_Mesh;
            if (ghMesh != null && ghMesh.Value != null)
            {
                result.Add(ghMesh.Value);
                return;
            }

            GH_Extrusion ghExtrusion = item as GH_Extrusion;
            if (ghExtrusion != null && ghExtrusion.Value != null)
            {
                result.Add(ghExtrusion.Value);
                return;
            }

            GH_SubD ghSubD = item as GH_SubD;
            if (ghSubD != null && ghSubD.Value != null)
            {
                result.Add(ghSubD.Value);
                return;
            }

            GH_Point ghPoint = item as GH_Point;
            if (ghPoint != null)
            {
                result.Add(new Rhino.Geometry.Point(ghPoint.Value));
                return;
            }

            GH_Line ghLine = item as GH_Line;
            if (ghLine != null)
            {
                // Any null a conversion here yields is removed afterwards by RemoveNullGeometry in
                // SolveInstance.
                result.Add(ghLine.Value.ToNurbsCurve());
                return;
            }

            GH_Arc ghArc = item as GH_Arc;
            if (ghArc != null)
            {
                result.Add(ghArc.Value.ToNurbsCurve());
                return;
            }

            GH_Circle ghCircle = item as GH_Circle;
            if (ghCircle != null)
            {
                result.Add(ghCircle.Value.ToNurbsCurve());
                return;
            }

            GH_Rectangle ghRectangle = item as GH_Rectangle;
            if (ghRectangle != null)
            {
                result.Add(ghRectangle.Value.ToNurbsCurve());
                return;
            }

            GH_Box ghBox = item as GH_Box;
            if (ghBox != null)
            {
                // Unlike the curve conversions, the Brep is checked for null here and left out if
                // missing.
                Brep brep = ghBox.Value.ToBrep();
                if (brep != null)
                {
                    result.Add(brep);
                }

                return;
            }

            // Bare Rhino value types are handled as well, for items that arrive without a
            // Grasshopper wrapper.
            if (item is Point3d)
            {
                Point3d p = (Point3d)item;
                result.Add(new Rhino.Geometry.Point(p));
                return;
            }

            if (item is Line)
            {
                Line line = (Line)item;
                result.Add(line.ToNurbsCurve());
                return;
            }

            if (item is Arc)
            {
                Arc arc = (Arc)item;
                result.Add(arc.ToNurbsCurve());
                return;
            }

            if (item is Circle)
            {
                Circle circle = (Circle)item;
                result.Add(circle.ToNurbsCurve());
                return;
            }

            if (item is Rectangle3d)
            {
                Rectangle3d rectangle = (Rectangle3d)item;
                result.Add(rectangle.ToNurbsCurve());
                return;
            }

            if (item is Box)
            {
                Box box = (Box)item;
                Brep brep = box.ToBrep();

                if (brep != null)
                {
                    result.Add(brep);
                }

                return;
            }
        }

        /// <summary>
        /// Queues one curve for preview: mode selects a dash pattern (0 or below is solid, while 1,
        /// 2 and above 2 each give a different list of dash and gap lengths in model units), colour
        /// and width are stored per piece, and the curve's bounding box grows the clipping box.
        /// </summary>
        private void prvc(
            Curve curve,
            int mode,
            Color colour,
            int width)
        {
            if (curve == null)
            {
                return;
            }

            string pattern = string.Empty;

            if (mode == 1)
            {
                pattern = "0.1 1.0";
            }
            else if (mode == 2)
            {
                pattern = "1.0";
            }
            else if (mode > 2)
            {
                pattern = "1.0 1.0 0.1 1.0";
            }

            double[] dashPattern = ParseDashPattern(pattern);
            IEnumerable<Curve> displayCurves = ApplyDashPattern(curve, dashPattern);

            // The clip box uses the whole curve, so gaps in a dashed preview do not shrink it.
            BoundingBox curveBox = curve.GetBoundingBox(false);

            if (curveBox.IsValid)
            {
                if (_clip.IsValid)
                {
                    _clip.Union(curveBox);
                }
                else
                {
                    _clip = curveBox;
                }
            }

            // Each dash piece gets its own colour and width entry, keeping the three lists
            // aligned.
            foreach (Curve displayCurve in displayCurves)
            {
                if (displayCurve == null)
                {
                    continue;
                }

                _curves.Add(displayCurve);
                _colors.Add(colour);
                _widths.Add(width);
            }
        }

        /// <summary>
        /// Splits the pattern on spaces into strictly positive numbers; an empty pattern returns
        /// null, which ApplyDashPattern treats as solid, and a non-number or non-positive entry
        /// throws.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                return null;
            }

            string[] parts = pattern.Split(
                new char[] { ' ' },
                StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 0)
            {
                return null;
            }

            double[] values = new double[parts.Length];

            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], out double value))
                {
                    throw new Exception(parts[i] + " is not a valid number.");
                }

                if (value <= 0)
                {
                    throw new Exception("Dashes or gaps must have a strictly positive length.");
                }

                values[i] = value;
            }

            return values;
        }

        /// <summary>
        /// Walks along the curve by arc length, alternating dash and gap lengths from the pattern
        /// and wrapping to its start. For pattern {0.1, 1.0} on a curve 2.5 long, dashes cover 0 to
        /// 0.1, 1.1 to 1.2 and 2.2 to 2.3, and the next start at 3.3 ends the loop. A one-entry
        /// pattern uses the same value for dash and gap.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(
            Curve curve,
            double[] pattern)
        {
            if (curve == null)
            {
                return new Curve[0];
            }

            if (pattern == null || pattern.Length == 0)
            {
                return new Curve[] { curve };
            }

            double curveLength = curve.GetLength();

            // A curve with no length cannot be divided, so it is returned whole.
            if (curveLength <= 0.0)
            {
                return new Curve[] { curve };
            }

            List<Curve> result = new List<Curve>();

            double currentLength = 0.0;
            int patternIndex = 0;

            while (currentLength < curveLength)
            {
                double dash = pattern[patternIndex];
                patternIndex++;

                if (patternIndex >= pattern.Length)
                {
                    patternIndex = 0;
                }

                // The last dash is cut short at the curve end.
                double nextLength = Math.Min(currentLength + dash, curveLength);

                // The non-short-circuit & makes both calls run, so t0 and t1 are both assigned
                // before Trim uses them.
                bool parameterIsValid =
                    curve.LengthParameter(
                        currentLength,
                        out double t0) &
                    curve.LengthParameter(
                        nextLength,
                        out double t1);

                if (parameterIsValid)
                {
                    Curve dashCurve = curve.Trim(t0, t1);

                    if (dashCurve != null)
                    {
                        result.Add(dashCurve);
                    }
                }

                double gap = pattern[patternIndex];
                patternIndex++;

                if (patternIndex >= pattern.Length)
                {
                    patternIndex = 0;
                }

                // Pattern entries are strictly positive, as ParseDashPattern enforces, so
                // currentLength grows on every pass and the loop ends.
                currentLength = nextLength + gap;
            }

            return result;
        }

        /// <summary>
        /// Covers every previewed curve so the viewport does not clip the slides.
        /// </summary>
        public override BoundingBox ClippingBox => _clip;

        /// <summary>
        /// Draws each stored piece with its own colour and width; relies on the three lists having
        /// equal length.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
            {
                args.Display.DrawCurve(
                    _curves[i],
                    _colors[i],
                    _widths[i]);
            }
        }

        protected override Bitmap Icon => Properties.Resources.BoundingBox;

        /// <summary>
        /// Fixed identity Grasshopper uses to match saved instances to this component; changing it
        /// breaks existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A958F2FF-8E8B-4C2F-B446-D5AAF3815387");
    }
}
