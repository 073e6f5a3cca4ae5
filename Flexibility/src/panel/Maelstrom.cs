/*
 * Wraps RhinoCommon's MaelstromSpaceMorph as a Grasshopper component that swirls a list of
 * geometry around a plane's origin. SolveInstance reads the geometry, plane, two radii and angle
 * through indices saved at registration. It builds one morph from these inputs and applies it to a
 * duplicate of each item. Two menu toggles, Preserve Structure and Quick Preview, are kept in
 * fields and copied onto the morph on each solve. They are also saved and loaded with the
 * document, and recompute the solution when changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Morphs;
using GH_IO.Serialization;

namespace Flexibility.Panel
{
    public class Maelstrom : GH_Component
    {
        /// <summary>
        /// Indices returned by the Add*Parameter calls in RegisterInputParams; they stay -1 until
        /// registration runs, and SolveInstance reads inputs through them rather than fixed
        /// positions.
        /// </summary>
        private int m_ge_index = -1;
        private int m_pl_index = -1;
        private int m_r0_index = -1;
        private int m_r1_index = -1;
        private int m_an_index = -1;

        /// <summary>
        /// Backing fields for the two menu toggles; both start off.
        /// </summary>
        private bool _preserveStructure = false;
        private bool _quickPreview = false;

        /// <summary>
        /// Background colors for the Preserve Structure and Quick Preview menu items respectively.
        /// </summary>
        Color cor1 = Color.FromArgb(249, 103, 160);
        Color cor2 = Color.FromArgb(240, 156, 117);

        public Maelstrom()
            : base("Maelstrom", "Maelstrom", "Flexibility\n\f " + "Maelstrom object ", "Flexibility", "Panel")
        { }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        public bool PreserveStructure
        {
            get { return _preserveStructure; }
            // Assigning expires the solution so the morph is rebuilt with the new flag.
            set
            {
                _preserveStructure = value;
                this.ExpireSolution(true);
            }
        }

        public bool QuickPreview
        {
            get { return _quickPreview; }
            set
            {
                _quickPreview = value;
                this.ExpireSolution(true);
            }
        }

        /// <summary>
        /// A missing key resets that toggle to false, so documents saved without these entries load
        /// with both toggles off.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            bool val = false;
            if (reader.TryGetBoolean("PreserveStructure", ref val))
                _preserveStructure = val;
            else _preserveStructure = false;

            if (reader.TryGetBoolean("QuickPreview", ref val))
                _quickPreview = val;
            else _quickPreview = false;

            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // These key names must match the ones read in Read, or the toggles will not survive a
            // save and reload.
            writer.SetBoolean("PreserveStructure", _preserveStructure);
            writer.SetBoolean("QuickPreview", _quickPreview);
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            // The checked state mirrors the current property value, so the menu shows whether each
            // toggle is on.
            ToolStripMenuItem preserveitem = Menu_AppendItem(menu, "Preserve Structure",
                Menu_PreserveClicked, true, this.PreserveStructure);

            ToolStripMenuItem quickitem = Menu_AppendItem(menu, "Quick Preview",
                Menu_QuickClicked, true, this.QuickPreview);

            preserveitem.ToolTipText = "If true, preserves the control point structure of the surface.";
            preserveitem.BackColor = cor1;
            quickitem.ToolTipText = "If true, morph should be done as quickly as possible.";
            quickitem.BackColor = cor2;
        }

        private void Menu_PreserveClicked(object sender, EventArgs e)
        {

            // The undo event is recorded before flipping the value so undo restores the previous
            // state.
            RecordUndoEvent("Preserve Structure");
            PreserveStructure = !PreserveStructure;

            this.ExpireSolution(true);
        }

        private void Menu_QuickClicked(object sender, EventArgs e)
        {

            RecordUndoEvent("Quick Preview");
            QuickPreview = !QuickPreview;

            this.ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_InputParamManager pm)
        {
            m_ge_index = pm.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.list);

            m_pl_index = pm.AddPlaneParameter("Plane", "P",
              "Plane on which the base circle will lie.  " +
              "Origin of the plane will be the center point of the circle.",
              GH_ParamAccess.item, Plane.WorldXY);

            m_r0_index = pm.AddNumberParameter("FirstR", "R1",
              "First radius",
              GH_ParamAccess.item);

            m_r1_index = pm.AddNumberParameter("SecondR", "R2",
              "Second radius",
              GH_ParamAccess.item);

            m_an_index = pm.AddAngleParameter("Angle", "Ang",
                " angle in radians",
                GH_ParamAccess.item);


            // Only the plane is optional; its WorldXY default still yields data when unconnected,
            // while a missing geometry list, radius or angle ends the solve with no output.
            pm[m_pl_index].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pm)
        {
            pm.AddGeometryParameter("Geometry", "G",
              "Morphed geometry",
              GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var ghGeoms = new List<IGH_GeometricGoo>();
            Plane pl = Plane.WorldXY;
            double r0 = Rhino.RhinoMath.UnsetValue;
            double r1 = Rhino.RhinoMath.UnsetValue;
            double angle = Rhino.RhinoMath.UnsetValue;

            // An empty geometry list is treated like missing input, so nothing is written to the
            // output.
            if (!da.GetDataList(m_ge_index, ghGeoms) || ghGeoms.Count == 0)
                return;

            if (!da.GetData(m_pl_index, ref pl))
                return;

            if (!da.GetData(m_r0_index, ref r0))
                return;

            if (!da.GetData(m_r1_index, ref r1))
                return;

            if (!da.GetData(m_an_index, ref angle))
                return;

            // One morph is built per solve and shared by every item in the list.
            var morph = new MaelstromSpaceMorph(pl, r0, r1, angle)
            {
                PreserveStructure = this.PreserveStructure,
                QuickPreview = this.QuickPreview
            };

            // Each item is duplicated before morphing so the morph works on a copy, not on the goo
            // held upstream.
            var result = ghGeoms.Select(geom => geom.DuplicateGeometry().Morph(morph)).ToList();

            da.SetDataList(0, result);
        }

        protected override Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.MaelstromM; }
        }

        public override Guid ComponentGuid => new System.Guid("{b7376805-d5ae-5f14-bce2-5322753a7081}");
    }
}
