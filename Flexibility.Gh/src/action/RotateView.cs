using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Flexibility.Gh.action
{
    /// <summary>
    /// This class description:  This class will rotate Viewports  using  Rotate 
    /// </summary>
    
    /// <remarks>
    /// This class will Rotate viewport using Rotate around a vector through the center of the geometry
    /// </remarks>
    public class RotateView : GH_Component
    {
        public RotateView()
          : base("RotateView", "RotateView",
              "Flexibility.Gh\n\u000CRotateView ",
              "Flexibility.Gh", "Action")
        { }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access lets several objects be passed; their combined box centre is the pivot
            // for the rotation.
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Run", "Run", "Run", GH_ParamAccess.item, false);
            pManager.AddTextParameter("ViewportNames", "ViewNames", "ViewportNames\n if no name The ActiveView will be View", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("AngleRotation", "Angle", "angleRotation", GH_ParamAccess.item, 10.55);
            // Defaults to the world Z axis, so without input the view turns about a vertical axis.
            pManager.AddVectorParameter("Vector", "vector", "Vector for Rotate around it", GH_ParamAccess.item, Vector3d.ZAxis);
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
                return;
            }
           

            //Creating List to add all objects as a Rhino GeometryBas
            //Instead of IGH_GeometricGoo because Rhinocommon GeometryBas have all the part
            List<Rhino.Geometry.GeometryBase> geometry = new List<Rhino.Geometry.GeometryBase>();

           
            // making sure all of them is RhinoCommon Geometrybase 
            foreach (IGH_GeometricGoo gii in giometryGoos)
            {
                // Each type is turned into a GeometryBase so bounding boxes can be taken
                // uniformly. Circles, rectangles, arcs and lines become NURBS curves; boxes become
                // Breps.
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
                        // Point3d is a struct, so it is wrapped in a Point object to count as
                        // GeometryBase.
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
                    // Any other goo type is dropped and does not affect the centre of rotation.
                    default:
                        break;
                }
            }


            // __ INPUTS__ (We need and else because in the Gh all the inout are Null)

            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;

            bool run = false;
            string ViewName = "";
            double angle = 0;
            Vector3d vector = new Vector3d();
        

            da.GetData(1, ref run);
            // hasViewport is true only when a name was supplied; otherwise the active view is
            // kept.
            bool hasViewport = da.GetData<string>(2, ref ViewName);
            da.GetData(3, ref angle);
            da.GetData(4, ref vector);

            RhinoViewport viewport = new RhinoViewport();
            Rhino.Geometry.BoundingBox boundingBox = bbx(geometry);

            Rhino.Display.RhinoView view = doc.Views.ActiveView;
            
            if(hasViewport)
            {
                // Find matches case-insensitively and returns null when no view has that name.
                view = Rhino.RhinoDoc.ActiveDoc.Views.Find(ViewName,ignoreCase:true);
            }

            if (view == null) return;

            // When run is false the view is only redrawn. With run true, each solve turns the view
            // by another step.
            if(run)
            {
                // The pivot is the centre of the combined bounding box of all converted inputs,
                // recomputed here. The angle is given in degrees and turned into radians.
                view.ActiveViewport.Rotate(Rhino.RhinoMath.ToRadians(angle), vector, bbx(geometry).Center);
            }
            // refrash doc
            view.Redraw();
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.RotateView;
            }
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        /// <summary>
        /// Returns the union of every object's bounding box. An empty list returns
        /// BoundingBox.Unset.
        /// </summary>
        private Rhino.Geometry.BoundingBox bbx(List<Rhino.Geometry.GeometryBase> geometry)
        {
            List<Rhino.Geometry.GeometryBase> b = geometry;

            Rhino.Geometry.Box bbox = new Rhino.Geometry.Box();
            Rhino.Geometry.BoundingBox bbx = Rhino.Geometry.BoundingBox.Unset;
            List<Rhino.Geometry.Box> boxs = new List<Rhino.Geometry.Box>();

            Rhino.Geometry.BoundingBox bbxs = Rhino.Geometry.BoundingBox.Unset;
            List<Rhino.Geometry.Box> boxss = new List<Rhino.Geometry.Box>();

            //Getting the Bounding Box to set it as camera focus point 
            for (int i = 0; i < b.Count; i++)
            {
                // false requests the fast box, which can be larger than the tight one and so can
                // shift the centre.
                bbx = b[i].GetBoundingBox(false);
                bbxs.Union(bbx);
                boxs.Add(bbox);
            }

            // return
            return bbxs;
        }
        public override Guid ComponentGuid => new Guid("720C8140-C7AE-4646-AFAC-33683367887F");
    }

}
