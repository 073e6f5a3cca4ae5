using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.curve { public class OffsetPointAvg : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the OffsetPointAvg class.
        /// </summary>
        public OffsetPointAvg()
          : base("Offset Point Avg", "OffsetPtAvg",
              "Flexibility\n\f OffsetPointAvg",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("polyLine", "Ply", "polyLine To Offset", GH_ParamAccess.item);
            pManager.AddNumberParameter("param", "p", "parameter If 0 <p<1 internal Offset if p>1 external ", GH_ParamAccess.item, 0.5);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("AvrageSegment", "A-S", "AvrageSegment", GH_ParamAccess.item);
            pManager.AddCurveParameter("AvrageVertex", "A-V", "AvrageVertex", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;

            var p = 0.5;

            da.GetData(0, ref crv);

            da.GetData(1, ref p);

            var pl = crv.topoly();

            // The offset is centred on the polyline's CenterPoint, which RhinoCommon computes from
            // its segments and weights by segment length.
            var avrageSeg = avg.AvragePointOffset(pl, p,pl.CenterPoint());

            var pls = new List<Point3d>();

            // Every vertex is copied in order, the repeated end of a closed polyline once, so the
            // second result is centred on the vertex average. With unevenly spaced vertices this
            // centre differs from the segment-based one.
            for (int i = 0; i < (pl.IsClosed ? pl.Count - 1 : pl.Count); i++)
            {
                pls.Add(pl[i]);
            }

            // The same parameter p is used with only the centre changed, so the two outputs differ
            // only by centre.
            var AvrageVertex = avg.AvragePointOffset(pl, p, avg.avragepoint(pls));

            da.SetData(0, avrageSeg);
            da.SetData(1, AvrageVertex);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.avrageoffset;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("24CF6FE5-B922-44C7-9237-6DA4054893A2");
    }
}
