/*
 * Refits the first face of a brep to one chosen edge, using a list of knot values and the document
 * tolerance. It then outputs the resulting surfaces and the fit quality that the refit writes back
 * through its ref argument.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class RefitTrim : GH_Component
    {

        public RefitTrim() : base("RefitTrim", "RefitTrim",
              @"Flexibility" + "\n\u000C " + "RefitTrim",
            "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            // The knot list defaults to a single 0.0 value, so an unwired input still hands the
            // refit one knot.
            pManager.AddNumberParameter("knot", "knot", "knot", GH_ParamAccess.list,0.0);
            pManager.AddIntegerParameter("edgeIndex", "Index", "edgeIndex", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("bSections", "bS", "bSections", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("fitQuality", "fitQ", "fitQuality", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {

            Brep brep = null;

            var knots = new List<double>();

            // The edge index addresses brep.Edges across the whole brep, not the edges of face 0
            // alone.
            int curveIndex = 2;

            bool bSections = false;

    

            da.GetData(0, ref brep);
            da.GetDataList(1, knots);
            da.GetData(2, ref curveIndex);
            da.GetData(3, ref bSections);


            double boundingFit = 0.0;

            // A new list is built from knots for the call; boundingFit starts at zero and is
            // overwritten with the value RefitTrim writes back.
            Surface[] surface = brep.Faces[0].RefitTrim(brep.Edges[curveIndex], new List<double>(knots), DocumentTolerance(), bSections, ref boundingFit);

            Double bestFit = boundingFit;

            var RTs = surface;


            // The whole surface array goes to output 0 through SetDataList.
            da.SetDataList(0, RTs);
            da.SetData(1, boundingFit);
        }



        protected override System.Drawing.Bitmap Icon => Properties.Resources.RefitTrim;

        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{BC4D7FE5-9DF8-4C5C-BA0D-B012C3C4575D}");
            }
        }
    }
}
