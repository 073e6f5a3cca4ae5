/*
 * Builds a Rhino leader annotation from a point list, text and height, and previews it in the
 * viewport. When the bake input is true, it also adds the leader to the active document and
 * outputs the new object's id. The leader is held in a field so SolveInstance, ClippingBox and
 * DrawViewportMeshes share the one built by the latest solve.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Flexibility.Mat
{
    public class leader : GH_Component
    {
        /// <summary>
        /// Replaced on every solve; the preview methods read whatever it last held.
        /// </summary>
        private Leader leaderr;

        public leader()
            : base("leader", "leader", "Flexibility\n\f" + "leader", "Flexibility", "Mat")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The default points form a short bent polyline, so the component shows a leader even
            // with no points wired.
            pManager.AddPointParameter("Points", "Pts", "points", GH_ParamAccess.list, new List<Point3d>
            {
                new Point3d(-0.3659373727, 0.172, 0.0),
                new Point3d(1.142, 0.172, 0.0),
                new Point3d(1.5111097398, 0.5411097398, 0.0),
                new Point3d(1.8491097398, 0.5411097398, 0.0)
            });
            pManager.AddTextParameter("Text", "text", "text", GH_ParamAccess.item, "your Text");
            pManager.AddNumberParameter("height", "h", "height", GH_ParamAccess.item, 2.55);
            pManager.AddBooleanParameter("bake", "bake", "bake", GH_ParamAccess.item, false);
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Out", "Out", "Out Bake", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
              RhinoDoc doc = RhinoDoc.ActiveDoc;
            List<Point3d> list = new List<Point3d>();
            string text = "";
            double height = 2.55;
            bool bake = false;
            da.GetDataList(0, list);
            da.GetData(1, ref text);
            da.GetData(2, ref height);
            da.GetData(3, ref bake);
            Guid value;
                        value = new Guid();


            // Uses the WorldXY plane and the document's first dimension style, and takes the
            // points in order as the leader's polyline vertices.
            leaderr = Leader.CreateWithRichText(text, Plane.WorldXY, doc.DimStyles[0], list.ToArray());
            leaderr.TextHeight = height;
            // Baking adds a new object on every solve while this is true, so each recompute
            // creates another leader in the document.
            if (bake)
            {
                value = doc.Objects.AddLeader(leaderr);
                da.SetData(0, value);
            }
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                return leaderr.GetBoundingBox(true);
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            args.Display.DrawAnnotation(leaderr, Color.White);
        }

        protected override Bitmap Icon => Flexibility.Properties.Resources.leader;

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("AB05AECA-F70B-4CF1-8D0D-E393133AB371");
            }
        }
    }
}
