using System;
using System.Drawing;
using System.Linq;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino.Geometry.Intersect;


namespace Flexibility.Gh.mesh
{
   /// <summary>
   /// Caps the open holes in a mesh and can then merge coplanar faces into larger ones.
   /// </summary>
   public class Mesh_FillHoles:GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Mesh_FillHoles()
          : base("Mesh FillHoles", "Mesh FillHoles",
              "Flexibility.Gh" + "\n\u000C Mesh FillHoles",
              "Flexibility.Gh" , "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item );
            pManager.AddBooleanParameter( "MergeFace?", "MergeF?", "MergeAllFace?", GH_ParamAccess.item,true);
 
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Mesh", "M", "Mesh", GH_ParamAccess.item );
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The da object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da )
        {
            Mesh msh  = new Mesh();
            var mergetAllFace = true;
            da.GetData(0, ref msh);
         
            da.GetData(1, ref mergetAllFace);

            // FillHoles changes msh directly. Its return value is kept but never checked, so the
            // mesh is output even if some holes were not filled.
            var capped = msh.FillHoles() ;

            // Normals are rebuilt after filling so the new cap faces also get normals.
            msh.RebuildNormals();

           // Merging uses the document's distance and angle tolerances, so the result depends on
           // the tolerance settings of the open model.
           if(mergetAllFace)msh.MergeAllCoplanarFaces(GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
            

            da.SetData(0, msh);
        }

   

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.MeshFillHoles;


        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9313112E-96D3-4B03-BE38-EE195BEE5F06"); }
        }
      
    }
}
