/*
 * Takes a tree of points and a set of attractor curves. It snaps each point that lies inside
 * exactly one curve onto the nearest other point, can move points toward the curves' centroids,
 * and rebuilds one degree-3 curve per branch. SolveInstance unwraps the input tree and runs
 * matrix.Clude (sequential) or matrix.CludeP (PLINQ classification) on the tree as given. When
 * FLIPMATRIX is on, it runs the same routine a second time on a transposed copy. Each run flattens
 * the tree, classifies with ptinCurves, pulls with pullpoint, moves with move, re-splits with
 * PatitionList and de-duplicates. It then divides a polyline through each branch into the control
 * points of the output curve. The two menu flags are the only state kept between solutions; Write
 * and Read store them in the document, and UpdateMessage shows them under the component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using System.Threading.Tasks;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using static Rhino.RhinoDoc;
using Rhino.Geometry.Intersect;
using Grasshopper.Kernel;

namespace Flexibility.curve
{
    public class forcePoint : GH_Component
    {
        /// <summary>
        /// Registers the component with its name, nickname and description under the Flexibility
        /// tab and the Curve panel.
        /// </summary>
        public forcePoint()
          : base("forcePoint", "forcePoint", "Flexibility\n\f forcePoint", "Flexibility", "Curve")
        {
        }
        /// <summary>
        /// Defaults to true, so a newly placed component also runs the transposed pass and fills
        /// outputs 2 and 3 from it.
        /// </summary>
        private bool _FLIPMATRIX = true;
        public bool FLIPMATRIX
        {
            get { return _FLIPMATRIX; }
            // Every assignment, whether from the menu or from Read, goes through here, so the
            // message under the component always matches the flag.
            set
            {
                _FLIPMATRIX = value;
                UpdateMessage();
            }
        }
        private bool _Parallel = false;
        public bool Parallel
        {
            get { return _Parallel; }
            set
            {
                _Parallel = value;
                UpdateMessage();

            }
        }
        /// <summary>
        /// Builds a two-line label from both flags; it has to run after either flag changes, which
        /// both setters do.
        /// </summary>
        private void UpdateMessage()
        {
            string message = "Flip Matrix: " + (FLIPMATRIX ? "Yes" : "No");
            base.Message = message + "   \n\fParallel " + (Parallel ? "Yes" : "No");
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Assigns through the properties rather than the fields, so the message is refreshed
            // after loading. The key strings must match the ones used in Write.
            FLIPMATRIX = reader.GetBoolean("FLIPMATRIX");
            Parallel = reader.GetBoolean("Parallel");

            return base.Read(reader);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Stores both flags next to the base component data, so a saved definition reopens in
            // the same mode.
            writer.SetBoolean("FLIPMATRIX", FLIPMATRIX);
            writer.SetBoolean("Parallel", Parallel);
            return base.Write(writer);
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendSeparator(menu);
            // Clicking inverts the flag and expires the solution with recompute, so the outputs
            // switch mode at once.
            ToolStripMenuItem FLIPMATRIXItem = new ToolStripMenuItem("FLIPMATRIX", null, (sender, e) =>
            {
                FLIPMATRIX = !FLIPMATRIX;
                this.ExpireSolution(true);
            })
            {
                // The item is green when the flag is on and violet-red when it is off.
                Checked = FLIPMATRIX,
                BackColor = FLIPMATRIX ? Color.LightGreen : Color.MediumVioletRed
            };
            // Hovering turns the item orange; leaving reads the flag again so the colour matches
            // its current value.
            FLIPMATRIXItem.MouseEnter += (sender, e) => FLIPMATRIXItem.BackColor = Color.Orange;
            FLIPMATRIXItem.MouseLeave += (sender, e) => FLIPMATRIXItem.BackColor = FLIPMATRIX ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(FLIPMATRIXItem);
            ToolStripMenuItem ParallelItem = new ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                Parallel = !Parallel;
                this.ExpireSolution(true);
            })
            {
                Checked = Parallel,
                BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed
            };
            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = Color.Orange;
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(ParallelItem);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access keeps the branch structure, because each branch becomes one output
            // curve, or one column after transposing.
            pManager.AddPointParameter("Points", "Pts", "لیست نقاط ورودی", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Attractor Curves", "Attr", "منحنی‌های جذب کننده", GH_ParamAccess.list);
            // Amplitude i belongs to attractor curve i; attractors beyond the end of the list
            // reuse the last amplitude (see move). The default 0.0 leaves points in place.
            pManager.AddNumberParameter("Amplitudes", "Amp", "لیست دامنه‌های هر نقطه در برخورد با منحنی جذب کننده", GH_ParamAccess.list, 0.0);
            // Chooses which points move. Values below 2 move the pulled inner points, and 0 or 2
            // move every point of every branch. So 0 moves inner points twice, 1 moves only inner
            // points, 2 moves all points once, and 3 or more moves nothing.
            pManager.AddIntegerParameter("All Points", "All", "0<All<2تعداد تمام نقاط", GH_ParamAccess.item, 1);
            // Segment count passed to DivideByCount for each branch polyline; the default is 8.
            pManager.AddIntegerParameter("Divide", "Divide", "تعداد تقسیمات برای هر نقطه", GH_ParamAccess.item, 8);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Point tree of the untransposed pass after pulling, moving and de-duplication, with
            // paths renumbered {0}, {1} and so on.
            pManager.AddPointParameter("Point Array", "PtsOut", "آرایه نقاط خروجی بعد از پردازش", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Curves", "CurvesOut", "منحنی‌های تغییر یافته", GH_ParamAccess.list);
            // Holds the same curves as output 1 when FLIPMATRIX is off.
            pManager.AddCurveParameter("Flipped Curves", "FlipCurves", "منحنی‌های معکوس شده", GH_ParamAccess.list);
            // Stays an empty tree when FLIPMATRIX is off.
            pManager.AddPointParameter("Flipped Points", "FlipPts", "نقاط معکوس شده", GH_ParamAccess.tree);
            // Inner points of the untransposed pass after pulling and, when All is below 2, after
            // moving.
            pManager.AddPointParameter("Inner Points", "INER", "نقاط داخلی بعد از اعمال پردازش‌ها", GH_ParamAccess.list);
        }
        /// <summary>
        /// Writes the sending parameter to the Rhino command line when its preview expires.
        /// </summary>
        private void OnPreviewExpired(object sender, EventArgs e)
        {
            RhinoApp.WriteLine("Preview expired for: " + sender.ToString());
        }
        public static class matrix
        {
            /// <summary>
            /// Transposes the tree: item i of every branch goes to path {0,i}. For example,
            /// branches [A,B,C] and [D,E] give {0,0}=[A,D], {0,1}=[B,E] and {0,2}=[C].
            /// </summary>
            public static DataTree<Point3d> flipmatrix(DataTree<Point3d> Data)
            {
                DataTree<Point3d> originalDataTree = Data;

                DataTree<Point3d> flippedDataTree = new DataTree<Point3d>();

                int branchCount = originalDataTree.Paths.Count;
                List<int> branchCounts = new List<int>();
                for (int i = 0; i < branchCount; i++)
                {
                    branchCounts.Add(originalDataTree.Branches[i].Count);
                }
                // Sorting is only used to read the longest branch length from the last slot.
                branchCounts.Sort();
                int maxCount = branchCounts[branchCounts.Count - 1];

                for (int i = 0; i < maxCount; i++)
                {
                    for (int j = 0; j < branchCount; j++)
                    {
                        List<Point3d> branch = new List<Point3d>(originalDataTree.Branches[j]);
                        // Shorter branches have no item at this position and are skipped, so a
                        // ragged tree gives shorter columns instead of gaps.
                        if (branch.Count < i + 1) { continue; }
                        flippedDataTree.Add(branch[i], new GH_Path(0, i));
                    }
                }

                return flippedDataTree;
            }

            /// <summary>
            /// Returns 2 when the point is inside exactly one curve, 0 when it lies on exactly one
            /// curve, and 1 when it is outside every curve. It returns 3 when two or more curves
            /// report it inside or on, or when the curve list is empty.
            /// </summary>
            public static int ptinCurves(List<Curve> crv, Point3d pts, double tol)
            {
                List<PointContainment> ckin = new List<PointContainment>();
                List<PointContainment> clip = new List<PointContainment>();
                List<int> cr = new List<int>();

                foreach (Curve curve in crv)
                {
                    // The fractions are read off each curve's own domain, so the caller's curves,
                    // which the parallel version shares between threads, are only read.
                    Interval domain = curve.Domain;
                    // The plane passes through the points at fractions 0, 0.25 and 0.75 of the
                    // curve's domain, which for a planar closed curve is the curve's own plane.
                    // Contains needs this plane to decide the side.
                    Plane plane = new Plane(curve.PointAt(domain.ParameterAt(0.0)), curve.PointAt(domain.ParameterAt(0.25)), curve.PointAt(domain.ParameterAt(0.75)));
                    PointContainment crvpt = curve.Contains(pts, plane, tol);
                    ckin.Add(crvpt);
                }

                // ix counts curves that were neither Inside nor Coincident. A 1 (outside) is
                // recorded only when the last curve is reached and every curve before it was also
                // outside.
                int ix = 0;
                foreach (PointContainment ci in ckin)
                {
                    if (ci == PointContainment.Inside)
                    {
                        clip.Add(ci);
                        cr.Add(2);
                    }
                    else if (ci == PointContainment.Coincident)
                    {
                        clip.Add(ci);
                        cr.Add(0);
                    }
                    else
                    {
                        if (ix == ckin.Count - 1)
                        {
                            clip.Add(ci);
                            cr.Add(1);
                            break;
                        }
                        ix++;
                    }
                }
                int val;
                // For example, with three curves reporting Outside, Inside, Outside, the loop
                // records only the Inside, so clip.Count is 1 and the result is 2. With Inside,
                // Inside, Outside, clip.Count is 2 and the result is 3.
                if (clip.Count == 1)
                {
                    val = cr[0];
                }
                else
                {
                    val = 3;
                }
                return val;
            }

            
            /// <summary>
            /// For each point in pts, returns the nearest point of pt by straight distance. The
            /// result has the same length and order as pts.
            /// </summary>
            public static List<Point3d> pullpoint(List<Point3d> pts, List<Point3d> pt)
            {
                List<Point3d> cp = new List<Point3d>(pts.Count);

                for (int i = 0; i < pts.Count; i++)
                {
                    // Pre-filling lets each parallel iteration write only its own index, so the
                    // list is never resized from several threads.
                    cp.Add(Point3d.Unset);
                }

                System.Threading.Tasks.Parallel.For(0, pts.Count, i =>
                {
                    Point3d ptmove = pts[i];
                    double closestDist = double.MaxValue;
                    Point3d closestPoint = Point3d.Unset;

                    foreach (Point3d ptt in pt)
                    {
                        double dist = ptmove.DistanceTo(ptt);
                        // The strict comparison keeps the first of equally near candidates. When
                        // pt is empty, the slot stays Point3d.Unset.
                        if (dist < closestDist)
                        {
                            closestDist = dist;
                            closestPoint = ptt;
                        }
                    }
                    cp[i] = closestPoint;

                });

                return cp;

            }

            /// <summary>
            /// Cuts list into consecutive branches sized by Partition, repeating the pattern while
            /// the items last and putting any leftover into one final branch. For example, 10 items
            /// with Partition [3,3] give sizes [3,3,3,1]; 6 items give [3,3].
            /// </summary>
            public static DataTree<Point3d> PatitionList(
            List<Point3d> list, List<int> Partition, out List<int> Part)
            {

                // Generate the sizes for each partition branch
                List<int> BranchSize = new List<int>();

                int a = 0;
                int b = 0;
                {
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (b > list.Count) break;
                        foreach (int i in Partition)
                        {
                            a += i;
                            // If this size would run past the end, it is taken back, and b is set
                            // above list.Count so the outer loop stops on its next pass.
                            if (a > list.Count) { b = a; a -= i; break; }

                            BranchSize.Add(i);
                        }

                    }
                }
                int remainder = a - list.Count;
                // A shortfall (a smaller than list.Count) becomes one last branch holding the
                // remaining items; an exact fit adds nothing.
                if (remainder < 0) BranchSize.Add(Math.Abs(remainder));

                //Output List
                Part = BranchSize;

                // Generate partitions
                DataTree<Point3d> partitionList =
                  new DataTree<Point3d>(); ;
                a = 0;
                int m = 0;
                foreach (int i in BranchSize)
                {
                    // Branch m takes the next i items in order, so the sizes in BranchSize must
                    // add up to no more than list.Count, which the loop above ensures.
                    partitionList.AddRange(list.GetRange(a, i), new GH_Path(m));
                    a += i;
                    m++;
                }

                // Output tree
                return partitionList;
            }

            /// <summary>
            /// For each point, finds the nearest attractor and translates the point along the
            /// vector to it, scaled by that attractor's amplitude. The output has the same length
            /// and order as points.
            /// </summary>
            public static List<Point3d> move(List<Point3d> points, List<Point3d> attractors, List<double> amp)
            {
                List<Point3d> pointss = new List<Point3d>();
                foreach (Point3d point in points)
                {
                    List<double> distancss = new List<double>();
                    foreach (Point3d attr in attractors)
                    {
                        distancss.Add(point.DistanceTo(attr));
                    }

                    // IndexOf of the minimum picks the first attractor when two are equally near.
                    int closestindex = distancss.IndexOf(distancss.Min());
                    Point3d closestpt = attractors[closestindex];
                    // Clamping to the last amplitude lets a single amplitude serve every
                    // attractor.
                    int ampindex = Math.Min(closestindex, amp.Count - 1);
                    double moveamp = amp[ampindex];
                    // For example, a point at (0,0,0), a nearest attractor at (10,0,0) and
                    // amplitude 0.5 give the translation (5,0,0). An amplitude of 1 gives the
                    // whole distance and 0 gives no movement.
                    Vector3d vector = new Vector3d(closestpt - point) * (double)moveamp;
                    Transform transform = Transform.Translation(vector);
                    point.Transform(transform);
                    pointss.Add(point);

                }
                return pointss;
            }

            /// <summary>
            /// Drops points whose coordinates equal an earlier point exactly and returns the
            /// contents of the HashSet. Points that differ by any amount, however small, are all
            /// kept.
            /// </summary>
            public static List<Point3d> removeDuplicate(List<Point3d> pointList)
            {
                string count= pointList.Count.ToString();
                // تبدیل لیست به یک ساختار داده‌ای یکتا
                HashSet<Point3d> uniqueValues = new HashSet<Point3d>();
                List<Point3d> points = new List<Point3d>();

                foreach (var item in pointList)
                {
                    // بررسی وجود آیتم در ساختار داده‌ای یکتا
                    if (!uniqueValues.Contains(item))
                    {
                        uniqueValues.Add(item);
                        points.Add(item);
                    }
                }
                return uniqueValues.ToList();
            }

            /// <summary>
            /// PLINQ variant of Clude. Only the inside test runs in parallel; the curves are built
            /// only for branches whose polyline can be divided.
            /// </summary>
            public static List<Curve> CludeP(DataTree<Point3d> ptss, List<Curve> attr, List<double> amp, int all, int divide, bool flipmatrix, out DataTree<Point3d> PointArray, out List<Point3d> r)
            {
                // Reassigns only the local parameter, so the caller's tree is unchanged and a
                // second call gets the original input.
                if (flipmatrix) ptss = matrix.flipmatrix(ptss);

                List<Point3d> Allpoints_ = ptss.AllData();
                List<Point3d> attrpoints = new List<Point3d>();
                // Each attractor curve is reduced to its area centroid, which is the target that
                // move pulls points toward.
                attrpoints = attr.ConvertAll(i => AreaMassProperties.Compute(i).Centroid);

                List<Point3d> pointsIn = new List<Point3d>();
                r = new List<Point3d>();

                List<Point3d> pointsOut = new List<Point3d>();

                List<int> pointsInIndex = new List<int>();
                List<int> pointsOutIndex = new List<int>();


                // Every item carries its original index, so placing it into paton does not depend
                // on the order in which PLINQ returns the results.
                var pointsWithIndexCalculations = Allpoints_
                     .AsParallel()
                     .Select((pt, index) => new
                     {
                         Point = pt,
                         Index = index,
                         IsInner = ptinCurves(attr, pt, 0.0001) == 2
                     })
                     .ToList();
                foreach (var item in pointsWithIndexCalculations)
                {
                    if (item.IsInner)
                    {
                        pointsIn.Add(item.Point);
                        pointsInIndex.Add(item.Index);
                    }
                    else
                    {
                        pointsOut.Add(item.Point);
                        pointsOutIndex.Add(item.Index);
                    }
                }





                // Each inner point is replaced by the nearest point that is not inner. That
                // usually produces duplicates, which removeDuplicate collapses later.
                r = pullpoint(pointsIn, pointsOut);

                // All values 0 and 1 move the pulled inner points here.
                if (all < 2) r = move(r, attrpoints, amp);

                // pointsIn and pointsOut together cover every index, so every slot is filled and
                // each point goes back to its flattened position.
                Point3d[] paton = new Point3d[Allpoints_.Count];

                for (int i = 0; i < r.Count; i++)
                {
                    paton[pointsInIndex[i]] = r[i];
                }
                for (int i = 0; i < pointsOut.Count; i++)
                {
                    paton[pointsOutIndex[i]] = pointsOut[i];
                }

                // The sizes come from the tree after any transposing, so they add up to the
                // flattened count. PatitionList therefore rebuilds exactly these branches, with
                // paths renumbered {0}, {1} and so on.
                List<int> branchcount = new List<int>();
                for (int i = 0; i < ptss.BranchCount; i++)
                    branchcount.Add(ptss.Branch(i).Count);

                DataTree<Point3d> tree = PatitionList(paton.ToList(), branchcount, out List<int> pn);

                //***moving points***
                if (all == 0 || all == 2)
                {
                    // All values 0 and 2 move every point of each branch toward its nearest
                    // attractor centroid, which includes inner points that were already moved.
                    DataTree<Point3d> mvTree = new DataTree<Point3d>();
                    for (int i = 0; i < tree.BranchCount; i++)
                    {
                        var btr = move(tree.Branch(new GH_Path(i)), attrpoints, amp);
                        mvTree.AddRange(btr, new GH_Path(i));
                    }
                    tree = mvTree;

                }
                //***moving***
                var newpoints = new DataTree<Point3d>();
                List<Curve> listcircle = new List<Curve>();

                for (int i = 0; i < tree.BranchCount; i++)
                {

                    // Inner points pulled onto the same neighbour now coincide exactly and are
                    // reduced to one before the polyline is built.
                    List<Point3d> list = removeDuplicate(tree.Branch(new GH_Path(i)));

                    newpoints.AddRange(list, new GH_Path(i));
                    // The polyline joins the branch's remaining points in list order.
                    NurbsCurve curve = new Polyline(list).ToNurbsCurve();

                    // With ends included, dividing an open curve into 8 segments gives 9
                    // parameters; a null result means the division failed.
                    var ptt = curve.DivideByCount(divide, true);

                    if (ptt != null)
                    {
                        var pttl = ptt.ToList();

                        // The division points become the control points of a degree-3 curve, so
                        // the result smooths the polyline and does not pass through every point.
                        listcircle.Add(Curve.CreateControlPointCurve(pttl.ConvertAll(t => curve.PointAt(t)), 3));
                    }

                }

                PointArray = newpoints;
                return listcircle;
            }

            /// <summary>
            /// Sequential version of CludeP: it classifies in a plain loop and adds one entry to
            /// the curve list for every branch, so index i of the result matches branch {i}.
            /// </summary>
            public static List<Curve> Clude(DataTree<Point3d> ptss, List<Curve> attr, List<double> amp, int all, int divide, bool flipmatrix,
                out DataTree<Point3d> PointArray, out List<Point3d> r)
            {
                if (flipmatrix) ptss = matrix.flipmatrix(ptss);

                List<Point3d> aptss = ptss.AllData();

                List<Point3d> attrpoints = attr.ConvertAll(i => AreaMassProperties.Compute(i).Centroid);

                List<Point3d> pointsIn = new List<Point3d>();
                List<Point3d> pointsOut = new List<Point3d>();
                List<Point3d> pointsOutOfList = new List<Point3d>();
                List<Polyline> polyss = new List<Polyline>();

                List<Curve> listcircle = new List<Curve>();

                List<int> pointsInIndex = new List<int>();
                List<int> pointsOutIndex = new List<int>();
                r = new List<Point3d>();

                Point3d[] paton = new Point3d[aptss.Count];


                for (int i = 0; i < aptss.Count; i++)
                {
                    // Only code 2 counts as inner; points on a curve, points outside all curves
                    // and points inside several curves all stay where they are.
                    if (ptinCurves(attr, aptss[i], 0.0001) == 2)
                    {
                        pointsIn.Add(aptss[i]);
                        pointsInIndex.Add(i);

                        continue;
                    }
                    else
                    {
                        pointsOut.Add(aptss[i]);
                        pointsOutIndex.Add(i);

                        continue;
                    }
                }

                List<int> branchcount = new List<int>();
                int bCount = ptss.Branches.Count();
                for (int i = 0; i < ptss.BranchCount; i++) branchcount.Add(ptss.Branch(i).Count);


                // r lines up with pointsIn and pointsInIndex, which the fill loop below depends
                // on.
                r = pullpoint(pointsIn, pointsOut);

                if (all < 2) r = move(r, attrpoints, amp);

                int index1 = 0;

                // Puts each pulled point back at the flattened index of the original inner point.
                foreach (Point3d b in r) { paton[pointsInIndex[index1]] = b; index1++; }

                index1 = 0;

                foreach (Point3d b in pointsOut) { paton[pointsOutIndex[index1]] = b; index1++; }


                DataTree<Point3d> tree = PatitionList(paton.ToList(), branchcount, out List<int> pn);
              
          
                //***moving points***
                if (all == 0 || all == 2)
                {
                    DataTree<Point3d> mvTree = new DataTree<Point3d>();
                    for (int i = 0; i < tree.BranchCount; i++)
                    {
                        var btr = move(tree.Branch(new GH_Path(i)), attrpoints, amp);
                        mvTree.AddRange(btr, new GH_Path(i));
                    }
                    tree = mvTree;

                }
                //***moving***
                var newpoints = new DataTree<Point3d>();

                for (int i = 0; i < tree.BranchCount; i++)
                {

                    List<Point3d> list = removeDuplicate(tree.Branch(new GH_Path(i)));

                    newpoints.AddRange(list, new GH_Path(i));
                    NurbsCurve curve = new Polyline(list).ToNurbsCurve();

                    var ptt = curve.DivideByCount(divide, true);

                    var pttl = new List<double>();

                    // When division fails, the parameter list stays empty instead of null, and
                    // that empty list is passed on.
                    if (ptt != null) pttl = ptt.ToList();

                    listcircle.Add(Curve.CreateControlPointCurve(pttl.ConvertAll(t => curve.PointAt(t)), 3));

                }

                PointArray = newpoints;
                return listcircle;
            }

        }

    /// <summary>
    /// Reads the inputs, runs one or two passes depending on the flags and sets all five outputs.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Attaches the logging handler to outputs 0 and 3.
            Params.Output[0].PreviewExpired += OnPreviewExpired;

            // ثبت رخداد برای پیش نمایش خروجی چهارم (شماره 3)
            Params.Output[3].PreviewExpired += OnPreviewExpired;

            DataTree<Point3d> ptss = new DataTree<Point3d>();
            GH_Structure<GH_Point> ghPtss;
            List<Curve> attr = new List<Curve>();
            List<double> amp = new List<double>();
            int all = 0;
            int divide = 0;
            // Takes a copy of both flags at the start, so this solution uses one consistent mode.
            bool FLIP = FLIPMATRIX;
            bool parall = Parallel;



            //InputData

            DA.GetDataTree(0, out ghPtss);
            DA.GetDataList(1, attr);
            DA.GetDataList(2, amp);
            DA.GetData(3, ref all);
            DA.GetData(4, ref divide);
            
            //GhtypeConvertor
            foreach (GH_Path path in ghPtss.Paths)
            {               
                // Unwraps each GH_Point into a Point3d and keeps the original branch path.
                List<Point3d> branchPoints = ghPtss.get_Branch(path)
                .Cast<GH_Point>()
                .Select(ghPoint => ghPoint.Value)
                .ToList();                
                ptss.AddRange(branchPoints, path);
            }

            DataTree<Point3d> pointArray = null;
            List<Curve> crv = null;
            List<Curve> revers = null;
            DataTree<Point3d> moveR = null;
            List<Point3d> MotorR = null;
            double tolerance = GH_Component.DocumentTolerance();
            List<Point3d> rb = new List<Point3d>();
            List<Point3d> normalsR = new List<Point3d>();
            DataTree<Point3d> pointArrayR = new DataTree<Point3d>();
            DataTree<Point3d> tk = new DataTree<Point3d>();
        

            // Simple Version
            if (parall!=true)
            {
                // The first pass always runs on the tree as given.
                List<Curve> lp = matrix.Clude(ptss, attr, amp, all, divide, false, out pointArray, out rb);
                // Starts as the first pass's curves, so the flipped-curves output repeats them
                // when FLIPMATRIX is off.
                List<Curve> lpr = lp;
                // The second pass transposes the same input tree, because the first call did not
                // change ptss.
                if (FLIP) lpr = matrix.Clude(ptss, attr, amp, all, divide, true, out pointArrayR, out normalsR);
                crv = lp;
                revers = lpr;
            }
            // Parallel Version
            else
            {
                // Same two passes as above, but the points are classified with PLINQ.
                List<Curve> lp = matrix.CludeP(ptss, attr, amp, all, divide, false, out pointArray, out rb);
                List<Curve> lpr = lp;

                if (FLIP)
                {
                    lpr = matrix.CludeP(ptss, attr, amp, all, divide, true, out pointArrayR, out normalsR);
                }
                crv = lp;
                revers = lpr;

            }

         

            moveR = pointArray;
            normalsR.AddRange(rb);

            // Stays the empty tree created above when FLIPMATRIX is off.
            tk = pointArrayR;
            MotorR = rb;

            //Output
            DA.SetDataTree(0, moveR);
            DA.SetDataList(1, crv);
            DA.SetDataList(2, revers);
            DA.SetDataTree(3, tk);
            // Only the inner points from the first pass are output; those from the transposed pass
            // are not.
            DA.SetDataList(4, MotorR);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Icon embedded in the project resources and shown on the canvas and in the
                // toolbar.
                return Properties.Resources.forcePoint;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to find the component in saved definitions, so changing
            // it breaks loading existing files.
            get { return new Guid("C6E33996-3C9D-48AD-AB73-7C2A443E5446"); }
        }

    }
}
