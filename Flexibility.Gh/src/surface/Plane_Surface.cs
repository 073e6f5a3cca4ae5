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
    public class Plane_Surface : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Plane_Surface()
          : base("PlaneSurface", "PlaneSurface"
              , "Flexibility.Gh\n\u000C Plane Surface",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pln", "Plane", GH_ParamAccess.item, Rhino.Geometry.Plane.WorldXY);
            pManager.AddIntervalParameter("XSize", "X", "XSize", GH_ParamAccess.item, new Rhino.Geometry.Interval(0.0, 15.0));
            pManager.AddIntervalParameter("YSize", "Y", "YSize", GH_ParamAccess.item, new Rhino.Geometry.Interval(0.0, 15.0));
            pManager.AddIntegerParameter("uDegree ", "Udeg", "uDegree ", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("vDegree ", "Vdeg", "vDegree ", GH_ParamAccess.item, 5);
            pManager.AddIntegerParameter("uPtCount ", "Upt", "uPointCount ", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("vPtCount ", "Vpt", "vPointCount ", GH_ParamAccess.item, 12);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Plane and intervals start as default values, so an unset input would give an empty
            // plane or a zero-length interval.
            Plane Plane = default;
            Interval XSize = default;
            Interval YSize = default;
            int uDegree = 5;
            int vDegree = 5;
            // Fallback of 5 points differs from the registered default of 12, which applies
            // whenever the input resolves.
            int uPtCount = 5;
            int vPtCount = 5;
            da.GetData(0, ref Plane);
            da.GetData(1, ref XSize);
            da.GetData(2, ref YSize);
            da.GetData(3, ref uDegree);
            da.GetData(4, ref vDegree);
            da.GetData(5, ref uPtCount);
            da.GetData(6, ref vPtCount);
            // Builds a planar NURBS surface over XSize by YSize in plane coordinates; for example,
            // the defaults give a 15 by 15 patch of degree 5 with 12 by 12 control points.
            NurbsSurface CreateFromPlane = NurbsSurface.CreateFromPlane(Plane, XSize, YSize, uDegree, vDegree, uPtCount, vPtCount);
            if (CreateFromPlane == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface could not be created; each point count must be greater than its degree.");
                return;
            }
            // The mesh is the control-point net, not a render mesh, so its vertex count equals
            // uPtCount times vPtCount, which is 144 with the defaults.
            Mesh CreateFromSurfaceControlNet = Mesh.CreateFromSurfaceControlNet(CreateFromPlane);
            da.SetData(0, CreateFromPlane);
            da.SetData(1, CreateFromSurfaceControlNet);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.Plane_Surface;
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
            get { return new Guid("97B53023-19BD-4BE5-B98E-7491CD76A03B"); }
        }
    }
}
