/*
 * A Grasshopper component that takes an optional surface and an optional curve and hands each one
 * that arrives to the rp reparameterize calls. It then writes the two results to the matching
 * output slots. The surface is passed by reference, so the output is whatever rp leaves in srf;
 * the curve is passed by value.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.Gh.action
{
    /// <summary>
    /// This class is for reparametrize Surface or a curve.
    /// https://discourse.mcneel.com/t/is-it-possible-to-reparameterize-a-surface-before-input-to-the-recptertangular-command/122430/
    /// https://discourse.mcneel.com/t/reparameterize-component-locks-down-everything/123139/
    /// </summary>
    public class ReparameterizeSurfaceCurve : GH_Component
    {
        // Methods and Properties
        public ReparameterizeSurfaceCurve()
          : base("ReparameterizeSrfCurve", "ReparamSrf-Crv",
              "Flexibility.Gh\n\u000C Reparameterize Surface Or Curve",
              "Flexibility.Gh", "Action")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            // Both inputs are optional, so the component still solves when only a surface or only
            // a curve is connected.
            pManager[1].Optional = true;
            pManager[0].Optional = true;
            Param_Curve C = (Param_Curve)pManager[1];

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);

        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            Surface srf = null;
            Curve crv = null;

            da.GetData(0, ref srf);
            da.GetData(1, ref crv);

            // GetData returns false when nothing is connected, so an input is only passed on to rp
            // when it actually holds a value.
            if (da.GetData(0, ref srf))       
                rp.ReparametrizeSrf(ref srf);
            
            if (da.GetData(1, ref crv))
                rp.ReparametrizeCurve(crv);


            // An input that is not connected leaves its variable null, so that output slot carries
            // no value.
            da.SetData(0, srf);
            da.SetData(1, crv);
            

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.reparamtiz_n;
            }

        }
        public override GH_Exposure Exposure { get {return GH_Exposure.senary;}}
        /// <summary>
        /// The Guid identifies the component inside saved definitions, so changing it breaks files
        /// that already use it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("423F036A-0B85-4B94-89BA-D48792CE80A5");
    }
   

}
