/*
 * Takes the middle of a surface as an inset panel and, optionally, makes the surrounding frame.
 * The surface is converted to NURBS and both domains are set to [0,1], so the percent acts as a
 * fraction of parameter space. The panel is the surface trimmed to the central parameter square.
 * The frame is a planar square with a square hole, and its trims are copied onto the NURBS
 * surface.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Flexibility.Panel;

namespace Flexibility.Panel

{
    public class insetPanel : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the insetPanel class.
        /// </summary>
        public insetPanel()
          : base("inset Panel", "inset Panel",
              "Flexibility\n\f Quad Panel",
              "Flexibility", "Panel")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surfaces", GH_ParamAccess.item);
            pManager[0].Optional = false;

            // The percent is the share of each parameter direction removed, split evenly between
            // the two sides.
            pManager.AddNumberParameter("Percent", "P", "Percent  0<=p<=1", GH_ParamAccess.item, 0.25);
            pManager[1].Optional = true;

            // The frame is built only when this optional input is supplied and true.
            pManager.AddBooleanParameter("Frams?", "F?", "Frams?(Slow Pross)", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Inset", "I", "BrepInset", GH_ParamAccess.item);
            pManager.AddBrepParameter("Frame", "F", "BrepFrame", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool isFrams = false;
            Surface srf = null;


            // Without a surface, both outputs stay unset.
            if (!DA.GetData(0, ref srf)) { return; }
            NurbsSurface nsrf = srf.ToNurbsSurface();
            nsrf.SetDomain(0, new Interval(0, 1));
            nsrf.SetDomain(1, new Interval(0, 1));

            Brep brp = Brep.CreateFromSurface(nsrf);


            double p = 0.25;
            DA.GetData(1, ref p);
            // If p ≤ 0, the whole surface is returned as a Brep. If p ≥ 1, nothing is left, so the
            // output is null. The frame output is set only in the middle branch.
            if (p <= 0)
            {
                DA.SetData(0, brp);
            }
            else if (p >= 1)
            {

                DA.SetData(0, null);
            }
            else
            {
                double frampParameter = p;
                bool isFram = DA.GetData(2, ref isFrams);
                p = p / 2;
                // Example: p = 0.25 becomes 0.125, so both directions are trimmed to [0.125,
                // 0.875], keeping 75% of each.
                DA.SetData(0, nsrf.Trim(new Interval(p, 1 - p), new Interval(p, 1 - p)));
                if (isFram & isFrams)
                {

                    // Half-width of the hole is 0.5 − p/2. With p = 0.25 this is 0.375, so the
                    // hole spans 0.75, matching the trimmed panel.
                    frampParameter = 0.5 - frampParameter / 2;
                    p = frampParameter;

                    List<Curve> crvs = new List<Curve>();
                    // The outer square spans [-0.5, 0.5], a width of 1 like the unit domain of
                    // nsrf.
                    crvs.Add(new Rectangle3d(Plane.WorldXY, new Point3d(-0.5, -0.5, 0.0), new Point3d(0.5, 0.5, 0.0)).ToNurbsCurve());
                    crvs.Add(new Rectangle3d(Plane.WorldXY, new Point3d(-p, -p, 0.0), new Point3d(p, p, 0.0)).ToNurbsCurve());
                    brp = Brep.CreatePlanarBreps(crvs, 0.01)[0];
                    brp.Surfaces[0].SetDomain(0, new Interval(0, 1));
                    brp.Surfaces[0].SetDomain(1, new Interval(0, 1));

                    // Copies the planar face's trims onto nsrf with tolerance 1.0, after that
                    // face's surface domain was set to the same unit square.
                    Brep brpAlign = Brep.CopyTrimCurves(brp.Faces[0], nsrf, 1.0);

                    DA.SetData(1, brpAlign);
                }

            }

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.insetSrf;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("FA4C6720-E633-4232-8605-F6AF40A9DB2B"); }
        }
    }
}
