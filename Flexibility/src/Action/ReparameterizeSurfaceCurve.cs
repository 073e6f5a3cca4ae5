/*
 * Takes an optional Brep and an optional curve and passes each one that is supplied through the rp
 * helper, writing the result to the matching output. The two branches are independent: a missing
 * input leaves its output unset, while the other input is still processed.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.action
{
    public class ReparameterizeSurfaceCurve : GH_Component
    {
        public ReparameterizeSurfaceCurve()
          : base("Reparameterize Srf Curve", "ReparamSrf-Crv",
              "Flexibility\n "+"\f"+" Reparameterize Surface Or ACurve",
              "Flexibility", "Action")
        {}
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            // Both inputs are optional so the component still solves with only one of them
            // connected; GetData then returns false for the missing one.
            pManager[1].Optional = true;
            pManager[0].Optional = true;
            Grasshopper.Kernel.Parameters.Param_Curve forAline = (Grasshopper.Kernel.Parameters.Param_Curve)pManager[1];
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {

            Brep m_srf_Brep = new Brep();
            Surface m_srf = null;
            Curve m_crv = null;
            bool getsrf = da.GetData(0, ref m_srf_Brep);
            bool getcrv = da.GetData(1, ref m_crv);

            if (getsrf == true)
            {
                // Only the first face is used. Its surface is duplicated, so the input Brep is
                // left as it is, and any other faces are dropped from the output.
                m_srf = m_srf_Brep.Faces[0].DuplicateSurface();
                // Passed by reference, so the helper may replace the surface object itself rather
                // than only change it.
                rp.ReparametrizeSrf(ref m_srf);
                da.SetData(0, new Grasshopper.Kernel.Types.GH_Surface(m_srf));
            }
            if (getcrv == true)
            {
                // Passed without ref, so the output is this same curve instance carrying whatever
                // changes the helper makes to it.
                rp.ReparametrizeCurve(m_crv);
                da.SetData(1, m_crv);
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.reparamtiz_n;  
        public override Guid ComponentGuid => new Guid("423F036A-0B85-4B94-89BA-D48792CE80A5");    
        public override GH_Exposure Exposure => GH_Exposure.senary;   
    }
}
