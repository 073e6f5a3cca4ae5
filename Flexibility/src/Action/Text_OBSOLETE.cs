/*
 * Grasshopper component that turns a text string into outline curves and into flat or extruded
 * breps. SolveInstance reads eleven inputs by index, can reshape the text with
 * PersianMap.FixPersian, and builds a TextEntity from the font, height, justification, plane and
 * style. It explodes that entity into curves, then makes breps through a DimensionStyle that
 * carries the same height and font. The indices used in SolveInstance and in the Params.Input
 * casts must follow the registration order in RegisterInputParams. The bbx and center helpers run
 * other geometry operations and are not called from SolveInstance.
 */
using Grasshopper.Kernel.Parameters;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.NodeInCode;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Flexibility.action
{
    public class Text_OBSOLETE : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Text_OBSOLETE class.
        /// </summary>
        public Text_OBSOLETE()
          : base("Text Outlines+", "Text",
              "Flexibility\n"+"\f CreateTexOutlines" +" MultiLine",
              "Flexibility", "Action")
        {
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, but definitions that already
        /// contain it still load and solve.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("text", "txt", "text", Grasshopper.Kernel.GH_ParamAccess.item, "YourText\n in field");
            pManager.AddTextParameter("font", "f?", "font", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddNumberParameter("Size", "S?", "Size", Grasshopper.Kernel.GH_ParamAccess.item, 2.55);


            // The default of 2 selects italic. The named value 4 (Underline) matches no branch in
            // SolveInstance and falls to the plain case; underlining comes only from the last
            // input.
            pManager.AddIntegerParameter("style", "stly", "0==normal\n1=Bold\n2=italic\n3=Bold Italic\n\nRightClick on Style and Select which one!", Grasshopper.Kernel.GH_ParamAccess.item, 2);
            // The cast takes index 3 because style is the fourth parameter registered; adding a
            // parameter before it would make this cast grab the wrong input.
            Param_Integer styles =
            (Param_Integer)this.Params.Input[3];

            styles.AddNamedValue("normal", 0);
            styles.AddNamedValue("Bold", 1);
            styles.AddNamedValue("Italic", 2);
            styles.AddNamedValue("BoldItalic", 3);
            styles.AddNamedValue("Underline", 4);



            pManager.AddPlaneParameter("plane", "pl", "plane", Grasshopper.Kernel.GH_ParamAccess.item, Plane.WorldXY);


            pManager.AddIntegerParameter("Justification", "j",
                "Top Left= 0\nTop Center = 1\nTop Right = 2\nMiddle Left = 3\nMiddle Center = 4\nMiddle Right = 5\nBottom Left = 6\nBottom Center = 7\nBottom Right = 8", Grasshopper.Kernel.GH_ParamAccess.item, 4);
            // Index 5 is Justification because plane sits at index 4 just above it.
            Param_Integer Justification =
            (Param_Integer)this.Params.Input[5];

            Justification.AddNamedValue("Top Left", 0);
            Justification.AddNamedValue("Top Center ", 1);
            Justification.AddNamedValue("Top Right", 2);
            Justification.AddNamedValue("Middle Left ", 3);
            Justification.AddNamedValue("Middle Center ", 4);
            Justification.AddNamedValue("Middle Right", 5);
            Justification.AddNamedValue("Bottom Left", 6);
            Justification.AddNamedValue("Bottom Center ", 7);
            Justification.AddNamedValue("Bottom Right ", 8);
            // Font is made optional only here, after later parameters were added. With no input, f
            // stays as the empty string set in SolveInstance.
            Params.Input[1].Optional = true;
            // Height has no registered default. When it is left empty, GetData leaves h at 1.588
            // from SolveInstance, so extrusions are still produced.
            pManager.AddNumberParameter("height", "h?", "Extrude height? ", Grasshopper.Kernel.GH_ParamAccess.item);
            Params.Input[6].Optional = true;
            // With no input, fx keeps its default of true, so the text is reshaped unless false is
            // wired in.
            pManager.AddBooleanParameter("Fix", "Fx?", "Fix  Arabic(Farsi) ", Grasshopper.Kernel.GH_ParamAccess.item);
            Params.Input[7].Optional = true;

            // This value reaches CreateSurfaces or CreatePolySurfaces unchanged as the small-caps
            // scale.
            pManager.AddNumberParameter("small", "smal", "Set to create small caps out of lower case letters.0<small<1.000", Grasshopper.Kernel.GH_ParamAccess.item, 1);


            pManager.AddNumberParameter("spacing", "spce", "Set to add additional spacing between glyph output.", Grasshopper.Kernel.GH_ParamAccess.item, 0);

            pManager.AddBooleanParameter("Underline", "Undl", "Underline Text?", Grasshopper.Kernel.GH_ParamAccess.item, false);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", Grasshopper.Kernel.GH_ParamAccess.list);
            pManager.AddTextParameter("text", "text", "text", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddGenericParameter("Extrusion", "Ext", "Extrusion Text", Grasshopper.Kernel.GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            // These values apply only when GetData returns no data for an input. Some differ from
            // the registered defaults: size is 2.5 here against 2.55 there, and just is 2 here
            // against 4 there.
            string t = "";
            string f = "";
            double size = 2.5;
            int style = 2;
            Plane plane = Plane.WorldXY;
            bool fx = true;
            int just = 2;
            double h = 1.588;
            double small = 1;
            double sp = 0.0;
            bool und = false;


            da.GetData(0, ref t);
            da.GetData(1, ref f);
            da.GetData(2, ref size);
            da.GetData(3, ref style);
            da.GetData(4, ref plane);
            da.GetData(5, ref just);
            da.GetData(6, ref h);
            da.GetData(7, ref fx);
            da.GetData(8, ref small);
            da.GetData(9, ref sp);
            da.GetData(10, ref und);

            // The text is reshaped before output 1 and before RichText is set, so both receive the
            // same string.
            if (fx) t = PersianMap.FixPersian(t);
            da.SetData(1, t);
            TextEntity text = new TextEntity();

            text.TextHeight = size;

            Rhino.DocObjects.Font fa = new Rhino.DocObjects.Font(f);
            text.Font = fa;
            // Only 0 to 7 map to their own justification. Every other value, such as 8, 12 or -1,
            // falls through to BottomRight.
            if (just == 0) text.Justification = TextJustification.TopLeft;
            else if (just == 1) text.Justification = TextJustification.TopCenter;
            else if (just == 2) text.Justification = TextJustification.TopRight;
            else if (just == 3) text.Justification = TextJustification.MiddleLeft;
            else if (just == 4) text.Justification = TextJustification.MiddleCenter;
            else if (just == 5) text.Justification = TextJustification.MiddleRight;
            else if (just == 6) text.Justification = TextJustification.BottomLeft;
            else if (just == 7) text.Justification = TextJustification.BottomCenter;
            else text.Justification = TextJustification.BottomRight;
            text.Plane = plane;
            text.RichText = t;


            // Style sets bold and italic only, so style 4 ends in the plain branch.
            if (style == 1)
            {
                text.SetBold(true);
                text.SetItalic(false);
            }

            else if (style == 2)
            {
                text.SetBold(false);
                text.SetItalic(true);
            }

            else if (style == 3)
            {
                text.SetBold(true);
                text.SetItalic(true);
            }

            else
            {
                text.SetBold(false);
                text.SetItalic(false);
            }

                // Underline is set from the separate boolean, so it combines with any style.
                if (und) text.SetUnderline(true);
                else if (!(und)) text.SetUnderline(false);



           
                // Explode returns the glyph outlines as curves. These are built from the entity as
                // styled above, so the style and underline calls must come first.
                Curve[] d = text.Explode();
                da.SetDataList(0, d);

            // CreateSurfaces and CreatePolySurfaces take their height and font from this style, so
            // it copies size and fa to match the curves.
            var dim = new DimensionStyle();
            dim.TextHeight = size;
            dim.Font = fa;
            
           Brep[] breps;


            // Only an exact 0 gives flat surfaces. Any other value, including a negative one,
            // extrudes by h; with the default of 1.588, the glyphs become polysurfaces 1.588 units
            // thick.
            if (!(h == 0))
                 breps = text.CreatePolySurfaces(dim, h, small, sp);
             else
           breps = text.CreateSurfaces(dim, small, sp);


                da.SetDataList(2, breps);
       
        }

        /// <summary>
        /// Finds the component named "Flexibility.BondingBox" through NodeInCode and runs it with
        /// g, plane, true and 4. It returns the first output, or null when no such component is
        /// registered.
        /// </summary>
        object bbx(List<GeometryBase> g, Plane plane)
            
        {
            var goo = Components.FindComponent("Flexibility.BondingBox");
            var component_input = new object[] { g, plane ,true,4};
            if (goo != null)
            {
                string[] messages;
                var output = goo.Evaluate(component_input, true, out messages);

                var v = output[0];
                return v;
            }
            else return null;
        }

        /// <summary>
        /// Returns the area centroid of the brep computed by AreaMassProperties.
        /// </summary>
        Point3d center(Brep b)

        {
            var p =AreaMassProperties.Compute(b);
            return p.Centroid;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.textM;


        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("CB1186ED-694D-41F7-A9F2-06815C20956D");
    }
}
