/*
 * Lofts a list of section curves into a brep, with optional start and end points where the loft
 * closes to a point. The curves can first be passed through seam.seams, and a loft type is chosen
 * by integer. The loft can be closed and its kinked faces split. Only the first brep the loft
 * returns is sent to the output.
 */
using Flexibility.Properties;
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class LoftPoints : GH_Component
    {
        public LoftPoints()
          : base("Loft Points", "LoftPoints", "Flexibility\n\f Loft+point or not", "Flexibility", "Surface")

        {
        }
        #region properties

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crv", "Curves", GH_ParamAccess.list);
            // Both points are optional; when one is missing, Point3d.Unset is passed so the loft
            // has no point at that end.
            pManager.AddPointParameter("Strar", "S", "Start Point", GH_ParamAccess.item);
            pManager.AddPointParameter("End", "E", "End Point", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Closed", "C?", "CloseSurface?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SplitFaces", "Spltf?", "SplitFaces?", GH_ParamAccess.item, false);
            // Values 3 to 5 are mapped to enum members by name below, while 0 to 2 are cast
            // straight to LoftType.
            pManager.AddIntegerParameter("LoftType", "LType", "Normal= 0,loose= 1,Tight = 2,Uniform= 3,Staight= 4,Developable = 5", GH_ParamAccess.item, 0);
            (pManager[5] as Param_Integer).AddNamedValue("Normal ", 0);
            (pManager[5] as Param_Integer).AddNamedValue("loose ", 1);
            (pManager[5] as Param_Integer).AddNamedValue("Tight", 2);
            (pManager[5] as Param_Integer).AddNamedValue("Uniform ", 3);
            (pManager[5] as Param_Integer).AddNamedValue("Staight", 4);
            (pManager[5] as Param_Integer).AddNamedValue("Developable", 5);
            pManager.AddBooleanParameter("AlignSections", "AlignP", "Align Sections Curves", GH_ParamAccess.item, true);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Geometry", "geo", "Geometry", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep[] surfaces = null;
            var crvs = new List<Curve>();
            Point3d sp = new Point3d();
            Point3d ep = new Point3d();
            var close = false;
            var split = false;
            // The registered default of 0 replaces this start value whenever the input holds its
            // default.
            var loftType = 1;
            var AlignCurves = true;



            da.GetDataList(0, crvs);
            // s1 and s2 are true only when a point was actually supplied, which decides whether it
            // reaches the loft.
            var s1 = da.GetData(1, ref sp);
            var s2 = da.GetData(2, ref ep);
            da.GetData(3, ref close);
            da.GetData(4, ref split);
            da.GetData(5, ref loftType);
            da.GetData(6, ref AlignCurves);

            if (AlignCurves) crvs = seam.seams(crvs, 0.0);

            Point3d spu = Point3d.Unset;
            Point3d epu = Point3d.Unset;
            if (s1) spu = sp;
            if (s2) epu = ep;




            // The integer follows the named values of the type input, and the message below names
            // any value above 4 as Developable.
            surfaces = Brep.CreateFromLoft(crvs, spu, epu, loftType == 3 ? LoftType.Uniform : loftType == 4 ? LoftType.Straight : loftType == 5 ? LoftType.Developable : (LoftType)loftType, close);
            // The leading \n\f matches the other messages in this group; the Developable message
            // lacks it.
            if (loftType == 0) Message = "\n\f Normal";
            else if (loftType == 1) Message = "\n\f loose";
            else if (loftType == 2) Message = "\n\f Tight";
            else if (loftType == 3) Message = "\n\f Uniform";
            else if (loftType == 4) Message = "\n\f Staight";
            else Message = "Developable";


            // A null or empty loft result ends the solve with an error and sets no output.
            if (surfaces == null || surfaces.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Loft failed for the given curves."); return; }
            // Kinky faces are split only on the first brep, and in place, before it is output.
            if (split) surfaces[0].Faces.SplitKinkyFaces();
            // The output is registered with list access but receives only this one brep.
            var outSrfaces = surfaces[0];

            da.SetData(0, outSrfaces);
        }
        #endregion
        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.loft; }
        }

        /// <summary>
        /// Places the component in the third exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid
        {
            get { return new Guid("A88FDC69-D8D8-4BAA-988D-D5E13DF8A886"); }
        }
    }
}
