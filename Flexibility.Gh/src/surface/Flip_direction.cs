using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;


namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Reverses the U and/or V direction of a surface and can also flip its normal.
    /// </summary>
    public class Flip_direction : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Flip_direction()
          : base("FlipDirection", "FlipDirection",
              "Flexibility.Gh\n\f Flip_direction \fNormal or \fU or \fV Surface",
              "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Surface", "Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("direction", "d", "none=0\n Revers U=1\n Revers V=2\nRevers U,V=3", GH_ParamAccess.item,0);
            pManager.AddBooleanParameter("flip", "flip", "flip", GH_ParamAccess.item, false);

            // Input index 1 is the direction parameter registered just above, so it must stay
            // second for this cast to hold.
            var _ModeParam = (Param_Integer)Params.Input[1];
            _ModeParam.AddNamedValue("none", 0);
            _ModeParam.AddNamedValue("Revers U", 1);
            _ModeParam.AddNamedValue("Revers V", 2);
            _ModeParam.AddNamedValue("Revers U,V", 3);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Surface", "Surface", "Surface", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Surface surf = null;
            int d = 2;
            bool flip = false;
            Object outputObject=null;
            bool success = da.GetData(0, ref surf);
            da.GetData(1, ref d);
            da.GetData(2, ref flip);
            Surface resultSurf = null;
            if (success)
            {
                if (d == 1)
                {
                    // Reverse takes 0 for the U direction and 1 for V; the true argument asks for
                    // a new surface instead of changing the input in place.
                    resultSurf = surf.Reverse(0, true);
                    Message = "Revers U";
                }
                else if (d == 2)
                {
                    resultSurf = surf.Reverse(1, true);
                    Message = "Revers V";
                }
                else if (d == 3)
                {
                    // Reversing both U and V is done as two passes, the second one applied to the
                    // result of the first.
                    resultSurf = surf.Reverse(0, true);
                    resultSurf = resultSurf.Reverse(1, true);
                    Message = "Revers U,V";
                }
                else
                {
                    // Any value other than 1, 2 or 3 leaves the surface unchanged, including
                    // negative numbers.
                    resultSurf = surf;
                    Message = "None";
                }

                if (flip)
                {
                    // Flipping the normal needs a Brep face, so the surface is turned into a Brep
                    // first and its single face is extracted as a new Brep.
                    Brep brep = resultSurf.ToBrep();
                    Brep newBrep= brep.Faces.ExtractFace(0);

                    newBrep.Faces.Flip(false);
                    // With flip on, the output is a Brep instead of a Surface, which is why the
                    // output is a generic geometry parameter.
                    outputObject = newBrep;
                }

                else
                    outputObject = resultSurf;
        			
            }
            // When no surface arrives, null is written and Message keeps whatever the last solve
            // set.
            da.SetData(0, outputObject);
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // You can add image files to your project resources and access them like this:
               return Properties.Resources.Flip_direction;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        /// 
        public override Guid ComponentGuid
        {
            get { return new Guid("51D76868-354F-44A5-9D9F-59241254CF93"); }
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;
    
    }
}
