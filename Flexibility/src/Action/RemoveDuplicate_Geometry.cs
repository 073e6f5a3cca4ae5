/*
 * Grasshopper component that removes duplicate items from a list of geometry. Each input item is
 * first converted to a GeometryBase: circles, rectangles, arcs and lines become NURBS curves,
 * boxes become Breps, and points become Point objects. Items of any type not listed in the switch
 * are dropped. Duplicates are found with GeometryBase.GeometryEquals, either through a parallel
 * pass or a sequential one, chosen from the context menu and saved with the document. When
 * UnifyUVN is true, the result goes through uvns.tafkik and is deduplicated again.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Flexibility.Properties;
using Rhino.Geometry;
using Grasshopper;
using System.Windows.Forms;
using static Grasshopper.Kernel.GH_DocumentObject;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;

namespace Flexibility.action
{
    public class RemoveDuplicate_Geometry : GH_Component
    {
        /// <summary>
        /// Backing field for the mode. Read assigns it directly, so loading a file does not pass
        /// through the setter's message update.
        /// </summary>
        private bool _useParallel = true;

        public RemoveDuplicate_Geometry()
          : base("RemoveDuplicate Geometry", "RemoveDupGeo",
              "Flexibility\n" + "\f RemoveDuplicate Geometry",
            "Flexibility", "Action")
        {
        }

        public bool UseParallel
        {
            get { return _useParallel; }
            // Keeps the component's message label in step with the chosen mode.
            set
            {
                _useParallel = value;
                if (_useParallel)
                {
                  Message = "Fast/Parallel";
                }
                else Message = "Normal";
            }
        }
        private Color cor1 = Color.FromArgb(249, 103, 160);
        private Color cor2 = Color.FromArgb(240, 156, 117);
        /// <summary>
        /// The two checkable items behave like a pair of radio buttons: one is checked when
        /// UseParallel is true and the other when it is false.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            var itemP = Menu_AppendItem(menu, "Use Parallel", Menu_ParallelClicked, true, UseParallel);
            itemP.ToolTipText = "Use System.Threading.Tasks.Parallel for faster results if your computer supports a multi-core system.";
            itemP.BackColor = cor1;
            var itemS = Menu_AppendItem(menu, "Use Normal", Menu_NormalClicked, true, !UseParallel);
            itemS.ToolTipText = "Use traditional method.";
            itemS.BackColor = cor2;
        }

        private void Menu_ParallelClicked(object sender, EventArgs e)
        {
            // Recording undo before the change lets undo restore the previous mode.
            // ExpireSolution(true) then recomputes with the new mode.
            RecordUndoEvent("Use Parallel");
            UseParallel = true;
            ExpireSolution(true);
        }

        private void Menu_NormalClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Use Normal");
            UseParallel = false;
            ExpireSolution(true);
        }

        public override bool Read(GH_IReader reader)
        {
            // The key must match the one written in Write for the saved mode to round-trip.
            _useParallel = reader.GetBoolean("UseParallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("UseParallel", _useParallel);
            return base.Write(writer);
        }



        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geometry", "Geometry", GH_ParamAccess.list);
            pManager[0].Optional = false;
            pManager.AddBooleanParameter("UnifyUVN", "UnifyUVN", "RemoveDUPLICATE if Unify " + "\x0B" + 
            "U " + ",\x0B" + "V " + ",\x0B" + "N " + "direction only for Surface",
            GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var geometry = new List<IGH_GeometricGoo>();
            // Stops with no output when the input has no data.
            if (!da.GetDataList(0, geometry)) return;

            var gbx = new List<GeometryBase>();
            // Only the listed goo types reach gbx. Anything else is silently dropped, so the
            // "After" count can shrink for reasons other than duplication.
            foreach (var geo in geometry)
                switch (geo)
                {
                    case GH_Circle gh_circle:
                        gbx.Add(gh_circle.Value.ToNurbsCurve());
                        break;
                    case GH_Rectangle gh_rectangle:
                        gbx.Add(gh_rectangle.Value.ToNurbsCurve());
                        break;
                    case GH_Arc gh_arc:
                        gbx.Add(gh_arc.Value.ToNurbsCurve());
                        break;
                    case GH_Line gh_line:
                        gbx.Add(gh_line.Value.ToNurbsCurve());
                        break;
                    case GH_Box gh_box:
                        gbx.Add(gh_box.Value.ToBrep());
                        break;
                    case GH_Surface gh_surface:
                        gbx.Add(gh_surface.Value);
                        break;
                    case GH_Point gh_point:
                        gbx.Add(new Rhino.Geometry.Point(gh_point.Value));
                        break;
                    case GH_Curve gh_curve:
                        gbx.Add(gh_curve.Value);
                        break;
                    case GH_Mesh gh_mesh:
                        gbx.Add(gh_mesh.Value);
                        break;
                    case GH_Brep gh_brep:
                        gbx.Add(gh_brep.Value);
                        break;
                    case GH_SubD gh_subd:
                        gbx.Add(gh_subd.Value);
                        break;
                    case GH_Extrusion gh_extrusion:
                        gbx.Add(gh_extrusion.Value);
                        break;
                }

            var U = false;
            da.GetData(1, ref U);

            // Counted after conversion, so dropped items are not part of the "before" figure.
            var GO1 = gbx.Count.ToString();
            if (UseParallel)
            {
                gbx = Remove.dupGeometryParallel(gbx);
                if (U == true)
                {
                    // Duplicate removal runs again on tafkik's output, using the same mode as the
                    // first pass.
                    gbx = uvns.tafkik(gbx);
                    gbx = Remove.dupGeometryParallel(gbx);
                }
            }
            else
            {
                gbx = Remove.dupGeometry(gbx);
                if (U == true)
                {
                    gbx = uvns.tafkik(gbx);
                    gbx = Remove.dupGeometry(gbx);
                }
            }

            var GO2 = gbx;
            var GO3 = gbx.Count.ToString();

            Message = "\f" + "before=" + GO1 + "\f"
                      + "After=" + GO3;

            da.SetDataList(0, GO2);
        }

        #region Class

        public static class Remove
        {
            /// <summary>
            /// Each thread checks the bag and then adds to it as two separate steps. Two equal
            /// items handled at the same moment can therefore both be added. The sequential double
            /// loop below removes any such pairs. Because a ConcurrentBag is unordered, the result
            /// order can differ from the input order.
            /// </summary>
            public static List<GeometryBase> dupGeometryParallel(List<GeometryBase> geometry)
            {
                var distinctGeometry = new ConcurrentBag<GeometryBase>();
                
                
                Parallel.ForEach(geometry, currentGeometry =>
                {
                    var isEqualtoSomeElementInBag = distinctGeometry.Any(c =>
                        GeometryBase.GeometryEquals(c, currentGeometry));
                    if (isEqualtoSomeElementInBag == false) distinctGeometry.Add(currentGeometry);
                });
                
                var result = distinctGeometry.ToList();
                for (var i = 0; i < result.Count; i++)
                {
                    for (var j = result.Count - 1; j > i; j--)
                    {
                        var isEqual = GeometryBase.GeometryEquals(result[i], result[j]);
                        if (isEqual) result.RemoveAt(j);
                    }
                }
                return result;
            }

            /// <summary>
            /// Works in place on the given list and returns that same list, keeping the first
            /// occurrence of each item. j runs from the end, so RemoveAt never shifts an index
            /// still to be visited. For example, with [A, B, A2, C] where A2 equals A, i = 0
            /// removes index 2, leaving [A, B, C]. The cost is quadratic in the list length.
            /// </summary>
            public static List<GeometryBase> dupGeometry(List<GeometryBase> geometry)
            {
                for (var i = 0; i < geometry.Count; i++)
                {
                    for (var j = geometry.Count - 1; j > i; j--)
                    {
                        var isEqual = GeometryBase.GeometryEquals(geometry[i], geometry[j]);
                        if (isEqual) geometry.RemoveAt(j);
                    }
                }

                return geometry;
            }
        }

        #endregion Class

        #region Properties

        protected override Bitmap Icon => Resources.DUP_GEO;

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid
        {
            get { return new Guid("971806B4-E963-420C-9298-A9697B7A81C2"); }
        }
        #endregion Properties
    }
}
