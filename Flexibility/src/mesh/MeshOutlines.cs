/*
 * Grasshopper component that outputs the outline polylines of a mesh. It takes them as seen in the
 * active Rhino viewport or, when a plane is supplied, as projected onto that plane.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Flexibility.Properties;
using Rhino.Geometry;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Collections;

namespace Flexibility.mesh
{
    public class MeshOutlines : GH_Component
    {
        public MeshOutlines()
          : base("MeshOutlines", "MeshOutlines",
             "Flexibility\n\u000C MeshOutlines",
                "Flexibility", "Mesh")
        { }
  
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Input Mesh", GH_ParamAccess.item);
         

            pManager.AddPlaneParameter("Plane", "P", "Input Plane", GH_ParamAccess.item);
            pManager[1].Optional = true;

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "Pl", "MeshOutlines", GH_ParamAccess.list);
            
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh _mesh = new Mesh();
            Plane _pln;
            _pln = new Plane();

            da.GetData(0, ref _mesh);
            // GetData returns false when the optional plane input is empty, which keeps the
            // viewport outline.
            bool plane = da.GetData(1, ref _pln);

            
            RhinoDoc _doc = RhinoDoc.ActiveDoc;
            // Reading the active document's view ties the default result to whichever view is
            // current when the solve runs.
            RhinoView _view = _doc.Views.ActiveView;

            //contour 

            Polyline[] outline= _mesh.GetOutlines(_view.ActiveViewport);
           

            if (plane)

                outline = _mesh.GetOutlines(_pln);

            da.SetDataList(0, outline);

        }

        protected override Bitmap Icon => Resources.meshoutline;

        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid => new Guid("32C332F2-5EBB-4CC2-9445-F246FBD8F3BA");
    }
}
