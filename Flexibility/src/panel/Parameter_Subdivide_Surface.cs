/*
 * Splits the first face of a Brep into a grid of patches. The face's surface is reparameterised to
 * 0 to 1 in both directions and cut at the sorted U values into strips. Each strip is
 * reparameterised again and cut at the sorted V values. Both cuts go through the nested
 * isotrim.itrim helper, and the flattened list of all patches is the component's single output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Flexibility.panel
{
    public class Parameter_Subdivide_Surface : GH_Component
    {
       
        public Parameter_Subdivide_Surface()
          : base("isoTrim parameter", "isoTrim parameter",
              "Flexibility\n" + "\f Parameter Subdivide Surface",
              "Flexibility", "Panel")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("U", "U", "List U parameters  0≤u≤1", GH_ParamAccess.list, new List<double> { 0.0, .25, .5, .75, 1.0 });
            pManager.AddNumberParameter("V", " V", "List V parameters 0≤v≤1", GH_ParamAccess.list, new List<double> { 0.0, .25, .5, .75, 1.0 });
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep inputBrep = new Brep();
            List<double> paramU = new List<double>();
            List<double> paramV = new List<double>();

            if (!da.GetData(0, ref inputBrep)) return;
            if (!da.GetDataList(1, paramU)) return;
            if (!da.GetDataList(2, paramV)) return;

            // Only face 0 is used, and its underlying surface is copied, so resetting the domains
            // below does not change the input Brep.
            Surface S = inputBrep.Faces[0].DuplicateSurface();
            Interval domain = new Interval(0, 1);

            List<Surface> S1 = new List<Surface> { S };

            // itrim walks the values in list order and always cuts the remaining piece, so the
            // values must be ascending.
            paramU.Sort();
            paramV.Sort();

            if (S != null)
            {
                // With both domains at 0 to 1, the U and V values act as fractions of the
                // surface's parameter span.
                S.SetDomain(0, domain);
                S.SetDomain(1, domain);
                S1 = isotrim.itrim(S, 0, paramU);

                List<Surface> srf2 = new List<Surface>();
                foreach (Surface S2 in S1)
                {
                    // Each strip is reset to 0 to 1 before the V cut, so the same V fractions
                    // apply to every strip.
                    S2.SetDomain(0, domain);
                    S2.SetDomain(1, domain);
                    // The same paramV list is passed to every call. itrim may drop its trailing 1
                    // on the first call, and later strips then get the shortened list.
                    srf2.AddRange(isotrim.itrim(S2, 1, paramV));
                }

                var result = srf2;
                da.SetDataList(0, result);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.ISOTRIM_PARAMETER; }
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// 
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("806D2691-C49A-4840-8F7B-8D215548EFF7");
            }

        }
        public static class isotrim
        {
            /// <summary>
            /// Cuts surface along direction dir at each value in u. Each successful cut keeps the
            /// first piece and continues with the second, and the last remaining piece is appended
            /// at the end. Example: u = {0, .25, .5, .75, 1} on a 0 to 1 domain loses its trailing
            /// 1, and cuts are then tried at 0, .25, .5 and .75.
            /// </summary>
            public static List<Surface> itrim(Surface surface, int dir, List<double> u)
            {
                List<Surface> iTrims;
                // A list of exactly {0, 1} asks for no interior cut, so the surface itself is
                // returned as the only piece.
                if (u[0] == 0 && u[u.Count - 1] == 1 && u.Count == 2)
                {
                    return new List<Surface> { surface };
                }
                else
                {
                    // Removes the trailing 1 from the caller's list itself, not from a copy.
                    if (u[0] == 0 && u[u.Count - 1] == 1 && !(u.Count == 2))
                        u.RemoveAt(u.Count - 1);

                    iTrims = new List<Surface>();
                    var filteredList = new List<double>(u);
                    // Every value equal to the current domain maximum is dropped, so no cut is
                    // tried at the upper end, even when 1 appears more than once.
                    filteredList.RemoveAll(p => p == surface.Domain(dir).Max);

                    foreach (var i in filteredList)
                    {
                        var splitted = surface.Split(dir, i);
                        // A cut that yields no pieces is skipped, and the current surface stays
                        // uncut for the next value.
                        if (splitted.Length > 0)
                        {
                            iTrims.Add(splitted[0]);
                            surface = splitted[1];
                        }
                    }

                    iTrims.Add(surface);

                    return iTrims;
                }
            }
        }
    }
}
