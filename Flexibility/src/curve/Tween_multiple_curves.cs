/*
 * Builds in-between curves for each neighbouring pair in a list of curves by calling Grasshopper's
 * own TweenCurve component through NodeInCode. SolveInstance can first reverse curves so they all
 * run the same way as the first one. For each pair (i-1, i) it takes one branch of the factor tree
 * and places the resulting tweens in output branch {i}. A Flip flag, shown on the component,
 * toggled from its context menu and saved with the document, decides whether that direction
 * matching happens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;

using GH_IO.Serialization;

using Flexibility.Properties;
using Rhino.NodeInCode;

namespace Flexibility.curve
{
    public class Tween_multiple_curves : GH_Component
    {
        /// <summary>
        /// Direction matching is on by default, but the label appears only once Flip is assigned.
        /// </summary>
        private bool _flip = true; // Internal field to track flipping behavior
        public Tween_multiple_curves() : base("Tween multiple curves", "Tween multi curves",
              "Flexibility\n\fTween between multiple Curves", "Flexibility", "Curve")
        { }



        public bool Flip
        {
            get => _flip;
            set
            {
                _flip = value;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            Message = $"Flip: {(Flip ? "Yes" : "No")}"; // Update the Message to show Flip status
        }

        /// <summary>
        /// Reads the "Flip" key, which must match the key used in Write; assigning through Flip
        /// also resets the label.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Read the Flip setting from the file
            Flip = reader.GetBoolean("Flip");
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Save the Flip setting to the file
            writer.SetBoolean("Flip", Flip);
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            Menu_AppendSeparator(menu);
            var flipItem = new ToolStripMenuItem("Flip", null, (sender, e) =>
            {
                // Toggling updates the label through the setter, then recomputes so the new
                // direction handling is applied.
                Flip = !Flip; // Toggle
                ExpireSolution(true); // Refresh the component
            })
            {
                Checked = Flip, // Update the checked state to reflect current value
                BackColor = Flip ? Color.LightGreen : Color.MediumVioletRed
            };

            // Hover effect for better visibility
            flipItem.MouseEnter += (sender, e) => flipItem.BackColor = Color.Orange;
            flipItem.MouseLeave += (sender, e) => flipItem.BackColor = Flip ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(flipItem);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "List of curves to tween", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factors", "F", "Tween factors", GH_ParamAccess.tree);
        }


        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tweened Curves", "TC", "Resulting tweened curves", GH_ParamAccess.tree);
        }



        /// <summary>
        /// Needs at least one curve, since curves[0] is read unconditionally. The first curve is
        /// kept as the same object and serves as the reference. Each later curve is duplicated and
        /// reversed when its direction disagrees with the first, so the caller's curves are left
        /// unchanged.
        /// </summary>
        public static List<Curve> flipc(List<Curve> curves)
        {

            List<Curve> c = new List<Curve>();

            Curve f;
            bool val;

            f = curves[0];
            c.Add(f);

            for (var i = 1; i < curves.Count; i++)
            {
                Curve strand = curves[i].DuplicateCurve();
                val = Curve.DoDirectionsMatch(strand, f);
                if (val == false)
                {
                    strand.Reverse();

                }


                c.Add(strand);
            }
            return c;
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var curves = new List<Curve>();
            DA.GetDataList(0, curves);
            // Factors arrive as a tree so each pair of curves can get its own list of factors.
            DA.GetDataTree(1, out GH_Structure<GH_Number> factorsTree);

            bool flip = Flip;



            if (flip)
            {
                curves = flipc(curves);

            }

            var tweenedCurves = new DataTree<GH_Curve>();




            // Iterate based on the maximum branch path count of inputs
            int factorPathCount = factorsTree.PathCount;
            int currentBranchIndex = 0;

            // Pairs run from (0,1) upward. With 4 curves and 2 factor branches, pair (0,1) uses
            // branch 0, pair (1,2) uses branch 1, and pair (2,3) falls back to branch 1 through
            // the Math.Min clamp.
            for (int i = 1; i < curves.Count; i++)
            {
                // Use the branch index or fallback to the last factor branch
                int factorBranchIndex = Math.Min(currentBranchIndex, factorPathCount - 1);

                // Extract the current branch for factors
                var factors = factorsTree.Paths[factorBranchIndex];

                // Extract the current branch for factors
                List<double> factorSet = new List<double>();
                foreach (var factorbranch in factorsTree.get_Branch(factors))
                {
                   // Each value is unwrapped from GH_Number into a plain double for the tween
                   // call.
                   factorSet.Add(((GH_Number)factorbranch).Value);


                }

                // Perform the tween operation
                var res = TweenCurve.Tween(curves[i - 1], curves[i], factorSet);

                // Add results to the tween output tree
                foreach (var data in res.AllData())
                    tweenedCurves.Add(data, new GH_Path(i));

                // Uses one factor branch per pair, in path order; the clamp keeps reusing the last
                // branch for any further pairs.
                currentBranchIndex++; // Increment branch index
            }





            // Output the tweened curves
            DA.SetDataTree(0, tweenedCurves);
        }



        /// <summary>
        /// Places the component in the third group of its panel section.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;


        protected override Bitmap Icon => Resources.Tween_multiple_curvesPk;

        public override Guid ComponentGuid => new Guid("A2600694-6723-4316-B31B-6332D8098CA4");


        public static class TweenCurve
        {
            public static DataTree<GH_Curve> Tween(Curve curveA, Curve curveB, List<double> factor)
            {
                DataTree<GH_Curve> ans = new DataTree<GH_Curve>();



                // Looks up the built-in component by name; if none is found, the result is an
                // empty tree.
                ComponentFunctionInfo info = Components.FindComponent("TweenCurve");

                object[] inputs = new object[3];
                inputs[0] = curveA;
                inputs[1] = curveB;
                inputs[2] = factor;

                if (info != null)
                {
                    // Invoke the component.
                    object[] outputs = info.Evaluate(inputs, true, out string[] messages);

                    // Retrieve the returned objects.
                    dynamic out1 = outputs[0];

                    // Convert returned objects.
                    foreach (object obj in out1.AllData())
                    {
                        // Only Curve results are kept, wrapped as GH_Curve. All of them go under
                        // the empty path because the caller moves them into branch {i}.
                        if (obj is Curve t)
                            ans.Add(new GH_Curve(t), new GH_Path());
                    }
                }
                return ans;
            }
        }
    }
}
