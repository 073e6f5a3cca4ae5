using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace Flexibility.curve
{
    public class Line_SDL2side : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Line_SDL2side()
          : base("Line SD L2side", "LineS2sid",
              "Flexibility\n\u000C LineSDL2sid",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("StartPt", "st", "StartPoint", GH_ParamAccess.item,new Point3d( 0.0, 0.0, 0.0));
            pManager.AddVectorParameter("Direction", "D", "Direction Vector", GH_ParamAccess.item, new Vector3d( 2.0, 8.0, 0.0));
            pManager.AddNumberParameter("Side1Lenght", "S-1", "Side1Lenght", GH_ParamAccess.item, 2.5);
            pManager.AddNumberParameter("Side2Lenght", "S-2", "Side2tLenght", GH_ParamAccess.item, 2.5);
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
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d st = new Point3d(0, 0, 0);
            Vector3d d = new Vector3d();
            double s1 = 2.5;
            double s2 = 2.5;
            da.GetData(0, ref st); da.GetData(1,ref d); da.GetData(2,ref s1); da.GetData(3,ref s2);

            Curve[] joinedlines;
            List<Curve> lines = new List<Curve>();
            // Runs from st along d for length s1, so only the direction of d matters and its
            // magnitude does not.
            Line line1 = new Line(st, d,s1);
            // The negative length extends the line backwards from st. With the defaults, d =
            // (2,8,0) and both sides 2.5, the two halves total 5 units through the origin.
            Line line2 = new Line(st, d, -s2);
            NurbsCurve nc1 = NurbsCurve.CreateFromLine(line1); NurbsCurve nc2 = NurbsCurve.CreateFromLine(line2);
            lines.Add(nc1);lines.Add(nc2);
            // Both segments start at st, so joining them yields one curve that runs from one far
            // end through st to the other.
            joinedlines = Curve.JoinCurves(lines);
            // Only the first joined curve is used, which relies on the two halves meeting at st.
            NurbsCurve join = joinedlines[0].ToNurbsCurve();
            // The joined curve is rebuilt as a single curve of degree 1 before it is output.
            Curve output = join.Rebuild(2, 1, false);
            da.SetData(0, output);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Sdl2side;
        /// <summary>
        /// Places the component in the fifth exposure group of the Curve panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0F8AF609-CE3E-486B-A9FA-91EF99899F18"); }
        }
    }
}
