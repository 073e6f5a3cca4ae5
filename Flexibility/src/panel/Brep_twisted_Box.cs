using System;
using System.Drawing;
using Flexibility.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry.Morphs;
using Rhino;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Flexibility.Panel
{
    /// <summary>
    /// Wraps an input Brep as a twisted-box morph target by reading its vertices and assigning them
    /// to the eight corners in a fixed order.
    /// </summary>
    public class Brep_twisted_Box : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Brep_twisted_Box() : base("Brep to twisted Box", "Brep twisted Box", "Flexibility\n\u000CConvert Brep to  twisted Box", "Flexibility", "Panel") {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("twisted Box", "tw Box", "twisted Box", GH_ParamAccess.item);
        }

  
        protected override void SolveInstance(IGH_DataAccess da) {

          
            // The empty Brep is replaced by whatever GetData supplies; if no data arrives it stays
            // empty and has no vertices.
            Brep brep = new Brep();
            da.GetData(0, ref brep);

            // The Brep needs at least eight vertices, since indices up to 7 are read and fewer
            // throw.
            Point3d[] pts = brep.DuplicateVertices();

            var twBox = new GH_TwistedBox();
            // Vertex order is remapped to the corner order, so vertices 4 and 6 become corners 2
            // and 3, and 3 and 2 become corners 4 and 5.
            twBox.Corner(0,pts[0]);
            twBox.Corner(1,pts[1]);
            twBox.Corner(2,pts[4]);
            twBox.Corner(3,pts[6]);
            twBox.Corner(4,pts[3]);
            twBox.Corner(5,pts[2]);
            twBox.Corner(6,pts[5]);
            twBox.Corner(7,pts[7]);
            var comp = twBox;

            da.SetData(0, comp);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Brep_to_twisted_Box;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9EB2D502-FEF3-4DAD-97A7-3D7C76CC7C80");
    }
}
