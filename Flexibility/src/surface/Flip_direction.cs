/*
 * Changes the parameter directions of selected faces of a brep, or all faces, by reversing u or v
 * or swapping them. It can also flip the normals, and it draws orientation arrows on the result.
 * SolveInstance wraps the face indices into range, then applies the chosen change to each face in
 * turn on fresh copies. It outputs the result and samples every face on a grid whose density comes
 * from an input. Arrow size and density are kept in fields rather than per face. Every face drawn
 * by DrawViewportMeshes therefore uses the size from the most recent solve iteration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Flexibility.Properties;

namespace Flexibility.surface
{
    public class Flip_direction : GH_Component
    {
        private List<UVFace> _faces;
        private BoundingBox _bbox;
        /// <summary>
        /// Written directly by GetData and read at draw time. It stays at its previous value when
        /// the Size input gives no data.
        /// </summary>
        private double _currentSize = 1.0;
        /// <summary>
        /// Divisions per direction for arrow sampling, kept at least 1.
        /// </summary>
        private int _currentDensity = 5;

        public Flip_direction()
          : base("Flip Direction Brep", "FlipDirectionBrep", "Flexibility\nFlip_direction Normal or U or V of a Brep(PolySurface* or Surface*) and Faces by Select Index or forr All faces!!!", "Flexibility", "Surface")
        {
            _faces = new List<UVFace>();
            _bbox = BoundingBox.Empty;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brp", "Brep or Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("direction", "dir", "none=0\nRevers U=1\nRevers V=2\nRevers U,V=3\nRevers U,V+U=4\nRevers U,V+V=5", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("flip", "Flp?", "flip NormalRhino.Geometry.Rhino.Geometry.Surface", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Size", "Siz", "Size of Vector Display", GH_ParamAccess.item, 1.0);
            // An empty list makes the change apply to every face.
            pManager.AddIntegerParameter("indices", "inx", "List of face indices to change direction. If null, all faces will be reversed.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Density", "Den", "Number of divisions in U/V directions", GH_ParamAccess.item, 5);

            (pManager[1] as Param_Integer).AddNamedValue("none(Reset direction)", 0);
            (pManager[1] as Param_Integer).AddNamedValue("Revers U", 1);
            (pManager[1] as Param_Integer).AddNamedValue("Revers V", 2);
            (pManager[1] as Param_Integer).AddNamedValue("Revers U,V", 3);
            (pManager[1] as Param_Integer).AddNamedValue("Revers U,V and U", 4);
            (pManager[1] as Param_Integer).AddNamedValue("Revers U,V and V", 5);
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep srf = null;
            int direction = 0;
            bool flip = false;
            var faceIndices = new List<int>();

            if (!da.GetData(0, ref srf)) return;
            da.GetData(1, ref direction);
            da.GetData(2, ref flip);
            // Reading into the field means the size is shared by every face drawn, including those
            // stored by earlier iterations.
            da.GetData(3, ref _currentSize);

            // Retrieve the face indices list (if provided)
            bool indicesSpecified = da.GetDataList(4, faceIndices);

            // Indices wrap modulo the face count in both directions. With 4 faces, -1 becomes ((-1
            // % 4) + 4) % 4 = 3 and 6 becomes 2. Distinct then removes the duplicates wrapping
            // creates, such as 1 and 5.
            if (indicesSpecified && srf != null)
            {
                int faceCount = srf.Faces.Count;
                faceIndices = faceIndices?
                    .Select(i => ((i % faceCount) + faceCount) % faceCount) // wrap into range
                    .Distinct()
                    .ToList();
            }
            da.GetData(5, ref _currentDensity); //Density
            // Zero or negative density would divide by zero in GetUVs; clamped to 1 it gives a 2
            // by 2 grid of four samples.
            if (_currentDensity < 1) _currentDensity = 1;

            // An untouched copy that both reset cases return as the result.
            Brep cleandSurface = srf.DuplicateBrep();

            if (!indicesSpecified) faceIndices = Enumerable.Range(0, cleandSurface.Faces.Count).ToList();

            string msg = "";
            // Each editing case duplicates the current brep before changing one face, so edits
            // from earlier indices carry over. With indices [0, 2] and direction 1, the final brep
            // has both faces reversed in U, and neither the input nor cleandSurface is changed.
            for (int i = 0; i < faceIndices.Count; i++)
            {
                switch (direction)
                {
                    case (0):
                        // Reset discards every edit and returns the untouched copy, whichever face
                        // is current.
                        srf = cleandSurface;
                        msg = "Reset direction";
                        break;
                    case (1):
                        srf = srf.DuplicateBrep();
                        // Reverse(0, true) reverses the u direction of the face in place; 1
                        // selects v.
                        srf.Faces[faceIndices[i]].Reverse(0, true);
                        msg = "Revers U";
                        break;
                    case (2):
                        srf = srf.DuplicateBrep();
                        srf.Faces[faceIndices[i]].Reverse(1, true);
                        msg = "Revers V";
                        break;
                    case (3):
                        srf = srf.DuplicateBrep();
                        // Transpose(true) swaps the face's u and v directions in place.
                        srf.Faces[faceIndices[i]].Transpose(true);
                        msg = "Revers U,V";
                        break;
                    case (4):
                        srf = srf.DuplicateBrep();
                        // Because the transpose runs first, Reverse(0) then reverses the direction
                        // that was v before the swap.
                        srf.Faces[faceIndices[i]].Transpose(true);
                        srf.Faces[faceIndices[i]].Reverse(0, true);
                        msg = "Revers U,V+U";

                        break;
                    default:
                        // Any value of 5 or more gets the transpose plus v reversal, while
                        // negative values fall back to a reset.
                        if (direction >= 5)
                        {
                            srf = srf.DuplicateBrep();
                            srf.Faces[faceIndices[i]].Transpose(true);
                            srf.Faces[faceIndices[i]].Reverse(1, true);
                            msg = "Revers U,V+V";
                        }
                        else
                        {
                            srf = cleandSurface;
                            msg = "Reset direction";
                        }
                        break;
                }
            }
            // The flip runs after all direction edits and acts on the whole brep, not only on the
            // selected faces.
            if (flip)
            {
                srf.Flip();
                msg += "\nflip";
            }
            Message = msg;
            da.SetData(0, srf);

            // Arrows are sampled from a further copy, so the output brep is not changed by the
            // drawing setup.
            var newSurface = srf.DuplicateBrep();

            // Clears old arrows at the start of each solution, as the first iteration runs before
            // any other.
            if (da.Iteration == 0)
            {
                _faces.Clear();
                _bbox = BoundingBox.Empty;
            }
            foreach (BrepFace f in newSurface.Faces)
            {
                List<double[]> uvs = GetUVs(f, _currentDensity);
                // No size is stored per face; drawing reads _currentSize instead.
                _faces.Add(new UVFace()
                {
                    Face = f,
                    Normals = GetNormals(f, uvs),
                    OrientationPlanes = GetPlanes(f, uvs),
                });
            }
            _bbox.Union(newSurface.GetBoundingBox(false));
        }
        private List<Plane> GetPlanes(BrepFace bf, List<double[]> uvs)
        {
            List<Plane> planes = new List<Plane>();
            foreach (double[] uv in uvs)
            {
                Plane plane;
                // The frame axes follow u and v, so a reversal or transpose shows as turned or
                // swapped red and green arrows.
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

            // Inclusive bounds give (density+1)^2 samples; density 8 gives 81 candidates per face.
            for (int i = 0; i <= numDivisions; i++)
            {
                for (int j = 0; j <= numDivisions; j++)
                {
                    double u = udom.ParameterAt(i / (double)numDivisions);
                    double v = vdom.ParameterAt(j / (double)numDivisions);
                    // Trimmed-away samples are dropped, so arrows stay on the visible part of the
                    // face.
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
                    // One size for all faces, taken from the last value read in SolveInstance.
                    double size = _currentSize;
                    for (int i = 0; i < a.OrientationPlanes.Count; i++)
                    {
                        Plane plane = a.OrientationPlanes[i];
                        Vector3d normal = a.Normals[i];
                        normal.Unitize();
                        // Blue normals and swapped red and green axes mark faces whose orientation
                        // is reversed against their surface.
                        args.Display.DrawDirectionArrow(plane.Origin, normal * size, (a.Face.OrientationIsReversed) ? System.Drawing.Color.Blue : System.Drawing.Color.White);
                        args.Display.DrawDirectionArrow(plane.Origin, plane.XAxis * size, ((a.Face.OrientationIsReversed) ? System.Drawing.Color.Green : System.Drawing.Color.Red));
                        args.Display.DrawDirectionArrow(plane.Origin, plane.YAxis * size, ((a.Face.OrientationIsReversed) ? System.Drawing.Color.Red : System.Drawing.Color.Green));
                    }
                }
                catch { }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.Flip_direction; }
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid
        {
            get => new Guid("51D76868-354F-44A5-9D9F-59241254CF93"); }

        private struct UVFace
        {
            public BrepFace Face;
            public List<Plane> OrientationPlanes;
            public List<Vector3d> Normals;
        }
    }
}
