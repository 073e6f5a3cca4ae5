/*
 * Closes the holes of a mesh, recomputes its normals and, when asked, merges neighbouring coplanar
 * faces using the document's distance and angle tolerances, then outputs the result as geometry.
 */
namespace Flexibility.mesh
{
    using System;

    using Grasshopper.Kernel;

    using Rhino.Geometry;
    using System.Drawing;
    using Flexibility.Properties;


    public class Mesh_FillHoles : GH_Component
    {
        public Mesh_FillHoles() : base("Mesh FillHoles", "Mesh FillHoles", "Flexibility\n\f Mesh FillHoles" , "Flexibility", "Mesh"){ }

        /// <summary>
        /// Registers the input parameters used by this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            // Merging is on by default.
            pManager.AddBooleanParameter("MergeFace?", "MergeF?", "MergeAllFace?", GH_ParamAccess.item, true);
            
        }

        /// <summary>
        /// Registers the output parameters used by this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
   
        }

        /// <summary>
        /// Executes the main functionality of this component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            bool m = true;
            da.GetData(0, ref mesh);
            da.GetData(1, ref m);

            // Normals are rebuilt after filling, so the new faces carry normals as well.
            mesh.FillHoles();

            mesh.RebuildNormals();
            // The tolerances come from the active document, so the same input can merge
            // differently in documents with other units or tolerances.
            if(m) mesh.MergeAllCoplanarFaces(DocumentTolerance(),DocumentAngleTolerance());
            da.SetData(0, mesh);
        }

        protected override Bitmap Icon => Resources.MeshFillHoles;
        public override Guid ComponentGuid   {get {return new Guid("9313112E-96D3-4B03-BE38-EE195BEE5F06");}}
    }
}
