/*
 * Finds a curve's lowest and highest points along a chosen direction, lists every extreme found,
 * and builds a rectangle bounding the curve in a plane fitted to it. SolveInstance checks the
 * inputs, hands a duplicate of the curve to the nested reg helpers, sets the outputs, then queues
 * Min and Max labels in four parallel lists. BeforeSolveInstance empties those lists once per
 * solution, so labels from every curve processed in that solution collect there. ClippingBox and
 * DrawViewportWires read the lists for the viewport, and Bake writes the current curve's labels
 * into the active Rhino document as text.
 */
using System;

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Flexibility.Properties;

using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rec = Rhino.Geometry.Rectangle3d;

namespace Flexibility.curve
{

    public class Extremes_ : GH_Component
    {
        // Lists to hold geometry for drawing
        private readonly List<string> _text = new List<string>();
        /// <summary>
        /// The four lists are parallel: index i of each describes one label, so entries must always
        /// be added to all four together.
        /// </summary>
        private readonly List<Point3d> _point = new List<Point3d>();
        private readonly List<double> _size = new List<double>();
        private readonly List<Color> _color = new List<Color>();

        public Extremes_() : base("Extremes+", "Extremes+",
        "Flexibility\nExtremes (X-tremez)\r\nFind the extremes (highest and lowest points)\r\non a curve.", "Flexibility", "Curve") { }


      
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "A Curve", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "Vect", "Direction Vector", GH_ParamAccess.item, Vector3d.YAxis);
            pManager.AddNumberParameter("TextSize", "Size", "Preview and Bake Text Size", GH_ParamAccess.item, 14.0);
            pManager.AddColourParameter("Color", "Col", "Preview and Bake Color", GH_ParamAccess.item, System.Drawing.Color.Black);
            pManager.AddBooleanParameter("Bake", "Bake", "Bake text labels into Rhino document", GH_ParamAccess.item, false);
          
