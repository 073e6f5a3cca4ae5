/*
 * Builds one-rail sweeps in roadlike mode. The solve reads a rail and section curves, optionally
 * re-seats the section seams through seam.seams, and configures a SweepOneRail with miter, angle
 * tolerance, blending and one of three roadlike orientations. It then runs either a rebuild or a
 * refit sweep and outputs every resulting brep. The defaults for the tolerance inputs are read
 * from the active Rhino document when the component registers its inputs.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;

namespace Flexibility.surface
{
    public class Sweep1Roadlike : GH_Component
    {
        public Sweep1Roadlike()
            : base("Sweep1Roadlike", "Sweep1RL",
                  "Performs a Sweep1 in Roadlike mode with section alignment option",
                  "Flexibility", "Surface")
        {
        }
 
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail", "R", "Rail curve for Sweep1", GH_ParamAccess.item);
            pManager.AddCurveParameter("Sections", "S", "Section curves", GH_ParamAccess.list);
            pManager.AddVectorParameter("Roadlike Vector", "V", "Up direction vector for Roadlike sweep", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddIntegerParameter("Rebuild", "Reb", "Rebuild point count", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Miter Type", "M", "0=None, 1=Trim, 2=Rotate", GH_ParamAccess.item, 0);
            var miter = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[4];
            miter.AddNamedValue("None", 0);
            miter.AddNamedValue("Trim", 1);
            miter.AddNamedValue("Rotate", 2);
            // The default is taken from the active document's absolute tolerance once, at
            // registration, so later changes to the document tolerance do not update it.
            pManager.AddNumberParameter("Tolerance", "Tol", "Sweep tolerance", GH_ParamAccess.item, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            pManager.AddBooleanParameter("Global Shape", "GS", "Global Shape Blending", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Roadlike Mode", "RM", "0=Front, 1=Top, 2=Custom Vector", GH_ParamAccess.item, 2);
            var roadlikeMode = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[7];
            roadlikeMode.AddNamedValue("Front", 0);
            roadlikeMode.AddNamedValue("Top", 1);
            roadlikeMode.AddNamedValue("Custom Vector", 2);
            pManager.AddNumberParameter("Angle Tol (rad)", "AT", "Angle tolerance", GH_ParamAccess.item, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
            pManager.AddBooleanParameter("AlignSections", "AlS", "Align Section Curves", GH_ParamAccess.item, true);
            // Only the rail and the sections are required. Every input from the up vector onward
            // may be left empty, and its registered default is then read in SolveInstance.
            for (int i = 2; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Sweep Result", "B", "Resulting Breps", GH_ParamAccess.list);
        }
 
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve rail = null;
            List<Curve> sections = new List<Curve>();
            Vector3d upVector = Vector3d.ZAxis;
            int rebuild = 0;
            int miterType = 0;
            int roadMode = 2;
            // These literals apply only if an input yields no data; the registered defaults
            // normally overwrite them through GetData.
            double tolerance = 0.01;
            double angleTolerance = 0.01745;
            bool globalShape = false;
            bool alignSections = true;
            // Get inputs
            if (!DA.GetData(0, ref rail)) return;
            // With no section curves the solve stops without output.
            if (!DA.GetDataList(1, sections)) return;
            DA.GetData(2, ref upVector);
            DA.GetData(3, ref rebuild);
            DA.GetData(4, ref miterType);
            DA.GetData(5, ref tolerance);
            DA.GetData(6, ref globalShape);
            DA.GetData(7, ref roadMode);
            DA.GetData(8, ref angleTolerance);
            DA.GetData(9, ref alignSections);
            // Seam alignment needs at least two sections, because each later section is matched to
            // the one before it, in list order.
            if (alignSections && sections.Count > 1)
                sections = seam.seams(sections, 0);

            // Setup Sweep1
            SweepOneRail sweep = new SweepOneRail
            {
                MiterType = miterType,
                AngleToleranceRadians = angleTolerance,
                GlobalShapeBlending = globalShape
            };

          
            // Mode values outside 0 to 2 match no case, so the sweep runs without any roadlike
            // setting applied. The up vector is used only in mode 2.
            switch (roadMode)
            {
                case 0:
                    sweep.SetToRoadlikeFront();
                    break;
                case 1:
                    sweep.SetToRoadlikeTop();
                    break;
                case 2:
                    sweep.SetRoadlikeUpDirection(upVector);
                    break;
            }

          
            Brep[] result = null;
            // A rebuild count of 0 or 1 falls back to refitting with the tolerance input. For
            // example, 20 rebuilds the sections through 20 points, while 1 refits.
            if (rebuild > 1)
                result = sweep.PerformSweepRebuild(rail, sections, rebuild);
            else
                result = sweep.PerformSweepRefit(rail, sections, tolerance);

            DA.SetDataList(0, result);
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("51770E75-6F1C-4C78-AB5B-75929C413373");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SweeproadLike;
    }
}
