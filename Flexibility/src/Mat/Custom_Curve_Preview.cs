using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Display;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;

namespace Flexibility.Mat
{
    /// <summary>
    /// Previews curves using document linetypes and can bake them with the same colour and
    /// linetype.
    /// </summary>
    public class Custom_Curve_Preview : GH_Component
    {
        #region fields
        readonly List<(Curve curve, Color color, Linetype linetype, bool isTopMost)> _displayCurves = new List<(Curve curve, Color color, Linetype linetype, bool isTopMost)>();
        BoundingBox? _clippingBox;
        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Custom_Curve_Preview"/> class.
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Custom_Curve_Preview()
          : base("Custom Curve Preview", "CurvePrevTop", "Custom Curve Preview with TopMost option", "Flexibility", "Mat")
        {
        }

        #endregion

        #region GH_Component methods

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        public override BoundingBox ClippingBox
        {
            get
            {
                // The bounds are computed lazily and cached until ClearData resets them.
                if (!_clippingBox.HasValue)
                {
                    var bbox = BoundingBox.Empty;
                    foreach (var item in _displayCurves)
                        bbox.Union(item.curve.GetBoundingBox(false));
                    _clippingBox = bbox;
                }
                return _clippingBox.Value;
            }
        }

        public override void ClearData()
        {
            base.ClearData();
            _displayCurves.Clear(); // Explicitly clear our custom list
            _clippingBox = null;
        }

        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            // Colour and linetype come from the object, so each baked curve keeps its preview
            // colour and pattern even though the attributes object is shared.
            att.ColorSource = ObjectColorSource.ColorFromObject;
            att.LinetypeSource = ObjectLinetypeSource.LinetypeFromObject;
            foreach (var item in _displayCurves)
            {
                att.ObjectColor = item.color;
                att.SetCustomLinetype(item.linetype);
                var id = System.Guid.Empty;
                var ghcurve = new GH_Curve(item.curve);
                ghcurve.BakeGeometry(doc, att, ref id);
                if (id != System.Guid.Empty)
                    obj_ids.Add(id);
            }
        }

        /// <summary>
        /// Draws the wires of this component in the Rhino viewport.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Get RhinoDoc
            RhinoDoc doc = args.Viewport.ParentView?.Document ?? OnPingDocument()?.RhinoDocument;
            if (doc == null) return;

            // Not TopMost first
            foreach (var (curve, color, linetype, isTopMost) in _displayCurves)
            {
                if (isTopMost) continue; // Drawn in the next pass

                var displayColor = Attributes.Selected ? args.WireColour_Selected : color;

                // Curves whose linetype was not found in the document are drawn continuous.
                if (linetype == null) { args.Display.DrawCurve(curve, displayColor); continue; }

                // Use the linetype to get the pattern
                var pen = DisplayPen.FromLinetype(linetype, displayColor, doc.Linetypes.LinetypeScale);

                args.Display.DrawCurve(curve, pen);
            }

            // TopMost second
            var drawTopMost = false;
            // The try/finally makes sure depth testing is restored when a draw call throws, but
            // only after it was pushed.
            try
            {
                args.Display.PushDepthTesting(false);
                drawTopMost = true;
                foreach (var (curve, color, linetype, isTopMost) in _displayCurves)
                {
                    if (!isTopMost) continue; // Not drawn in the previous pass

                    var displayColor = Attributes.Selected ? args.WireColour_Selected : color;

                    if (linetype == null) { args.Display.DrawCurve(curve, displayColor); continue; }

                    // Use the linetype to get the pattern
                    var pen = DisplayPen.FromLinetype(linetype, displayColor, doc.Linetypes.LinetypeScale);

                    args.Display.DrawCurve(curve, pen);
                }
            }
            finally
            {
                if (drawTopMost)
                    args.Display.PopDepthTesting();
            }
        }

        #endregion

        #region IGH_Component methods

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curves to draw", GH_ParamAccess.item);
            pManager.AddParameter(new Param_ModelLinetype(), "Linetype", "L", "The Rhino model linetype used to draw the curves", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddColourParameter("Colour", "Col", "The colour used to draw the curves", GH_ParamAccess.item, Color.Black);
            pManager.AddBooleanParameter("TopMost", "Top", "If true, draw curves above all geometry", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) return;
            ModelLinetype modelLinetype = null;
            DA.GetData(1, ref modelLinetype);
            Color col = Color.Black;
            DA.GetData(2, ref col);
            bool isTopMost = false;
            DA.GetData(3, ref isTopMost);

            Linetype actualLinetype = null;
            // The linetype is resolved by name in the active document, which can differ from the
            // document drawn or baked into.
            if (modelLinetype != null && RhinoDoc.ActiveDoc != null)
                actualLinetype = RhinoDoc.ActiveDoc.Linetypes.FindName(modelLinetype.Name);

            _displayCurves.Add((crv, col, actualLinetype, isTopMost));
        }

        /// <summary>
        /// Returns the Icon (24x24 pixels) for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Custom_Curve_Preview;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("711926B6-9A58-45C0-BDCC-ABDCE8EFED09"); }
        }
        #endregion
    }
}
