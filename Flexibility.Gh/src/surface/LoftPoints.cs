/*
 * Lofts a list of curves into a Brep, optionally closing the loft at a start point, an end point
 * or both. SolveInstance reads the seven inputs by their registered positions and turns the
 * integer mode into a RhinoCommon LoftType. It then picks which points to pass to
 * Brep.CreateFromLoft, sending Point3d.Unset for any point left out. Each branch also writes a
 * two-line Message naming the point mode and the loft type. Only the first Brep of the loft is
 * output, with its kinked faces optionally split first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Runtime;

namespace Flexibility.Gh.surface
{
    public class LoftPoints : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the LoftPoints class.
        /// </summary>
        public LoftPoints()
          : base("LoftPoints", "LoftPoints",
              "Flexibility.Gh\n\f Loft+point or not",
              "Flexibility.Gh", "Surface")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>                                                                                    
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Curves are lofted in list order, so reordering the input changes the surface.
            pManager.AddCurveParameter("Curves", "Crv", "Curves", GH_ParamAccess.list);
            // The point defaults reach the loft only when the by Point? mode selects them; mode 3
            // ignores both points.
            pManager.AddPointParameter("Strar", "S", "Start Point", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddPointParameter("End", "E", "End Point", GH_ParamAccess.item, new Point3d(8, 8, 0));
            // Closed is passed as the loft's closed flag, which joins the last section back to the
            // first.
            pManager.AddBooleanParameter("Closed", "C?", "CloseSurface?",  GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SplitFaces", "Splitf?", "SplitFaces?", GH_ParamAccess.item, false);
            // SolveInstance turns this integer into a LoftType, so the numbers listed here must
            // match that mapping.
            pManager.AddIntegerParameter("LoftType", "LoftType", "Normal= 0,loose= 1,Tight = 2,Uniform= 3,Staight= 4,Developable = 5", GH_ParamAccess.item,0);
            // Default 3 lofts the curves alone, and any value outside 0 to 2 falls through to that
            // same branch.
            pManager.AddIntegerParameter("by Point?", "byPoint?", "0=by start,1=by End,2=by Start and End,3=withoutPoint", GH_ParamAccess.item, 3);

            // Params.Input[5] is the loft-type integer added above. The cast relies on that
            // position, so inserting an input earlier would break it.
            var mode = (Param_Integer)Params.Input[5];
            mode.AddNamedValue("Normal ", 0);
            mode.AddNamedValue("loose ", 1);
            mode.AddNamedValue("Tight", 2);
            mode.AddNamedValue("Uniform ", 3);
            mode.AddNamedValue("Staight", 4);
            mode.AddNamedValue("Developable", 5);
            var mode2 = (Param_Integer)Params.Input[6];
            mode2.AddNamedValue("by start ", 0);
            mode2.AddNamedValue("by End ", 1);
            mode2.AddNamedValue("Start and End", 2);
            mode2.AddNamedValue("withoutPoint ", 3);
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
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep[] surfAll=null;
            // These locals are fallbacks that are kept when GetData finds no data for an input.
            List<Curve> crvs = new List<Curve>(); Point3d point1 = default(Point3d); Point3d point2 = default(Point3d); bool Closed = false;bool splitf=false; int mode = 1;Int32 modePoint=3;
         da.GetDataList(0, crvs);
            da.GetData(1, ref point1);
            da.GetData(2, ref point2);
            da.GetData(3, ref Closed);
              da.GetData(4, ref splitf);
            da.GetData(5, ref mode);
            da.GetData(6, ref modePoint);
            // Values 0 to 2 are cast directly, while 3, 4 and 5 are matched by name. For example,
            // mode 4 yields LoftType.Straight whatever its numeric value is. Any other integer is
            // cast unchanged.
            LoftType loftType = mode == 3 ? LoftType.Uniform : mode == 4 ? LoftType.Straight : mode == 5 ? LoftType.Developable : (LoftType)mode;
            // Mode 0 passes only point1, and Point3d.Unset stands for no end point.
            if (modePoint == 0)
            {
                // loftType maps mode to LoftType following the named values registered for
                // input 5.
                surfAll = Brep.CreateFromLoft(crvs, point1, Point3d.Unset, loftType, Closed);
                // This message chain follows the named values of input 5, with the final else
                // covering 5 and any other value.
                if (mode == 0)
                    Message = "by start and endPoint\n Normal";
                else if (mode == 1)
                    Message = "by start and endPoint\n loose";
                else if (mode == 2)
                    Message = "by start and endPoint\n Tight";
                else if (mode == 3)
                    Message = "by start and endPoint\n Uniform";
                else if (mode == 4)
                    Message = "by start and endPoint\n Staight";
                else
                    Message = "by start and endPoint\n Developable";
            }

            else if(modePoint == 1)
            {

                // Mode 1 is the mirror case, where only point2 ends the loft.
                surfAll = Brep.CreateFromLoft(crvs, Point3d.Unset, point2, loftType, Closed);

                if (mode == 0)
                    Message = "by endPoint\n Normal";
                else if (mode == 1)
                    Message = "by endPoint\n loose";
                else if (mode == 2)
                    Message = "by endPoint\n Tight";
                else if (mode == 3)
                    Message = "by endPoint\n Uniform";
                else if (mode == 4)
                    Message = "by endPoint\n Staight";
                else
                    Message = "by endPoint\n Developable";
            }

            else if(modePoint == 2)
            {
                // Mode 2 passes both points, so the loft runs from point1 through the curves to
                // point2.
                surfAll = Brep.CreateFromLoft(crvs, point1, point2, loftType, Closed);
                if (mode == 0)
                    Message = "by start And endPoint\n Normal";
                else if (mode == 1)
                    Message = "by start And endPoint\n loose";
                else if (mode == 2)
                    Message = "by start And endPoint\n Tight";
                else if (mode == 3)
                    Message = "by start And endPoint\n Uniform";
                else if (mode == 4)
                    Message = "by start And endPoint\n Staight";
                else
                    Message = "by start And endPoint\n Developable";
            }
            else
            {
                // Any other point mode, including the default 3, lofts with neither point.
                surfAll = Brep.CreateFromLoft(crvs, Point3d.Unset, Point3d.Unset, loftType, Closed);
                if (mode == 0)
                    Message = "without Point\n Normal";
                else if (mode == 1)
                    Message = "withoutPoint\n loose";
                else if (mode == 2)
                    Message = "withoutPoint\n Tight";
                else if (mode == 3)
                    Message = "withoutPoint\n Uniform";
                else if (mode == 4)
                    Message = "withoutPoint\n Staight";
                else
                    Message = "withoutPoint\n Developable";
            }


            // The Message set above stays in place even when the loft fails and the error is
            // shown.
            if (surfAll == null || surfAll.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Loft failed for the given curves.");
                return;
            }

            // SplitKinkyFaces edits surfAll[0] in place, so the split faces are what reaches the
            // output.
            if (splitf)
              surfAll[0].Faces.SplitKinkyFaces();

            // Only the first Brep is output, although the output parameter is registered as a
            // list.
            Brep result = surfAll[0];
            da.SetData(0, result);

        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // You can add image files to your project resources and access them like this:
                return Flexibility.Gh.Properties.Resources.loft;
            }
        }

        /// <summary>
        /// Tertiary places the component in the third group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A88FDC69-D8D8-4BAA-988D-D5E13DF8A886"); }
        }
    }
}
