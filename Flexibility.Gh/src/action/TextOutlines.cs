/*
 * Grasshopper component that turns a text string into outline curves in a given font, size and
 * style on a plane, then moves them so a chosen anchor point of their bounding box lands on the
 * plane origin. SolveInstance reads seven inputs by position, builds the outlines with
 * RhinoCommon, and hands them to a separate component found by name at runtime to get a box
 * aligned to the plane. It picks one of nine box points from the Justification index and
 * translates every curve by the vector from that point to the plane origin. The moved curves are
 * the single list output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.Gh.action
{
   
    public class TextOutlines: GH_Component
    {
      
       
        
        /// <summary>
        /// Registers display name, nickname, description, category "Flexibility.Gh" and subcategory
        /// "Action" with the base GH_Component.
        /// </summary>
        public TextOutlines()
          : base("TextOutlines", "TextOutlines", "Flexibility.Gh\n\u000C CreateTextOutlines", "Flexibility.Gh", "Action")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs by index 0 to 6 in this order, so adding or reordering
            // inputs also means updating the GetData calls and the pManager[3] and pManager[6]
            // casts below.
            pManager.AddTextParameter("text","text", "text",GH_ParamAccess.item,"YourText\n in field");
            pManager.AddTextParameter("font", "font", "font", GH_ParamAccess.item,"");
            pManager.AddNumberParameter("Size", "Size", "Size", GH_ParamAccess.item, 2.55);
            pManager.AddIntegerParameter("style", "style", "0==normal\n1=Bold\n2=italic\n3=Bold Italic\n\nRightClick on Style and Select which one!", GH_ParamAccess.item, 2);
            // Index 3 is the style input just added; casting it to Param_Integer lets named values
            // appear in its right-click menu.
            Grasshopper.Kernel.Parameters.Param_Integer style =(Grasshopper.Kernel.Parameters.Param_Integer)pManager[3];
            style.AddNamedValue("normal",0);
            style.AddNamedValue("Bold", 1);
            style.AddNamedValue("Italic", 2);
            style.AddNamedValue("BoldItalic", 3);
            pManager.AddPlaneParameter("plane", "plane", "plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("small", "small", "small", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Justification", "j", "Top Left= 0\nTop Center = 1\nTop Right = 2\nMiddle Left = 3\nMiddle Center = 4\nMiddle Right = 5\nBottom Left = 6\nBottom Center = 7\nBottom Right = 8", GH_ParamAccess.item, 4);
            // Index 6 is Justification, because plane (4) and small (5) are registered between
            // style and it.
            Grasshopper.Kernel.Parameters.Param_Integer justyfication = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[6];
            justyfication.AddNamedValue("Top Left", 0);
            justyfication.AddNamedValue("Top Center ", 1);
            justyfication.AddNamedValue("Top Right", 2);
            justyfication.AddNamedValue("Middle Left ", 3);
            justyfication.AddNamedValue("Middle Center ", 4);
            justyfication.AddNamedValue("Middle Right", 5);
            justyfication.AddNamedValue("Bottom Left", 6);
            justyfication.AddNamedValue("Bottom Center ", 7);
            justyfication.AddNamedValue("Bottom Right ", 8);
            // Only the font input is marked optional.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output is a list because one string yields many outline curves.
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These local values are replaced whenever GetData succeeds, so the registered
            // defaults (for example size 2.55) normally win over these (size 2.5).
            string text = "";
            string font = "";
            double size= 2.5;
            int fontstyle = 2;
            Plane plane = Plane.WorldXY;
            double small=0.65; 
            int Justification=2;

            da.GetData(0,ref text);
            da.GetData(1, ref font);
            da.GetData(2, ref size);
            da.GetData(3, ref fontstyle);
            da.GetData(4, ref plane);
            da.GetData(5, ref small);
            da.GetData(6, ref Justification);

            // The arguments go to text height, an integer style 0 to 3, closed loops, the plane, a
            // small-caps scale and a tolerance of 0.001.
            Curve[] curvs = Curve.CreateTextOutlines(text,font,size,fontstyle, true, plane, small, 0.001);
            // The curves are copied into a GeometryBase list because that is the form passed to
            // the bounding-box component.
            List<Rhino.Geometry.GeometryBase> geos = new List<Rhino.Geometry.GeometryBase>();
            foreach (Curve guru in curvs)
            {
                geos.Add(guru);
            }
             
            // The returned output is used dynamically, and its first item is taken as the Box, so
            // a result depends on the "Flexibility.BondingBox" component being available.
            Box bb = ((dynamic)bondingbox(geos, plane)).AllData()[0];
            // PointAt takes normalized box parameters; with z fixed at 0 all nine anchors lie on
            // the bottom face, for example (0.5, 1, 0) is the middle of the top edge along the
            // plane Y direction.
            Point3d TopLeft = bb.PointAt(0, 1, 0);
            Point3d Top = bb.PointAt(0.5, 1, 0);
            Point3d TopRight = bb.PointAt(1, 1, 0);
            Point3d MidLeft= bb.PointAt(0, 0.5, 0);
            Point3d Mid = bb.PointAt(0.5, 0.5, 0);
            Point3d MidRight = bb.PointAt(1, 0.5, 0);
            Point3d Botleft = bb.PointAt(0, 0, 0);
            Point3d Bot = bb.PointAt(0.5, 0, 0);
            Point3d BotRight = bb.PointAt(1, 0, 0);
            Point3d somepoit = new Point3d();
            // Indices 0 to 8 map to the nine anchors; any other value, including negatives or
            // numbers above 8, falls through to bottom right.
            if (Justification == 0)
            {
                somepoit= TopLeft;
            }
            else if (Justification == 1)
            {
                somepoit = Top;
            }
            else if (Justification == 2)
            {
                somepoit = TopRight;
            }
            else if (Justification == 3)
            {
                somepoit = MidLeft;
            }
            else if (Justification == 4)
            {
                somepoit = Mid;
            }
            else if (Justification == 5)
            {
                somepoit = MidRight;
            }
            else if (Justification == 6)
            {
                somepoit = Botleft;
            }
            else if (Justification == 7)
            {
                somepoit = Bot;
            }
            else
            {
                somepoit = BotRight;
            }
            // The shift runs from the anchor to the origin; with the anchor at (3,1,0) and the
            // origin at (0,0,0) the vector is (-3,-1,0).
            Vector3d vec = new Vector3d(plane.Origin - somepoit);
            var trans = Transform.Translation(vec);
            foreach (Curve cu in curvs)
            {
                // Curves are transformed in place, so the same array is sent to the output.
                cu.Transform(trans);
            }
            var outputCurves = curvs;
            da.SetDataList(0, outputCurves);

        }
       
        /// <summary>
        /// Looks up a component by name through NodeInCode, evaluates it with the geometry list,
        /// plane, true and 4, and returns its first output, or null when the component is not
        /// found.
        /// </summary>
        private Object bondingbox(List<Rhino.Geometry.GeometryBase> g,Plane plane)
        {
            var brepsinfo = Rhino.NodeInCode.Components.FindComponent("Flexibility.BondingBox");
            var param = new object[] { g,plane,true,4 };
            if (brepsinfo != null)
            {
                string[] warnings;
                var outs = brepsinfo.Evaluate(param, true, out warnings);
                var pts = outs[0];
                return pts;
            }
            return null;
        }
        private Point3d center(Brep b)
        {
            // Returns the area centroid of the brep from its area mass properties.
            var casss = AreaMassProperties.Compute(b);
            return casss.Centroid;
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Icon image comes from the project resources.
                return Properties.Resources.text;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("20B0A06F-5EED-4A40-A2C0-F06225083EE7"); }
        }
    }
}
