/*
 * Merges coplanar faces of a Brep, mesh or SubD under the document tolerances and passes other
 * geometry through unchanged. SolveInstance dispatches on the exact runtime type name, so derived
 * or other types fall to the pass-through branch. A mesh is either merged as a mesh copy or first
 * converted to a SubD, as the MeshToSubd flag chooses. Output is set only when geometry arrives.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using GhComp = Grasshopper.Kernel.GH_Component;
using Rhino;

namespace Flexibility.Gh.surface
{
    public class MergeAllCoplanarFaces : GH_Component
    {
        public MergeAllCoplanarFaces()
            : base("MergeAllCoplanarFaces", "MergeAllrFaces", "Flexibility.Gh\n\f MergeAllCoplanarFaces", "Flexibility.Gh", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.item);
            // This flag matters only for mesh input; Breps and SubDs ignore it.
            pManager.AddBooleanParameter("MeshToSubd?", "MeshToSubd", "MeshToSubd", GH_ParamAccess.item, false);
    
        }
            

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
          GeometryBase geo=null; GeometryBase result=null;
            bool toSubD = false;
            da.GetData(0,ref geo);
            da.GetData(1, ref toSubD);
       
            if (geo != null)
            {
                // Comparing the full type name matches only these exact classes, not subclasses.
                string type = geo.GetType().ToString();
                
                if (type == "Rhino.Geometry.Brep")
                {
                    Brep brep = Brep.TryConvertBrep(geo);
                    // The Brep is merged in place and output whether or not any faces merged.
                    brep.MergeCoplanarFaces(GhComp.DocumentTolerance());
                       result = brep;          
                }

               
                    else if (type == "Rhino.Geometry.Mesh"&&!toSubD)
                {
                    // Merging runs on a duplicate of the mesh and uses both distance and angle
                    // tolerance.
                    Mesh mesh = (geo as Mesh).DuplicateMesh();
                 
                    mesh.MergeAllCoplanarFaces(GhComp.DocumentTolerance(),GhComp.DocumentAngleTolerance());
                    result = mesh;
                  
                }
                else if (type == "Rhino.Geometry.Mesh" & toSubD)
                {
                    // For this path the mesh is not duplicated; a new SubD is built from it and
                    // merged.
                    Mesh mesh = geo as Mesh;

                    SubD subD=SubD.CreateFromMesh(mesh);
                    subD.MergeAllCoplanarFaces(GhComp.DocumentTolerance(), GhComp.DocumentAngleTolerance());
                    result = subD;

                }
                else if (type == "Rhino.Geometry.SubD")
                {
                    // An input SubD is merged in place, with no copy made first.
                    SubD subD = geo as SubD;
                    subD.MergeAllCoplanarFaces(GhComp.DocumentTolerance(), GhComp.DocumentAngleTolerance());
                    
                    result = subD;
                }
                else
                {
                        // Any other geometry, such as a curve or surface, is passed back as given.
                        result = geo;
                }
    
                da.SetData(0, result);
            }

        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SurfaceComponents_SurfaceComponents_Component_MergeCoPlanarFaces;
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid => new Guid("B4CFEAC5-7186-41B8-A75C-F668495CE30A");

      
    }
}
