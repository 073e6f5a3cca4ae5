using System;
using System.Collections.Generic;
using System.Drawing;
using Flexibility.Properties;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace Flexibility.Rhno8
{
    public class Subdivide_Subd : GH_Component
    {
        public Subdivide_Subd() : base("Subdivide Subd", "Subdivide Subd", "Flexibility" + "\n" + "\f Subdivide Subd" + "\n" + "\f only for Rhino8", "Flexibility", "Rhino8") {}

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Input SubD geometry", GH_ParamAccess.item);
            // The default face list {2, 3} and the counts of 4 loops and 2 general passes are used
            // when nothing is connected.
            pManager.AddIntegerParameter("Face", "Fac?", "Face indices to subdivide", GH_ParamAccess.list, new List<int> { 2, 3 });
            pManager.AddIntegerParameter("Loop", "Lop", "Number of subdivision loops", GH_ParamAccess.item, 4);
            pManager.AddIntegerParameter("Count", "Cont?", "General subdivision count", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Reset", "Rest?", "Pleas Reset befor change", GH_ParamAccess.item,true);
            pManager[4].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("Subd", "S", "Resulting subdivided SubD", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SubD subd = null;
            List<int> faceIndices = new List<int>();
            int loopCount = 0;
            int generalCount = 0;
            bool reset = true;

            if (!DA.GetData(0, ref subd)) return;
            // All four required inputs must be present, otherwise nothing is output.
            if (!DA.GetDataList(1, faceIndices)) return;
            if (!DA.GetData(2, ref loopCount)) return;
            if (!DA.GetData(3, ref generalCount)) return;
            DA.GetData(4, ref reset);
           subd.ClearEvaluationCache();

            // Reset copies the input first so the loops act on a copy and not the upstream SubD.
            if(reset){ subd = subd.Duplicate() as SubD;}                
            // Faces listed in faceIndices are refined loopCount times; zero or a negative count
            // skips this step.
            for (int i = 0; i < loopCount; i++)
            {
                subd.Subdivide(faceIndices);
            }
            // The result is copied again before the whole shape is subdivided generalCount times.
            subd = subd.Duplicate() as SubD;
            subd.Subdivide(generalCount);       
            DA.SetData(0, subd);
        }
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // You can add image files to your project resources and access them like this:
                return Resources.SubdivideSubD;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            // This Guid identifies the component in saved files and must stay the same.
            get { return new Guid("CE2749B5-683A-48D1-B1FC-BD946EB7D97A"); }
        }
    }
}
