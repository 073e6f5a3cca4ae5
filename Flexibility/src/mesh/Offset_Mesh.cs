/*
 * Offsets a mesh by a distance, either along its vertex normals or along one fixed vector, and can
 * make a closed solid. For a one-sided offset, the result is built from a copy of the input. For
 * both sides, the mesh is first offset backward by the distance. That result is then offset
 * forward by twice the distance, so the final shell spans from minus the distance to plus the
 * distance around the original.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Flexibility.mesh
{
    public class Offset_Mesh : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Offset_Mesh class.
        /// </summary>
        public Offset_Mesh()
          : base("Offset Mesh", "Offset Mesh",
              "Flexibility\n\u000C Offset Mesh Solid or Surface",
              "Flexibility", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Input mesh to offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Offset distance", GH_ParamAccess.item, 1.0);
            // The zero default means vertex normals are used. Any non-zero vector switches to a
            // fixed direction.
            pManager.AddVectorParameter("Vector", "V", "Custom offset direction (if not using normals{Default})", GH_ParamAccess.item, new Vector3d(0, 0, 0));

            pManager.AddBooleanParameter("Solid", "S", "Make offset solid?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("BothSides", "B", "Offset both sides?", GH_ParamAccess.item, false);
        }



        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Offset Mesh", "O", "Offset result mesh(es)", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = null;
            double distance = 1.0;
            bool normals = true;
            Vector3d vector = new Vector3d(0, 0, 1);
            bool solid = true;
            bool bothSides = false;

            // If the mesh, distance, solid or both-sides input is missing, the component returns
            // with no output.
            if (!DA.GetData("Mesh", ref mesh)) return;
            if (!DA.GetData("Distance", ref distance)) return;
            DA.GetData("Vector", ref vector);

            if (!DA.GetData("Solid", ref solid)) return;
            if (!DA.GetData("BothSides", ref bothSides)) return;



            // A zero vector leaves normals on, so the fallback (0,0,1) above only matters if no
            // vector is read at all.
            if (!vector.IsZero) normals = false;

            List<Mesh> offsetResults = new List<Mesh>();

            if (!bothSides)
            {
                // Working on a duplicate keeps the incoming mesh unchanged by the offset.
                offsetResults.Add(OffsetMesh(mesh.DuplicateMesh(), distance, normals, vector, solid));
                this.Message = "♦️1-Side";
            }
            else
            {
                this.Message = "♣️2-Side";
                // The backward pass is never solid, because it only serves as the base for the
                // forward pass.
                Mesh reverse = OffsetMesh(mesh.DuplicateMesh(), -1 * distance, normals, vector, false);
                // When the result is not solid, the backward surface is output as well, so there
                // are two open meshes.
                if (!solid) offsetResults.Add(reverse);
                // For example, with distance 1 the backward pass sits at -1. Offsetting it by 2
                // reaches +1, so a solid result spans a thickness of 2.
                Mesh Offset = OffsetMesh(reverse.DuplicateMesh(), 2 * distance, normals, vector, solid);

                offsetResults.Add(Offset);


            }
            DA.SetDataList("Offset Mesh", offsetResults);
        }

        #region Custom Methods
        /// <summary>
        /// With Normal true, the vector is ignored and each vertex moves along its normal.
        /// Otherwise every vertex moves along the given vector.
        /// </summary>
        public static Mesh OffsetMesh(Mesh mesh, double dist, bool Normal, Vector3d vector, bool Solid)
        {
            if (Normal) return mesh.Offset(dist, Solid);
            else return mesh.Offset(dist, Solid, vector);
        }
        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.OffsetMeshSolid;
            }
        }
        public override Guid ComponentGuid { get => new Guid("0B2E1C23-EE0A-42E5-818D-DAE8AD48A32C"); }
    }
}
