/*
 * Rebuilds the first face of an input brep as a NURBS surface with chosen degrees and
 * control-point counts, then reapplies the face's trim. It does this either by trimming with the
 * face itself or by copying its trim curves. In quad mode the u count comes from the face's size
 * ratio and the v count, so a single slider steers both directions. The component message records
 * whether the face was trimmed and which trim method ran. When trimming yields nothing, the bare
 * rebuilt surface is output instead.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Surface = Rhino.Geometry.Surface;
using IGH_BakeAwareData = Grasshopper.Kernel.IGH_BakeAwareData;



namespace Flexibility.surface
{
    public class RebuildSurface : GH_Component
    {
        public RebuildSurface() : base("Rebuild Surface", "Rebuildsrf",
              @"Flexibility" + "\n\u000C " + "RebuildSurface" + "\n" +
               "(\u000CUntrimSurface\u000C) and (\u000CTrimSurface\u000C)",
            "Flexibility", "Surface")
        {

        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)

        {
            pManager.AddBrepParameter("surface", "Srf", "surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("uDegree", "uDeg", "uDegree", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("vDegree", "vDeg", "vDegree", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("uCount", "uCount", "uCount", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("vCount", "vCount", "vCount", GH_ParamAccess.item, 12);
            pManager.AddNumberParameter("tolerance", "t", "tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddBooleanParameter("Quadrant", "Quad", "quadrant u and v Count division", GH_ParamAccess.item, false);
            // Index 3 is the uCount input, so only that input is marked optional.
            pManager[3].Optional = true;
            pManager.AddBooleanParameter("method", "met?", "if false Copytrim else trimSrf", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("surface", "Srf", "surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep srf = null;

            // These locals keep their values only when GetData returns no value for their input;
            // wired or default inputs overwrite them.
            int uDegree = 5;
            int vDegree = 5;

            int uCount = 8;
            int vCount = 8;

            double tolerance = 1e-3;
            Boolean method = true;
            Boolean quad = true;

            da.GetData(0, ref srf);
            da.GetData(1, ref uDegree);
            da.GetData(2, ref vDegree);
            da.GetData(3, ref uCount);
            da.GetData(4, ref vCount);
            da.GetData(5, ref tolerance);
            da.GetData(6, ref quad);
            da.GetData(7, ref method);

            // Shrinks the input brep's own faces, so the trim calls below read srf.Faces[0] after
            // shrinking.
            srf.Faces.ShrinkFaces();

            Brep Rsrf = null;


            Brep TsrfCS = null;

            Brep tSrf = null;

            tSrf = srf.DuplicateBrep();
            Surface tsrfRS = null;
            Boolean shrink1 = tSrf.Faces.ShrinkFaces();
            String MethodMessage;

            // IsSurface is true when the face is untrimmed, so it decides between the
            // UntrimSurface and TrimSurface labels.
            if (tSrf.Faces[0].IsSurface)
            {
                this.Message = "\u000C UntrimSurface \u000C\n method=TrimSrf"; MethodMessage = "\u000C UntrimSurface \u000C\n method=TrimSrf";

            }

            else
            {
                this.Message = "\u000C TrimSurface \u000C\n method=TrimSrf"; MethodMessage = "\u000C TrimSurface \u000C\n method=TrimSrf";

            }

            // Only face 0 is rebuilt; any other faces of a polysurface are ignored.
            NurbsSurface itSrf = tSrf.Faces[0].ToNurbsSurface();

            Double MinSU = 2.55555999;
            Double MinSV = 2.555559999;

            if (quad)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "in Quad Mode\n" +
                                  "you can Control the {U and V(Count)} only by vCountSlider");

                itSrf.GetSurfaceSize(out MinSU, out MinSV);

                int x = vCount;
                double uQUad = MinSU / MinSV * x;
                // Example: a 20 by 10 face with vCount 8 gives 20/10*8 = 16, kept as 16 since u is
                // longer. A 10 by 20 face gives 4, minus 2 gives 2, which the Math.Max below lifts
                // to uDegree+1, here 4. ToEven rounding turns 2.5 into 2.
                uQUad = MinSU > MinSV ? (Math.Round(uQUad, MidpointRounding.ToEven)) : (Math.Round(uQUad, MidpointRounding.ToEven) - 2);
                // A NURBS direction needs at least degree plus one control points, so this floor
                // keeps the derived count usable for Rebuild.
                int uCountQuad = Math.Max((int)uQUad, uDegree + 1);

                tsrfRS = itSrf.Rebuild(uDegree, vDegree, uCountQuad, x);
            }
            else
            { tsrfRS = itSrf.Rebuild(uDegree, vDegree, uCount, vCount); }

            // True trims the rebuilt surface with the shrunk original face. False copies that
            // face's trim curves onto it, and the message is relabelled accordingly.
            if (method)
            {
                TsrfCS = Brep.CreateTrimmedSurface(srf.Faces[0], tsrfRS, tolerance);
            }
            else
            {
                TsrfCS = Brep.CopyTrimCurves(srf.Faces[0], tsrfRS, tolerance);
                if (tSrf.Faces[0].IsSurface)
                {
                    this.Message = "\u000C UntrimSurface \u000C\n method=CoTrimSrf"; MethodMessage = "\u000C UntrimSurface \u000C\n method=CoTrimSrf";

                }

                else
                {
                    this.Message = "\u000C CoTrimSurface \u000C\n method=TrimSrf"; MethodMessage = "\u000C CoTrimSurface \u000C\n method=TrimSrf";

                }

            }

            // A null trim result falls back to outputting the untrimmed rebuilt surface.
            if (TsrfCS != null)
            { Rsrf = TsrfCS; da.SetData(0, Rsrf); }
            else
            {
                da.SetData(0, tsrfRS);
            }


        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Rebuildsrf;
        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid
        {
            get { return new Guid("{05732943-D3C4-461B-9E54-60922701C5E2}"); }
        }
    }
}
