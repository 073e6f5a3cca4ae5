using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Linq;

namespace Flexibility.Gh.surface
{
    public class BlendSurface : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public BlendSurface()
          : base("BlendSurface", "BlendSrf",
              "Flexibility.Gh\n\u000C BlendSurface",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(
            GH_Component.GH_InputParamManager pManager)
        {
            
            pManager.AddBrepParameter("SurfaceA", "SurfaceA", "SurfaceA", GH_ParamAccess.item);
            pManager.AddBrepParameter("SurfaceB", "SurfaceB", "SurfaceB", GH_ParamAccess.item);
            pManager.AddIntegerParameter("EdgeA", "EdgeA", "EdgeA", GH_ParamAccess.item,0);
            pManager.AddIntegerParameter("EdgeB", "EdgeB", "EdgeB", GH_ParamAccess.item,0);
            pManager.AddIntervalParameter("domainA", "domainA", "domainSurfaceA", GH_ParamAccess.item,new Interval(0,1));
            pManager.AddIntervalParameter("domainB", "domainB", "domainSurfaceB", GH_ParamAccess.item, new Interval(0, 1));
            pManager.AddBooleanParameter("revA", "revA", "reversEgeA?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("revB", "revB", "reversEgeB?", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("ContinuityA", "ContinuityA", "ContinuityA", GH_ParamAccess.item,0);
            pManager.AddIntegerParameter("ContinuityB", "ContinuityB", "ContinuityB", GH_ParamAccess.item,0);
            pManager.AddBooleanParameter("fullDomain?", "fullDomain?", "fullDomain?", GH_ParamAccess.item, true);

            // Indices 8 and 9 are the two continuity inputs in registration order. Adding or
            // reordering inputs above them breaks these casts and the GetData indices in
            // SolveInstance.
            Param_Integer P_Integer1 = (Param_Integer)pManager[8];
            P_Integer1.AddNamedValue("*Curvature ", 2);
            P_Integer1.AddNamedValue("*Position ", 0);
            P_Integer1.AddNamedValue("*Tangency", 1);

            Param_Integer P_Integer2 = (Param_Integer)pManager[9];
            P_Integer2.AddNamedValue("#Curvature ", 2);
            P_Integer2.AddNamedValue("#Position ", 0);
            P_Integer2.AddNamedValue("#Tangency", 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
     
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.list);
            pManager.AddInterval2DParameter("SrfA-Domain", "SrfA-Domain", "SrfA-Domain", GH_ParamAccess.item);
            pManager.AddInterval2DParameter("SrfB-Domain", "SrfB-Domain", "SrfB-Domain", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object canv</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {

            // These starting values remain only if GetData yields nothing. Otherwise the
            // registered defaults replace them, for example edge 0 and continuity 0.
            Brep SurfaceA = null;
            Brep SurfaceB = null;
            int EdgeA = 0;
            int EdgeB = 1;
            Interval domainA= new Interval(0,1) ;
            Interval domainB = new Interval(0, 1);
            bool revA=false;
            bool revB=false;
            int ContinuityA = 1;
            int ContinuityB = 1;
            bool fulldomain = true;

            da.GetData(0, ref SurfaceA);
            da.GetData(1, ref SurfaceB);
            da.GetData(2, ref EdgeA);
            da.GetData(3, ref EdgeB);
            da.GetData(4, ref domainA);
            da.GetData(5, ref domainB);
            da.GetData(6, ref revA);
            da.GetData(7, ref revB);
            da.GetData(8, ref ContinuityA);
            da.GetData(9, ref ContinuityB);
            da.GetData(10, ref fulldomain);

            Brep[] outBreps;
            Interval fulldom = new Interval(0, 1);
            // EdgeA and EdgeB must be valid indices into each brep's Edges. Because these are
            // dynamic, the Domain set and the CreateBlendSurface overload bind at run time, and a
            // type mismatch shows up as a runtime binder error.
            dynamic a = SurfaceA.Edges[EdgeA];
            dynamic b = SurfaceB.Edges[EdgeB];
            // Forcing both edge domains to 0..1 makes domainA and domainB fractions of the edge.
            // For example, (0.25, 0.75) selects the middle half of it.
            a.Domain = fulldom;
            b.Domain = fulldom;
            // When this is true, the domain inputs are ignored and the whole normalised edge is
            // blended.
            if (fulldomain==true)
            {
                // Only face 0 of each brep is passed, whatever edge index is chosen. The
                // continuity integers are cast straight to BlendContinuity.
                outBreps = Brep.CreateBlendSurface(SurfaceA.Faces[0], a, a.Domain, revA, (Rhino.Geometry.BlendContinuity)ContinuityA, SurfaceB.Faces[0], b, b.Domain, revB, (Rhino.Geometry.BlendContinuity)ContinuityB);
            }
            else
            {
                outBreps = Brep.CreateBlendSurface(SurfaceA.Faces[0], a, domainA, revA, (Rhino.Geometry.BlendContinuity)ContinuityA, SurfaceB.Faces[0], b, domainB, revB, (Rhino.Geometry.BlendContinuity)ContinuityB);
            }

            // The outputs report the edge domains after the blend, not the domainA and domainB
            // inputs.
            domainA = a.Domain;
            domainB = b.Domain;
            da.SetDataList(0, outBreps.ToList());
            da.SetData(1, domainA);
            da.SetData(2, domainB);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.BlendSrf;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("16A48BCF-1187-4999-929D-428C495376AA"); }
        }
    }
}
