using Grasshopper.Kernel;
using System;
using Rhino.Geometry;
using Flexibility.Properties;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using System.Drawing;

namespace Flexibility.Subd
{
    /// <summary>
    /// Moves selected SubD control vertices to new positions, pairing the k-th index with the k-th
    /// point.
    /// </summary>
    public class SubD_Vertex_Transform : GH_Component
    {
        public SubD_Vertex_Transform()
          : base("SubD Vertex Transform", "SubD Vertex Transform",
              "Flexibility\n\f SubD Vertex Transform",
              "Flexibility", "Subd")
        { }

        // Registers all the input parameters for this component.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Subd", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "Pts", "new Position of Points vertex", GH_ParamAccess.list);
            pManager.AddIntegerParameter("index", "indx", "index of Points vertex", GH_ParamAccess.list);

        }

        // Registers all the output parameters for this component.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Subd", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Vertex edits are made on a duplicate of the SubD received from the input.
            SubD subd = new SubD();
            List<Point3d> pts = new List<Point3d>();
            List<int> index = new List<int>();

            da.GetData(0, ref subd);
            subd = (SubD)subd.Duplicate();
            da.GetDataList(1, pts);
            da.GetDataList(2, index);

            // The pts.Count check skips the loop entirely when no points are given, so pts[...]
            // below never indexes an empty list.
            for (int k = 0; k < index.Count && pts.Count > 0; k++)
            {
                // Find looks the vertex up by its id, not by list position; an id with no vertex
                // returns no vertex and is reported as a warning and skipped.
                SubDVertex v = subd.Vertices.Find(index[k]);
                if (v == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No vertex with id " + index[k]);
                    continue;
                }
                // When there are fewer points than indices the last point is reused: 4 indices
                // with 2 points map to points 0, 1, 1, 1.
                v.ControlNetPoint = pts[Math.Min(k, pts.Count - 1)];
            }
            // Cached limit-surface data reflects the old control net and must be cleared after the
            // edits so display and later evaluation use the moved vertices.
            subd.ClearEvaluationCache();

            SubD s = subd;
            da.SetData(0, s);

        }

        public override GH_Exposure Exposure => GH_Exposure.octonary;

        protected override System.Drawing.Bitmap Icon => Resources.SubDVerTransform;

        public override Guid ComponentGuid => new Guid("4AC8FDF3-AE05-45C9-ADAF-56B25C072D83");
    }
}
