/*
 * Maps a planar curve that lies in the world XY plane into a surface's parameter space and lifts
 * it onto that surface. The curve's XY bounding box is stretched to fill the surface's full U and
 * V domains, so the curve's extents land on the domain edges. The surface then pushes the
 * resulting 2D curve up into 3D.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Flexibility.Gh;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class Apply_UV_curves : GH_Component
    {
        public Apply_UV_curves()
          : base("Apply UV Curves", " Apply Curves",
            "Flexibility.Gh" + "\n\f" + " Apply Curves",
            "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surfce", "Srf", "Surface", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
        }


        /// <summary>
        /// Nothing is output when either input is missing, when the curve is not planar or not in
        /// world XY, or when its bounding box has zero width or height, as for a straight line
        /// parallel to an axis.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve timberpath = null;
            Surface surface = null;
            da.GetData(0, ref timberpath);
            da.GetData(1, ref surface);

            if (timberpath == null)
                return;
            if (surface == null)
                return;


            double tol = DocumentTolerance();
            if (!timberpath.IsPlanar(tol)) return;
            if (!timberpath.IsInPlane(Plane.WorldXY)) return;

            NurbsCurve nurbsCurve = timberpath.ToNurbsCurve();
            BoundingBox originalBbox = nurbsCurve.GetBoundingBox(true);

            Interval originalX = new Interval(originalBbox.Min.X, originalBbox.Max.X);
            Interval originalY = new Interval(originalBbox.Min.Y, originalBbox.Max.Y);

            var originalWidth = originalX.Max - originalX.Min;
            var originalHeight = originalY.Max - originalY.Min;

            var srfDomin0 = surface.Domain(0);
            var srfDomin1 = surface.Domain(1);
            var width = srfDomin0.Max - srfDomin0.Min;
            var height = srfDomin1.Max - srfDomin1.Min;

            if (originalWidth <= 0 || originalHeight <= 0)
                return;
            var scaleX = width / originalWidth;
            var scaleY = height / originalHeight;

            // Builds a scale-and-translate matrix that maps the box's X range onto the U domain
            // and its Y range onto the V domain, leaving Z alone. For example, box X 10..20 and U
            // domain 0..5 give scaleX 0.5 and offset 0 - 10*0.5 = -5, so x 10 maps to 0 and x 20
            // maps to 5.
            var transform = Transform.ZeroTransformation;
            transform.M00 = scaleX;
            transform.M11 = scaleY;
            transform.M22 = 1;
            transform.M33 = 1;
            transform.M03 = srfDomin0.Min - originalX.Min * scaleX;
            transform.M13 = srfDomin1.Min - originalY.Min * scaleY;

            if (nurbsCurve.Transform(transform))
            {
                // Pushup reads the curve's X and Y as U and V, which is why the transform must
                // come first; if Transform fails, no output is set.
                Curve curve = surface.Pushup(nurbsCurve, tol);
                da.SetData(0, curve);
            }


        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Apply_UV_curves;

        public override Guid ComponentGuid
        {
            get { return new Guid("9C5B1E75-6B86-4B32-9736-B02AD788C2CF"); }
        }




    }
}
