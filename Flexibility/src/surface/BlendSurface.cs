/*
 * Grasshopper component that blends between one edge on each of two Breps by passing each edge,
 * its Brep's first face, a parameter range, a reverse flag and a continuity level to
 * Brep.CreateBlendSurface. SolveInstance reads the eleven inputs in registration order and
 * reparameterizes both chosen edges to 0–1. The fullDomain flag then picks either each whole edge
 * or the user's sub-ranges. The blend Breps go to the first output, and the edges' domains, which
 * read back as 0–1 after the reparameterization, go to the other two.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class BlendSurface : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the BlendSurface class.
        /// </summary>
        public BlendSurface()
          : base("Blend Surface", "BlendSrf",
              "Flexibility\n" +
            "\u000C BlendSurface"
              , "Flexibility", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("SurfaceA", "SrfA", "SurfaceA", GH_ParamAccess.item);
            pManager.AddBrepParameter("SurfaceB", "SrfB", "SurfaceB", GH_ParamAccess.item);
            pManager.AddIntegerParameter("EdgeA", "Eg-A", "EdgeA",GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("EdgeB", "Eg-B", "EdgeB",GH_ParamAccess.item,0 );
            pManager.AddIntervalParameter("domainA", "d-A", "domainSurfaceA", GH_ParamAccess.item, new Rhino.Geometry.Interval(0, 1));
            pManager.AddIntervalParameter("domainB","d-B","domainSurfaceB",GH_ParamAccess.item, new Rhino.Geometry.Interval(0, 1));
            pManager.AddBooleanParameter("revA", "revA", "reversEgeA?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("revB", "revB", "reversEgeB?", GH_ParamAccess.item, false); 
            // SolveInstance casts this integer straight to BlendContinuity, so 0, 1 and 2 map to
            // position, tangency and curvature as the description says.
            pManager.AddIntegerParameter("ContinuityA", "C-A", "ContinuityA\n" +
                "(Position = 0)-(Tangency = 1)-(Curvature=2)", GH_ParamAccess.item,0);
            pManager.AddIntegerParameter("ContinuityB", "C-B", "ContinuityB\n" +
                "(Position = 0)-(Tangency = 1)-(Curvature=2)", GH_ParamAccess.item,0);
            pManager.AddBooleanParameter("fullDomain?", "full?", "fullDomain?", GH_ParamAccess.item, true);

            // Indices 8 and 9 are the two continuity inputs, and the casts depend on the
            // registration order above, so inserting an input before them breaks these lookups.
            Param_Integer Args_A = (Param_Integer)pManager[8];
            Args_A.AddNamedValue("*Position ", 0);
            Args_A.AddNamedValue("*Tangency ", 1);
            Args_A.AddNamedValue("*Curvature", 2);
            Param_Integer Args_B = (Param_Integer)pManager[9];

            Args_B.AddNamedValue("#Position ", 0);
            Args_B.AddNamedValue("#Tangency ", 1);
            Args_B.AddNamedValue("#Curvature", 2);


        }


        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep",GH_ParamAccess.list);
            pManager.AddInterval2DParameter("SrfA-Domain", "SrfA-Domain", "SrfA-Domain", GH_ParamAccess.item);
            pManager.AddInterval2DParameter("SrfB-Domain", "SrfB-Domain", "SrfB-Domain", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            //Declare Inputs
            Brep brepA = null;
            Brep brepB = null;

            int edgA = 0;
            int edgB = 1;

            Interval domA = new Interval(0, 1);
            Interval domB = new Interval(0, 1);

            bool revA = false;
            bool revB = false;

            int continA = 1;
            int continB = 1;

            bool fulldom = true;

            //Access Values from Inputs
            da.GetData(0, ref brepA);
            da.GetData(1, ref brepB);
            da.GetData(2, ref edgA);
            da.GetData(3, ref edgB);
            da.GetData(4, ref domA);
            da.GetData(5, ref domB);
            da.GetData(6, ref revA);
            da.GetData(7, ref revB);
            da.GetData(8, ref continA);
            da.GetData(9, ref continB);
            da.GetData(10, ref fulldom);

            Brep[] breps;
            //Edeges will be both of the curves to blend
            Interval t = new Interval(0, 1);


            // The edge indices select from each Brep's full edge list, not from the edges of a
            // particular face.
            var Edges_A = brepA.Edges[edgA];
            var Edges_B = brepB.Edges[edgB];

            // Reparameterizing both edges to 0–1 makes domainA and domainB fractions of the edge
            // parameter: with domainA set to 0.25 to 0.75, the blend spans the middle half of edge
            // A's parameter range.
            Edges_A.Domain = t;
            Edges_B.Domain = t;

                if (fulldom)
                {
                    // Each edge is paired with face 0 of its Brep whatever face it bounds, and
                    // with fullDomain true the whole reparameterized edge, 0 to 1, is blended.
                    breps = Brep.CreateBlendSurface(brepA.Faces[0], Edges_A, Edges_A.Domain, revA, (BlendContinuity)(continA), brepB.Faces[0], Edges_B, Edges_B.Domain, revB, (BlendContinuity)(continB));
                }
                else
                {
                    // With fullDomain false, the user's intervals are used as given against the
                    // 0–1 edge parameter set above.
                    breps = Brep.CreateBlendSurface(brepA.Faces[0], Edges_A, domA, revA, (BlendContinuity)(continA), brepB.Faces[0], Edges_B, domB, revB, (BlendContinuity)(continB));

                }

                // These are read after the reassignment, so both outputs report the 0–1 edge
                // domain, not the sub-range chosen by domainA or domainB.
                var SrfA_domain = Edges_A.Domain;
                var SrfB_domain = Edges_B.Domain;

            //Making Output into list and passing data to output
            da.SetDataList(0, breps.ToList());
                da.SetData(1, SrfA_domain);
                da.SetData(2, SrfB_domain);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get => Properties.Resources.BlendSrf;


        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("16A48BCF-1187-4999-929D-428C495376AA"); }
        }
    }
}
