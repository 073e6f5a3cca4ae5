using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Flexibility.surface
{
    /// <summary>
    /// Cuts one surface into a grid of patches: first across direction 0 at the U values, then each
    /// strip across direction 1 at the V values.
    /// </summary>
    public class Parameter_Subdivide_Surface : GH_Component
    {

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Parameter_Subdivide_Surface()
          : base("isoTrim parameter", "isoTrim parameter",
              "Flexibility\n\f Parameter Subdivide Surface",
              "Flexibility", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            // U and V are read after both domains are reset to 0..1, so values are fractions of
            // the surface. The default 0, 0.25, 0.5, 0.75, 1 gives four cuts per direction.
            pManager.AddNumberParameter("U", "U", "List U parameters", GH_ParamAccess.list, new List<double> { 0, 0.25, 0.5, 0.75, 1 });
            pManager.AddNumberParameter("V", " V", "List V parameters", GH_ParamAccess.list, new List<double> { 0, 0.25, 0.5, 0.75, 1 });
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Rhino.Geometry.Surface srf = null;
            List<double> uList = new List<double>();
            List<double> vList = new List<double>();

            if (!da.GetData(0, ref srf)) return;
            if (!da.GetDataList(1, uList)) return;
            if (!da.GetDataList(2, vList)) return;
            Interval i = new Interval(0, 1);

            // Both domains are set to 0..1 so U values mean the same fraction on any input
            // surface.
            if (srf != null)
            {
                //If isoTrim direction V
                srf.SetDomain(0, i);
                srf.SetDomain(1, i);
                var VOut = isotrim.itrim(srf, 0, uList);
                List<Rhino.Geometry.Surface> UOut = new List<Rhino.Geometry.Surface>();

                //If isoTrim direction U
                foreach (var v in VOut)
                {
                    // Each strip from the first pass is reset to 0..1 in both directions, so V
                    // values are fractions of that strip rather than of the input surface.
                    v.SetDomain(0, i);
                    v.SetDomain(1, i);
                    UOut.AddRange(isotrim.itrim(v, 1, vList));
                }


                List<Rhino.Geometry.Surface> surface = UOut;
                da.SetDataList(0, surface);
            }
        }
        public static class isotrim
        {
            /// <summary>
            /// Splits a surface in direction dir at each value of u, in list order. Each split acts
            /// only on the remainder from the previous one, so values should ascend; a value
            /// outside the remainder cannot cut it.
            /// </summary>
            public static List<Rhino.Geometry.Surface> itrim(Rhino.Geometry.Surface surface, int dir, List<double> u)
            {
                List<Rhino.Geometry.Surface> ss = new List<Surface>();
                Rhino.Geometry.Surface s = surface;
                List<double> uList = u.ToList();


                // A split at the domain end would leave nothing on the far side, so that value is
                // dropped. With the default list only 1 is removed here.
                foreach (var p in u)
                {
                    if (p == s.Domain(dir).Max)
                        uList.Remove(p);
                }

                foreach (var v in uList)
                {
                    var l = surface.Split(dir, v);
                    // When a split gives no pieces, the value adds no patch and the remainder
                    // stays as it was.
                    if (l.Length != 0)
                    {
                        ss.Add(l[0]);
                        surface = l[1];
                    }
                }

                // The remainder is kept after the last value. With cuts at 0.25, 0.5
                // and 0.75, three near pieces plus this remainder make four patches.
                ss.Add(surface);
                return ss;
            }
        }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // You can add image files to your project resources and 
                //access them like this:
                return Properties.Resources.ISOTRIM_PARAMETER;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("806D2691-C49A-4840-8F7B-8D215548EFF7"); }
        }
    }
}
