/*
 * Grasshopper component that smooths a copy of an input mesh over several passes, optionally
 * subdividing it between passes. SolveInstance reads the eleven inputs by index in the order
 * RegisterInputParams adds them. It then runs loop passes of Rhino's Mesh.Smooth, subdividing
 * after the passes whose index is a multiple of SubDiv. The result is the single output, and the
 * input mesh itself is never changed.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Grasshopper.Kernel.Types;

namespace Flexibility.mesh
{
    public class SmoothMesh : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, and the Flexibility category with its
        /// Mesh subcategory.
        /// </summary>
        public SmoothMesh()
            : base("SmoothMesh", "SmoothMesh",
                "Flexibility\n\f" + "SmoothMesh", "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Input mesh", GH_ParamAccess.item);
            // The range 0<factor<=1 appears only in the description; the value reaches Mesh.Smooth
            // without any check.
            pManager.AddNumberParameter("factor", "fact", "Smoothing factor \n\r0<factor<=1", GH_ParamAccess.item, 0.657);
            pManager.AddBooleanParameter("X", "X", "Smooth in X direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Y", "Y", "Smooth in Y direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Z", "Z", "Smooth in Z direction", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("FixEdge", "Edge", "Fix mesh edges", GH_ParamAccess.item, false);
            // pManager[6] is this parameter because it is the seventh one added. Its named values
            // 0, 1 and 2 are cast straight to SmoothingCoordinateSystem in SolveInstance, so the
            // numbers must stay in step with that enum.
            pManager.AddIntegerParameter("coordinate", "cSys",
                "Coordinate system\n\f" +
                "World = 0\r\n\r\n \r\n" +
                "World coordinates\r\nCPlane = 1\r\n\r\n \r\n" +
                "Construction plane coordinates\r\nObject = 2\r\n\r\n \r\n" +
                "Object u, v, and n coordinates\r\n", GH_ParamAccess.item, 0);
            ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[6]).AddNamedValue("World", 0);
            ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[6]).AddNamedValue("CPlane", 1);
            ((Grasshopper.Kernel.Parameters.Param_Integer)pManager[6]).AddNamedValue("Object", 2);
            // Passed to Smooth together with the coordinate system choice.
            pManager.AddPlaneParameter("plan", "pln", "Reference plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("numStep", "Step", "Number of smoothing steps\n\r1<numStep<100", GH_ParamAccess.item, 25);
            // Number of outer passes, each running numStep smoothing steps; zero or a negative
            // value outputs an unsmoothed copy.
            pManager.AddIntegerParameter("loop", "loop", "Loop count", GH_ParamAccess.item, 2);
            // Subdivision happens after pass i when i % SubDiv == 0, so pass 0 always subdivides
            // when SubDiv > 0. With loop 4 and SubDiv 2, it happens after passes 0 and 2. With
            // SubDiv 1, it happens after every pass.
            pManager.AddIntegerParameter("SubDiv", "SubDiv",
                "\nSubdivision\n\f" +
                "For better and faster results, it is recommended that **Subdivision ≥ loop / 2**.\n\r\n\r " +
                "For large **loop** values, setting **Subdivision < 2** !!!!!!may cause Rhino to slow down or crash.\n\r(set 0 to skip)", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Smoothed mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Declare variables for input and output
            Mesh mesh = null;
            // Any input that fails to load stops the solve with no output.
            double factor = 0.0;
            bool xSmooth = false, ySmooth = false, zSmooth = false, fixEdges = false;
            int coordinateSystem = 0;
            Plane referencePlane = Plane.WorldXY;
            int numberOfSteps = 0;
            // mod holds the SubDiv input.
            int loopCount = 0, mod = 0;

            // Retrieve input data
            if (!DA.GetData(0, ref mesh)) return;
            if (!DA.GetData(1, ref factor)) return;
            if (!DA.GetData(2, ref xSmooth)) return;
            if (!DA.GetData(3, ref ySmooth)) return;
            if (!DA.GetData(4, ref zSmooth)) return;
            if (!DA.GetData(5, ref fixEdges)) return;
            if (!DA.GetData(6, ref coordinateSystem)) return;
            if (!DA.GetData(7, ref referencePlane)) return;
            if (!DA.GetData(8, ref numberOfSteps)) return;
            if (!DA.GetData(9, ref loopCount)) return;
            if (!DA.GetData(10, ref mod)) return;


            // Setting the name again on each solve keeps the component's display name fixed.
            Name = "SmoothMesh";
            NickName = "SmoothMesh";

            // Create a duplicate of the input mesh for smoothing
            Mesh outputMesh = mesh.DuplicateMesh();

            // Perform smoothing operations for a specified number of steps and loop count
            if (outputMesh != null)
            {
                // Every pass smooths whatever mesh the previous pass left, including a subdivided
                // one, so the cost grows as subdivision adds faces.
                for (int i = 0; i < loopCount; i++)
                {
                    if (outputMesh != null)
                    {
                        // Smooth the mesh using the specified parameters
                        outputMesh.Smooth(factor, numberOfSteps, xSmooth, ySmooth, zSmooth, fixEdges, (SmoothingCoordinateSystem)coordinateSystem, referencePlane);
                        // Perform subdivision (if applicable) based on the modulus value

                        if (mod > 0 && i % mod == 0)
                        {
                           // The subdivided copy replaces the current mesh, and each later pass
                           // smooths the denser mesh.
                           Mesh subDiv = outputMesh.DuplicateMesh();
                            // Subdivide works in place on the copy; the copy then replaces the
                            // current mesh for the later passes.
                            subDiv.Subdivide();
                            outputMesh = subDiv;
                        }
                    }
                }
            }

            // Output the smoothed mesh
            DA.SetData(0, outputMesh);
        }

        /// <summary>
        /// Places the component in the fifth exposure group of the Mesh subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        protected override Bitmap Icon => Properties.Resources.SmoothMesh;
        /// <summary>
        /// Grasshopper uses this fixed identifier to match saved definitions to the component, so
        /// it must not change.
        /// </summary>
        public override Guid ComponentGuid
        { get { return new Guid("963948FB-DB90-4186-B20E-69AC032A3507"); } }
    }
}
