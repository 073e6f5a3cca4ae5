/*
 * Attributes for a Make2dC component that draw a "Compute"/"Done" button below it while its
 * AutoCompute is off. Layout grows the component's bounds to include the button, and Render and
 * the mouse handlers swap the original bounds back in around each base call. That way the standard
 * drawing and hit-testing only see the component's own box. A click on the button while
 * AwaitingTrigger is set turns on ComputeOverride and expires the solution to force a recompute.
 */
using System;
using System.Drawing;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace ZalmeRel
{
    // an attribute class that adds a trigger button below the component for computing on demand
    // use this as the Attribute property to a Make2dC instance
    public class Make2DComponentAttributes : GH_ComponentAttributes
    {
        /// <summary>
        /// The component whose AutoCompute, AwaitingTrigger and ComputeOverride drive the button.
        /// </summary>
        readonly Flexibility.View.Make2dC _comp;

        /// <summary>
        /// Bounds produced by the base layout, without the button.
        /// </summary>
        RectangleF _baseBounds;
        /// <summary>
        /// Base bounds united with the button area. This is the value Bounds holds between calls.
        /// </summary>
        RectangleF _thisBounds;
        /// <summary>
        /// Button rectangle. A height of 0 means no button is drawn and clicks there are not
        /// intercepted.
        /// </summary>
        RectangleF _trigBounds;

        public Make2DComponentAttributes(Flexibility.View.Make2dC component) : base(component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            _comp = component;
        }

        protected override void Layout()
        {
            base.Layout();
            _baseBounds = Bounds; // base layout bounds, no trigger

            _thisBounds = Bounds;

            // Placed 5 units below the component at full width, with zero height unless the button
            // is needed.
            _trigBounds = new RectangleF(Bounds.X, Bounds.Bottom +5f, Bounds.Width, 0);

            // the button is only shown when auto compute is off
            if (!_comp.AutoCompute)
                _trigBounds.Height = 22;

            // When the height is 0 the union leaves the bounds unchanged.
            _thisBounds = RectangleF.Union(Bounds, _trigBounds);
            // update our total widget bounds
            this.Bounds = _thisBounds;
        }

        protected override void Render(GH_Canvas canvas,
            Graphics graphics, GH_CanvasChannel channel)
        {
            // The base renderer would otherwise draw the component box stretched over the button
            // area.
            Bounds = _baseBounds; // restore base bounds before render
            base.Render(canvas, graphics, channel);
            Bounds = _thisBounds; // restore full bounds

            // The button is drawn only during the Wires channel pass.
            if (channel == GH_CanvasChannel.Wires &&
                _trigBounds.Height > 0)
            {
                string lbl = "Done";
                GH_Palette plt = GH_Palette.Normal;
                // "Compute" with a warning colour means a result is pending, and otherwise the
                // button reads "Done".
                if (_comp.AwaitingTrigger)
                {
                    lbl = "Compute";
                    plt = GH_Palette.Warning;
                }
                GH_Capsule cap = GH_Capsule.CreateTextCapsule(
                    _trigBounds, _trigBounds, plt, lbl);
                cap.Render(graphics, Selected, _comp.Locked, _comp.Hidden);
            }
        }

          //----------------------------------------
         // MOUSE OVERRIDES - need to be careful
        //   to switch to base bounds before compute

        public override GH_ObjectResponse RespondToMouseDoubleClick(
            GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Bounds = _baseBounds;
            var ret = base.RespondToMouseDoubleClick(sender, e);
            Bounds = _thisBounds;
            return ret;
        }
        public override GH_ObjectResponse RespondToMouseDown(
            GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Any click inside the button is marked Handled, even when no computation is pending,
            // so it never reaches the base selection or drag handling.
            if (_trigBounds.Height > 0 && _trigBounds.Contains(e.CanvasLocation))
            {
                if (_comp.AwaitingTrigger)
                {
                    // ExpireSolution(true) recomputes right away with ComputeOverride set.
                    _comp.ComputeOverride = true;
                    _comp.ExpireSolution(true);
                }
                return GH_ObjectResponse.Handled;
            }
            Bounds = _baseBounds;
            var ret = base.RespondToMouseDown(sender, e);
            Bounds = _thisBounds;
            return ret;
        }
        public override GH_ObjectResponse RespondToMouseMove(
            GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Bounds = _baseBounds;
            var ret = base.RespondToMouseMove(sender, e);
            Bounds = _thisBounds;
            return ret;
        }
        public override GH_ObjectResponse RespondToMouseUp(
            GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Bounds = _baseBounds;
            var ret = base.RespondToMouseUp(sender, e);
            Bounds = _thisBounds;
            return ret;
        }
    }
}
