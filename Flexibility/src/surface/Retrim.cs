/*
 * Duplicates the source and target Breps and shrinks the faces of both copies. It then builds two
 * results from their first faces: one with Brep.CreateTrimmedSurface and one with
 * Brep.CopyTrimCurves. Both results are sent to the two outputs.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class Retrim : GH_Component
    {
        public Retrim() : base("Retrim", "Retrim",
              @"Flexibility" + "\n" + " \u000C " + "Retrim a surface based on 3D trim data from another surface.",
            "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Source", "S", "Source surface providing the UV trim data,", GH_ParamAccess.item);
            pManager.AddBrepParameter("Target", "T", "Target surface to be trimmed,", GH_ParamAccess.item);



        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("tiSurface", "t-S", "Retrimmed surface,", GH_ParamAccess.item);
            pManager.AddBrepParameter("CoSurface", "C-S", "Retrimmed(CopyTrim) surface,", GH_ParamAccess.item);



        }



        /// <summary>
        /// Uses the first face of each input; both Breps are shrunk in place before trimming.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep SrcBrep = null;


            Brep trgBrep = null;

            double tolerance = 0.01;

            // Index 0 is Source and index 1 is Target, matching the registration order. A missing
            // input leaves its Brep null, and the duplicate call below then throws.
            da.GetData(0, ref SrcBrep);
            da.GetData(1, ref trgBrep);
            // ShrinkFaces works on these copies, so the Breps held by upstream components are not
            // modified.
            SrcBrep = SrcBrep.DuplicateBrep();
            trgBrep = trgBrep.DuplicateBrep();

            // Shrinking reduces each face's underlying surface to its trimmed region before the
            // faces are used below.
            SrcBrep.Faces.ShrinkFaces();
            trgBrep.Faces.ShrinkFaces();


            // The fixed 0.01 tolerance applies only here; the copy-trim path uses the active
            // document's absolute tolerance.
            Brep tiSurface = Brep.CreateTrimmedSurface(SrcBrep.Faces[0], trgBrep.Faces[0], tolerance);
            
            // RhinoDoc.ActiveDoc can be null when no document is open.
            Brep CoSurface = Brep.CopyTrimCurves(SrcBrep.Faces[0], trgBrep.Faces[0], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);


            // Output 0 holds the CreateTrimmedSurface result and output 1 holds the CopyTrimCurves
            // result.
            da.SetData(0, tiSurface);
            da.SetData(1, CoSurface);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ReTrim;
        public override Guid ComponentGuid
        {
            get
            {
                // Saved files use this GUID to identify the component, so changing it breaks
                // existing definitions.
                return new Guid("{30B0901A-7A13-44CE-BB36-5F0744AC3DB1}");
            }
        }
    }
}
