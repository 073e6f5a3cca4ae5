using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Rhino.NodeInCode;
namespace Flexibility.Gh.Subd
{

    /// <summary>
    /// Grasshopper component that tags as Corner every SubD vertex whose control point lies within
    /// the given distance of any input point.
    /// </summary>
    public class SubdCornerPoint : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SubdCornerPoint()
          : base("SubdCornerPoint", "SubdCornerPt",
            "Flexibility.Gh\n\u000C after you chang Subd for exmple inset Or Bridge Subd SubdCornerPoint to Crease from  tag first SubD To result SubD! ", "Flexibility.Gh", "Subd")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "pts", "Points to crease(Corner it)", GH_ParamAccess.list);
            // The default distance of 1000 is large enough to tag most vertices of a normal-sized
            // model, so small values are needed for selective tagging.
            pManager.AddNumberParameter("dist", "d", "disttance point to SubD Corner", GH_ParamAccess.item,1000);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "Subd", "Subd", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            SubD A = new SubD(); List<Point3d> Pts = new List<Point3d>(); double d = 1000;
            da.GetData(0, ref A); da.GetDataList(1, Pts); da.GetData(2, ref d);
            A = (SubD)A.Duplicate();

            // SubD vertices form a linked list, so they are walked with Next, not indexed; the
            // first pass uses First.
            var ver = A.Vertices.First;  
            for (int i = 0; i < A.Vertices.Count; i++)
            {
                if (i != 0) { ver = ver.Next; }
                // Strict less-than: a vertex exactly at distance d is not tagged, and an empty
                // point list tags nothing.
                if (Pts.Exists(x => ver.ControlNetPoint.DistanceTo(x) < d))
                {
                    ver.Tag = Rhino.Geometry.SubDVertexTag.Corner; 
                }
            }

            // The cached surface and sector coefficients have to be rebuilt after the tags change,
            // or evaluation would still show the old smooth vertices.
            A.ClearEvaluationCache();
            A.UpdateAllTagsAndSectorCoefficients();
            SubD cLv2 = A;
            da.SetData(0, cLv2);

        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDVertices;
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("0E9CCF5E-3E7F-4324-9B7F-E51FA8740A30");
    }
}
