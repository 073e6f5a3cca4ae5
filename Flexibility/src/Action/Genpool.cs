/*
 * Provides a Grasshopper component with no inputs that outputs a fixed-length list of numbers.
 * Every value shares one Minimum–Maximum range and one rounding precision. The values live in a
 * private list that FixValueList trims, pads with the range midpoint, clamps and rounds before
 * each read, write, solve and save, so readers see exactly Count entries. Edits come from canvas
 * sliders, a single-value dialog, a settings dialog, the randomize menu items or
 * ApplyExternalSettings. All but ApplyExternalSettings end in ExpireSafely, which folds repeated
 * edits into one scheduled solution, while Write and Read persist the settings and every value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Flexibility.action
{
    public class Genpool : GH_Component
    {
        /// <summary>
        /// These range bounds are not checked here; UpdatePoolSettings, ApplyExternalSettings and
        /// Read raise Maximum to Minimum + 0.001 when it is not greater.
        /// </summary>
        private decimal _minimum = 0.0m;
        private decimal _maximum = 100.0m;
        private int _count = 10;
        private int _decimals = 2;

        /// <summary>
        /// Stored values; after a settings change the list may briefly differ in length from Count
        /// until FixValueList reconciles it.
        /// </summary>
        private readonly List<decimal> _values = new List<decimal>();
        /// <summary>
        /// True while a solution scheduled by ExpireSafely is pending, so a burst of edits, such as
        /// every mouse move during a slider drag, queues only one callback.
        /// </summary>
        private bool _solutionScheduled = false;

        public Genpool ()
          : base("Gene Pool", "Genes", "Flexibility\nGene Pool Values with Fixed Numbers", "Flexibility", "Number")
        {
        }

        public decimal Minimum
        {
            get { return _minimum; }
            set { _minimum = value; }
        }

        public decimal Maximum
        {
            get { return _maximum; }
            set { _maximum = value; }
        }

        public int Count
        {
            get { return _count; }
            // Clamped to at least 1, so SolveInstance outputs at least one value and the layout
            // never has zero rows.
            set { _count = Math.Max(1, value); }
        }

        public int Decimals
        {
            get { return _decimals; }
            // Clamped to 0..12; both Math.Round and the "F" label format in the slider drawing use
            // this value.
            set { _decimals = Math.Max(0, Math.Min(12, value)); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Genes", "G", "Gene pool values", GH_ParamAccess.list);
        }

        /// <summary>
        /// FixValueList runs first, so the ValueAt calls below index a list of exactly Count
        /// entries, already clamped and rounded.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            FixValueList();

            var outputValues = new List<double>(Count);

            for (int i = 0; i < Count; i++)
                outputValues.Add((double)ValueAt(i));

            DA.SetDataList(0, outputValues);
        }

        public override void CreateAttributes()
        {
            m_attributes = new GenpoolAttributes(this);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.Gene_Pooledit; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{DEA71B68-675E-40EA-A3D3-17B7DCA04A4F}"); }
        }

        /// <summary>
        /// With no owning document there is nothing to solve, so only the layout is refreshed when
        /// requested. Otherwise the expiry is deferred through ScheduleSolution with a delay of 1.
        /// The flag is cleared inside the callback before ExpireSolution(false), so an edit that
        /// arrives after the callback has run schedules a fresh solution instead of being dropped.
        /// </summary>
        private void ExpireSafely(bool expireLayout = false)
        {
            GH_Document document = OnPingDocument();

            if (document == null)
            {
                if (expireLayout && Attributes != null)
                    Attributes.ExpireLayout();

                return;
            }

            if (_solutionScheduled)
                return;

            _solutionScheduled = true;

            document.ScheduleSolution(1, delegate (GH_Document scheduledDocument)
            {
                _solutionScheduled = false;

                if (expireLayout && Attributes != null)
                    Attributes.ExpireLayout();

                ExpireSolution(false);
            });
        }

        /// <summary>
        /// Example with Count 3, range 0..10 and Decimals 1: the list [12, 4.567] is padded to [12,
        /// 4.567, 5], then clamped and rounded to [10, 4.6, 5.0].
        /// </summary>
        private void FixValueList()
        {
            if (_values.Count > Count)
            {
                _values.RemoveRange(Count, _values.Count - Count);
            }
            else
            {
                while (_values.Count < Count)
                {
                    _values.Add((Minimum + Maximum) * 0.5m);
                }
            }

            for (int i = 0; i < _values.Count; i++)
            {
                _values[i] = Math.Round(ClampValue(_values[i]), Decimals);
            }
        }

        /// <summary>
        /// The index is checked against Count before FixValueList runs, so an index is legal
        /// exactly when it is below the current Count, even if the list has not been resized yet.
        /// </summary>
        public decimal ValueAt(int index)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException("index");

            FixValueList();
            return Math.Round(_values[index], Decimals);
        }

        public void SetValueAt(int index, decimal value)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException("index");

            FixValueList();

            decimal clamped = Math.Round(ClampValue(value), Decimals);

            // Returns early when the clamped, rounded value equals the stored one, so a drag that
            // stays inside one rounding step triggers no recompute.
            if (_values[index] == clamped)
                return;

            _values[index] = clamped;
            ExpireSafely(false);
        }

        /// <summary>
        /// Maps 0..1 linearly onto Minimum..Maximum, after pinning the input to that interval.
        /// Example: range -10..10 and position 0.25 give -10 + 20 × 0.25 = -5.
        /// </summary>
        public void SetValueFromNormalizedPosition(int index, double normalizedValue)
        {
            normalizedValue = Math.Max(0.0, Math.Min(1.0, normalizedValue));

            decimal range = Maximum - Minimum;
            decimal value = Minimum + range * (decimal)normalizedValue;

            SetValueAt(index, value);
        }

        /// <summary>
        /// Indices out of range are ignored silently. Undo is recorded only after OK, so cancelling
        /// the dialog leaves no undo entry.
        /// </summary>
        public void EditGeneAtIndex(int index)
        {
            if (index < 0 || index >= Count)
                return;

            using (GeneValueEditorForm form = new GeneValueEditorForm(
                ValueAt(index),
                Minimum,
                Maximum,
                Decimals,
                index))
            {
                GH_WindowsFormUtil.CenterFormOnCursor(form, true);

                DialogResult result = form.ShowDialog(Grasshopper.Instances.DocumentEditor);

                if (result != DialogResult.OK)
                    return;

                RecordUndoEvent("Edit Gene Value");
                SetValueAt(index, form.ResultValue);
            }
        }

        public void Randomize(double amount)
        {
            // A new, unseeded Random is created for each call.
            Randomize(amount, new Random());
        }

        /// <summary>
        /// Each value moves to a uniform random point within amount × range of its current value,
        /// with that window cut at the range ends. Example: range 0..100, amount 0.1 and current
        /// value 95 give a window of 85..100. An amount of 0 or less, or a null generator, changes
        /// nothing and schedules no solution.
        /// </summary>
        private void Randomize(double amount, Random random)
        {
            amount = Math.Max(0.0, Math.Min(1.0, amount));

            if (amount <= 0.0 || random == null)
                return;

            FixValueList();

            decimal range = Maximum - Minimum;
            decimal maximumDelta = range * (decimal)amount;

            for (int i = 0; i < Count; i++)
            {
                decimal current = ValueAt(i);

                decimal lowerBound = Math.Max(Minimum, current - maximumDelta);
                decimal upperBound = Math.Min(Maximum, current + maximumDelta);

                decimal normalizedRandom = (decimal)random.NextDouble();
                decimal randomValue = lowerBound + (upperBound - lowerBound) * normalizedRandom;

                _values[i] = Math.Round(ClampValue(randomValue), Decimals);
            }

            ExpireSafely(false);
        }

        /// <summary>
        /// The layout is expired too, because a new Count changes the number of slider rows and so
        /// the component height.
        /// </summary>
        public void UpdatePoolSettings(int count, int decimals, decimal minimum, decimal maximum)
        {
            if (maximum <= minimum)
            {
                maximum = minimum + 0.001m;
            }

            Count = count;
            Decimals = decimals;
            Minimum = minimum;
            Maximum = maximum;

            FixValueList();
            ExpireSafely(true); // layout 확장/축소까지 반영
        }

        private decimal ClampValue(decimal value)
        {
            if (value < Minimum)
                return Minimum;

            if (value > Maximum)
                return Maximum;

            return value;
        }

        /// <summary>
        /// Applies a complete configuration and returns whether anything differs from before. Count
        /// and decimals are clamped as their setters would, so the comparison uses the values that
        /// will actually be stored. This method only expires the layout and does not schedule a
        /// solution.
        /// </summary>
        public bool ApplyExternalSettings(
      int count,
      int decimals,
      decimal minimum,
      decimal maximum,
      List<double> values)
        {
            count = Math.Max(1, count);
            decimals = Math.Max(0, Math.Min(12, decimals));

            if (maximum <= minimum)
                maximum = minimum + 0.001m;

            bool changed =
                Count != count ||
                Decimals != decimals ||
                Minimum != minimum ||
                Maximum != maximum;

            Count = count;
            Decimals = decimals;
            Minimum = minimum;
            Maximum = maximum;

            if (values != null)
            {
                // Entries past the end of values repeat the last supplied value, and an empty list
                // yields the midpoint. Example: count 4 with values [1, 2] stores 1, 2, 2, 2
                // before clamping.
                for (int i = 0; i < count; i++)
                {
                    double candidate;

                    if (i < values.Count)
                    {
                        candidate = values[i];
                    }
                    else if (values.Count > 0)
                    {
                        candidate = values[values.Count - 1];
                    }
                    else
                    {
                        candidate = Convert.ToDouble(
                            (minimum + maximum) * 0.5m,
                            System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // NaN / Infinity는 안전한 중간값으로 대체
                    if (double.IsNaN(candidate) || double.IsInfinity(candidate))
                    {
                        candidate = Convert.ToDouble(
                            (minimum + maximum) * 0.5m,
                            System.Globalization.CultureInfo.InvariantCulture);
                    }

                    decimal converted;

                    // double → decimal 변환의 오버플로우까지 방지
                    try
                    {
                        converted = Convert.ToDecimal(
                            candidate,
                            System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (OverflowException)
                    {
                        // A double too large for decimal becomes the range end on its side of
                        // zero.
                        converted = candidate < 0
                            ? minimum
                            : maximum;
                    }

                    // 최종 범위 제한
                    if (converted < minimum)
                        converted = minimum;
                    else if (converted > maximum)
                        converted = maximum;

                    // Midpoints round away from zero here, while FixValueList and ValueAt use
                    // Math.Round's default mode.
                    converted = Math.Round(
                        converted,
                        decimals,
                        MidpointRounding.AwayFromZero);

                    // Slots past the old list end compare against decimal.MinValue, so appending a
                    // value normally counts as a change.
                    decimal current = i < _values.Count
                        ? _values[i]
                        : decimal.MinValue;

                    if (current != converted)
                        changed = true;

                    if (i < _values.Count)
                        _values[i] = converted;
                    else
                        _values.Add(converted);
                }

                if (_values.Count > count)
                {
                    _values.RemoveRange(count, _values.Count - count);
                    changed = true;
                }
            }
            else
            {
                // Without values, only padding or trimming the list counts as a change; any
                // clamping or rounding FixValueList applies to existing entries is not detected.
                int before = _values.Count;
                FixValueList();

                if (_values.Count != before)
                    changed = true;
            }

            if (changed && Attributes != null)
                Attributes.ExpireLayout();

            return changed;
        }
        /// <summary>
        /// "Edit..." is shown in bold. The three randomize items pass 1%, 10% and 100% of the range
        /// as the largest allowed move.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);

            GH_DocumentObject.Menu_AppendSeparator(menu);

            ToolStripMenuItem editItem =
                GH_DocumentObject.Menu_AppendItem(menu, "Edit...", OnEditClicked);

            editItem.Font = GH_FontServer.NewFont(editItem.Font, System.Drawing.FontStyle.Bold);

            GH_DocumentObject.Menu_AppendItem(menu, "Randomize 1%", OnRandomize1Clicked);
            GH_DocumentObject.Menu_AppendItem(menu, "Randomize 10%", OnRandomize10Clicked);
            GH_DocumentObject.Menu_AppendItem(menu, "Randomize 100%", OnRandomize100Clicked);
        }

        private void OnEditClicked(object sender, EventArgs e)
        {
            ShowEditor();
        }

        private void OnRandomize1Clicked(object sender, EventArgs e)
        {
            // Undo is recorded before Randomize changes the values, so the earlier values can be
            // restored.
            RecordUndoEvent("Randomize Gene Pool");
            Randomize(0.01);
        }

        private void OnRandomize10Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Randomize Gene Pool");
            Randomize(0.10);
        }

        private void OnRandomize100Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Randomize Gene Pool");
            Randomize(1.00);
        }

        public void ShowEditor()
        {
            using (GenpoolEditorForm form = new GenpoolEditorForm(
                Count,
                Decimals,
                Minimum,
                Maximum))
            {
                GH_WindowsFormUtil.CenterFormOnCursor(form, true);

                DialogResult result = form.ShowDialog(Grasshopper.Instances.DocumentEditor);
                if (result != DialogResult.OK)
                    return;

                // Undo is recorded only when the dialog returns OK, and before the new settings
                // are applied.
                RecordUndoEvent("Edit Gene Pool");
                UpdatePoolSettings(form.NewCount, form.NewDecimals, form.NewMinimum, form.NewMaximum);
            }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Reconciles the list first, so exactly Count indexed "Value" items are written after
            // the four settings.
            FixValueList();

            writer.SetDecimal("Minimum", Minimum);
            writer.SetDecimal("Maximum", Maximum);
            writer.SetInt32("Count", Count);
            writer.SetInt32("Decimals", Decimals);

            for (int i = 0; i < _values.Count; i++)
            {
                writer.SetDecimal("Value", i, _values[i]);
            }

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Settings are read first so the list can be sized and given defaults before the
            // stored values are read.
            _values.Clear();

            if (reader.ItemExists("Minimum"))
                Minimum = reader.GetDecimal("Minimum");

            if (reader.ItemExists("Maximum"))
                Maximum = reader.GetDecimal("Maximum");

            if (reader.ItemExists("Count"))
                Count = reader.GetInt32("Count");

            if (reader.ItemExists("Decimals"))
                Decimals = reader.GetInt32("Decimals");

            // Covers stored bounds that leave no range; for example, 5 and 5 become 5 and 5.001.
            if (Maximum <= Minimum)
                Maximum = Minimum + 0.001m;

            // Sizes the cleared list to Count, so the indexed assignments below stay in range.
            FixValueList();

            for (int i = 0; i < Count; i++)
            {
                // Each value starts at the midpoint before TryGetDecimal is asked for the stored
                // item at index i.
                decimal value = (Minimum + Maximum) * 0.5m;
                reader.TryGetDecimal("Value", i, ref value);
                _values[i] = Math.Round(ClampValue(value), Decimals);
            }

            return base.Read(reader);
        }
    }
}
