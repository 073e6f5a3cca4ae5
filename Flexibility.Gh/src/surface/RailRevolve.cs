using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public class RailRevolve : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public RailRevolve()
          : base("RailRevolve", "RailRevolve"
              , "Flexibility.Gh\n\u000C RailRevolve",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "Profile", "Profile", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail", "Rail", "Rail", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "Axis", "Axis revolve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("scaleHeight", "h", "scaleHeight", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SplitKFaces?", "SplitF?", "SplitKinkyFaces", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Brep(surface)", "B", "Surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // C1 is the profile, C2 the rail and A the revolve axis; hc is passed as the
            // scale-height flag.
            Curve C1 = null;
            Curve C2 = null;
            Line A = default;
            bool hc = false;
            bool SplitKinkyFaces = false;
            da.GetData(0, ref C1);
            da.GetData(1, ref C2);
            da.GetData(2, ref A);
            da.GetData(3, ref hc);
            da.GetData(4, ref SplitKinkyFaces);
            GeometryBase geo_out = null;
            // Without a profile nothing is computed and geo_out stays null, so the output is
            // cleared.
            if (C1 != null)
            {
                // The rail is passed even when it is unset, in which case C2 is null.
                NurbsSurface RailSrf = NurbsSurface.CreateRailRevolvedSurface(C1, C2, A,  hc);
                if (SplitKinkyFaces)
                {
                    // The surface must become a Brep before its faces can be split at kinks; the
                    // output type therefore changes from NurbsSurface to Brep when this option is
                    // on.
                    Brep convert_Onne = Brep.TryConvertBrep(RailSrf);
                    if (convert_Onne == null)
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Rail revolve failed.");
                    else
                        convert_Onne.Faces.SplitKinkyFaces();
                    geo_out = convert_Onne;
                }
                else
                    geo_out = RailSrf;

            }
            // Geometry output accepts either the surface or the Brep produced by the branch above.
            da.SetData(0, geo_out);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.rail_revolve;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0757EFB9-16D3-4A26-8DC8-127AE40EBC7A"); }
        }
    }
}
