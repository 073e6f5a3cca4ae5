using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.curve
{
    /// <summary>
    /// Flexibility GH Component:
    /// BlendArcLine
    /// </summary>
    /// 
    public class BlendArcLine : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BlendArcLine class.
        /// </summary>
        public BlendArcLine()
          : base("Blend Arc Line", "BlendArcLine",
              "Flexibility\n\u000c"
              + " BlendArcLine", "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
          // The defaults put both points at the origin, so the default inputs give coincident
          // endpoints.
          pManager.AddPointParameter("PointA", "PtA", "PoinA", GH_ParamAccess.item, Point3d.Origin);
          pManager.AddVectorParameter("VectorA", "VectA", "VectorA", GH_ParamAccess.item, new Vector3d(2,5,2));
          pManager.AddPointParameter("PointB", "PtB", "PoinB", GH_ParamAccess.item, Point3d.Origin);
          pManager.AddVectorParameter("VectorB", "VectB", "VectorB", GH_ParamAccess.item, new Vector3d(0,2,0));
          pManager.AddNumberParameter("Radius", "Radius", "Radius", GH_ParamAccess.item, 2.885);
          pManager.AddBooleanParameter("FlipA","F-A?","Flip Curve A",GH_ParamAccess.item,false);
          pManager.AddBooleanParameter("FlipB","F-B?","Flip Curve B",GH_ParamAccess.item,false);

    }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The da object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
          Point3d PointA = new Point3d(0,0,0);
          // These starting values apply only if GetData leaves them unchanged. The input defaults
          // registered above normally replace them.
          Vector3d VectorA = new Vector3d(PointA);
          Point3d PointB = new Point3d(1,2,0);
          Vector3d VectorB = new Vector3d(PointB);
          double radius = 2.8;
          bool FlipA = false;
          bool FlipB = false;
          da.GetData(0,ref PointA);
          da.GetData(1, ref VectorA);
          da.GetData(2, ref PointB);
          da.GetData(3, ref VectorB);
          da.GetData(4, ref radius);
          da.GetData(5, ref FlipA);
          da.GetData(6, ref FlipB);

          // Reversing a vector changes the tangent direction at that end. This chooses which side
          // the end arc turns toward.
          if (FlipA) VectorA.Reverse();
          if (FlipB) VectorB.Reverse();
          // The blend is an arc, then a line, then an arc, with the given radius used at both
          // ends. If no blend can be built, the result may be null, and the output is then empty.
          Curve cv = Curve.CreateArcLineArcBlend(PointA, VectorA, PointB, VectorB, radius);
          da.SetData(0, cv);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BlendArcLine;

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary ;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1E8F117F-43A2-4681-A602-0D412B0F2B10"); }
        }
    }
}
