using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;

namespace AldaLix
{
    /// <summary>
    /// Used to set colour, thickness and linetype of curves in Rhino.
    /// </summary>
    public class CurveDisplayAttribute
    {

        /// <summary>
        /// Colour of displayed Object
        /// </summary>
        public Color Colour { get; set; }

        /// <summary>
        /// Thickness of drawn object in Viewport
        /// </summary>
       
        public float Thickness { get; set; }
        /// <summary>
        /// Linetype of drawn object.
        /// </summary>
        public Linetype LineType { get; set; }


        /// <summary>
        /// Whether the object should be drawn above (or over) other objects
        /// </summary>
        public bool TopMost { get; set; } 


        /// <summary>
        /// Blank attribute for object colour and display. initialises with a colour of white, thickness of 2, and linetype of Continuous
        /// </summary>
        public CurveDisplayAttribute()
        {
            // Defaults are white, thickness 2 and not drawn on top of other objects.
            this.Colour = Color.White;
            this.Thickness = 2f;
            // This reads the linetype table of the active Rhino document, so this constructor
            // needs an open document.
            this.LineType = RhinoDoc.ActiveDoc.Linetypes.FindIndex(-1);
            this.TopMost = false;

        }

        /// <summary>
        /// Used to set the colour and visibility of items to be drawn in the the viewport.
        /// </summary>
        /// <param name="color">color of curve or point</param>
        /// <param name="thickness">what the thickness should be</param>
        /// <param name="linetype">What linetype should be drawn</param>
        /// <param name="topMost">should this be drawn above (or over) other objects</param>
        public CurveDisplayAttribute(Color color, float thickness, Linetype linetype, bool topMost)
        {
            // Values are stored as given; thickness is not range-checked.
            this.Colour = color;
            this.Thickness = thickness;
            this.LineType = linetype;
            this.TopMost = topMost;
        }
    }
}
