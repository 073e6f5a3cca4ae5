/*
 * Grasshopper component that orbits a Rhino view's camera about an axis through the center of the
 * input geometry, on each solve where Run is true. BeforeSolveInstance caches the angle input's
 * degrees toggle. SolveInstance turns the geometry into RhinoCommon objects, picks the named or
 * active view and converts the angle. It then rotates the viewport about the given vector, through
 * the center of the combined bounding box from bbx. The view is redrawn on every solve that finds
 * a view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.View
{
    public class RotateView : GH_Component
    {
        /// <summary>
        /// Filled in BeforeSolveInstance from the angle input's UseDegrees flag and read in
        /// SolveInstance to decide on the radians conversion.
        /// </summary>
        private bool _degreesTol;
        public RotateView() : base("Rotate View", "RotateView", "Flexibility\n\u000CRotateView ", "Flexibility", "View") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Run", "Run", "Run", GH_ParamAccess.item, false);
            pManager.AddTextParameter("ViewportNames", "VNames", "ViewportNames\n if no name The ActiveView will be View", GH_ParamAccess.item);
            pManager.AddNumberParameter("AngleRotation", "Angle", "angleRotation", GH_ParamAccess.item, 2.5);
            // With nothing connected, the axis is world Z, so the view spins around the vertical.
            pManager.AddVectorParameter("Vector", "vect", "Vector for Rotate around it", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager[2].Optional = true;
            Param_Number d = (Param_Number)pManager[3];
            // Gives the angle input its degrees/radians option, which BeforeSolveInstance reads.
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
            var angle = 2.8888888888888;
            var Geometry = new List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();
            // An empty geometry input stops the solve before any rotation or redraw.
            if (!da.GetDataList(0, Geometry)) return;
            var geometry = new List<GeometryBase>();
            foreach (var geo in Geometry)
            {
                // Primitive curves become NURBS curves, boxes become Breps and points are wrapped
                // as Point objects. Types not listed are skipped, so they do not affect the pivot.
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
            Vector3d Vector = default(Vector3d);
            da.GetData(1, ref run);
            // False when no name is supplied, in which case the active view is kept.
            var names = da.GetData(2, ref viewport);
            da.GetData(3, ref angleginput);
            da.GetData(4, ref Vector);

            var currentView = doc.Views.ActiveView;
            // The name must match case-sensitively; a miss gives null and the warning below.
            if (names) currentView = Rhino.RhinoDoc.ActiveDoc.Views.Find(viewport, true);
            if (currentView == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No open view matches the viewport name."); return; }
            // Rotation repeats on every solve while Run stays true, so it accumulates.
            if (run)
            {
                // For example, 45 with degrees on becomes about 0.785 radians; with degrees off,
                // the value is used as radians.
                angle = _degreesTol ? Rhino.RhinoMath.ToRadians(angleginput) : angleginput;
                // The pivot is the center of the union box. Boxes spanning (0,0,0)-(10,4,2) and
                // (20,0,0)-(30,4,2) give (0,0,0)-(30,4,2) and pivot (15,2,1).
                currentView.ActiveViewport.Rotate(angle, Vector, bbx(geometry).Center);
            }
            currentView.Redraw();
        }
        protected override Bitmap Icon => Properties.Resources.RotateView;
        /// <summary>
        /// Unions each item's quick box, which may be looser than exact, into a box that starts
        /// unset. An empty list returns BoundingBox.Unset.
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
        public override Guid ComponentGuid => new Guid("720C8140-C7AE-4646-AFAC-33683367887F");
    }
}
