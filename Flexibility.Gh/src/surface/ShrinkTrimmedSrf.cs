/*
 * Shrinks the faces of a trimmed Brep and reports the result along with two views of its first
 * face's surface. The input is copied twice: one copy stays as it was, the other is shrunk. Output
 * 1 is the untrimmed surface copied from face 0 of the unshrunk copy. Output 3 is the underlying
 * surface of face 0 after shrinking, so the two outputs let the surface extents be compared before
 * and after.
 */
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Flexibility.Gh.surface
{
    public class ShrinkTrimmedSrf : GH_Component
    {
        public ShrinkTrimmedSrf()
          : base("ShrinkTrimmedSrf", "ShrinkTrimmedSrf", "Flexibility.Gh\n\f ShrinkTrimmedSrf",
                 "Flexibility.Gh", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        { 
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            
            pManager.AddBrepParameter("ShrinkSurface", "ShrinkSrf", "Shrinkurface", GH_ParamAccess.item);
            pManager.AddBrepParameter("UntrimSurface", "UntrimSrf", "UntrimSurface", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result", "Result", "Shrink succssec?", GH_ParamAccess.item);
            pManager.AddBrepParameter("UnderlyingSurface", "UnderlyingSrf", "UnderlyingSurfacee", GH_ParamAccess.item);

        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep srf = null;
            da.GetData(0, ref srf);
            // This copy is taken before shrinking so that its face 0 still carries the original
            // surface.
            Brep originalDump = srf.DuplicateBrep();
          
            // Shrinking a duplicate means ShrinkFaces changes a new object rather than the Brep
            // received from the input.
            srf = srf.DuplicateBrep();
            // The returned flag goes to the Result output and reports whether the shrink
            // succeeded.
            bool shrinkSrf = srf.Faces.ShrinkFaces();

            // Only face 0 is read here, so the extra outputs describe only the first face of a
            // multi-face Brep.
            Surface srfUntrim = originalDump.Faces[0].DuplicateSurface();
            Surface srfUntrim2 = srf.Faces[0].UnderlyingSurface();

            da.SetData(0, srf);
            da.SetData(1, srfUntrim);
            da.SetData(2, shrinkSrf);
            da.SetData(3, srfUntrim2);
        }
        // provides an Icon for the component.
        protected override System.Drawing.Bitmap Icon => Resources.shrinktrimmedsrf;
        // unique id
        public override Guid ComponentGuid => new Guid("FBB37766-43F8-4390-98CC-FECBD5B7331D");
    }
}
