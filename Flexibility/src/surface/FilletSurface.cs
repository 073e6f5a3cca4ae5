/*
 * Fillets one brep against each brep of a list in turn, folding every result back into the first
 * brep. SolveInstance reads its inputs by parameter name. It then loops over the second list. Each
 * pass builds a fillet between the first face of the running brep and the first face of the
 * current list brep. It joins the fillet with the pieces returned on both sides and replaces the
 * running brep with the first joined brep. The last running brep is the output. A failed fillet or
 * join stops the solve with a warning and sets no output.
 */
using Flexibility.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using static Rhino.RhinoMath;

namespace Flexibility.surface
{
    public class FilletSurface : GH_Component
    {
        private List<UVFace> _faces;
        private BoundingBox _bbox;

        public FilletSurface()
          : base("FilletSurface", "FilletSrf", "Flexibility\n\f FilletSurface", "Flexibility", "Surface")
        {
            _faces = new List<UVFace>();
            _bbox = BoundingBox.Empty;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("SurfaceA", "SurfaceA", "SurfaceA", GH_ParamAccess.item);
            pManager.AddBrepParameter("SurfaceB", "SurfaceB", "SurfaceB", GH_ParamAccess.list);
            pManager.AddPointParameter("uvA", "uvA", "uvPoint in Surface A", GH_ParamAccess.item, new Point3d(0.5, 0.5, 0));
            pManager.AddPointParameter("uvB", "uvB", "uvPoint in Surface B", GH_ParamAccess.item, new Point3d(0.5, 0.5, 0));
            pManager.AddNumberParameter("radius", "radius", "radius", GH_ParamAccess.item, 2.55);
            pManager.AddBooleanParameter("trim", "trim", "trim", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("extend", "extend", "extend", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("tolerance", "tolerance", "tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep inputBrepA = null;
            var inputBrepB = new List<Brep>();
            var uvPointInSrfA = new Point3d(0, 0.5, 0);
            var uvPointInSrfB = new Point3d(0, 0.5, 0);
            var radius = 2.55;
            var trim = true;
            var extend = true;
            var tolerance = 0.001;

            // Each name must match the name registered in RegisterInputParams exactly, or the
            // local start value above is kept.
            da.GetData<Brep>("SurfaceA", ref inputBrepA);
            da.GetDataList<Brep>("SurfaceB", inputBrepB);
            da.GetData<Point3d>("uvA", ref uvPointInSrfA);
            da.GetData<Point3d>("uvB", ref uvPointInSrfB);
            da.GetData<double>("radius", ref radius);
            da.GetData<bool>("trim", ref trim);
            da.GetData<bool>("extend", ref extend);
            da.GetData<double>("tolerance", ref tolerance);

            Brep outputBrep = null;

            // Each pass works on the brep left by the previous pass. With three breps in the
            // second list, the first brep is filleted against the first list brep, that joined
            // result against the second, and so on.
            for (int i = 0; i < inputBrepB.Count; i++)
            {
                Brep[] AttachedPlanerSrfs = null;
                Brep[] OtherPlanSrf = null;

                // inputBrepB is always a constructed list here, so only a missing first brep skips
                // the fillet; outputBrep then stays null.
                if (inputBrepA != null && inputBrepB != null)
                {
                    // Only Faces[0] of each brep takes part. X and Y of each uv point are passed
                    // as that face's u and v parameters, and Z is dropped.
                    var OutCurveAB = Brep.CreateFilletSurface(inputBrepA.Faces[0], new Point2d(uvPointInSrfA.X, uvPointInSrfA.Y), 
                                                              inputBrepB[i].Faces[0], new Point2d(uvPointInSrfB.X, uvPointInSrfB.Y), 
                                                              radius, trim, extend, tolerance, out AttachedPlanerSrfs, out OtherPlanSrf);
                    // Returning here discards every fillet already made in earlier passes, because
                    // nothing is written to the output.
                    if (OutCurveAB == null || OutCurveAB.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet surface could not be created.");
                        return;
                    }


                    // The trimmed pieces from the first side, the pieces from the second side and
                    // the fillet surfaces are gathered into one list so they can be joined into a
                    // single brep.
                    var SurfaceList = new List<Brep>();
                    SurfaceList.AddRange(AttachedPlanerSrfs.ToList());
                    SurfaceList.AddRange(OtherPlanSrf.ToList());
                    SurfaceList.AddRange(OutCurveAB.ToList());


                    // The join uses the document tolerance, not the tolerance input that the
                    // fillet used.
                    var joinedBreps = Brep.JoinBreps(SurfaceList, DocumentTolerance());

                    if (joinedBreps == null || joinedBreps.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Fillet and join produced no brep.");
                        return;
                    }

                    // Only the first joined brep is carried on. If the join leaves several
                    // separate breps, the rest are dropped, and the next pass's Faces[0] is the
                    // first face of this brep.
                    inputBrepA = joinedBreps[0];
                }

                // An empty second list skips the loop entirely, so the output is null rather than
                // the first brep.
                outputBrep = inputBrepA;
            }

            da.SetData(0, outputBrep);

        }

       

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.filletSurfacew; }
        }

       
        public override Guid ComponentGuid
        {
            get { return new Guid("37DE94A5-C329-47B7-954E-162F7DB9F27A"); }
        }
        private struct UVFace
        {
            public BrepFace Face;
            public List<Plane> OrientationPlanes;
            public List<Vector3d> Normals;
            public int Size;
        }
    }
}
