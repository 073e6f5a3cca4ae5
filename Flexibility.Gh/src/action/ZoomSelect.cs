/*
 * Grasshopper component that frames a set of geometry in a Rhino view and produces no outputs.
 * SolveInstance turns each input into RhinoCommon geometry, merges their bounding boxes with bbx,
 * and picks either the view named by the input or the active view. It then sets a parallel or
 * perspective projection, optionally zooms to the box, and magnifies about the box centre as it
 * appears on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;

namespace Flexibility.Gh.action
{
    public class ZoomSelect : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ZoomSelect class.
        /// </summary>
        public ZoomSelect()
          : base("ZoomSelect", "ZoomSelect",
              "Flexibility.Gh\n"+
              "\f ZoomSelect",
              "Flexibility.Gh", "Action")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Inputs are read by index 0 to 5 in SolveInstance, so this registration order must
            // stay in step with those GetData calls.
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Reset", "Reset", "Reset", GH_ParamAccess.item,false);
            pManager.AddTextParameter("ViewportNames", "ViewNames", "ViewportNames\n if no name The ActiveView will be View", GH_ParamAccess.item);
            pManager.AddNumberParameter("LensLength", "Lens", "LensLength", GH_ParamAccess.item,50);
            pManager.AddNumberParameter("Zoom", "Zoom", "Zoom", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Parallel?", "parallel?", "ChangeToParallelProjection?,", GH_ParamAccess.item, false);
            // With no name connected, GetData for index 2 returns false, so hasView is false and
            // the active view is used.
            pManager[2].Optional = true;


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<IGH_GeometricGoo> geos = new List<IGH_GeometricGoo>();
            // If no geometry arrives, the component returns before any view is changed.
            if (!da.GetDataList(0, geos)) return;

            List<GeometryBase> geometry = new List<GeometryBase>();
            foreach (IGH_GeometricGoo geo in geos)
            {
                // Each wrapper is unwrapped to a GeometryBase so all bounding boxes are computed
                // the same way. Circles, rectangles, arcs and lines become NURBS curves, boxes
                // become Breps, and points are wrapped in Point. Any other goo type is skipped and
                // does not add to the box.
                switch (geo)
                {
                    case GH_Circle circle:
                        geometry.Add(circle.Value.ToNurbsCurve());
                        break;
                    case GH_Rectangle rectangle:
                        geometry.Add(rectangle.Value.ToNurbsCurve());
                        break;
                    case GH_Arc arc:
                        geometry.Add(arc.Value.ToNurbsCurve());
                        break;
                    case GH_Line line:
                        geometry.Add(line.Value.ToNurbsCurve());
                        break;
                    case GH_Box box:
                        geometry.Add(box.Value.ToBrep());
                        break;
                    case GH_Surface surface:
                        geometry.Add(surface.Value);
                        break;
                    case GH_Point point:
                        geometry.Add(new Rhino.Geometry.Point(point.Value));
                        break;
                    case GH_Curve curve:
                        geometry.Add(curve.Value);
                        break;
                    case GH_Mesh mesh:
                        geometry.Add(mesh.Value);
                        break;
                    case GH_Brep brep:
                        geometry.Add(brep.Value) ;
                        break;
                    case GH_SubD subd:
                        geometry.Add(subd.Value);
                        break;
                }
            }

            bool reset = false;
            string viewportname = "";
            double lenslength = 50;
            double zoom = 1;
            bool parallel = false;

            da.GetData(1, ref reset);
            bool hasView = da.GetData(2, ref viewportname);
            da.GetData(3, ref lenslength);
            da.GetData(4, ref zoom);
            da.GetData(5, ref parallel);

            RhinoViewport viewport = new RhinoViewport();

            BoundingBox boundingBox = bbx(geometry);
            RhinoView rhinoView = Rhino.RhinoDoc.ActiveDoc.Views.ActiveView;
            // Find compares the name case-sensitively. A name that matches no view falls back to
            // the active view.
            if (hasView) rhinoView = Rhino.RhinoDoc.ActiveDoc.Views.Find(viewportname, true) ?? rhinoView;
            rhinoView.Redraw();
            
            // The parallel branch ignores the lens length. Only the perspective branch applies it.
            if (parallel)rhinoView.ActiveViewport.ChangeToParallelProjection(true);
            else {
            rhinoView.ActiveViewport.ChangeToPerspectiveProjection(true, lenslength);
            rhinoView.ActiveViewport.Camera35mmLensLength = lenslength;
            rhinoView.Redraw();
            }
            
            // Without Reset the current camera is kept and only the magnify step below acts on it.
            if (reset)
            {
                rhinoView.ActiveViewport.ZoomBoundingBox(boundingBox);
                rhinoView.Redraw();
            }

            // The centre is projected to client pixels only after the projection and optional zoom
            // changes, so the magnify step anchors on where the box currently appears. The int
            // casts truncate, so (412.8, 300.2) becomes (412, 300).
            Rhino.Geometry.Point2d rhPT = rhinoView.ActiveViewport.WorldToClient(boundingBox.Center);     // get the screen's position
            System.Drawing.Point convertedPT = new System.Drawing.Point((int)rhPT.X, (int)rhPT.Y);
            rhinoView.ActiveViewport.Magnify(zoom, true, convertedPT);
        }
        /// <summary>
        /// Each item's fast bounding box (accurate set to false) is unioned into a box that starts
        /// Unset. If the list is empty, the result stays Unset.
        /// </summary>
        private BoundingBox bbx(List<GeometryBase> geometry) {
            List<GeometryBase> geometry_list = geometry;

          
            BoundingBox bbx = BoundingBox.Unset;


          
            BoundingBox box = BoundingBox.Unset;
           
            
            for (int i = 0; i < geometry_list.Count; i++)
            {
                bbx = geometry_list[i].GetBoundingBox(false);
                box.Union(bbx);
            }
            return box;
        }




        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.ZoomSelect;
            }
        }
        public override GH_Exposure Exposure
        {
            // Places the component in the fourth exposure group of its tab.
            get { return GH_Exposure.quarternary; }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // A fixed GUID lets saved definitions find this component again, so it must never
            // change.
            get { return new Guid("B12BD0BF-B8DC-4FE5-9BF5-A90B03EE1E27"); }
        }
    }
}
