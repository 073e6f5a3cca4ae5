using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public class RebuildSurface : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public RebuildSurface()
          : base("RebuildSurface", "Rebuildsrf"
              , "Flexibility.Gh\n\u000C RebuildSurface\n(\u000CUntrimSurface\u000C) and (\u000CTrimSurface\u000C)",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Use the pManager object to register your input parameters.
            // You can often supply default values when creating parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
             pManager.AddBrepParameter("surface", "Srf", "surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("uDegree", "uDeg", "uDegree", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("vDegree", "vDeg", "vDegree", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("uCount", "uCount", "uCount", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("vCount", "vCount", "vCount", GH_ParamAccess.item, 12);
            pManager.AddNumberParameter("tolerance", "tol", "tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddBooleanParameter("Quadrant", "Quad", "quadrant u and v Count division", GH_ParamAccess.item, false);
            // Marks uCount optional, the fourth input by index, which matters in Quad mode because
            // u is then derived from vCount.
            pManager[3].Optional = true;
            pManager.AddBooleanParameter("method", "method", "if false Copytrim else trimSrf", GH_ParamAccess.item, true);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("surface", "Srf", "surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // First, we need to retrieve all data from the input parameters.
            // We'll start by declaring variables and assigning them starting values.
            Brep _trimSrf = null;
            int uDegree = 5;
            int vDegree = 5;
            int uCount = 8;
            int vCount = 8;
            double Tol = 0.001;
            bool Quad = true;
            bool method = true;
            // Then we need to access the input parameters individually. 
            da.GetData(0, ref _trimSrf);
            da.GetData(1, ref uDegree);
            da.GetData(2, ref vDegree);
            da.GetData(3, ref uCount);
            da.GetData(4, ref vCount);
            da.GetData(5, ref Tol);
            da.GetData(6, ref Quad);
            da.GetData(7, ref method);
            // Shrinks the input Brep's own faces in place before duplicating it, so Faces[0] used
            // later for trimming is the shrunk face.
            _trimSrf.Faces.ShrinkFaces();
            Brep brep = null;
            Brep trimedSrf = null;
            Brep _face = _trimSrf.DuplicateBrep();
            Surface _fsurface = null;
            var ShrinkFaces = _face.Faces.ShrinkFaces();
            string t;
            // Only the first face is examined and rebuilt; any other faces are ignored.
            if (_face.Faces[0].IsSurface)
            {
                Message = t = "\u000C UntrimSurface \u000C\n method=TrimSrf";
            }
            else
            {
                Message = t = "\u000C TrimSurface \u000C\n method=TrimSrf";
            }
            string mode = t;
            NurbsSurface _nurbsNow = _face.Faces[0].ToNurbsSurface();
            double uDom = 2.55555999;
            double Vdom = 2.555559999;
            if (Quad)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "in Quad Mode\n\u000Cyou can Control the {U and V(Count)} only by vCountSlider");
                // GetSurfaceSize replaces the placeholder domain values with the surface's
                // approximate width and height.
                _nurbsNow.GetSurfaceSize(out uDom,out Vdom);
                int vSample = vCount;
                // u count scales with the width-to-height ratio; for example, with width 20,
                // height 10 and vCount 12, the result is 24.
                double uSample = uDom / Vdom * vSample;
                // When width exceeds height, 2 is taken off the rounded value, so the example
                // above gives 22; when the width is no greater than the height, the value is only
                // rounded.
                uSample = uDom <= Vdom ? Math.Round(uSample) : Math.Round(uSample) - 2.0;
                int uSample_Int = Math.Max((int)uSample, uDegree + 1);
                _fsurface = _nurbsNow.Rebuild(uDegree, vDegree, uSample_Int, vSample);
            }
            else
                _fsurface = _nurbsNow.Rebuild(uDegree, vDegree, uCount, vCount);

            // True rebuilds the trims through CreateTrimmedSurface, while false copies the trim
            // curves onto the rebuilt surface.
            if (method)
            {
                trimedSrf = Brep.CreateTrimmedSurface(_trimSrf.Faces[0], _fsurface, Tol);

            }
            else
            {
                trimedSrf = Brep.CopyTrimCurves(_trimSrf.Faces[0], _fsurface, Tol);
                string t1;
                if (_face.Faces[0].IsSurface)
                {
                    Message = t1 = "\u000C UntrimSurface \u000C\n method=CoTrimSrf";
                }
                else
                {
                    Message = t1 = "\u000C CoTrimSurface \u000C\n method=TrimSrf";
                }
                mode = t1;
               
            }
            // If trimming fails, the untrimmed rebuilt surface is output instead, so the output is
            // never left empty for that reason.
            if (trimedSrf != null)
            {
                brep = trimedSrf;
                da.SetData(0, brep);
            }
            else
            {
                da.SetData(0, _fsurface);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.Rebuildsrf;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("05732943-D3C4-461B-9E54-60922701C5E2"); }
        }
    }
}
