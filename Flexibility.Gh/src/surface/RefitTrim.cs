using System;
using System.Collections.Generic;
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
    public class RefitTrim : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public RefitTrim()
          : base("RefitTrim", "RefitTrim"
              , "Flexibility.Gh\n\u000C RefitTrim",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Only the first face is refitted, and the edge is looked up by index in the Brep's
            // full edge list, not the face's own edges.
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            // Knot values are copied into a new list before the call, and the default of 0.0 is
            // sent as a single knot.
            pManager.AddNumberParameter("knot", "knot", "knot", GH_ParamAccess.list, 0.0);
            // The default edge index of 2 assumes the Brep has at least three edges; a smaller
            // Brep fails on the index lookup.
            pManager.AddIntegerParameter("edgeIndex", "edgeIndex", "edgeIndex", GH_ParamAccess.item,2);
            pManager.AddBooleanParameter("bSections", "bSections", "bSections", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("fitQuality", "fitQ", "fitQuality", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep srf = null;
            List<double> knot = new List<double>();
            int index = 2;
            bool bSections = false;
            double q = 0.0;
            da.GetData(0, ref srf);
            da.GetDataList(1, knot);
            da.GetData(2, ref index);
            da.GetData(3, ref bSections);
            // The document distance tolerance is passed; q receives the fit
            // quality through the ref argument.
            Rhino.Geometry.Surface[] Refitsrf = srf.Faces[0].RefitTrim(srf.Edges[index],new List<double>(knot),DocumentTolerance(),bSections, ref q);
            var fitQ = q;
            // RefitTrim returns an array, but the output uses item access, so the array is written
            // through SetDataList.
            da.SetDataList(0, Refitsrf);
            da.SetData(1, q);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.RefitTrim;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("BC4D7FE5-9DF8-4C5C-BA0D-B012C3C4575D"); }
        }
    }
}
