using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using System.Drawing;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;

namespace Flexibility.Mat
{


    /// <summary>
    /// Hidden bake component that adds each input geometry to the active document on a chosen layer
    /// and gives it a box texture mapping built from the matching input box.
    /// </summary>
    public class Bake_With_Texture_OBSOLETE : GH_Component
    {




        public Bake_With_Texture_OBSOLETE()
          : base("Bake With Texture", "Bake With Texture", "Flexibility\n\fBake Geometry With TextureMapping and Matrial Name", "Flexibility", "Mat")
        {




        }




        public override GH_Exposure Exposure
        {
            // Hidden from the toolbar, so only existing definitions keep using it.
            get { return GH_Exposure.hidden; }
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry To Morph", GH_ParamAccess.list);
            pManager.AddBoxParameter("Box", "Box", "Box uvw Scale for mapping texture of Geometry", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Bake?", "Bake?", "Bake? with  mapping texture of Geometry", GH_ParamAccess.item, false);
            // Each integer indexes the layer name list from output 0, not the document layer table
            // directly.
            pManager.AddIntegerParameter("index?", "index?", "index of Layers ?from List of layername(string)\n\f if null Bake all Geometry by All List of layername(one by one) ", GH_ParamAccess.list);

        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("layerNames", "layerNames", "layerNames in Rhino", GH_ParamAccess.list);
            pManager.AddTextParameter("layerbake", "layerbake", "layerbake tht you select by in index to bake on by one", GH_ParamAccess.list);


        }



        protected override void SolveInstance(IGH_DataAccess da)
        {


            //get  Geometry
            List<IGH_GeometricGoo> Geometry_goo = new List<IGH_GeometricGoo>();
            List<GeometryBase> Geometry = new List<GeometryBase>();//Geometry

            // Only the goo types listed below are converted; any other geometric type is silently
            // dropped, which shifts later geometry against its box and layer index.
            if (da.GetDataList<IGH_GeometricGoo>(0, Geometry_goo))
            {
                foreach (IGH_GeometricGoo g in Geometry_goo)
                {

                    if (g is GH_Circle)
                    {
                        // Primitive curves are turned into NURBS curves because the primitives are
                        // not GeometryBase and cannot be baked directly.
                        Geometry.Add(((GH_Circle)g).Value.ToNurbsCurve());
                    }
                    else if (g is GH_Rectangle)
                    {
                        Geometry.Add(((GH_Rectangle)g).Value.ToNurbsCurve());
                    }

                    else if (g is GH_Arc)
                    {
                        Geometry.Add(((GH_Arc)g).Value.ToNurbsCurve());
                    }
                    else if (g is GH_Line)
                    {
                        Geometry.Add(((GH_Line)g).Value.ToNurbsCurve());
                    }
                    else if (g is GH_Box)
                    {
                        Geometry.Add(((GH_Box)g).Value.ToBrep());
                    }
                    else if (g is GH_Surface)
                    {
                        Geometry.Add(((GH_Surface)g).Value);
                    }
                    else if (g is GH_Point)
                    {
                        // A point has to be wrapped in a Point object to be added to the document.
                        Geometry.Add(new Rhino.Geometry.Point(((GH_Point)g).Value));
                    }

                    else if (g is GH_Curve)
                    {
                        Geometry.Add(((GH_Curve)g).Value);
                    }

                    else if (g is GH_Mesh)
                    {

                        Geometry.Add(((GH_Mesh)g).Value);
                    }


                    else if (g is GH_Brep)
                    {

                        Geometry.Add(((GH_Brep)g).Value);
                    }

                    else if (g is GH_SubD)
                    {

                        Geometry.Add(((GH_SubD)g).Value);
                    }

                    else if (g is GH_Extrusion)
                    {

                        Geometry.Add(((GH_Extrusion)g).Value);
                    }
                }


            }





            List<Box> Box = new List<Box>();//box





            bool Bake = false;//for bake? under view 
            List<int> index = new List<int>(); //index. to bake according to layer.

            List<GeometryBase> Geos = new List<GeometryBase>();
            // Geos refers to the same list as Geometry, not a copy.
            Geos = Geometry;

            da.GetDataList(1, Box);

            da.GetData(2, ref Bake);
            bool input = da.GetDataList(3, index);



            Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc; //to check layer name 
            List<string> list1 = new List<string>();
            List<string> list2 = new List<string>();
            List<int> layerIndices = new List<int>();
            List<int> indicesI = new List<int>();
            List<TextureMapping> TextureMapping = new List<TextureMapping>();

            List<ObjectAttributes> Attributes = new List<ObjectAttributes>();

            ObjectAttributes Attribute = new ObjectAttributes();


            // List1 holds the name of every layer in table order, so an index input of 2 picks the
            // third layer.
            foreach (Rhino.DocObjects.Layer layer in doc.Layers)
            {
                list1.Add(layer.Name);
                layerIndices.Add(layer.Index);
            }

            // mapping texture


            for (int i = 0; i < Box.Count; i++) //to match size of input box and geometry for mapping matching, 
            {
                // One box mapping per box, in box order, so mapping i pairs with geometry i.
                TextureMapping.Add(Rhino.Render.TextureMapping.CreateBoxMapping(Box[i].Plane, Box[i].X, Box[i].Y, Box[i].Z, true));

            }


            // With fewer boxes than geometry the last box is reused, so 2 boxes and 5 geometries
            // give 5 mappings. An empty box list with any geometry makes the last-box lookup throw.
            if (Box.Count < Geos.Count)
            {
                for (int g = 0; g < (Geos.Count - Box.Count); g++)
                {
                    TextureMapping.Add(Rhino.Render.TextureMapping.CreateBoxMapping(Box[Box.Count - 1].Plane, Box[Box.Count - 1].X, Box[Box.Count - 1].Y, Box[Box.Count - 1].Z, true));
                }

            }



            foreach (int index2 in index)
            {
                // The layer index is taken from the entry picked in list1, so nested layers are
                // resolved as well.
                indicesI.Add(layerIndices[index2]);
                list2.Add(list1[index2]);
            }
            // With fewer indices than geometry the last index is repeated. With no index at all the last-index lookup throws, although the input description
            // says an empty list bakes every layer.
            if (index.Count < Geos.Count)// if less bake with latest number in index .
            {
                for (int g = 0; g < (Geos.Count - index.Count); g++)
                {
                    indicesI.Add(layerIndices[index[index.Count - 1]]);
                    list2.Add(list1[index[index.Count - 1]]);
                }

            }

            List<string> o = list2;

            List<string> p = list1;
            da.SetDataList(0, list1);
            da.SetDataList(1, list2);

            string te1t = "";
            foreach ( string ss in list2)
            {
                // This text is shown only as a blank-level runtime message listing the chosen
                // layers.
                te1t = te1t+ "\n\f" + ss;
            }


            dynamic obj = null;

            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "layerbake=" + te1t);


            // Nothing is added to the document unless Bake is true, but layer outputs are set on
            // every solve.
            if (Bake)/*for bake or no Bake*/
            {
                for (int i2 = 0; i2 < Geos.Count; i2++)
                {
                    // One attributes object is reused, and only its layer index changes between
                    // objects.
                    Attribute.LayerIndex = indicesI[i2];

                    obj = doc.Objects.Add(Geos[i2], Attribute);

                    // The added object's id selects the target, and 1 is the mapping channel that
                    // receives the box mapping.
                    doc.Objects.ModifyTextureMapping(obj, 1, TextureMapping[i2]);

                }
            }

        }

        /// <summary>
        /// Returns the Icon (24x24 pixels) for this component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.bake_matrial;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("84A03A0C-CEC3-4676-A781-499340D64455"); }
        }
    }
}