            pManager[2].Optional=true;
            pManager[3].Optional=true;
            pManager[4].Optional=true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {   
            pManager.AddPointParameter("Max", "Max", "Maximum point along vector", GH_ParamAccess.item);
            pManager.AddPointParameter("Min", "Min", "Minimum point along vector", GH_ParamAccess.item);
            pManager.AddPointParameter("Extremes", "Extremes", "All extreme points", GH_ParamAccess.list);
            pManager.AddCurveParameter("bbx", "bbx", "Bounding Box Curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// Runs once before all iterations of a solution; clearing here keeps labels from earlier
        /// solutions out of the preview.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
          
            _text.Clear();
            _point.Clear();
            _size.Clear();
            _color.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            
            // Input holders
            Curve curve = null;
            Vector3d vecLegth = Vector3d.Zero;
            double textSize = 14.0;
            System.Drawing.Color textColor = System.Drawing.Color.Black;  
            bool bake = false;

            // data gathering
            if (!da.GetData(0, ref curve) || curve == null || !curve.IsValid) return;
            da.GetData(1, ref vecLegth);
            da.GetData(2, ref textSize);
            da.GetData(3, ref textColor);
            da.GetData(4, ref bake);

            // check validity
            if (!vecLegth.IsValid || vecLegth.IsZero) return;

            // Start doing things with those datas
            Curve reg = curve.DuplicateCurve();
            // The local variable reg hides the nested class reg, so the helpers below are called
            // through Extremes_.reg. The duplicate matters because bbx resets the domain of the
            // curve it receives.
            Point3d min, max;
            List<Point3d> allextithem;

            // Here we go
            Extremes_.reg.GetAccurateExtremes(reg, vecLegth, out min, out max , out allextithem);    

            // bbx boundingbox curve
            Curve bbx = Extremes_.reg.bbx(reg);

            // Set outputs
            da.SetData(0, max);
            da.SetData(1, min);
            da.SetDataList(2, allextithem);
            da.SetData(3, bbx);

            // Preview 
            double textSi = textSize > 0.001 ? textSize : 14.0;   
            // Empty or fully transparent colours fall back to black, just as sizes of 0.001 or
            // less fall back to 14.
            System.Drawing.Color textC = (textColor.IsEmpty || textColor.A == 0) ? System.Drawing.Color.Black : textColor;
            // first marks where this solve's labels begin, so baking below handles only them and
            // not labels from earlier curves in the same solution.
            int first = _text.Count;
            // Min and max stay Unset when no extreme parameters were found, and then get no label.
            if (min.IsValid)
            {
                _text.Add("Min");
                _point.Add(min);
                _size.Add(textSi);
                _color.Add(textC);
            }
            if (max.IsValid)
            {
                _text.Add("Max");
                _point.Add(max);
                _size.Add(textSi);
                _color.Add(textC);
            }
           

            // Bake text
            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
            // While Bake is true, every solve adds another set of text objects; each lies on a
            // plane whose normal is the direction vector, with height textSi in model units.
            if (bake && doc != null)
            {
                ObjectAttributes attr = new ObjectAttributes();
                attr.ColorSource = ObjectColorSource.ColorFromObject;
                attr.ObjectColor = textC;

                for (int i = first; i < _text.Count; i++)
                {
                   Plane pl = new Plane(_point[i], vecLegth);
                   TextEntity ent = TextEntity.Create(_text[i], pl, doc.DimStyles.Current, false, 0.0, 0.0);
                   if (ent != null)
                   {
                     ent.TextHeight = textSi;
                     doc.Objects.AddText(ent, attr);
                   }
                }
               

            }

          
        }
        #region reg
        /// <summary>
        /// Static helpers called by SolveInstance; bbx changes the domain of the curve passed to
        /// it.
        /// </summary>
        public static class reg
        {
            public static void GetAccurateExtremes(Curve curve, Vector3d vec, out Point3d minPt, out Point3d maxPt, out List<Point3d> allExtremes)
            {
                // inisialize out put 
                minPt = Point3d.Unset;
                maxPt = Point3d.Unset;
                allExtremes = new List<Point3d>();

                // check validity
                if (!(curve != null && curve.IsValid && vec.IsValid) || vec.IsZero) return;

                Vector3d uVec = vec;
                uVec.Unitize();

                // Collect parameters from two sources:
                // (a) analytic extremes along direction 
                // (b) curve endpoints 
              
                List<double> _params = new List<double>();
                // ExtremeParameters gives the curve parameters where the curve is extreme along
                // uVec.
                double[] tExtrem = curve.ExtremeParameters(uVec);
                if (tExtrem != null) _params.AddRange(tExtrem);
              
                // Endpoints of an open curve can be the extremes without being turning points, so
                // both domain ends are added; a closed curve has no such ends.
                if (!curve.IsClosed)
                {
                   _params.Add(curve.Domain.Min);
                   _params.Add(curve.Domain.Max);
                }
              
                // With nothing to score, the outputs stay Unset and empty.
                if (_params.Count == 0) return;

                // Evaluate points and dot product score
                var scored = _params
                    .Select(t =>
                    {
                        Point3d pt = curve.PointAt(t);
                        // Score is the dot product of the point with the unit vector, its position
                        // along the direction. Example: with uVec (0,1,0), points (0,3,0),
                        // (1,-2,0) and (4,5,0) score 3, -2 and 5, so min is (1,-2,0) and max is
                        // (4,5,0).
                        double score = pt.X * uVec.X + pt.Y * uVec.Y + pt.Z * uVec.Z;
                        return new { Point = pt, Score = score };
                    })
                    .OrderBy(x => x.Score)
                    .ToList();

                // Min and Max
                minPt = scored.First().Point;
                maxPt = scored.Last().Point;

                // All unique extremes sorted along vector
                List<Point3d> points = scored.Select(x => x.Point).ToList();
                // Points within 0.0001 of each other count as one, which removes repeats such as
                // an endpoint that is also an analytic extreme.
                allExtremes = Point3d.CullDuplicates(points, 0.0001).ToList();

            }

            public static Curve bbx(Curve curve)
            {
                if (curve == null || !curve.IsValid) return null;

                // Setting the domain to 0 to 1 lets the fixed parameters 0, 0.5 and 0.98 sample
                // the start, middle and near end.
                Interval iv = new Interval(0.0,1.0);
                curve.Domain = iv;

                Plane plane = new Plane(curve.PointAt(0.0),curve.PointAt(0.5),curve.PointAt(0.98));
                // Collinear samples give an invalid plane; the curve's own plane is then tried,
                // and WorldXY is the last fallback.
                if (!plane.IsValid && !curve.TryGetPlane(out plane)) plane = Plane.WorldXY;
                // The box is measured in plane coordinates, so its corners are too; the transform
                // below maps them back to world space.
                BoundingBox bbx = curve.GetBoundingBox(plane);

                List<Point3d> pts = bbx.GetCorners().ToList();
                if (pts.Count < 4)  return null;

                // The first four corners form the box face at the plane's lowest Z, which bounds a
                // curve lying in the plane; adding the first corner again closes the polyline.
                pts.RemoveRange(4 ,4); //Remove pts[4,5,6,7]
                pts.Add(pts[0]);
                
                Polyline pLine = new Polyline(pts);
                Curve crv = pLine.ToNurbsCurve();
   
                crv.Transform(Transform.PlaneToPlane(Plane.WorldXY, plane));
             return crv;
            }

        }
        #endregion

        // Clipping for preview so it doesn't get cut off
        public override BoundingBox ClippingBox
        {
            get
            {
                // Inflating by 2 units keeps labels near the box edge from being clipped; with no
                // labels there is nothing to include.
                if (_point.Count == 0) return BoundingBox.Empty;
                var box = new BoundingBox(_point);
                box.Inflate(2.0); 
                return box;
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            if (_text.Count == 0) return;

            Plane plane;
            // The far clipping plane is parallel to the screen, so text drawn on it faces the
            // viewer.
            args.Viewport.GetFrustumFarPlane(out plane);

            for (int i = 0; i < _text.Count; i++)
            {
                string txt = _text[i];
                double sz = _size[i];
                Point3d pos = _point[i];
                Color col = _color[i];

                plane.Origin = pos;

                double pxPerUnit;
                Rhino.Display.RhinoViewport vp = args.Viewport;
                // pxPerUnit is screen pixels per world unit at the label; dividing turns the size
                // from pixels into world units so the label keeps a steady screen size. Example:
                // size 14 at 7 pixels per unit draws text 2 units tall.
                vp.GetWorldToScreenScale(pos, out pxPerUnit);

                if (pxPerUnit > 0) sz /= pxPerUnit;

                var text3d = new Rhino.Display.Text3d(txt, plane, sz);
                args.Display.Draw3dText(text3d, col);
                // Text3d holds display resources, so it is disposed right after drawing.
                text3d.Dispose();
            }
               
        }
        protected override System.Drawing.Bitmap Icon => Resources.extrime;
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Fixed identifier by which Grasshopper recognises this component in saved definitions.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("737B0867-DF2F-4CE5-8C55-3B1BE0854875"); }
        }
    }
}
