/*
 * Draws the gene pool component as a header followed by one slider row per value, and turns mouse
 * input on those rows into value edits on the owning component. Layout computes and caches three
 * rectangles per row (the whole row, the index cell and the slider track) and re-pins the
 * parameter grips. Render and the mouse handlers read only those cached lists, so they reflect the
 * most recent layout. A left press on a row starts a drag that updates the value on every move
 * until release, while a double-click opens the single-value dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Flexibility.action
{
    public class GenpoolAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// The minimum component width; a narrower header is widened to this.
        /// </summary>
        private const float ComponentWidth = 190.0f;
        private const float RowHeight = 24.0f;
        private const float RowGap = 2.0f;
        private const float SidePadding = 5.0f;
        private const float BottomPadding = 5.0f;
        private const float TrackPadding = 4.0f;
        /// <summary>
        /// Also the side length of each parameter grip's hit box and the margin left free at the
        /// right of every row.
        /// </summary>
        private const float ParameterBoundsSize = 10.0f;

        private const float IndexColumnWidth = 30.0f;
        private const float IndexSliderGap = 6.0f;
        private const float SliderRightPadding = 6.0f;
        /// <summary>
        /// Set by a left press on a row and cleared on release or double-click; _activeGeneIndex
        /// holds the dragged row, or -1 when there is none.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Parallel lists indexed by gene, rebuilt on every Layout.
        /// </summary>
        private readonly List<RectangleF> _geneBounds = new List<RectangleF>();
        private readonly List<RectangleF> _indexBounds = new List<RectangleF>();
        private readonly List<RectangleF> _sliderBounds = new List<RectangleF>();

        private int _activeGeneIndex = -1;

        public GenpoolAttributes(Genpool owner) : base(owner)
        {
        }

        private Genpool GenpoolOwner
        {
            get { return Owner as Genpool; }
        }

        /// <summary>
        /// Worked example at the minimum width of 190: each row starts 5 in and spans 180, the
        /// index cell is 30 wide, and the slider starts 41 in and is 132 wide and 16 tall. With
        /// Count 10 the rows take 10 × 24 + 9 × 2 = 258, plus a gap of 2 above and padding of 5
        /// below.
        /// </summary>
        protected override void Layout()
        {
            // base.Layout sizes the standard header first; its inner bounds become the header area
            // that sits above the rows.
            base.Layout();

            Genpool owner = GenpoolOwner;

            if (owner == null)
                return;

            _geneBounds.Clear();
            _indexBounds.Clear();
            _sliderBounds.Clear();

            RectangleF inner = m_innerBounds;

            float width = Math.Max(inner.Width, ComponentWidth);

            float rowTop = inner.Bottom + RowGap;

            float rowsHeight = owner.Count > 0
                ? owner.Count * RowHeight + (owner.Count - 1) * RowGap
                : 0.0f;

            // Bounds covers the header and the rows, while m_innerBounds is reset to the header
            // alone at the widened width.
            Bounds = new RectangleF(
                inner.X,
                inner.Y,
                width,
                inner.Height + RowGap + rowsHeight + BottomPadding);

            m_innerBounds = new RectangleF(
                inner.X,
                inner.Y,
                width,
                inner.Height);

            float rowLeft = Bounds.X + SidePadding;

            float rowWidth = Bounds.Width - ParameterBoundsSize;

            for (int i = 0; i < owner.Count; i++)
            {
                float top = rowTop + i * (RowHeight + RowGap);

                RectangleF rowBounds = new RectangleF(
                    rowLeft,
                    top,
                    rowWidth,
                    RowHeight);

                RectangleF indexBounds = new RectangleF(
                    rowBounds.X,
                    rowBounds.Y,
                    IndexColumnWidth,
                    rowBounds.Height);

                float sliderLeft = indexBounds.Right + IndexSliderGap;

                float sliderWidth = rowBounds.Right - sliderLeft - SliderRightPadding;

                // The width has a floor of ParameterBoundsSize, so a narrow row still gets a
                // positive track width.
                RectangleF sliderBounds = new RectangleF(
                    sliderLeft,
                    rowBounds.Y + TrackPadding,
                    Math.Max(ParameterBoundsSize, sliderWidth),
                    rowBounds.Height - TrackPadding * 2.0f);


                _geneBounds.Add(rowBounds);
                _indexBounds.Add(indexBounds);
                _sliderBounds.Add(sliderBounds);
            }

            // Runs after Bounds is final, because output grips sit on its right edge.
            UpdateParameterAttributes(m_innerBounds);
        }
        /// <summary>
        /// Pins every input grip to the left edge and every output grip to the right edge,
        /// vertically centered on the header rather than on the whole body, so wires attach beside
        /// the title instead of partway down the rows.
        /// </summary>
        private void UpdateParameterAttributes(RectangleF headerBounds)
        {
            Genpool owner = GenpoolOwner;

            if (owner == null)
                return;

            // Header text 높이에 연결점을 맞춤
            float headerCenterY =
                headerBounds.Top +
                headerBounds.Height * 0.5f;

            float hitPadding = 5.0f;

            foreach (IGH_Param inputParam in owner.Params.Input)
            {
                if (inputParam.Attributes == null)
                    continue;

                PointF pivot = new PointF(
                    Bounds.Left,
                    headerCenterY);

                inputParam.Attributes.Pivot = pivot;

                // The hit box is 10 square with its corner 5 up and 5 left of the pivot, so it is
                // centered on the pivot.
                inputParam.Attributes.Bounds = new RectangleF(
                    pivot.X - hitPadding,
                    pivot.Y - hitPadding,
                    ParameterBoundsSize,
                    ParameterBoundsSize);
            }

            foreach (IGH_Param outputParam in owner.Params.Output)
            {
                if (outputParam.Attributes == null)
                    continue;

                PointF pivot = new PointF(
                    Bounds.Right,
                    headerCenterY);

                outputParam.Attributes.Pivot = pivot;

                outputParam.Attributes.Bounds = new RectangleF(
                    pivot.X - hitPadding,
                    pivot.Y - hitPadding,
                    ParameterBoundsSize,
                    ParameterBoundsSize);
            }
        }

        /// <summary>
        /// Wires are drawn by the base class. On the Objects channel the base body is drawn first
        /// and the rows are painted over it; every other channel draws nothing.
        /// </summary>
        protected override void Render(
            GH_Canvas canvas,
            System.Drawing.Graphics graphics,
            GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
            {
                base.Render(canvas, graphics, channel);
                return;
            }

            if (channel != GH_CanvasChannel.Objects)
                return;

            base.Render(canvas, graphics, channel);

            Genpool owner = GenpoolOwner;

            if (owner == null)
                return;

            // Loops over the cached layout rather than owner.Count, so a change to Count shows
            // only after the next Layout.
            for (int i = 0; i < _geneBounds.Count; i++)
            {
                DrawGeneSlider(graphics, owner, i);
            }
        }

        private void DrawGeneSlider(
            System.Drawing.Graphics graphics,
            Genpool owner,
            int index)
        {
            RectangleF rowBounds = _geneBounds[index];
            RectangleF indexBounds = _indexBounds[index];
            RectangleF sliderBounds = _sliderBounds[index];

            // ValueAt also reconciles the owner's list, and throws if this index is no longer
            // below the owner's Count.
            decimal value = owner.ValueAt(index);
            decimal range = owner.Maximum - owner.Minimum;

            // Example: range 0..100 and value 25 give 0.25, so the fill covers 33 of a 132-wide
            // track.
            double normalized = range == 0.0m
                ? 0.0
                : (double)((value - owner.Minimum) / range);

            normalized = Math.Max(0.0, Math.Min(1.0, normalized));

            float fillWidth = sliderBounds.Width * (float)normalized;

            RectangleF fillBounds = new RectangleF(
                sliderBounds.X,
                sliderBounds.Y,
                fillWidth,
                sliderBounds.Height);

            // The dragged row is drawn lighter than idle rows while the drag lasts.
            Color rowColor =
                index == _activeGeneIndex && _isDragging
                    ? Color.FromArgb(80, 80, 80)
                    : Color.FromArgb(52, 52, 52);

            using (SolidBrush rowBrush = new SolidBrush(rowColor))
            {
                graphics.FillRectangle(rowBrush, rowBounds);
            }

            using (Pen rowPen = new Pen(Color.FromArgb(125, 125, 125)))
            {
                graphics.DrawRectangle(
                    rowPen,
                    rowBounds.X,
                    rowBounds.Y,
                    rowBounds.Width,
                    rowBounds.Height);
            }
            using (SolidBrush indexBrush = new SolidBrush(
       Color.FromArgb(42, 42, 42)))
            {
                graphics.FillRectangle(indexBrush, indexBounds);
            }

            using (Pen separatorPen = new Pen(
                Color.FromArgb(115, 115, 115)))
            {
                graphics.DrawLine(
                    separatorPen,
                    indexBounds.Right,
                    rowBounds.Top + 2.0f,
                    indexBounds.Right,
                    rowBounds.Bottom - 2.0f);
            }

            using (SolidBrush emptyBrush = new SolidBrush(
                Color.FromArgb(229, 189, 211)))
            {
                graphics.FillRectangle(emptyBrush, sliderBounds);
            }

            if (fillBounds.Width > 0)
            {
                using (SolidBrush fillBrush = new SolidBrush(
                    Color.FromArgb(246, 83, 171)))
                {
                    graphics.FillRectangle(fillBrush, fillBounds);
                }
            }

            using (Pen borderPen = new Pen(Color.FromArgb(125, 125, 125)))
            {
                graphics.DrawRectangle(
                    borderPen,
                    sliderBounds.X,
                    sliderBounds.Y,
                    sliderBounds.Width,
                    sliderBounds.Height);
            }

            // The knob line sits at the end of the fill and is kept inside the track.
            float knobX =
                sliderBounds.X + fillWidth;

            knobX = Math.Max(
                sliderBounds.Left,
                Math.Min(
                    sliderBounds.Right,
                    knobX));

            using (Pen knobPen = new Pen(
                Color.FromArgb(235, 235, 235),
                2.0f))
            {
                graphics.DrawLine(
                    knobPen,
                    knobX,
                    sliderBounds.Top,
                    knobX,
                    sliderBounds.Bottom);
            }

            string indexText = index.ToString();
            // Shows exactly Decimals places, for example "25.00" for 2. The text is inset 6 on
            // each side of the track and ends in an ellipsis when it does not fit.
            string valueText = value.ToString("F" + owner.Decimals);

            using (SolidBrush textBrush = new SolidBrush(Color.White))
            using (StringFormat indexFormat = new StringFormat())
            using (StringFormat valueFormat = new StringFormat())
            {
                indexFormat.Alignment = StringAlignment.Center;
                indexFormat.LineAlignment = StringAlignment.Center;

                valueFormat.Alignment = StringAlignment.Near;
                valueFormat.LineAlignment = StringAlignment.Center;
                valueFormat.Trimming = StringTrimming.EllipsisCharacter;

                RectangleF valueTextBounds = new RectangleF(
                    sliderBounds.X + 6.0f,
                    rowBounds.Y,
                    Math.Max(1.0f, sliderBounds.Width - 12.0f),
                    rowBounds.Height);

                graphics.DrawString(
                    indexText,
                    GH_FontServer.Standard,
                    textBrush,
                    indexBounds,
                    indexFormat);

                graphics.DrawString(
                    valueText,
                    GH_FontServer.Standard,
                    textBrush,
                    valueTextBounds,
                    valueFormat);
            }
        }

        public override GH_ObjectResponse RespondToMouseDown(
            GH_Canvas sender,
            GH_CanvasMouseEvent e)
        {
            // Only a left press inside a row is handled here; anything else is passed to the base
            // class.
            if (e.Button != MouseButtons.Left)
                return base.RespondToMouseDown(sender, e);

            int geneIndex = FindGeneIndex(e.CanvasLocation);

            if (geneIndex < 0)
                return base.RespondToMouseDown(sender, e);

            Genpool owner = GenpoolOwner;

            if (owner == null)
                return GH_ObjectResponse.Ignore;

            // Undo is recorded once, at the press, so a whole drag undoes as one step. The value
            // then jumps to the pressed position at once.
            owner.RecordUndoEvent("Change Gene Value");

            _activeGeneIndex = geneIndex;
            _isDragging = true;

            UpdateGeneFromMouse(geneIndex, e.CanvasLocation.X);

            sender.Refresh();

            return GH_ObjectResponse.Handled;
        }

        /// <summary>
        /// During a drag, every move sets the value from the cursor and returns Capture. Moves keep
        /// updating the active row even when the cursor leaves it, and an X position beyond the
        /// track pins the value to a range end.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseMove(
            GH_Canvas sender,
            GH_CanvasMouseEvent e)
        {
            if (!_isDragging ||
                _activeGeneIndex < 0 ||
                _activeGeneIndex >= _sliderBounds.Count)
            {
                return base.RespondToMouseMove(sender, e);
            }

            UpdateGeneFromMouse(_activeGeneIndex, e.CanvasLocation.X);

            sender.Refresh();

            return GH_ObjectResponse.Capture;
        }

        /// <summary>
        /// Applies one last update at the release position, then clears the drag state and returns
        /// Release.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseUp(
            GH_Canvas sender,
            GH_CanvasMouseEvent e)
        {
            if (!_isDragging)
                return base.RespondToMouseUp(sender, e);

            if (_activeGeneIndex >= 0 &&
                _activeGeneIndex < _sliderBounds.Count)
            {
                UpdateGeneFromMouse(_activeGeneIndex, e.CanvasLocation.X);
            }

            _isDragging = false;
            _activeGeneIndex = -1;

            sender.Refresh();

            return GH_ObjectResponse.Release;
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(
            GH_Canvas sender,
            GH_CanvasMouseEvent e)
        {
            if (e.Button != MouseButtons.Left)
                return base.RespondToMouseDoubleClick(sender, e);

            int geneIndex = FindGeneIndex(e.CanvasLocation);

            if (geneIndex < 0)
                return base.RespondToMouseDoubleClick(sender, e);

            Genpool owner = GenpoolOwner;

            if (owner == null)
                return GH_ObjectResponse.Ignore;

            // Clears any drag state before the modal dialog opens, so no drag is left active when
            // it closes.
            _isDragging = false;
            _activeGeneIndex = -1;

            owner.EditGeneAtIndex(geneIndex);

            sender.Refresh();

            return GH_ObjectResponse.Handled;
        }

        /// <summary>
        /// Returns the first row that contains the point, or -1; rows are separated by RowGap, so
        /// they do not overlap.
        /// </summary>
        private int FindGeneIndex(PointF canvasLocation)
        {
            for (int i = 0; i < _geneBounds.Count; i++)
            {
                if (_geneBounds[i].Contains(canvasLocation))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Converts the cursor X into 0..1 across the slider track. Example: X = 107 on a track
        /// starting at 41 and 132 wide gives 0.5. Positions left or right of the track pin to 0 or
        /// 1, and a track of zero width maps to 0.
        /// </summary>
        private void UpdateGeneFromMouse(int geneIndex, float mouseX)
        {
            Genpool owner = GenpoolOwner;

            if (owner == null ||
                geneIndex < 0 ||
                geneIndex >= _sliderBounds.Count)
            {
                return;
            }

            RectangleF sliderBounds = _sliderBounds[geneIndex];

            double normalized = sliderBounds.Width <= 0.0f
                ? 0.0
                : (mouseX - sliderBounds.Left) / sliderBounds.Width;

            normalized = Math.Max(0.0, Math.Min(1.0, normalized));

            owner.SetValueFromNormalizedPosition(
                geneIndex,
                normalized);
        }
    }
}
