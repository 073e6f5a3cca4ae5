using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace Flexibility.Mat
{
    /// <summary>
    /// Previews each geometry item in its own colour, optionally drawn over all other objects, and
    /// outputs the coloured items.
    /// </summary>
    public class Custom_Preview : GH_Component
    {
        // struct to hold geometry and colour together
        public struct GH_CustomPreviewItem
        {
            public IGH_PreviewData Geometry;
            public System.Drawing.Color Colour;
        }

        private bool _topMost;
        private List<object> previousG; // Stores last seen geometry
        private List<System.Drawing.Color> previousC; // Stores last seen colors
        private List<GH_CustomPreviewItem> _items = new List<GH_CustomPreviewItem>();

        public Custom_Preview()
          : base("Custom Preview", "Custom Preview",
            "Flexibility\n\f Custom preview with transparenc",
            "Flexibility", "Mat")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Geometry", "G", "The geometry to preview", GH_ParamAccess.list);
            pManager.AddColourParameter("Color", "C", "The color of the geometry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("TopMost", "T", "Draw on top", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Output", "O", "Decorated geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Fetch inputs
            var geometry = new List<object>();
            var colors = new List<System.Drawing.Color>();
            bool topMost = false;

            if (!DA.GetDataList(0, geometry)) { _items.Clear(); previousG = null; return; }
            if (!DA.GetDataList(1, colors)) { _items.Clear(); previousG = null; return; }
            if (!DA.GetData(2, ref topMost)) return;

            // Stored on the instance because the draw overrides run outside SolveInstance and read
            // it there.
            _topMost = topMost;

            // Check if inputs have changed
            if (AreListsEqual(previousG, geometry) && AreListsEqual(previousC, colors))
            {
                // Inputs haven't changed, reuse the last computed output
                DA.SetDataList(0, _items);
                return;
            }

            // Update stored inputs
            previousG = new List<object>(geometry);
            previousC = new List<System.Drawing.Color>(colors);

            // Extend the color list if it is shorter than the geometry list
            _items.Clear();
            for (int i = 0; i < geometry.Count; i++)
            {
                // When colors is shorter than geometry, items past its end take the last colour;
                // an empty colour list would make the index -1, but GetDataList failing on no data
                // returns before this point.
                int colorIndex = Math.Min(i, colors.Count - 1); // Reuse last color if needed
                // Null geometry entries are dropped, so the output can be shorter than the
                // geometry input and item positions may shift against their inputs.
                if (geometry[i] != null && colors[colorIndex] != null)
                {
                    var customItem = new GH_CustomPreviewItem
                    {
                        Geometry = GH_Convert.ToGeometricGoo(geometry[i]) as IGH_PreviewData,
                        Colour = System.Drawing.Color.FromArgb(colors[colorIndex].A, //A is ignored if the conversion to drawing.material is not with an opacity option. Or if the preview colour setting in GH is different from sketch
                            colors[colorIndex].R,
                            colors[colorIndex].G,
                            colors[colorIndex].B) // fix for colors with 255 transparency, that doesnt show in preview unless arranged like this
                    };
                    _items.Add(customItem);
                }
            }

            DA.SetDataList(0, _items);
        }

        /// <summary>
        /// Null on either side counts as unequal, which forces a full rebuild on the first solve
        /// when nothing is stored yet.
        /// </summary>
        private bool AreListsEqual<T>(List<T> list1, List<T> list2)
        {
            // Handle nulls: treat null lists as unequal to non-null lists
            if (list1 == null || list2 == null || list1.Count != list2.Count)
                return false;

            for (int i = 0; i < list1.Count; i++)
            {
                // Uses each element's own Equals, so geometry goo that lacks value equality
                // compares by reference and counts as changed when recomputed upstream.
                if (!Equals(list1[i], list2[i]))
                    return false;
            }
            return true;
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (_items == null) return;

            foreach (var item in _items)
            {
                // Mesh wires are skipped unless the Grasshopper mesh edge preview setting is on,
                // matching how other components preview meshes.
                if (item.Geometry == null || (item.Geometry is GH_Mesh && !Grasshopper.CentralSettings.PreviewMeshEdges))
                {
                    continue;
                }

                // Wrap the colour in GH_PreviewWireArgs
                var wireArgs = new GH_PreviewWireArgs(
                    args.Viewport,
                    args.Display,
                    item.Colour, // Use the custom colour
                    args.DefaultCurveThickness // Thickness
                );

                // Respect TopMost setting
                if (_topMost)
                    args.Display.PushDepthTesting(false);

                item.Geometry.DrawViewportWires(wireArgs);

                if (_topMost)
                    args.Display.PopDepthTesting();
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (_items == null) return;

            foreach (var item in _items)
            {
                if (item.Geometry == null) continue;

                // Wrap the colour in DisplayMaterial
                var material = new DisplayMaterial(item.Colour);

                // Wrap the colour in GH_PreviewMeshArgs
                var meshArgs = new GH_PreviewMeshArgs(
                    args.Viewport,
                    args.Display,
                    material, // Use the wrapped colour
                    args.MeshingParameters // Pass meshing parameters
                );

                // Respect TopMost setting
                if (_topMost)
                    args.Display.PushDepthTesting(false);

                item.Geometry.DrawViewportMeshes(meshArgs);

                if (_topMost)
                    args.Display.PopDepthTesting();
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Custom_preview_;

        /// <summary>
        /// Identifies this component in saved documents; changing it breaks loading of existing
        /// definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("DEADBEEF-0000-0000-0000-C0FFEEBADBAB");
    }
}
