/*
 * Grasshopper component that revolves a profile curve about an axis line while guiding it along a
 * rail curve, optionally scaling height. It outputs either the NURBS surface or, when splitting is
 * requested, a Brep whose kinked faces are split. Without a profile nothing is built and null is
 * set on the output.
 */
using System;
using System.Drawing;
using Flexibility.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class RailRevolve : GH_Component
    {
        public RailRevolve() : base("Rail Revolve", "RailRevolve", "Flexibility\n\f RailRevolve", "Flexibility", "Surface") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "Profile", "Profile", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail", "Rail", "Rail", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "Axis", "Axis revolve", GH_ParamAccess.item);
            pManager.AddBooleanParameter("scaleHeight", "h", "scaleHeight", GH_ParamAccess.item, false);
            // Off by default, so the plain NurbsSurface is output unless splitting is asked for.
            pManager.AddBooleanParameter("SplitKFaces?", "SplitF?", "SplitKinkyFaces", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Brep(surface)", "B", "Surface", GH_ParamAccess.item);
 
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {

            Curve a = null;
            Curve b = null;
           var c= default(Line);
            var scaleHeight = false;
            var splitKinkyFaces = false;

            da.GetData(0, ref a);
            da.GetData(1, ref b);
            da.GetData(2, ref c);
            da.GetData(3, ref scaleHeight);
            da.GetData(4, ref splitKinkyFaces);
            GeometryBase g = null;
            if (a != null)
            {
                // Rail and axis are passed straight through, and scaleHeight is forwarded to
                // RhinoCommon's rail revolve.
                Rhino.Geometry.NurbsSurface nurbsSurface = Rhino.Geometry.NurbsSurface.CreateRailRevolvedSurface(a, b, c, scaleHeight);
                
                if (splitKinkyFaces)
                {
                    // Splitting needs Brep faces, so the surface is converted first; a null
                    // conversion raises a warning and is still set on the output.
                    Brep brep = Brep.TryConvertBrep(nurbsSurface);
                    if (brep == null) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Rail revolve failed.");
                    else brep.Faces.SplitKinkyFaces();
                    g = brep;
                }
                else g = nurbsSurface;
                

            }
            // The output is a geometry parameter so it can carry either a NurbsSurface or a Brep.
            da.SetData(0, g);
            

        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.rail_revolve;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("0757EFB9-16D3-4A26-8DC8-127AE40EBC7A");
            }
        }
    }

}
