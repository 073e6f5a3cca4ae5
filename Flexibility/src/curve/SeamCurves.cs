/*
 * Grasshopper component that aligns the seams and directions of a list of curves, with two
 * right-click toggles choosing the method. With AdjustSeamS off, the curves go to seam.seams with
 * the parameter input. With it on, copies go through AdjustSeam, which lines each curve up with
 * the start of the curve before it. AdjustR on then reruns seam.seams and passes that result
 * through AdjustSeam. Both toggles are saved with the document, and once either has been set the
 * message shows their state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.curve
{
    public class SeamCurves : GH_Component
    {
        /// <summary>
        /// True until a toggle is set, by menu or by Read; while true the component shows only the
        /// right-click hint.
        /// </summary>
        bool _showDefaultMsg = false;

        public SeamCurves()
        : base("Seam Curves", "Seam Curves",
               "Flexibility\n\f SeamCurves By Parameter",
               "Flexibility", "Curve")
        {
            Message = "→ right-click component :Change Option";
            _showDefaultMsg = true;
        }

        bool _adjustR = true;  // default
        bool _fix = true;

        /// <summary>
        /// Backed by _fix; setting it from the menu or from Read also switches the message from the
        /// hint to the option summary.
        /// </summary>
        public bool AdjustSeamS
        {
            get => _fix;
            set
            {
                _fix = value;
                _showDefaultMsg = false;
                UpdateMessage();
            }
        }

        public bool AdjustR
        {
            get => _adjustR;
            set
            {
                _adjustR = value;
                _showDefaultMsg = false;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            if (_showDefaultMsg)
            {
                Message = "→Right-click Component:\nChange Option";

            }
            else
            {
                string b = $"AdjustSeamS: {(AdjustSeamS ? "Yes\n→Right-click component" : "No\n→Right-click component")}";
                Message = $"{b}\f" +
                         $"AdjustR {(AdjustR ? "Yes" : "No")}";
            }
        }
        public override bool Read(GH_IReader reader)
        {
            // Going through the setters rather than the fields means a loaded document clears the
            // hint and shows the saved options.
            AdjustSeamS = reader.GetBoolean("AdjustSeamS");
            AdjustR = reader.GetBoolean("AdjustR"); // ⭐ Read
            return base.Read(reader);
        }

        public override bool Write(GH_IWriter writer)
        {
            // Keys must match those in Read for the toggles to survive saving and reloading.
            writer.SetBoolean("AdjustSeamS", AdjustSeamS);
            writer.SetBoolean("AdjustR", AdjustR); // ⭐ Write
            return base.Write(writer);
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendSeparator(menu);
            var AdjustSeamSItem = new ToolStripMenuItem("AdjustSeamS", null, (sender, e) =>
            {
                // Flipping the option and expiring the solution recomputes the output at once with
                // the new setting.
                AdjustSeamS = !AdjustSeamS;
                ExpireSolution(true);
            })
            {
                // Green marks an option that is on and violet-red one that is off; hovering turns
                // the item orange and leaving restores the state colour.
                Checked = AdjustSeamS,
                BackColor = AdjustSeamS ? Color.LightGreen : Color.MediumVioletRed
            };

            AdjustSeamSItem.MouseEnter += (sender, e) => AdjustSeamSItem.BackColor = Color.Orange;
            AdjustSeamSItem.MouseLeave += (sender, e) => AdjustSeamSItem.BackColor = AdjustSeamS ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(AdjustSeamSItem);
            var AdjustRItem = new ToolStripMenuItem("AdjustR", null, (sender, e) =>
            {
                AdjustR = !AdjustR;
                ExpireSolution(true);
            })
            {
                Checked = AdjustR,
                BackColor = AdjustR ? Color.LightGreen : Color.MediumVioletRed
            };

            AdjustRItem.MouseEnter += (sender, e) => AdjustRItem.BackColor = Color.Orange;
            AdjustRItem.MouseLeave += (sender, e) => AdjustRItem.BackColor = AdjustR ? Color.LightGreen : Color.MediumVioletRed;

            menu.Items.Add(AdjustRItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves to aligin Seam Point", GH_ParamAccess.list);
            // This default of 0.555 replaces the local 0.55 in SolveInstance whenever the input is
            // empty.
            pManager.AddNumberParameter("Parameter", "P", "Parameter 0<=p<=1", GH_ParamAccess.item, 0.555);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves to aligin Seam Point", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Resets the message on each solve, and while no option has been chosen also adds a
            // remark so the hint appears among the runtime messages.
            if (_showDefaultMsg)
            {
                Message = "→ right-click component :Change Option";
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "→ right-click component :Change Option");     
            }
            else
                UpdateMessage();

            List<Curve> crvs = new List<Curve>();
            double pars = 0.55;
            bool bCrv = da.GetDataList(0, crvs);
            da.GetData(1, ref pars);

            //boolean control from right-click
            bool Fixx = AdjustSeamS;
            bool adjR = AdjustR;
            List<Curve> adj = new List<Curve>();
            if (Fixx == false)
            {
                adj = seam.seams(crvs, pars);

            }
            else
            {
                // Duplicates are passed because AdjustSeam changes the curves it is given in
                // place.
                adj = AdjustSeam(crvs.Select(c => c.DuplicateCurve()).ToList());
            }
            if (adjR)
            {
                // When AdjustR is on, the list from the branch above is replaced: seam.seams runs
                // on the input curves and AdjustSeam then aligns its result.
                adj = seam.seams(crvs, pars);
                adj = AdjustSeam(adj);

            }
            da.SetDataList(0, adj);
        }

        /// <summary>
        /// Expects at least one curve, since the first one is read directly; it sets the reference
        /// start point and tangent, and whether it is closed picks the mode for the whole list.
        /// Each following curve is compared with the previous curve after that one has been
        /// adjusted, and the same list is returned.
        /// </summary>
        public static List<Curve> AdjustSeam(List<Curve> curves)
        {
            bool iscrsline = curves[0].IsClosed;
            double startPar;
            Point3d startPt = curves[0].PointAtStart;
            Vector3d startTan = curves[0].TangentAtStart;



            //check vector
            for (int i = 1; i < curves.Count; i++)
            {
                Curve curCrv = curves[i];
                if (iscrsline)
                {
                    curCrv.ClosestPoint(startPt, out startPar);
                    Point3d closePoint = curCrv.PointAt(startPar);
                    Vector3d closeTangent = curCrv.TangentAt(startPar);
                    // The seam moves only when the start is more than 1% of the curve length from
                    // the closest point; for a curve 200 long, a start 1.5 away stays put while
                    // one 3 away is moved.
                    if (curCrv.PointAtStart.DistanceTo(closePoint) > 0.01 * curCrv.GetLength())
                    { curCrv.ChangeClosedCurveSeam(startPar); }
                    // With a 90° tolerance IsParallelTo returns -1 when the tangents point more
                    // than 90° apart, so the curve is reversed to run the same way as the previous
                    // one.
                    if (startTan.IsParallelTo(closeTangent, RhinoMath.ToRadians(90)) < 0)
                    {
                        curCrv.Reverse();
                        closeTangent.Reverse();
                    }
                }
                else
                {
                    // Open curves are reversed when their end is nearer the previous start than
                    // their own start is, e.g. previous start at the origin and a curve running
                    // from (10,0,0) to (1,0,0).
                    if (curCrv.PointAtStart.DistanceTo(startPt) > curCrv.PointAtEnd.DistanceTo(startPt))
                        curCrv.Reverse();
                }
                // The reference moves along the chain, so each curve is matched to its neighbour
                // rather than to the first curve.
                startPt = curCrv.PointAtStart;
                startTan = curCrv.TangentAtStart;
            }
            return curves;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Curveseam;

        public override Guid ComponentGuid
        {
            // Saved documents find this component by this id, so it must stay fixed.
            get { return new Guid("C7077FA6-BC48-4785-B2BE-A1A0572DDB86"); }
        }
    }
}
