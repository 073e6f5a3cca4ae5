/*
 * Outputs a copy of a brep, with its normals flipped when Run is true. It also collects data to
 * draw orientation arrows on each face. SolveInstance samples a grid of parameters on every face
 * with GetUVs. It then takes the normal and frame at each sample with GetNormals and GetPlanes,
 * and stores them in _faces. DrawViewportMeshes reads _faces to draw a normal, u and v arrow at
 * each sample. The normal and frame lists come from the same uv list, so their indices line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Flexibility.Properties;

namespace Flexibility.surface
{
    public class Flip : GH_Component
    {
        /// <summary>
        /// Filled by SolveInstance and read by DrawViewportMeshes. It is cleared at the first
        /// iteration of a solution and appended to on later iterations, so every item in a list
        /// input keeps its arrows.
        /// </summary>
        private List<UVFace> _faces;
        /// <summary>
        /// Grows by union with each output's bounding box and is reset with _faces.
        /// </summary>
        private BoundingBox _bbox;

        public Flip()
          : base("Flip", "Flip", "Flexibility\nFlip Surface Normal", "Flexibility", "Surface")
        {
            _faces = new List<UVFace>();
            _bbox = BoundingBox.Empty;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Run", "Run", "Execute flip", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Size", "S", "Size of direction arrows", GH_ParamAccess.item, 1.0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface after flip", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            string msg = "Not Flipped";
            Brep srf = null;
            bool flip = false;
            double numbers = 1.0;

            if (!da.GetData(0, ref srf)) return;
            da.GetData(1, ref flip);
            da.GetData(2, ref numbers);

            // Flipping a copy leaves the input brep untouched.
            var newSurface = srf.DuplicateBrep();
            if (flip && newSurface != null)
            {
                newSurface.Flip();
                msg = "Flipped";
            }

            da.SetData(0, newSurface);

            Message = msg;


            // Five divisions give 6 by 6 = 36 candidate samples per face before trimmed-away ones
            // are dropped.
            int divisions = 5;
            // store in face list
            if (da.Iteration == 0)
            {
                _faces.Clear();
                _bbox = BoundingBox.Empty;
            }
            foreach (BrepFace f in newSurface.Faces)
            {
                List<double[]> uvs = GetUVs(f, divisions);
                // Size is the arrow length used for this face at draw time.
                _faces.Add(new UVFace()
                {
                    Face = f,
                    Normals = GetNormals(f, uvs),
                    OrientationPlanes = GetPlanes(f, uvs),
                    Size = numbers,
                });
            }
            // Union with an empty box yields the other box, so the first face sets the extent.
            _bbox.Union(newSurface.GetBoundingBox(false));
        }
        private List<Plane> GetPlanes(BrepFace bf, List<double[]> uvs)
        {
            List<Plane> planes = new List<Plane>();
            foreach (double[] uv in uvs)
            {
                Plane plane;
                // The frame's X and Y axes follow the face's u and v directions at the sample, and
                // these are drawn as the tangent arrows.
                bf.FrameAt(uv[0], uv[1], out plane);
                planes.Add(plane);
            }
            return planes;
        }

        /// <summary>
        /// Get the normal vectors from a BrepFace
        /// </summary>
        /// <param name="bf"></param>
        /// <param name="uvs"></param>
        /// <returns></returns>
        private List<Vector3d> GetNormals(BrepFace bf, List<double[]> uvs)
        {
            // Normals are in the same order as the uv list, matching the planes index for index.
            return uvs.Select(uv => bf.NormalAt(uv[0], uv[1])).ToList();
        }

        /// <summary>
        /// Return a list of u, v parameters for the given BrepFace.
        /// </summary>
        /// <param name="bf"></param>
        /// <param name="numDivisions"></param>
        /// <returns></returns>
        private List<double[]> GetUVs(BrepFace bf, int numDivisions)
        {
            Interval udom = bf.Domain(0);
            Interval vdom = bf.Domain(1);
            List<double[]> uvs = new List<double[]>();

            // Both loops include numDivisions, giving (n+1)^2 samples. With n = 5 the fractions
            // are 0, 0.2 … 1, and on a domain [10, 20] ParameterAt gives 10, 12 … 20.
            for (int i = 0; i <= numDivisions; i++)
            {
                for (int j = 0; j <= numDivisions; j++)
                {
                    double u = udom.ParameterAt(i / (double)numDivisions);
                    double v = vdom.ParameterAt(j / (double)numDivisions);
                    // Samples in trimmed-away regions are skipped, so a trimmed face can hold
                    // fewer than (n+1)^2 samples and no arrows fall off the face.
                    if (bf.IsPointOnFace(u, v) != PointFaceRelation.Exterior)
                        uvs.Add(new double[] { u, v });
                }
            }
            return uvs;
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            


            foreach (UVFace a in _faces)
            {
                try
                {
                    for (int i = 0; i < a.OrientationPlanes.Count; i++)
                    {
                        Plane plane = a.OrientationPlanes[i];
                        Vector3d normal = a.Normals[i];
                        // Unitizing makes each normal arrow exactly a.Size long, whatever the
                        // normal's raw length.
                        normal.Unitize();
                        // On a reversed face the normal arrow is blue instead of white and the u
                        // and v arrows swap red and green, so reversed faces stand out.
                        args.Display.DrawDirectionArrow(plane.Origin, normal * a.Size, (a.Face.OrientationIsReversed) ? System.Drawing.Color.Blue : System.Drawing.Color.White);
                        args.Display.DrawDirectionArrow(plane.Origin, plane.XAxis * a.Size, ((a.Face.OrientationIsReversed) ? System.Drawing.Color.Green : System.Drawing.Color.Red));
                        args.Display.DrawDirectionArrow(plane.Origin, plane.YAxis * a.Size, ((a.Face.OrientationIsReversed) ? System.Drawing.Color.Red : System.Drawing.Color.Green));
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Places the component in the sixth exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;
        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.Flip; }
        }

        public override Guid ComponentGuid
        {
            get => new Guid("274072BF-6BB3-4586-B9DF-BF9E73C2C90F"); }

        /// <summary>
        /// Holds one face's samples for drawing; Size is the arrow length.
        /// </summary>
        private struct UVFace
        {
            public BrepFace Face;
            public List<Plane> OrientationPlanes;
            public List<Vector3d> Normals;
            public double Size;
        }

    }
}
