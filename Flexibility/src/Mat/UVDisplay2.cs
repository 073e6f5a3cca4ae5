/*
 * Draws the local UV frames of Brep faces as coloured arrows in the Grasshopper viewport, and has
 * no outputs. BeforeSolveInstance empties the face cache and bounding box. SolveInstance then runs
 * once per incoming brep, sampling a parameter grid on each face, turning the points on the face
 * into frames and appending them. DrawViewportWires later reads that cache together with the size
 * field, which every iteration overwrites, so all arrows are drawn at the size from the last brep
 * solved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Mat
{
    public class UVDisplay2 : GH_Component
    {
        /// <summary>
        /// Frames for every face of every brep solved in the current solution, rebuilt from empty
        /// at the start of each solution.
        /// </summary>
        private List<UVFace> _faces;
        private BoundingBox _bbox;
        private double _currentSize = 1.0;
        private int _currentDensity = 5;

        public UVDisplay2()
          : base("Show UVW Surface (Fixed)", "UVW Show2",
              "Flexibility\nShow UVW of a Surface with adjustable density, independent of input preview state",
              "Flexibility", "Mat")
        {
            _faces = new List<UVFace>();
            _bbox = BoundingBox.Empty;
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid => new Guid("36AAC239-1CBC-499F-B585-92E961CD08E2");
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.disp;
        /// <summary>
        /// Returns the union box built during solving, so the viewport's clipping region includes
        /// the sampled faces.
        /// </summary>
        public override BoundingBox ClippingBox => _bbox;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surfaces", "Srf", "Surface or Brep to show UVW directions", GH_ParamAccess.item);
            pManager.AddNumberParameter("Size", "Size", "Length of direction arrows", GH_ParamAccess.item, 1.0);
            pManager.AddIntegerParameter("Density", "D", "Number of divisions in U/V directions", GH_ParamAccess.item, 5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            if (!DA.GetData(0, ref brep)) return;
            if (brep == null || !brep.IsValid) return;

            DA.GetData(1, ref _currentSize);
            DA.GetData(2, ref _currentDensity);
            // Zero or negative density is raised to 1 because GetUVPoints divides by it; a density
            // of 1 samples only the four domain corners.
            if (_currentDensity < 1) _currentDensity = 1;

            // The box covers every brep so arrows near faces stay inside the clipping region,
            // though arrows longer than the box can still reach past it.
            _bbox.Union(brep.GetBoundingBox(false));

            foreach (BrepFace face in brep.Faces)
            {
                var uvs = GetUVPoints(face, _currentDensity);
                _faces.Add(new UVFace
                {
                    OrientationPlanes = GetFrames(face, uvs),
                    OrientationReversed = face.OrientationIsReversed
                });
            }
        }

        // Cached faces are cleared once per solution, so the preview never mixes results from
        // earlier solutions and holds every surface of this one.
        protected override void BeforeSolveInstance()
        {
            _faces.Clear();
            _bbox = BoundingBox.Empty;
        }

        /// <summary>
        /// Samples a (d+1)×(d+1) grid over the full u and v domains, so d = 5 gives 36 candidates
        /// at steps of one fifth. Points outside the trimmed face are dropped and points on the
        /// trim edge are kept, so trimmed faces return fewer points.
        /// </summary>
        private List<Point2d> GetUVPoints(BrepFace face, int d)
        {
            var uvPoints = new List<Point2d>();
            Interval uDom = face.Domain(0);
            Interval vDom = face.Domain(1);

            for (int i = 0; i <= d; i++)
            {
                for (int j = 0; j <= d; j++)
                {
                    double u = uDom.ParameterAt(i / (double)d);
                    double v = vDom.ParameterAt(j / (double)d);

                    if (face.IsPointOnFace(u, v) != PointFaceRelation.Exterior)
                        uvPoints.Add(new Point2d(u, v));
                }
            }
            return uvPoints;
        }

        private List<Plane> GetFrames(BrepFace face, List<Point2d> uvs)
        {
            var frames = new List<Plane>();
            foreach (var uv in uvs)
            {
                Plane frame;
                // Points where no frame can be evaluated are skipped, so the plane list can be
                // shorter than the parameter list.
                if (face.FrameAt(uv.X, uv.Y, out frame))
                    frames.Add(frame);
            }
            return frames;
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Hidden or locked components draw nothing, although their cache stays filled.
            if (Hidden || Locked) return;

            foreach (var f in _faces)
            {
                foreach (var p in f.OrientationPlanes)
                {
                    // The Z arrow is white, or blue on a face with reversed orientation; the X and
                    // Y arrows swap red and green in that case too, so reversed faces stand out.
                    args.Display.DrawArrow(new Line(p.Origin, p.ZAxis * _currentSize),
                        f.OrientationReversed ? Color.Blue : Color.White);
                    args.Display.DrawArrow(new Line(p.Origin, p.XAxis * _currentSize),
                        f.OrientationReversed ? Color.Green : Color.Red);
                    args.Display.DrawArrow(new Line(p.Origin, p.YAxis * _currentSize),
                        f.OrientationReversed ? Color.Red : Color.Green);
                }
            }
        }

        /// <summary>
        /// Per-face display data: the sampled frames and whether the face's orientation is reversed
        /// relative to its underlying surface.
        /// </summary>
        private struct UVFace
        {
            public List<Plane> OrientationPlanes;
            public bool OrientationReversed;
        }
    }
}
