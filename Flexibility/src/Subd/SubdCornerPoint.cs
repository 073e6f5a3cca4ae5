/*
 * Marks as corners those SubD vertices whose control-net points lie closer than a set distance to
 * any of the given points. SolveInstance duplicates the incoming SubD and walks its vertex linked
 * list from the first vertex, tagging matches. It then refreshes the evaluation cache and sector
 * coefficients before output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.Subd
{
    public class SubdCornerPoint : GH_Component
    {
        public SubdCornerPoint()
          : base("SubdCornerPoint", "SubdCornerPt", "Flexibility\n\u000C after you chang Subd for exmple inset Or Bridge Subd SubdCornerPoint to Crease from  tag first SubD To result SubD! ",
              "Flexibility", "Subd")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter(name: "Subd", "S", description: "Subd", GH_ParamAccess.item);
            pManager.AddPointParameter(name: "Points", "pts", description: "Points to crease(Corner it)", GH_ParamAccess.list);
            // The distance is a strict threshold on the gap between a control-net point and an
            // input point; the default is 1000.
            pManager.AddNumberParameter(name: "dist", "d", description: "disttance point to SubD Corner", GH_ParamAccess.item, 1000);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter(name: "Subd", "S", description: "Subd", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            SubD subd = new SubD();
            List<Point3d> pts = new List<Point3d>();
            double dist = 1000;


            da.GetData(0, ref subd);
            // Tags are set on a duplicate, so the SubD held by the upstream component keeps its
            // tags.
            subd = (SubD)subd.Duplicate();
            da.GetDataList(1, pts);
            da.GetData(2, ref dist);

            // Vertices form a linked list, so the loop starts at First and follows Next. The loop
            // counter only limits the walk to Vertices.Count steps.
            SubDVertex vx = subd.Vertices.First;
            for (int i = 0; i < subd.Vertices.Count; i++)
            {
                if (i != 0)
                {
                    vx = vx.Next;
                }
                // With dist 0.5 and a point at the origin, a vertex at (0.3, 0, 0) lies 0.3 away
                // and is tagged. An empty point list tags nothing.
                if (pts.Exists(x => vx.ControlNetPoint.DistanceTo(x) < dist))
                {
                    vx.Tag = SubDVertexTag.Corner;
                }
            }
            // A copy of the input SubD is changed. The cache is cleared and the tags recomputed so
            // the new corner tags affect the limit surface.
            subd.ClearEvaluationCache();
            subd.UpdateAllTagsAndSectorCoefficients();
            SubD finalSubd = subd;

            da.SetData(0, finalSubd);


        }
        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.SubDVertices;
        public override GH_Exposure Exposure => GH_Exposure.dropdown;
        public override Guid ComponentGuid => new Guid("0E9CCF5E-3E7F-4324-9B7F-E51FA8740A30");
    }

}
