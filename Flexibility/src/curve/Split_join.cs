using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Kangaroo2Component.UtilityComponents.MultiPipeMethods;
using Flexibility.Properties;

namespace Flexibility.curve
{
    public class Split_join : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Split_join class.
        /// </summary>
        public Split_join()
          : base("Split join", "Split join",
              "Flexibility\n\fSplit join",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "L", "Lines", GH_ParamAccess.list);
            pManager.AddNumberParameter(" DistanceSplit", " Dist", " DistanceSplit", GH_ParamAccess.item, 2.55);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("Joint", "J", "Joint", GH_ParamAccess.list);
            pManager.AddLineParameter("Lines", "L", "Lines", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            /***************************************/
            List<Line> Lines = new List<Line>();
            double dist = 2.2;
            /***************************************/
            DA.GetDataList(0, Lines);
            DA.GetData(1, ref dist);
            /***************************************/
            HalfEdgeGraph iGraph = new HalfEdgeGraph();
            /***************************************/
            foreach (Line line in Lines)
            {
                // Line ends within 0.001 of each other become the same node in the graph.
                iGraph.AddEdge(line, .001);
            }
            /***************************************/
            List<Line> AP = new List<Line>();
            List<Line> BP = new List<Line>();
            for (int i = 0; i < iGraph.Nodes.Count; i++)
            {
                List < Line > BP0 = new List<Line>();
                Node iNode = iGraph.Nodes[i];
                List<Point3d> AdjacentPositions = iNode.GetNeighbourPositions();
                for (int j = 0; j < AdjacentPositions.Count; j++)
                {
                    Vector3d EDir = AdjacentPositions[j] - iNode.Position;
                    EDir.Unitize();
                    // The Line(point, vector) form makes a stub of length dist from the node
                    // toward each neighbour, so a node of degree d yields d stubs.
                    AP.Add(new Line(iNode.Position, EDir * dist));
                }
            }
            // Stepping by two takes one half-edge per edge, which relies on twin half-edges being
            // stored next to each other.
            for (int i = 0; i < iGraph.HalfEdges.Count; i+=2)
            {
                Line Link = iGraph.HalfEdges[i].GetLine();
                Vector3d dir = iGraph.HalfEdges[i].GetDirection(true);
                dir *= dist;
                // Both ends are pulled in by dist so the member meets the joint stubs. An edge
                // shorter than 2 × dist gives a reversed line.
                Line YK = new Line(Link.From + dir, Link.To - dir);
                BP.Add(YK);
            }
            var joint = AP;
            var lines = BP;
            /***************************************/
            DA.SetDataList(0, joint);
            DA.SetDataList(1, lines);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.SplitJointA;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("FADF8A90-E63A-40DA-BDFF-9918648DE230"); }
        }
    }
}
