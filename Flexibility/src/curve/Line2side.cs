using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Linq;

namespace Flexibility.curve { public class Line2side : GH_Component {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Line2side()
          : base("Line 2 side", "Line2side",
              "Flexibility\n\f Line2side",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Start Point", "St", "Start Point", GH_ParamAccess.item, new Point3d(0,0,0));
            pManager.AddPointParameter("End Point", "End", "End Point", GH_ParamAccess.item, new Point3d(2.5, 2.5, 0));
            pManager.AddBooleanParameter("BothSide", "2s⇅", "BothSide", GH_ParamAccess.item, true); 
        
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Line", "L", "Line", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These start values are kept only when an input yields no data. The registered
            // defaults normally replace them.
            var pt1 = new Point3d(0,0,0);
            var pt2 = new Point3d(0, 2.5, 0);
            var boo = true;

            da.GetData(0, ref pt1);
            da.GetData(1, ref pt2);
            da.GetData(2, ref boo);

            // The translation below depends on this direction, so it must be taken from the
            // original points before pt1 moves.
            var dir = new Vector3d(pt2 - pt1);

            var crv = new Line(pt1, pt2);

            // With both sides on, the start is mirrored through itself, so new start = 2·pt1 − pt2
            // and the given start becomes the midpoint. Example: pt1 (0,0,0) and pt2 (2.5,2.5,0)
            // give a line from (−2.5,−2.5,0) to (2.5,2.5,0), twice as long.
            if (boo == true)
            {
                var trorm = Transform.Translation(- dir);
                pt1.Transform(trorm);
                // Line and Point3d are structs, so moving pt1 leaves crv unchanged and the line
                // has to be rebuilt.
                crv = new Line(pt1, pt2);
            }

            // The output is a curve parameter, so the Line struct is converted to a NURBS curve
            // before it is set.
            var l = crv.ToNurbsCurve();
            da.SetData(0, l);
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Line2Side;


        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4789F42E-EBCD-49BB-8AC8-248C6E7322B1"); }
        }
        }
}
