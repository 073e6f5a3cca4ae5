/*
 * Shrinks a brep's faces to their trims and reports the result alongside the untrimmed original
 * surface and the shrunk underlying surface of face 0. Two copies are made: one stays as it was
 * input and the other is shrunk, so the outputs show the surfaces before and after side by side.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using IGH_BakeAwareData = Grasshopper.Kernel.IGH_BakeAwareData;




namespace Flexibility.surface
{
    public class ShrinkTrimmedSrf : GH_Component
    {
        public ShrinkTrimmedSrf() : base("Shrink Trimmed Srf", "ShrinkTrimmedSrf",
              @"Flexibility" + "\n" + "\u000C " + "ShrinkTrimmedSrf",
            "Flexibility", "Surface")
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
            pManager.AddBooleanParameter("Result", "R", "Shrink succssec?", GH_ParamAccess.item);
            pManager.AddBrepParameter("UnderlyingSurface", "UnderlyingSrf", "UnderlyingSurfacee", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep s = null;

            da.GetData(0, ref s);

            // This copy is taken before any shrinking, so S1 below reflects the face's original,
            // unshrunk surface.
            Brep sT = s.DuplicateBrep();
            // Shrinks a copy of the input; the result flag reports whether shrinking happened.
            s = s.DuplicateBrep();
            Boolean shrink1 = s.Faces.ShrinkFaces();
            // DuplicateSurface on a face copies its surface without the trims, giving the
            // untrimmed output.
            Surface S1 = sT.Faces[0].DuplicateSurface();
            // Read from the shrunk copy, so its bounds reflect the shrink.
            Surface S2 = s.Faces[0].UnderlyingSurface();

            da.SetData(0, s);
            da.SetData(1, S1);
            da.SetData(2, shrink1);
            da.SetData(3, S2);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.shrinktrimmedsrf;
        public override Guid ComponentGuid
        { get { return new Guid("{FBB37766-43F8-4390-98CC-FECBD5B7331D}"); } }
    }

    }
