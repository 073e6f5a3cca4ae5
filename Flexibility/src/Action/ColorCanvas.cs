/*
 * Restyles the Grasshopper editor window and canvas from component inputs: the window's opacity,
 * back colour and transparency key, and the static GH_Skin grid colour, grid counts and canvas
 * back colour. SolveInstance applies three independent blocks in order (run, reset, RunTab), so
 * when several inputs are true, later blocks overwrite what earlier ones wrote. GH_Skin fields are
 * static, so their values stay in effect after run is turned off until reset or another write
 * replaces them.
 */
using System;
using System.Drawing;
using System.Reflection.Emit;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace Flexibility.action {
    public class ColorCanvas : GH_Component {
        /// <summary>
        /// Initializes a new instance of the ColorCanvas class.
        /// </summary>
        public ColorCanvas()
          : base("ColorCanvas", "ColorCanvas",
              "Flexibility\n\f" +
              "ColorCanvas", "Flexibility", "View") {
        }
        /// <summary>
        /// senary places the component in the sixth group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure
       => GH_Exposure.senary;
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddBooleanParameter("run","run","run",GH_ParamAccess.item,false);
            // The default grid colour has alpha 25, so the grid is drawn faint.
            pManager.AddColourParameter("Gridcolor?","Grid?","Gridcolor",GH_ParamAccess.item, Color.FromArgb(25, 255, 83, 20));
            // Fade is assigned to Form.Opacity, where 1 is fully opaque and 0 fully transparent.
            pManager.AddNumberParameter("fade", "fade", "fade", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Coloumn","Column", "column",GH_ParamAccess.item, 150);
            pManager.AddIntegerParameter("Row", "Row", "Row", GH_ParamAccess.item, 50);
            pManager.AddBooleanParameter("Reset","Reset","Reset",GH_ParamAccess.item,false);
            pManager.AddBooleanParameter("RunTab", "RunTab", "RunTab", GH_ParamAccess.item,false);
            pManager.AddColourParameter("colorTab?","ClrTab?","colorTab",GH_ParamAccess.item,Color.White);
            pManager.AddColourParameter("Background?", "Back?", "Background", GH_ParamAccess.item,Color.White);
            pManager[1].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {

        }


        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da) {


            // These starting values are overwritten whenever GetData succeeds, and every input has
            // a default.
            bool run = false;
            Color GridC = Color.Pink;
            double  Fade = 1;
            int column = 150,row=50;
            bool reset = false, RunTab = false;
            Color tabClr = Color.Pink,Background=Color.Pink;
           

            da.GetData(0, ref run);
            da.GetData(1,ref GridC);
            da.GetData(2, ref Fade);
            da.GetData(3, ref column);
            da.GetData(4, ref row);
            da.GetData(5, ref reset);
            da.GetData(6, ref RunTab);
            da.GetData(7,ref tabClr);
            da.GetData(8,ref Background);


            // Same ARGB value as the canvas_back colour that reset writes.
            Color Clrback = Color.FromArgb(255,212,208,200);
            Color transpClr = Color.Empty;
            double fade = Fade;
            Color canvasBackCol = GridC;
            Color tab = Color.FromArgb(255,212,208,200);

            tab= tabClr;


            // With run on, the window takes the fade opacity and uses Clrback as its transparency
            // key, and the grid takes GridC with the given column and row counts. With run off,
            // back colour and transparency key are both set to Color.Empty.
            if (run) {

                #region Opacity
                (Instances.DocumentEditor).Opacity = fade;
                #endregion

                #region Canvas-Back-Color
                (Instances.DocumentEditor).BackColor = Clrback;
                (Instances.DocumentEditor).TransparencyKey = Clrback;
                (Instances.DocumentEditor).BackColor = transpClr;
                #endregion

                #region Canvas-Grid-Color
                GH_Skin.canvas_grid = canvasBackCol;
                GH_Skin.canvas_grid_col = column;
                GH_Skin.canvas_grid_row = row;
                #endregion

            } else {
                (Instances.DocumentEditor).BackColor = transpClr;
                (Instances.DocumentEditor).TransparencyKey = transpClr;
            }

            // Reset writes fixed grid, back, edge and shade colours and leaves grid counts and
            // window properties unchanged. Because it runs before RunTab, a true RunTab overwrites
            // canvas_grid and canvas_back in the same solve.
            if (reset) {
                GH_Skin.canvas_grid      = Color.FromArgb(30,0,0,0); 
                GH_Skin.canvas_back      = Color.FromArgb(255,212,208,200);
                GH_Skin.canvas_edge      = Color.FromArgb(255,0,0,0);
                GH_Skin.canvas_shade     = Color.FromArgb(80,0,0,0);
            }

            // RunTab gives the window the tab colour and fade opacity and reapplies the grid
            // settings. canvas_back becomes Background only when run is off, and otherwise the
            // same grey as reset. For example, run false, RunTab true and Background white give a
            // white canvas under a window at opacity Fade.
            if (RunTab) {
                (Instances.DocumentEditor).BackColor = tab;
                (Instances.DocumentEditor).AllowTransparency = true;
                (Instances.DocumentEditor).Opacity = Fade;
                GH_Skin.canvas_grid = canvasBackCol;
                GH_Skin.canvas_grid_col = column;
                GH_Skin.canvas_grid_row = row;
                if (!run) GH_Skin.canvas_back = Background;
                else GH_Skin.canvas_back = Color.FromArgb(255,212,208,200);
            } else { 
               // With both run and RunTab off, opacity returns to 1 and back colour and
               // transparency key are cleared again.
               if(!run) {
                    (Instances.DocumentEditor).BackColor = transpClr;
                    (Instances.DocumentEditor).TransparencyKey = transpClr;
                    (Instances.DocumentEditor).Opacity = 1;
                }
            }

        }

        protected override System.Drawing.Bitmap Icon
          => Properties.Resources.colorCanvas;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("7DFD9104-F0EB-4321-844B-A37041C15A80"); }
        }
    }
}
