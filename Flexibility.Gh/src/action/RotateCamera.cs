/*
 * Turns a Rhino viewport by a set angle with the viewport's KeyboardRotate. It first converts each
 * incoming Grasshopper geometry goo into a RhinoCommon GeometryBase. It then reads a run flag, an
 * optional view name, an angle in degrees and a direction flag. The target is the named view if
 * one is given, otherwise the active view. When run is true, the viewport is rotated by the angle
 * in radians, with the sign set by the direction flag, and the view is always redrawn afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;

namespace Flexibility.Gh.action
{
    /// <summary>
    /// This class description:  This class will rotate Viewports  using  KeyboardRotate 
    /// </summary>
    
    /// <remarks>
    /// This class will Rotate viewport using KeyboardRotate
    /// https://developer.rhino3d.com/api/rhinocommon/rhino.display.rhinoviewport/keyboardrotate
    /// </remarks>
    public class RotateCamera : GH_Component
    {
        public RotateCamera()
          : base("RotateCamera", "RotateCamera",
              "Flexibility.Gh\n\u000C RotateCamera",
              "Flexibility.Gh", "Action")
        { }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
            // Run defaults to false, so nothing rotates until it is set to true.
            pManager.AddBooleanParameter("Run", "Run", "Run",GH_ParamAccess.item, false);
            pManager.AddTextParameter("ViewportNames", "ViewNames", "ViewportNames\n if no name The ActiveView will be View", GH_ParamAccess.item);
            pManager[2].Optional = true;
            // The angle is entered in degrees and converted to radians only when the rotation is
            // applied.
            pManager.AddNumberParameter("angleRotation", "angleRotation", "angleRotation", GH_ParamAccess.item,10.55);
            // True keeps the angle's sign and false negates it.
            pManager.AddBooleanParameter("Right/Left","Right/Left","if true Rotate Right else Left",GH_ParamAccess.item,true);

        }

       protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        //------------------------------------------------
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        { 
            // Creating Widely-typed Goo to add all Objects as a goo BaseRhino Geometry 
            List<IGH_GeometricGoo> giometryGoos = new List<IGH_GeometricGoo>();
            // Getting the inputs
            if(!da.GetDataList<IGH_GeometricGoo>(0, giometryGoos))
            {
                // With no geometry connected the whole solve stops here, so nothing rotates even
                // when Run is true and a view name is given.
                return;
            }
           

            //Creating List to add all objects as a Rhino GeometryBas
            //Instead of IGH_GeometricGoo because Rhinocommon GeometryBas have all the part
            List<Rhino.Geometry.GeometryBase> geometry = new List<Rhino.Geometry.GeometryBase>();

           
            // making sure all of them is RhinoCommon Geometrybase 
            foreach (IGH_GeometricGoo gii in giometryGoos)
            {
                // Circles, rectangles, arcs and lines become NURBS curves, boxes become Breps and
                // points are wrapped in a Point object. Any goo type not listed here is dropped.
                switch (gii)
                {
                    case GH_Circle gh_Circle:
                        geometry.Add(gh_Circle.Value.ToNurbsCurve());
                        break;
                    case GH_Rectangle gh_Rectangle:
                        geometry.Add(gh_Rectangle.Value.ToNurbsCurve());
                        break;
                    case GH_Arc gh_Arc:
                        geometry.Add(gh_Arc.Value.ToNurbsCurve());
                        break;
                    case GH_Line gh_Line:
                        geometry.Add(gh_Line.Value.ToNurbsCurve());
                        break;
                    case GH_Box gh_Box:
                        geometry.Add(gh_Box.Value.ToBrep());
                        break;
                    case GH_Surface gh_Surface:
                        geometry.Add(gh_Surface.Value);
                        break;
                    case GH_Point gh_Point:
                        geometry.Add(new Rhino.Geometry.Point(gh_Point.Value));
                        break;
                    case GH_Curve gh_Curve:
                        geometry.Add(gh_Curve.Value);
                        break;
                    case GH_Mesh gh_Mesh:
                        geometry.Add(gh_Mesh.Value);
                        break;
                    case GH_Brep gh_Brep:
                        geometry.Add(gh_Brep.Value);
                        break;
                    case GH_SubD gh_SubD:
                        geometry.Add(gh_SubD.Value);
                        break;
                    default:
                        break;
                }
            }


            // __ INPUTS__ (We need and else because in the Gh all the inout are Null)

            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            
            bool run = false;
            string ViewName = "";
            double angle = 0;
            bool trueOrFalse = false;

            da.GetData(1, ref run);
            // hasViewport is true only when text is connected, which decides whether the active
            // view is replaced by a named one.
            bool hasViewport = da.GetData<string>(2, ref ViewName);
            da.GetData(3, ref angle);
            da.GetData(4, ref trueOrFalse);

            RhinoViewport viewport = new RhinoViewport();
            Rhino.Geometry.BoundingBox boundingBox = bbx(geometry);

            Rhino.Display.RhinoView view = doc.Views.ActiveView;

            if(hasViewport)
            {
                // The name is matched without regard to case. If no view has that name, Find gives
                // null and the check below ends the solve before any rotation or redraw.
                view = Rhino.RhinoDoc.ActiveDoc.Views.Find(ViewName,ignoreCase:true);
            }

            if (view == null) return;

            if(run)
            {
                // The first argument true selects a left/right rotation. Example: an angle of
                // 10.55 with the direction flag false gives -10.55 degrees, which is about -0.184
                // radians.
                view.ActiveViewport.KeyboardRotate(true, Rhino.RhinoMath.ToRadians(trueOrFalse ? angle : -angle));
            }
            // refrash doc
            view.Redraw();
        }


        /// <summary>
        /// Walks the list and merges each item's bounding box into bbxs. The false argument asks
        /// for the quick box rather than an accurate one. An empty list skips the loop and returns
        /// BoundingBox.Unset.
        /// </summary>
        private Rhino.Geometry.BoundingBox bbx( List<Rhino.Geometry.GeometryBase> geometry)
        {
            List<Rhino.Geometry.GeometryBase> b = geometry;

            Rhino.Geometry.Box bbox = new Rhino.Geometry.Box();
            Rhino.Geometry.BoundingBox bbx = Rhino.Geometry.BoundingBox.Unset;
            List<Rhino.Geometry.Box> boxs = new List<Rhino.Geometry.Box>();

            Rhino.Geometry.BoundingBox bbxs = Rhino.Geometry.BoundingBox.Unset;
            List<Rhino.Geometry.Box> boxss = new List<Rhino.Geometry.Box>();

            //Getting the Bounding Box to set it as camera focus pouint 
            for (int i = 0; i < b.Count; i++)
            {
                bbx = b[i].GetBoundingBox(false);
                bbxs.Union(bbx);
                boxs.Add(bbox);
            }

            // return
            return bbxs;
        }





        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.RotateCamera;
            }
        }
        /// <summary>
        /// Places the component in the fourth tier of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        /// <summary>
        /// The Guid identifies the component in saved definitions, so changing it breaks files that
        /// already contain it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A224BEA6-85B8-4DC1-B666-2A12694EA561");
    }

}
