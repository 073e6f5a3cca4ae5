/*
 * Grasshopper component that turns a Rhino view's camera by a set angle, left/right or up/down, on
 * each solve where Run is true. BeforeSolveInstance caches whether the angle input is in degrees.
 * SolveInstance then collects the input geometry as RhinoCommon objects, reads the other inputs
 * and picks the named or active view. It converts the angle to radians when needed and calls
 * KeyboardRotate. The view is redrawn on every solve that finds a view, rotated or not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.View
{
    public class RotateCamera : GH_Component
    {
        /// <summary>
        /// Set in BeforeSolveInstance from the angle input's degree toggle, so SolveInstance knows
        /// whether the number must be converted to radians.
        /// </summary>
        private bool _degreesTol;
        public RotateCamera() : base("Rotate Camera", "RotateCamera", "Flexibility\n\u000C RotateCamera", "Flexibility", "View") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Run", "Run", "Run", GH_ParamAccess.item, false);
            pManager.AddTextParameter("ViewportNames", "VNames", "ViewportNames\n if no name The ActiveView will be View", GH_ParamAccess.item);
            pManager.AddNumberParameter("angleRotation", "angleR?", "angleRotation", GH_ParamAccess.item, 2.5);
            pManager.AddBooleanParameter("Top?Left?", "Top?Left?", "if true Rotate Left/Right else Top/bottom", GH_ParamAccess.item, true);
            pManager[2].Optional = true;
            Param_Number d = (Param_Number)pManager[3];
            // Marking the number as an angle gives it a degrees/radians option in the UI, and its
            // UseDegrees flag is what fills _degreesTol.
            d.AngleParameter = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }
        protected override void BeforeSolveInstance()
        {
            _degreesTol = ((Param_Number)Params.Input[3]).UseDegrees;
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            double angle = 2.8888888888888;
            var Geometry = new List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();
            // With no geometry the solve ends here, so the view is neither rotated nor redrawn.
            if (!da.GetDataList(0, Geometry)) return;
            var geometry = new List<GeometryBase>();
            foreach (var geo in Geometry)
            {
                // Wraps each input as RhinoCommon geometry: circles, rectangles, arcs and lines
                // become NURBS curves, boxes become Breps and points become Point objects. Any
                // other goo type is dropped without a message.
                switch (geo)
                {
                    case Grasshopper.Kernel.Types.GH_Circle p:
                        geometry.Add(p.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Rectangle p:
                        geometry.Add(p.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Arc p:
                        geometry.Add(p.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Line p:
                        geometry.Add(p.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Box p:
                        geometry.Add(p.Value.ToBrep());
                        break;
                    case Grasshopper.Kernel.Types.GH_Surface p:
                        geometry.Add(p.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_Point p:
                        geometry.Add(new Rhino.Geometry.Point(p.Value));
                        break;
                    case Grasshopper.Kernel.Types.GH_Curve p:
                        geometry.Add(p.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_Mesh p:
                        geometry.Add(p.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_Brep p:
                        geometry.Add(p.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_SubD p:
                        geometry.Add(p.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_Extrusion p:
                        geometry.Add(p.Value);
                        break;
                }
            }
            var doc = Rhino.RhinoDoc.ActiveDoc;
            var run = false;
            string viewport = "";
            var angleginput = 0.0;
            var toporleft = false;
            da.GetData(1, ref run);
            // GetData returns false when the optional name input is empty, which keeps the active
            // view.
            var names = da.GetData(2, ref viewport);
            da.GetData(3, ref angleginput);
            da.GetData(4, ref toporleft);
            var currentView = doc.Views.ActiveView;
            // The true argument makes the name match case-sensitive; a miss gives null and leads
            // to the warning below.
            if (names) currentView = Rhino.RhinoDoc.ActiveDoc.Views.Find(viewport, true);
            if (currentView == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No viewport found with the given name."); return; }
            // Each solve with Run true turns the camera again, so the rotation adds up across
            // solutions.
            if (run)
            {
                // For example, 90 with degrees on becomes about 1.5708 radians; with degrees off,
                // the default 2.5 is passed on as radians unchanged.
                angle = _degreesTol ? Rhino.RhinoMath.ToRadians(angleginput) : angleginput;
                // True turns left/right, false turns up/down.
                currentView.ActiveViewport.KeyboardRotate(toporleft, angle);
            }
            currentView.Redraw();
        }
        /// <summary>
        /// Unions the quick box of each item into an unset box; passing false asks for the faster,
        /// possibly looser box. An empty list returns BoundingBox.Unset.
        /// </summary>
        private BoundingBox bbx(List<GeometryBase> geometry)
        {
            var geome = geometry;
            BoundingBox bbx = BoundingBox.Unset;
            BoundingBox m_bbox = BoundingBox.Unset;
            for (int i = 0; i < geome.Count; i++)
            {
                bbx = geome[i].GetBoundingBox(false);
                m_bbox.Union(bbx);
            }
            return m_bbox;
        }
        protected override Bitmap Icon => Properties.Resources.RotateCamera;

        public override Guid ComponentGuid => new Guid("A224BEA6-85B8-4DC1-B666-2A12694EA561");
    }
}
