/*
 * Grasshopper preview component that wraps a curve with a colour, stroke width, document linetype,
 * draw-on-top flag and arrow sizes into an ArrowCurveDisplayItem, which is its only output. The
 * Pattern Style input holds a linetype index. Its dropdown is rebuilt from the active document's
 * linetype table when inputs are registered and again on every solve. Each solve can also change
 * the document-wide linetype scale.
 */
using Grasshopper.Kernel;
using System;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;
using Rhino;
using Flexibility.Properties;
using Flexibility.arch.Items;
using AldaLix;
using Grasshopper.Kernel.Parameters;
using System.Security.AccessControl;
using Rhino.DocObjects;

namespace Flexibility.View
{
    public class Curve_Display_Item_ : Component_BaseDisplayItem
    {
        /// <summary>
        /// Kept as a field so UpdateNamedValue can refill the Pattern Style dropdown after
        /// registration.
        /// </summary>
        private Param_Integer _lineType = null;
        public Curve_Display_Item_()
            : base("CurvePreview+", "CurvePrv", "Merged preview component for curves with advanced attributes. Includes 3 components from ArchVision (LGPL-3.0).")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Hiding the curve input turns off that parameter's own preview of the raw curve.
            var crv = (Param_Curve)pManager[pManager.AddCurveParameter("Target Curve", "Crv", "The curve geometry to render", GH_ParamAccess.item)];
               crv.Hidden = true;

            pManager.AddColourParameter("Render Colour", "Col", "The main colour applied to the curve when displayed",
     GH_ParamAccess.item, Color.Black);

            pManager.AddNumberParameter("Stroke Width", "W", "Thickness of the curve's drawn line",
     GH_ParamAccess.item, 2);

            // The default -1 matches the first dropdown entry added by UpdateNamedValue.
            _lineType = (Param_Integer)pManager[pManager.AddIntegerParameter("Pattern Style", "Pat", "The dash or pattern style for the curve line",
              GH_ParamAccess.item, -1)];

            UpdateNamedValue();

            pManager.AddBooleanParameter("Draw On Top", "Top", "If enabled, displays the curve above other scene objects",
     GH_ParamAccess.item, false);


            pManager.AddNumberParameter("Start Arrow Size", "SArr", "Size of the arrow at the curve's start point (-1 disables)",
     GH_ParamAccess.item, -1);

            pManager.AddNumberParameter("End Arrow Size", "EArr", "Size of the arrow at the curve's end point (-1 disables)",
     GH_ParamAccess.item, -1);

            pManager.AddNumberParameter("Lscale", "Lts", "Set LineType Scale", GH_ParamAccess.item, 0.1555);

            // Only the Lscale input is optional. When it is empty, S keeps its local default of
            // 0.15.
            pManager[7].Optional = true;

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve crv = null;
            Color c = Color.Black;
            double w = 2;
            int n = -1;
            bool top = false;

            double sa = -1;
            double ea = -1;

            // Without a curve the solve stops before any output or scale change is made.
            if (!DA.GetData(0, ref crv)) return;
            DA.GetData(1, ref c);
            DA.GetData(2, ref w);
            DA.GetData(3, ref n);
            DA.GetData(4, ref top);

            DA.GetData(5, ref sa);
            DA.GetData(6, ref ea);

            var lt = RhinoDoc.ActiveDoc.Linetypes.FindIndex(n);
            this.Message = lt?.Name ?? "Default";

            int _top = top ? 1 : 0;


            // FindIndex gives the linetype object for the chosen index, or null when there is
            // none. The message then falls back to "Default", and the null is passed on to the
            // display attribute.
            var linetype = RhinoDoc.ActiveDoc.Linetypes.FindIndex(n);
            this.Message = linetype?.Name ?? "Default";

            var displayAttr = new CurveDisplayAttribute(c, (float)w, linetype, top);
            // sa and ea are the start and end arrow sizes; per the input descriptions, -1 turns an
            // arrow off.
            var cvItem = new ArrowCurveDisplayItem(this, crv, displayAttr, sa, ea);

            DA.SetData(0, cvItem);

            // Keep dropdown list fresh when linetypes exist
            UpdateNamedValue();
            double S = 0.15;
            DA.GetData(7, ref S);


            var doc = RhinoDoc.ActiveDoc;
            double currentScale = doc.Linetypes.LinetypeScale;  // current display scale

            // The document scale is written only for values above this small positive threshold
            // that differ from the current scale. Zero and negative values are therefore ignored,
            // and an unchanged value leaves the document untouched. Any write applies to every
            // linetype display in the document, not just this curve.
            if (S > 0.0000000149011611938477 && S != currentScale)
            {
                doc.Linetypes.LinetypeScale = S;
            }
        }

        private void UpdateNamedValue()
        {
   

            if (_lineType == null) return;
            // Clearing first keeps entries from piling up across repeated solves.
            _lineType.ClearNamedValues();

            // Index -1 is listed first, under the name that FindIndex returns for it.
            _lineType.AddNamedValue(RhinoDoc.ActiveDoc.Linetypes.FindIndex(-1).Name, -1);

            foreach (Linetype lt in RhinoDoc.ActiveDoc.Linetypes)
            {
                // Linetypes with no index or no name are left out of the dropdown.
                if (lt.HasIndex && lt.HasName)
                {
                    _lineType.AddNamedValue(lt.Name,lt.Index);
                }
            
            }
        }
        // Overrides
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override Bitmap Icon
        {
            get { return Resources.FCurve_Display_Item; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("0E485E6C-CB87-47CE-8659-4A5AB5A5EA68"); }
        }
    }
}
