/*
 * Builds evenly spaced contour curves across a planar region bounded by closed curves. The region
 * is remeshed into triangles, and vertices lying on the longest joined curve are pinned to 0 while
 * those on every other curve are pinned to 1. Free vertices are then repeatedly replaced by the
 * cotangent-weighted mean of their neighbours. The resulting field is stored in each vertex's
 * texture V coordinate, and level lines are cut through every face, joined per level and output as
 * a tree. BeforeSolveInstance empties the preview lists, prvc fills them during SolveInstance, and
 * ClippingBox and DrawViewportWires read them back, so the preview is rebuilt on every solution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.NodeInCode;
using KPlankton;

namespace Flexibility.curve
{
    public class TweenCloseCurves : GH_Component
    {
        /// <summary>
        /// Working state for one solution: the half-edge mesh, the field value per vertex, the
        /// cached weights and neighbour indices (index j of one matches index j of the other), and
        /// the pinned flags. All of these are replaced at the start of each solve that has input.
        /// </summary>
        KPlanktonMesh pm;
        double[] values;
        double[][] storedweights;
        Int32[][] storedneighbours;
        bool[] fix;
        Mesh meshOut;

        public TweenCloseCurves() : base("TweenCloseCurves", "TweenCurves", "Flexibility\n\f" +
                                                             "Tween between Close Curves thanks @SampleAuthor for share it", "Flexibility", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Curves", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Geometry", "Geo", "Curves", GH_ParamAccess.item);
            pManager.AddNumberParameter("Length", "Length", "Length",GH_ParamAccess.item,0.48 );
            pManager.AddIntegerParameter("iterationsA ", "iterA ", "iterA ", GH_ParamAccess.item, 20);
            pManager.AddIntegerParameter("iterationsB ", "iterB ", "iterations ", GH_ParamAccess.item, 25);
            pManager.AddIntegerParameter("Count ", "Count ", "Count? ", GH_ParamAccess.item, 25);
            // Either Curves or Geometry may be left empty; SolveInstance produces nothing unless
            // at least one is supplied, and Curves takes precedence when both are.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            // Registered after the two optional flags are set, so the input indices 0 to 8 here
            // match the GetData calls in SolveInstance.
            pManager.AddColourParameter("Colors", "colors", "Color List", GH_ParamAccess.list, new List<Color> { Color.Brown, Color.White, Color.YellowGreen });
            pManager.AddBooleanParameter("Mesh Off", "m off", "Mesh off", GH_ParamAccess.item,false );
            pManager.AddIntegerParameter(" Width ", " Width ", " Width ", GH_ParamAccess.item, 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crvs", "Countor Curves", GH_ParamAccess.tree);
            pManager.AddMeshParameter("Mesh","mesh","Mesh", GH_ParamAccess.item);
            pManager.AddCurveParameter("BCurves", "FCrvs", "Base Curves",GH_ParamAccess.list);
        }
        /// <summary>
        /// Preview data: the three lists are parallel, so entry k of each describes one drawn
        /// curve, and _clip grows to enclose every curve passed to prvc.
        /// </summary>
        Rhino.Geometry.BoundingBox _clip;
        readonly List<Rhino.Geometry.Curve> _curves = new List<Rhino.Geometry.Curve>();
        readonly List<System.Drawing.Color> _colors = new List<System.Drawing.Color>();
        readonly List<int> _widths = new List<int>();

        /// <summary>
        /// Runs before each solution, so the preview holds only curves from the current run.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            // Reset BoundingBox.Clip.
            _clip = Rhino.Geometry.BoundingBox.Empty;

            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            GeometryBase Geo=null;
            List<Rhino.Geometry.Curve> curves = new List<Rhino.Geometry.Curve>();
            double len = 0.45;
            int iterA = 20;
            int iterB = 25;
            int count = 25;
            bool CurveContourset = da.GetDataList(0,curves);
            bool Geoset = da.GetData(1,ref Geo);
            da.GetData(2,ref len);
            da.GetData(3,ref iterA);
            da.GetData(4,ref iterB);
            da.GetData(5, ref count);
            List<Color> colors = new List<Color>();

            // The input curves are passed straight through to the BCurves output before any
            // processing.
            da.SetDataList(2, curves);
            bool meshoff= false;
            da.GetDataList(6, colors);
            da.GetData(7,ref meshoff);
            int w = 2;
            da.GetData(8,ref w);
            GeometryBase brep = null;
            Brep[] faces = null;

            if (CurveContourset)
            {
                // Only the first brep returned by CreatePlanarBreps is remeshed.
                faces = Brep.CreatePlanarBreps(curves,DocumentTolerance());
                brep = faces[0];
            }
            else
            {
                if (Geoset)
                {
                    brep = Geo;
                }
            }

            if (Geoset || CurveContourset)
            {
                // The remesher is called with no starting mesh, sharp set to true, no fixed
                // features, target edge length len and iterA iterations. Its first output is read
                // as the mesh and its third as curves, which are converted to NURBS and joined.
                dynamic Morphgeo = trimesh(brep, null, true, null, len, iterA);
                Mesh remesh = (Mesh) Morphgeo[0].AllData()[0];
                List<Rhino.Geometry.Curve> curvelist = new List<Rhino.Geometry.Curve>();
                
                foreach (dynamic obj in Morphgeo[2].AllData())
                {
                    curvelist.Add(obj.ToNurbsCurve());
                }
                
                List<Rhino.Geometry.Curve> curveselect = Rhino.Geometry.Curve.JoinCurves(curvelist).ToList();
                
                // After an ascending sort by length, the longest joined curve becomes top and all
                // remaining curves become bottom.
                curveselect = sort(curveselect);
                
                List<Rhino.Geometry.Curve> top = new List<Rhino.Geometry.Curve>()
                    { curveselect[curveselect.Count - 1] };
                List<Rhino.Geometry.Curve> bottom = curveselect.ToList();
                
                bottom.RemoveAt(curveselect.Count - 1);
                
                DataTree<Point3d> outaxis;
                DataTree<Point3d> outaxis2;
                
                // Only the vertex trees from exploding the curves are used below; the returned
                // segments are discarded.
                explode(top,out outaxis);
                explode(bottom,out outaxis2);
                List<Point3d> top1 = outaxis.AllData();
                List<Point3d> bottom1 = outaxis2.AllData();
 
                pm = remesh.ToKPlanktonMesh();
                int vcount = pm.Vertices.Count;
                storedweights = new double[vcount][];
                storedneighbours = new int[vcount][];

                values = new double[vcount];
                fix = new bool[vcount];
                for (int i = 0; i < vcount; i++)
                {
                    storedweights[i] = cotanWeights(pm, i);
                    storedneighbours[i] = pm.Vertices.GetVertexNeighbours(i);
                    values[i] = 0.5;
                    // A vertex within squared distance 0.001 (about 0.032 units) of any top vertex
                    // is pinned to 0, and one near any bottom vertex is pinned to 1. The bottom
                    // test runs second, so a vertex near both ends up at 1. Unmatched vertices
                    // start at 0.5.
                    for (int j = 0; j < top1.Count; j++)
                    {
                        if (pm.Vertices[i].ToPoint3d().DistanceToSquared(top1[j]) <0.001)
                        {
                            values[i] = 0.0;
                            fix[i] = true;
                        }
                    }

                    for (int j = 0; j < bottom1.Count; j++)
                    {
                        if (pm.Vertices[i].ToPoint3d().DistanceToSquared(bottom1[j]) < 0.001)
                        {
                            values[i] = 1.0;
                            fix[i] = true;
                        }
                    }
                }
                // Texture coordinates are written to a duplicate, leaving the remeshed mesh
                // untouched.
                meshOut = (Mesh) remesh.DuplicateMesh();

                // iteration smooth
                
                for (int step = 0; step < iterB; step++)
                {
                    // Each vertex reads only the previous values array and writes only its own
                    // slot in newValues, so the parallel loop shares no writes. Because each
                    // vertex's weights sum to 1, a free vertex becomes the weighted mean of its
                    // neighbours, and iterB steps spread the pinned 0 and 1 values across the
                    // mesh.
                    double[] newValues = new double[values.Length];

                    Parallel.For(0, pm.Vertices.Count, i =>
                    {
                        if (fix[i])
                        {
                            newValues[i] = values[i];
                        }
                        else
                        {
                            int[] neighbourIDs = storedneighbours[i];
                            double[] weights = storedweights[i];
                            double val = 0.0;
                            for (int j = 0; j < neighbourIDs.Length; j++)
                            {
                                val += (weights[j] * values[neighbourIDs[j]]);
                            }

                            newValues[i] = val;
                        }
                    });

                    values = newValues;
                    
                }
                
                
                for (int i = 0; i < meshOut.Vertices.Count; i++)
                {
                    // The field goes into V while U stays 0; the contour code below reads it back
                    // through the Y component.
                    meshOut.TextureCoordinates.SetTextureCoordinate(i, new Point2f(0.0f, (float) values[i]));
                }
                
                // Make Contour Lines
                Mesh bout = meshOut;
                Mesh M = meshOut;
                List<Rhino.Geometry.Line> B = new List<Rhino.Geometry.Line>();

                var contours = new List<Line>[count];

                var vertexValues = new double[M.Vertices.Count];

                for (var i = 0; i < M.Vertices.Count; i++) vertexValues[i] = M.TextureCoordinates[i].Y;
                var lower = vertexValues.Min();
                var valMax = vertexValues.Max();

                // Levels exclude both extremes: for example, with min 0, max 1 and count 3,
                // stepsize is 0.25 and the levels are 0.25, 0.5 and 0.75.
                var stepsize = (valMax - lower) / (count + 1);

                Parallel.For(0, count, j =>
                {
                    var low = lower + (j + 1) * stepsize;
                    var l = new List<Line>();

                    // Only corners A, B and C are read, so each face is handled as a triangle.
                    for (var i = 0; i < M.Faces.Count; i++)
                    {
                        var a = M.Faces[i].A;
                        var b = M.Faces[i].B;
                        var c = M.Faces[i].C;

                        var vA = M.TextureCoordinates[a].Y - low;
                        var vb = M.TextureCoordinates[b].Y - low;
                        var vc = M.TextureCoordinates[c].Y - low;

                        var pA = M.Vertices.Point3dAt(a);
                        var pb = M.Vertices.Point3dAt(b);
                        var pc = M.Vertices.Point3dAt(c);

                        var ls = new List<Point3d>();

                        // When an edge's shifted values differ in sign, the crossing is
                        // interpolated linearly. For example, with vA = -1 and vb = 3, wt = 3/4,
                        // the point is 0.75·pA + 0.25·pb, and its value 0.75·(-1) + 0.25·3 is 0.
                        if ((vA < 0.0) != (vb < 0.0))
                        {
                            var wt = vb / (vb - vA);
                            var w1 = 1 - wt;
                            ls.Add(wt * pA + w1 * pb);
                        }

                        if ((vA < 0.0) != (vc < 0.0))
                        {
                            var wt = vc / (vc - vA);
                            var w1 = 1 - wt;
                            ls.Add(wt * pA + w1 * pc);
                        }

                        if ((vc < 0.0) != (vb < 0.0))
                        {
                            var wt = vc / (vc - vb);
                            var w1 = 1 - wt;
                            ls.Add(wt * pb + w1 * pc);
                        }

                        // A face contributes a segment only when exactly two of its edges cross
                        // the level; a value exactly equal to the level counts as non-negative.
                        if (2 == ls.Count) l.Add(new Line(ls[0], ls[1]));
                    }
                    contours[j]=l;
                });


                // Segments for level j go into branch {j}. Each branch is then joined with the
                // document tolerance, so each level's pieces merge into longer curves.
                var cv = new DataTree<Line>();
                for (var i = 0; i < count; i++)
                {
                    var p = new Grasshopper.Kernel.Data.GH_Path(i);

                    for (var j = 0; j < contours[i].Count; j++)
                    {
                        cv.Add(contours[i][j], p);
                    }
                }
                
                
                
                var outcurves = new DataTree<Rhino.Geometry.Curve>();

                for (var i = 0; i < cv.BranchCount; i++)
                    outcurves.AddRange(Rhino.Geometry.Curve.JoinCurves(cv.Branch(new Grasshopper.Kernel.Data.GH_Path(i)).ConvertAll(ln => ln.ToNurbsCurve()), DocumentTolerance()).ToList());

                var cp = outcurves;

                da.SetDataTree(0, cp);

                // The mesh is output only when the Mesh Off input is true.
                if(meshoff) da.SetData(1,bout);

                // Selecte Color
                var num = cp.AllData().Count;
                // color[0] is used for the input curves below, and contour curves take color[1]
                // onward because colorID is incremented before each use. Contours are drawn with
                // width w and input curves with width 5.
                var x1 = Remap.Range(num);
                var color = Remap.interpolateColor(colors, x1);

                var colorID = 0;
                foreach (var p in cp.AllData())
                {
                    colorID++;
                    prvc(p, 0, color[colorID],w);
                }
                
                foreach (var c in curves)
                {
                    prvc(c,0,color[0],5);
                    
                }
            }
        }

        /// <summary>
        /// Looks up the remeshing component by name and evaluates it through NodeInCode, passing
        /// the six arguments in this order. Returns the component's output array, or null when no
        /// component with that name is found.
        /// </summary>
        private object trimesh(GeometryBase g, Mesh mesh, bool sharp, List<object> fe, double l, int iter)
        {
            ComponentFunctionInfo tm = Components.FindComponent("Kangaroo2Component.TriRemesh");
            object[] terms = new object[] { g, mesh, sharp, fe, l, iter };
            if (tm != null)
            {
                string[] error;
                object[] result = tm.Evaluate(terms, true, out error);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Evaluates the Explode component on one curve with its flag set to true. As used by
        /// explode, index 0 of the result holds the segments and index 1 holds the vertices.
        /// </summary>
        public static object Explode(Rhino.Geometry.Curve crv, Boolean res)
        {
            ComponentFunctionInfo b = Components.FindComponent("Explode");
            object[] terms= new object[2] {crv, res };
            if (b != null)
            {

                string[] error;
                object[] result = b.Evaluate(terms, true, out error);
                return result;
            }

            return null;
        }
        
        /// <summary>
        /// For the curve at position k in pl, its segments go into branch {k} of the returned tree
        /// and its vertices into branch {k} of Vertices. Explode is evaluated twice per curve, once
        /// for each output.
        /// </summary>
        public static DataTree<Rhino.Geometry.Curve> explode(List<Rhino.Geometry.Curve> pl,out DataTree<Point3d> Vertices)
        {



            DataTree<Rhino.Geometry.Curve> edges = new DataTree<Rhino.Geometry.Curve>();
            int count = 0;
            List<object> ogtypes = new List<object>();
            foreach (Rhino.Geometry.Curve pi in pl)
            {
                ogtypes = ((dynamic)Explode(pi, true))[0].AllData();
                edges.AddRange(ogtypes.ConvertAll(i => (Rhino.Geometry.Curve)i), new Grasshopper.Kernel.Data.GH_Path(count));
                count += 1;
            }

            DataTree<Point3d> Vs = new DataTree<Point3d>();
            count = 0;
            foreach (Rhino.Geometry.Curve pi in pl)
            {
                ogtypes = ((dynamic)Explode(pi, true))[1].AllData();
                Vs.AddRange(ogtypes.ConvertAll(i => (Point3d)i), new Grasshopper.Kernel.Data.GH_Path(count));
                count += 1;
            }

            Vertices = Vs;

            return edges;
            
        }

        /// <summary>
        /// Orders curves by ascending length. The lengths are copied before sorting, so each sorted
        /// length can be mapped back to a curve through its first index in the unsorted copy.
        /// </summary>
        private List<Rhino.Geometry.Curve> sort(List<Rhino.Geometry.Curve> s)
        {
            List<double> doubles = new List<double>();
            List<Rhino.Geometry.Curve> loftcurves=new List<Rhino.Geometry.Curve>();


            foreach (Rhino.Geometry.Curve curve in s)
            {
                doubles.Add(curve.GetLength());
            }
            var length = doubles.ToList();
            doubles.Sort();
            
            foreach (var num in doubles)
            {
                loftcurves.Add(s[length.IndexOf(num)]);
            }

            return loftcurves;
        }
        
        /// <summary>
        /// Returns one weight per neighbour of vertex i, in the order GetVertexNeighbours gives
        /// them. es[j] runs from the vertex to neighbour j, and ess[j] runs from neighbour j to the
        /// next neighbour around the ring. For neighbour j, l is the absolute cotangent of the
        /// angle at the previous neighbour and l2 is the absolute cotangent of the angle at the
        /// next neighbour; both angles lie opposite the edge to neighbour j. Each term is doubled,
        /// and the weights are normalised to sum to 1.
        /// </summary>
        private static double[] cotanWeights(KPlanktonMesh P, int i)
        {
            int[] nbrs = P.Vertices.GetVertexNeighbours(i);
            Point3d me = P.Vertices[i].ToPoint3d();
            int valence = P.Vertices.GetValence(i);
            Point3d[] pts = new Point3d[valence];
            Vector3d[] es = new Vector3d[valence];
            Vector3d[] ess = new Vector3d[valence];
            double[] weights = new double[valence];
            double totWeights = 0.0;
            for (int j = 0; j < valence; j++)
            {
                pts[j] = P.Vertices[nbrs[j]].ToPoint3d();
                es[j] = pts[j] - me;
            }

            for (int j = 0; j < valence; j++)
            {
                ess[j] = pts[(j + 1) % valence] - pts[j];
            }

            // The outgoing half-edges are indexed to match the neighbour order, so halfEdges[j] is
            // the edge to neighbour j.
            int[] halfEdges = P.Vertices.GetHalfedges(i);
            for (int j = 0; j < nbrs.Length; j++)
            {
                int prev = (j + valence - 1) % valence;
                int next = (j + 1) % valence;
                Vector3d aa = Vector3d.CrossProduct(es[prev], ess[prev]);
                double bb = es[prev] * ess[prev];
                double l = System.Math.Abs(bb / aa.Length);
                Vector3d a2 = Vector3d.CrossProduct(es[next], ess[j]);
                double b2 = (es[next] * ess[j]);
                double l2 = System.Math.Abs(b2 / a2.Length);

                // If a side of the edge has no face, as on the mesh boundary, that side's
                // cotangent term is dropped.
                if (P.Halfedges[halfEdges[j]].AdjacentFace == -1)
                {
                    l = 0;
                }

                l2 *= 2;

                if (P.Halfedges[P.Halfedges.GetPairHalfedge(halfEdges[j])].AdjacentFace == -1)
                {
                    l2 = 0;
                }

                l *= 2;
                weights[j] = l + l2;
                totWeights += weights[j];

            }
            // Normalisation makes the weights a mean: for example, raw weights [2, 1, 1] become
            // [0.5, 0.25, 0.25].
            for (int j = 0; j < weights.Length; j++) weights[j] /= totWeights;

            return weights;
        }


        /// <summary>
        /// Splits a curve by the dash pattern chosen by mode and appends each piece to the preview
        /// lists with the given colour and width. Mode 0 gives an empty pattern, so the whole curve
        /// is stored as one piece. The clipping box grows from the full curve, not from the
        /// individual pieces.
        /// </summary>
        private void prvc(Rhino.Geometry.Curve curve,int mode,Color Colour,int Width)
        {
            string pattern = "";
            if (mode == 0)
            {
                pattern = "";
            }
            else if (mode == 1)
            {
                pattern = "0.1 1.0";

            }
            else if (mode == 2) pattern = "1.0";

            else
            {
                pattern="1.0 1.0 0.1 1.0";
            }
            var patternArray = ParseDashPattern(pattern);
            var crvs = ApplyDashPattern(curve, patternArray);

            _clip = Rhino.Geometry.BoundingBox.Union(_clip, curve.GetBoundingBox(false));

            foreach (var c in crvs)
            {
                _curves.Add(c);
                _colors.Add(Colour);
                _widths.Add(Width);
            }
        }
        
        /// <summary>
        /// Splits on single spaces and turns each token into a positive length; for example, "0.1
        /// 1.0" becomes [0.1, 1.0]. A blank string returns null, meaning no dashing, and a
        /// non-numeric or non-positive token throws.
        /// </summary>
        double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;
            var tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0)
                return null;

            // Parse pattern to double values
            var patternArray = new double[tokens.Length];
            for (var i = 0; i < tokens.Length; i++)
            {
                double value;
                if (!double.TryParse(tokens[i], out value))
                    throw new Exception(tokens[i] + " is a not a valid number.");
                if (value <= 0.0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                patternArray[i] = value;
            }

            return patternArray;
        }
        
        /// <summary>
        /// Walks along the curve by arc length, alternating dash and gap lengths taken cyclically
        /// from the pattern. For example, a curve of length 5 with [1.0, 1.0] gives dashes 0–1, 2–3
        /// and 4–5; the next start would be 6, which ends the loop.
        /// </summary>
        IEnumerable<Rhino.Geometry.Curve> ApplyDashPattern(Rhino.Geometry.Curve curve, double[] pattern)
        {
            // Return a single curve without pattern applied.
            if (pattern == null || pattern.Length == 0)
                return new[] {curve};

            var length = curve.GetLength();
            var dashes = new List<Rhino.Geometry.Curve>();

            // Start point of current dash or gap.
            var startLength = 0.0;
            // Index in pattern array. A dash is always followed by a gap and vice versa (separate array values are not necessary).
            var pindex = 0;

            // Add the curve dashes.
            while (true)
            {
                // Add a dash
                var dL = pattern[pindex++];
                // The index wraps after every read, so a pattern of odd length swaps the dash and
                // gap roles on each pass; [1.0] makes every dash and every gap 1.0.
                if (pindex >= pattern.Length)
                    pindex = 0;

                var endLength = startLength + dL;
                // The final dash is clamped to the curve end, so it may be shorter than its
                // pattern value.
                if (endLength > length)
                    endLength = length;

                double a, b;
                curve.LengthParameter(startLength, out a);
                curve.LengthParameter(endLength, out b);

                // A dash that cannot be trimmed is skipped rather than added.
                var d = curve.Trim(a, b);
                if (d != null)
                    dashes.Add(d);

                // Add a gap
                var gL = pattern[pindex++];
                if (pindex >= pattern.Length)
                    pindex = 0;

                startLength = endLength + gL;
                // The loop stops once a gap reaches or passes the curve end, so no dash starts
                // beyond the curve.
                if (startLength >= length)
                    break;
            }

            return dashes;
        }

        /// <summary>
        /// Tells the viewport the extent of the custom preview, so the drawn curves are not
        /// clipped.
        /// </summary>
        public override Rhino.Geometry.BoundingBox ClippingBox
        {
            get { return _clip; }
        }

        /// <summary>
        /// Draws each stored piece with the colour and width at the same index in the parallel
        /// lists.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (var index = 0; index < _curves.Count; index++)
                args.Display.DrawCurve(_curves[index], _colors[index], _widths[index]);
        }


        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.tween_er_icon;


        /// <summary>
        /// This GUID identifies the component in saved definitions; changing it stops existing
        /// files from finding it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F3AA2D3B-AB29-4B3B-A470-C76B0A970112");
    }
}
