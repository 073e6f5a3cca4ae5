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
    public class Retrim : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Retrim()
          : base("Retrim", "Retrim"
              , "Flexibility.Gh\n \u000C Retrim a surface based on 3D trim data from another surface.",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Source", "Source", "Source surface providing the UV trim data,", GH_ParamAccess.item);
            pManager.AddBrepParameter("Target", "Target", "Target surface to be trimmed,", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("tiSurface", "tiSurface", "Retrimmed surface,", GH_ParamAccess.item);
            pManager.AddBrepParameter("CoSurface", "CoSurface", "Retrimmed(CopyTrim) surface,", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep Source = null;
            Brep Target = null;
            da.GetData(0, ref Source);
            da.GetData(1, ref Target);
            // Copies of both inputs are shrunk, and only the first face of each is used.
            Source = Source.DuplicateBrep();
            Target = Target.DuplicateBrep();
            Source.Faces.ShrinkFaces();
            Target.Faces.ShrinkFaces();
            // Trimming uses a fixed 0.01 tolerance, while the copy-trim below uses the active
            // document's absolute tolerance.
            Brep tiSRf = Brep.CreateTrimmedSurface(Source.Faces[0], Target.Faces[0], 0.01d);
            // Same source and target as the line above; the two outputs differ only in method and
            // tolerance, so they can be compared side by side.
            Brep CoTrimSRf = Brep.CopyTrimCurves(Source.Faces[0], Target.Faces[0], Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            da.SetData(0, tiSRf);
            da.SetData(1, CoTrimSRf);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.ReTrim;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("30B0901A-7A13-44CE-BB36-5F0744AC3DB1"); }
        }
    }
}
