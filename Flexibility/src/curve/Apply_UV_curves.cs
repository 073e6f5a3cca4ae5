using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Rhino;
using Rhino.Geometry.Intersect;

namespace Flexibility.curve
{
    /// <summary>
    /// Flexibility GH Component:
    /// Apply_UV_curves
    /// </summary>
    /// 
    public class Apply_UV_curves : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Apply_UV_curves class.
        /// </summary>
        public Apply_UV_curves()
          : base("Apply UV Curves", " Apply Curves",
              "Flexibility\n\u000c"
              + " Apply Curves", "Flexibility", "Curve")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surfce", "Srf", "Surface", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve A = null;
            Surface B = null;
            da.GetData(0, ref A);
            da.GetData(1, ref B);
            if (A == null) return;
            if (B == null) return;
            double tol = Grasshopper.Kernel.GH_Component.DocumentTolerance();

            // Only flat curves are mapped; a non-planar curve, or one not lying in world XY,
            // produces no output.
            if (!A.IsPlanar(tol)) return;
            if (!A.IsInPlane(Plane.WorldXY)) return;
            NurbsCurve C = A.ToNurbsCurve();
            BoundingBox CBox = C.GetBoundingBox(true);
            Interval CX = new Interval(CBox.Min.X, CBox.Max.X);
            Interval CY = new Interval(CBox.Min.Y, CBox.Max.Y);

            double Cwidth = CX.Max - CX.Min;
            double Cheight = CY.Max - CY.Min;

            Interval SU = B.Domain(0);
            Interval SV = B.Domain(1);

            double Swidth = SU.Max - SU.Min;
            double Sheight = SV.Max - SV.Min;

            // A curve that is a vertical or horizontal line has zero width or height, so it would
            // divide by zero below; such curves produce no output.
            if ((Cwidth > 0) & (Cheight > 0))
            {
                // The curve's XY bounding box is stretched onto the surface's UV domain. Example:
                // X spanning 0..10 onto a U domain 0..1 gives scaleX 0.1.
                double scaleX = Swidth / Cwidth;
                double scaleY = Sheight / Cheight;

                Transform xform = Transform.ZeroTransformation;

                xform.M00 = scaleX;
                xform.M11 = scaleY;
                xform.M22 = 1.0;
                xform.M33 = 1.0;

                // Translation that makes the box minimum land on the domain minimum: x' = x*scaleX
                // + (SU.Min - CX.Min*scaleX), so X = CX.Min maps to SU.Min.
                xform.M03 = SU.Min - CX.Min * scaleX;
                xform.M13 = SV.Min - CY.Min * scaleY;

                if (C.Transform(xform))
                {
                    // The transformed curve's X and Y are now read as U and V surface parameters,
                    // and Pushup maps them onto the surface.
                    Curve bcrv = B.Pushup(C, tol);
                    da.SetData(0, bcrv);
                }
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Apply_UV_curves;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9C5B1E75-6B86-4B32-9736-B02AD788C2CF"); }
        }
    }
}
