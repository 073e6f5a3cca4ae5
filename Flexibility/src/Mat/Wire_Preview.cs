/*
 * Grasshopper component with no outputs that previews geometry and curves in the Rhino viewport.
 * SolveInstance unwraps incoming Grasshopper geometry into Rhino GeometryBase objects, reads the
 * style inputs and stores both in instance fields. DrawViewportWires, called by Grasshopper when
 * the viewport redraws, reads those fields to draw each Brep-like object, mesh or SubD shaded and
 * outlined in the edge colour, then draws each curve. The fields are the only link between the two
 * methods, so what is drawn is whatever the last solve that received data stored.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Intersect;
using Rhino.Geometry.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Flexibility.Mat
{
    public class Wire_Preview : GH_Component
    {
        /// <summary>
        /// Null until input 0 first delivers data; the draw loop treats null as nothing to draw.
        /// </summary>
        private List<GeometryBase> _geometry;
        private List<Curve> _curve;
        private List<Color> _colorCurve;

        private Color _EdgeColor;
        private int _thicknessCurve;
        private int _EdgeWidth;
        private int _wireDensity;
        private float _thickness;
        /// <summary>
        /// R holds the runtime type name of the item being drawn, x the geometry passed to the draw
        /// calls and cc the colour index of the current curve; all three are overwritten on every
        /// draw pass.
        /// </summary>
        dynamic R;
        dynamic x;
        dynamic cc;
        public Wire_Preview()
          : base("Wire Preview", "Wire Preview",
              "Flexibility" + "\n" + "\u000C Wire Preview",
              "Flexibility", "Mat")

        {
        }

        /// <summary>
        /// SolveInstance reads these inputs by position 0 to 7, so any change to their order must
        /// be matched there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "geometry", GH_ParamAccess.list);
            pManager[0].Optional = true;
            pManager.AddColourParameter("EdgeColor", "EdgeColor", "EdgeColor", GH_ParamAccess.item, Color.Gold);
            pManager.AddIntegerParameter("EdgeWidthMesh", "EdgeWMesh", "EdgeWidthMesh", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("wireDensityBrep", "DensityBrep", "wireDensityBrep", GH_ParamAccess.item, 2);
            // Controls the wire thickness that DrawSubDWires uses for SubD objects.
            pManager.AddIntegerParameter("WthicknessSudD ", "thicknessSudD ", "thicknessSudD ", GH_ParamAccess.item, 2);
            pManager.AddIntegerParameter("thicknessCurve", "thicknessCurve", "thicknessCurve", GH_ParamAccess.item, 2);
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.list);
            pManager.AddColourParameter("colorCurve", "colorCurve", "colorCurve", GH_ParamAccess.list,Color.White);
            pManager[6].Optional = true;
            pManager[7].Optional = true;

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            Color mesh_c = Color.Azure;
            int edgewidth_c = 2;
            int density_c = 2;
            int Eddgethickness_c =  2;
            int thicknessCurve_ =  2;
            List<Curve> C = new List<Curve>();
            List<Color> colorC = new List<Color>();
            List<GeometryBase> geometryBrep = new List<GeometryBase>();
            List<IGH_GeometricGoo> geometry_ = new List<IGH_GeometricGoo>();
            List<GeometryBase> GeometryBase_ = new List<GeometryBase>();



            bool check_geo = da.GetDataList(0, geometry_);

            if (check_geo == true)
            {
                foreach (IGH_GeometricGoo g in geometry_)
                {
                    // Boxes become Breps so the drawer can handle them like Breps; goo of any type
                    // not listed here is dropped without a warning.
                    switch (g)
                    {
                        case GH_Box box:
                            GeometryBase_.Add(box.Value.ToBrep());
                            break;
                        case GH_Surface surface:
                            GeometryBase_.Add(surface.Value);
                            break;
                        case GH_Mesh mesh:
                            GeometryBase_.Add(mesh.Value);
                            break;
                        case GH_Brep brep:
                            GeometryBase_.Add(brep.Value);
                            break;
                        case GH_SubD subd:
                            GeometryBase_.Add(subd.Value);
                            break;
                        case GH_Extrusion extrusion:
                            GeometryBase_.Add(extrusion.Value);
                            break;



                    }

                }

            }

            Box box0 = new Box();
            var sBrep = box0.ToBrep();




            da.GetData(1, ref mesh_c);
            da.GetData(2, ref edgewidth_c);
            da.GetData(3, ref density_c);
            da.GetData(4, ref Eddgethickness_c);
            da.GetData(5, ref thicknessCurve_);
            bool check_curve = da.GetDataList(6, C);
            da.GetDataList(7, colorC);


            // New list holding the same geometry objects, not copies of them.
            List<GeometryBase> gf = new List<GeometryBase>(GeometryBase_);

            // Style fields change only when geometry arrived; otherwise geometry and styles keep
            // what an earlier solve stored.
            if (check_geo == true)
            {
                _geometry = gf;

                _EdgeColor = mesh_c;
                _EdgeWidth = edgewidth_c;
                _wireDensity = density_c;
                _thickness = Eddgethickness_c;
                _thicknessCurve = thicknessCurve_;
            }

            // Curve thickness is also set here so that a solve with curves but no geometry still
            // updates it.
            if (check_curve == true)
            {
                _curve = C;
                _colorCurve = colorC;
                _thicknessCurve = thicknessCurve_;
                
                
                
                
                
            }

          




        }
        /// <summary>
        /// One default material is shared by every shaded draw call below.
        /// </summary>
        dynamic d = new DisplayMaterial();

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; _geometry != null && i < _geometry.Count; i++)
            {
                if (_geometry[i] != null)
                {
                    R = _geometry[i].GetType().ToString();
                    // Compares exact runtime type names, so an object whose runtime type is a
                    // subclass with another name matches no branch and is not drawn.
                    if (R == "Rhino.Geometry.Brep" || R == "Rhino.Geometry.NurbsSurface" || R == "Rhino.Geometry.Surface" || R =="Rhino.Geometry.Extrusion")
                    {
                        // Converts Surface and Extrusion objects to a Brep so the Brep shaded and
                        // wire calls can draw them.
                        x = Rhino.Geometry.Brep.TryConvertBrep(_geometry[i]);



                        args.Display.DrawBrepShaded(x, d);
                        // Brep wires use the density input, while meshes below use the edge width
                        // and SubDs use the SubD thickness.
                        args.Display.DrawBrepWires(x, _EdgeColor,_wireDensity);
                    }
                    else if
                        (R == "Rhino.Geometry.Mesh")
                    {
                        x = _geometry[i] as Mesh;
                        args.Display.DrawMeshShaded(x, d);
                        args.Display.DrawMeshWires(x, _EdgeColor,_EdgeWidth);
                    }
                    else if
                        (R == "Rhino.Geometry.SubD")
                    {
                        x = _geometry[i] as SubD;
                        args.Display.DrawSubDShaded(x, d);
                        args.Display.DrawSubDWires(x, _EdgeColor,_thickness);
                    }
                }
            }

            for (int c = 0; _curve != null && c < _curve.Count; c++)
            {
                

                // Curves beyond the colour list reuse the last colour: with 3 curves and 2
                // colours, curve 2 gets index 1; with one default White colour, every curve is
                // white.
                cc = c >= _colorCurve.Count ? _colorCurve.Count - 1 : c; 
                args.Display.DrawCurve(_curve[c], _colorCurve[cc], _thicknessCurve);
            }
        }

        
     

        /// <summary>
        /// Icon image shown on the canvas and in the toolbar.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Wire_Preview;

        /// <summary>
        /// Places the component in the fourth section of the Mat panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;


        public override Guid ComponentGuid
        {
            // Grasshopper finds this component in saved definitions by this Guid, so changing it
            // stops existing files from loading it.
            get { return new Guid("C04A5B2F-89D3-4CBC-B77F-498F00927EA0"); }
        }
    }
}
