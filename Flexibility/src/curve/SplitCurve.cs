/*
 * Splits curves at their intersections, in one of two modes. With no cutters, every curve is split
 * wherever it meets any other input curve; with cutters, each curve is split only where it meets a
 * cutter. SolveInstance picks the mode and builds the nested SplitAll or SplitCutter class, whose
 * constructor does all the work and leaves the pieces in SplitCurve. Both classes collect
 * intersection parameters into a DataTree keyed by the curve's index, then split each curve by its
 * own branch. A Par flag, toggled from the context menu and saved with the document, chooses
 * between a Parallel.For loop and a plain loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Flexibility.Properties;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.Display;
using System.Linq;
using Rhino.Geometry.Intersect;
using System.Threading.Tasks;
using System.Drawing;
using Rhino;
using Rhino.NodeInCode;
using System.Windows.Forms;

namespace Flexibility.curve
{
    public class SplitCurve : GH_Component
    {
        /// <summary>
        /// Defaults to parallel. The constructor never calls UpdateMessage, so the Message label
        /// appears only once Par is assigned, by the menu or by Read.
        /// </summary>
        private bool _parallel = true;
        public bool Par
        {
            get => _parallel;
            set
            {
                _parallel = value;
                // Every assignment refreshes the label under the component, keeping it in step
                // with the toggled and saved value.
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            Message = $"parallel: {(Par ? "Yes" : "No")}"; // Update the Message to show Parallel status
        }
        /// <summary>
        /// Initializes a new instance of the SplitCurve class.
        /// </summary>
        public SplitCurve()
          : base("SplitCurve", "SplitCurve",
              "Flexibility\nSplit All Curve or Split Curves by Cutter Curves",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Both inputs are optional, so the solve still runs with nothing connected; an empty
            // Curves input then ends it early.
            pManager.AddCurveParameter("Curves", "Crv", "Curves to split \n\f if Cutters==null then split all Curves by Curves",
                GH_ParamAccess.list);
            pManager.AddCurveParameter("Cutters", "Cut", "Cutting curves\n\f if Cutters==null then split all Curves by Curves",
                 GH_ParamAccess.list);

            pManager[1].Optional = true;
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Output Curves", "C", "Resulting split curves", GH_ParamAccess.list);
            // A plain text output that carries a usage snippet for the nested splitter classes.
            pManager.AddTextParameter("APi", "a", "APi in Flexibility", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {


            List<Curve> curves = new List<Curve>();

            var cutters = new List<Curve>();

            // Set before the inputs are read, so the snippet appears even when the early return
            // below leaves the curve output empty.
            DA.SetData(1, "var splitter = new Flexibility.SplitAll(List<Curve>curves,bool _parallel);\r\n " +
            "resultCurves = splitter.SplitCurve;\n" +
                "var splitter = new Flexibility.SplitCutter(List<Curve>curves, cutters,bool _parallel);\r\n" +
            "resultCurves = splitter.SplitCurve;");

            // With nothing in Curves, the solve ends here and no split curves are output.
            if (!DA.GetDataList(0, curves)) return;
            DA.GetDataList(1, cutters);

            // An unconnected or empty Cutters input selects the mutual split; a single cutter is
            // enough to switch to splitting by cutters only.
            if (cutters.Count==0)
            {
                // The current _parallel value is read at solve time, so a menu toggle takes effect
                // on the recompute that the toggle triggers.
                var splitter = new SplitAll(curves, _parallel);
                DA.SetDataList(0, splitter.SplitCurve);
            }
            else
            {
                var splitter = new SplitCutter(curves, cutters, _parallel);
                DA.SetDataList(0, splitter.SplitCurve);
            }


        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Flexibility_curve_SplitAllCrv;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2F476307-A36E-4CC8-8821-78BC8ABB7091"); }
        }

       

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            Menu_AppendSeparator(menu);
            // A click flips Par, which also updates the label, then expires the solution so the
            // outputs are recomputed in the new mode.
            var parallelItem = new ToolStripMenuItem("Toggle Parallel", null, (sender, e) =>
            {
                Par = !Par; // Toggle
                ExpireSolution(true); // Refresh the component
            })
            {
                // The check mark and colour reflect Par as it was when this menu item was built.
                Checked = Par, // Update the checked state to reflect current value
                BackColor = Par ? Color.LightGreen : Color.MediumVioletRed
            };

            // Hover effect for better visibility
            parallelItem.MouseEnter += (sender, e) => parallelItem.BackColor = Color.Orange;
            // Restores the mode colour after the hover colour, reading Par afresh.
            parallelItem.MouseLeave += (sender, e) => parallelItem.BackColor = Par ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(parallelItem);
        }

        /// <summary>
        /// Restores the mode from the "Parallel" key before the base state, and assigning through
        /// Par also resets the label. The key must match the one used in Write.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Read the Parallel setting from the file
            Par = reader.GetBoolean("Parallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Save the Parallel setting to the file
            writer.SetBoolean("Parallel", Par);
            return base.Write(writer);
        }

        /// <summary>
        /// Mutual split: each curve is intersected with every later curve in the list, and both
        /// curves receive the parameters of each hit.
        /// </summary>
        private class SplitAll
        {
            public List<Curve> SplitCurve { get; private set; }

            public SplitAll(List<Curve> curves, bool parallel)
            {
                // The constructor runs the whole split, so SplitCurve is filled as soon as
                // construction returns.
                if (parallel)
                    SplitP(curves);
                else
                    Split(curves);
            }

            private void SplitP(List<Curve> curves)
            {
                // Tolerance comes from the active Rhino document rather than from an input, and is
                // used for both intersections and overlaps.
                double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                var intersections = new Grasshopper.DataTree<double>();
                var count = curves.Count;
                // Each i runs as its own loop iteration and tests the pairs (i, j) for j > i. With
                // 4 curves, i = 0 does 3 tests, i = 1 does two, i = 2 does one and i = 3 does
                // none.
                Parallel.For(0, count, i =>
                {
                    for (int j = i + 1; j < count; j++)
                    {
                        var x = Rhino.Geometry.Intersect.Intersection.CurveCurve(curves[i], curves[j], tolerance, tolerance);

                        if (x != null && x.Count > 0)
                        {
                            // All iterations share the DataTree, so this lock makes the adds
                            // happen one at a time. Because iterations finish in any order, the
                            // order of parameters inside a branch can differ from run to run.
                            lock (intersections)
                            {
                                foreach (var e in x)
                                {
                                    // ParameterA belongs to curve i and ParameterB to curve j, so
                                    // each parameter goes into the branch, {i} or {j}, of the
                                    // curve it lies on.
                                    intersections.Add(e.ParameterA, new Grasshopper.Kernel.Data.GH_Path(i));
                                    intersections.Add(e.ParameterB, new Grasshopper.Kernel.Data.GH_Path(j));
                                    // Overlap events also record the end of the overlap interval
                                    // on each curve, so the shared stretch is cut off at both of
                                    // its ends.
                                    if (e.IsOverlap)
                                    {
                                        intersections.Add(e.OverlapA.T1, new Grasshopper.Kernel.Data.GH_Path(i));
                                        intersections.Add(e.OverlapB.T1, new Grasshopper.Kernel.Data.GH_Path(j));
                                    }
                                }
                            }
                        }
                    }
                });

                GenerateResultCurves(curves, intersections, count);
            }

            /// <summary>
            /// Uses the same pairing and recording as SplitP but runs on the calling thread, so
            /// each branch gets its parameters in loop order.
            /// </summary>
            private void Split(List<Curve> curves)
            {
                double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                var intersections = new Grasshopper.DataTree<double>();
                var count = curves.Count;
                for (int i = 0; i < count; i++)
                {
                    for (int j = i + 1; j < count; j++)
                    {
                        var x = Rhino.Geometry.Intersect.Intersection.CurveCurve(curves[i], curves[j], tolerance, tolerance);

                        if (x != null && x.Count > 0)
                        {
                            foreach (var e in x)
                            {
                                intersections.Add(e.ParameterA, new Grasshopper.Kernel.Data.GH_Path(i));
                                intersections.Add(e.ParameterB, new Grasshopper.Kernel.Data.GH_Path(j));
                                if (e.IsOverlap)
                                {
                                    intersections.Add(e.OverlapA.T1, new Grasshopper.Kernel.Data.GH_Path(i));
                                    intersections.Add(e.OverlapB.T1, new Grasshopper.Kernel.Data.GH_Path(j));
                                }
                            }
                        }
                    }
                }

                GenerateResultCurves(curves, intersections, count);
            }

            /// <summary>
            /// Turns the collected parameters into pieces. Since count is the length of the input
            /// list, every input curve yields at least one output entry, in input order.
            /// </summary>
            private void GenerateResultCurves(List<Curve> curves, Grasshopper.DataTree<double> intersections, int count)
            {
                var splitCurves = new List<Curve>();

                for (int i = 0; i < count; i++)
                {
                    // A curve that was never hit has no branch at {i}; that case arrives here as
                    // null and the curve is passed through whole.
                    var parameters = intersections.Branch(new Grasshopper.Kernel.Data.GH_Path(i));

                    if (parameters == null)
                    {
                        splitCurves.Add(curves[i]);
                    }
                    else
                    {
                        // Branch {i} holds every parameter found for curve i from any partner, so
                        // the curve is split at all of them in one call.
                        splitCurves.AddRange(curves[i].Split(parameters));
                    }
                }

                SplitCurve = splitCurves;
            }
        }

        /// <summary>
        /// Split by cutters: curves are tested only against cutters, never against each other. Only
        /// the curves are split, and the cutters themselves are not output.
        /// </summary>
        private class SplitCutter
        {
            public List<Curve> SplitCurve { get; private set; }

            public SplitCutter(List<Curve> curves, List<Curve> cutters, bool parallel)
            {
                if (parallel)
                    SplitP(curves, cutters);
                else
                    Split(curves, cutters);
            }

            private void SplitP(List<Curve> curves, List<Curve> cutters)
            {
                double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                var intersections = new Grasshopper.DataTree<double>();
                var count=curves.Count;
                Parallel.For(0, count, i =>
                {
                    // Each curve is tested against every cutter, so 4 curves and 2 cutters give 8
                    // intersection calls.
                    for (int j = 0; j < cutters.Count; j++)
                    {
                        var x = Rhino.Geometry.Intersect.Intersection.CurveCurve(curves[i], cutters[j], tolerance, tolerance);

                        if (x != null && x.Count > 0)
                        {
                            lock (intersections)
                            {
                                foreach (var e in x)
                                {
                                    // Only ParameterA, the parameter on the curve being split, is
                                    // kept; the parameter on the cutter is not recorded.
                                    intersections.Add(e.ParameterA, new Grasshopper.Kernel.Data.GH_Path(i));
                                    if (e.IsOverlap)
                                    {
                                        // For an overlap with a cutter, the end of the overlap is
                                        // added as well, so the overlapping stretch becomes a
                                        // piece of its own.
                                        intersections.Add(e.OverlapA.T1, new Grasshopper.Kernel.Data.GH_Path(i));
                                    }
                                }
                            }
                        }
                    }
                });

                GenerateResultCurves(curves, intersections, count);
            }

            /// <summary>
            /// Sequential variant with the same recording rules as SplitP.
            /// </summary>
            private void Split(List<Curve> curves, List<Curve> cutters)
            {
                double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                var intersections = new Grasshopper.DataTree<double>();
                var count =curves.Count;
                for (int i = 0; i < count; i++)
                {
                    for (int j = 0; j < cutters.Count; j++)
                    {
                        var x = Rhino.Geometry.Intersect.Intersection.CurveCurve(curves[i], cutters[j], tolerance, tolerance);

                        if (x != null && x.Count > 0)
                        {
                            foreach (var e in x)
                            {
                                intersections.Add(e.ParameterA, new Grasshopper.Kernel.Data.GH_Path(i));
                                if (e.IsOverlap)
                                {
                                    intersections.Add(e.OverlapA.T1, new Grasshopper.Kernel.Data.GH_Path(i));
                                }
                            }
                        }
                    }
                }

                GenerateResultCurves(curves, intersections, count);
            }

            private void GenerateResultCurves(List<Curve> curves, Grasshopper.DataTree<double> intersections, int count)
            {
                var splitCurves = new List<Curve>();

                for (int i = 0; i < count; i++)
                {
                    // A curve that met no cutter has no branch here and is passed through
                    // unchanged.
                    var parameters = intersections.Branch(new Grasshopper.Kernel.Data.GH_Path(i));

                    if (parameters == null)
                    {
                        splitCurves.Add(curves[i]);
                    }
                    else
                    {
                        splitCurves.AddRange(curves[i].Split(parameters));
                    }
                }

                SplitCurve = splitCurves;
            }
        }

    }
}
