/*
 * Offsets one Brep, Mesh or SubD by a distance, either as a single shell, a solid, or a pair of
 * shells on both sides of the input. SolveInstance reads the six inputs, labels the component
 * "OneSide" or "Bothside", then branches on the runtime type name of the geometry. Anything that
 * is not a SubD or Mesh is converted to a Brep. Each branch handles three cases: two-sided solid,
 * two-sided open shells, and a plain one-sided offset; coplanar faces may then be merged. The type
 * name is always written to the second output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.Panel
{
    public class OffsetGeometry : GH_Component
    {
        /// <summary>
        ///   Initializes a new instance of the OffsetGeometry class.
        /// </summary>
        public OffsetGeometry()
          : base("OffsetGeometry", "OffsetGeometry", "Flexibility\n\u000C OffsetGeometry(Brep ,Mesh,SuBD)"
              , "Flexibility", "Panel") { }

        /// <summary>
        ///   Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Brep Or Mesh Or Subd", GH_ParamAccess.item);
            // The distance defaults to 2.55 model units; the local value set in SolveInstance is
            // replaced by whatever this input supplies.
            pManager.AddNumberParameter("distance", "dist", "distance", GH_ParamAccess.item, 2.55);
            pManager.AddBooleanParameter("Solid?", "solid", "SolidOffset?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("round", "round", "round", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Bothside?", "2side??", "Bothside?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("MergeAllFace?", "mergeF?", "MergeAllFace?", GH_ParamAccess.item, false);
        }

        /// <summary>
        ///   Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Brep Or Mesh Or Subd", GH_ParamAccess.item);
            pManager.AddTextParameter("r", "r", "type", GH_ParamAccess.list);
        }

        /// <summary>
        ///   This is the method that actually does the work.
        /// </summary>
        /// <param name="da">
        ///   The DA object can be used to retrieve data from input parameters and
        ///   to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            #region Related Variable

            GeometryBase geo = null;
            double dist = 0.55;
            var b_solid = true;
            var roundcn = true;
            var bothsideTorF = false;
            var MergeAllFaceTorF = false;

            #endregion

            #region Get Datas

            da.GetData(0, ref geo);
            da.GetData(1, ref dist);
            da.GetData(2, ref b_solid);
            da.GetData(3, ref roundcn);
            da.GetData(4, ref bothsideTorF);
            da.GetData(5, ref MergeAllFaceTorF);

            // Message is the text shown under the component on the canvas.
            Message = "OneSide";
            if (bothsideTorF) Message = "Bothside";

            #endregion

            #region GeoType

            // The full type name, such as "Rhino.Geometry.Mesh", chooses the branch below and is
            // also sent to output 1.
            var GeoType = geo.GetType().ToString();


            #endregion

            #region if Brep Type

            // Any type other than SubD or Mesh, such as surfaces and extrusions, goes through
            // TryConvertBrep.
            if (GeoType != "Rhino.Geometry.SubD" && GeoType != "Rhino.Geometry.Mesh")
            {
                var brep = Brep.TryConvertBrep(geo);
                var Split = new List<Brep>();

                // Faces are split at kinks, using 0.01 as the angle tolerance, before offsetting.
                brep.Faces.SplitKinkyFaces(0.01);


                Brep[] res, falget;
                // Two-sided solid: first an open offset to -dist, then a solid offset of 2·dist
                // from it. With dist 2.55, the solid spans from -2.55 to +2.55 around the original
                // surface.
                if (bothsideTorF && b_solid)
                {
                    res = Brep.CreateOffsetBrep(brep, -1 * dist, false, roundcn, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out falget, out falget);
                    res = Brep.CreateOffsetBrep(res[0], 2 * dist, true, roundcn, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out falget, out falget);
                    da.SetData(0, res[0]);
                }

                else if (bothsideTorF && !b_solid)
                {
                    // Two-sided open: res1 copies the -dist shell before res is reassigned. The
                    // second offset of 2·dist from it lands at +dist, so the output list holds the
                    // two shells.
                    res = Brep.CreateOffsetBrep(brep, -1 * dist, false, roundcn, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out falget, out falget);
                    var res1 = res[0].DuplicateBrep();
                    res = Brep.CreateOffsetBrep(res[0], 2 * dist, false, roundcn, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out falget, out falget);
                    
                    Split.Add(res1);
                    Split.Add(res[0]);
                    da.SetDataList(0, Split);
                }


                else
                {
                    // One-sided: a single offset by dist, which is solid or open depending on the
                    // Solid input.
                    res = Brep.CreateOffsetBrep(brep, dist, b_solid, roundcn, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out falget, out falget);
                    da.SetData(0, res[0]);
                }


                // Merging here runs only for solid results, then output 0 is set again with the
                // merged Brep.
                if (MergeAllFaceTorF && b_solid)
                {
                 
                   bool a= res[0].MergeCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance); da.SetData(0, res[0]);
                }




            }
            #endregion

            #region GetGeo From Mesh Type

            else if (GeoType == "Rhino.Geometry.Mesh")
            {
                var targetMesh = geo as Mesh;
                var solidMesh = new List<Mesh>();
                var DuoSideMesh = new List<Mesh>();

                // Mesh branch, using the same two-step -dist then 2·dist scheme as the Brep
                // branch.
                if (bothsideTorF && b_solid)
                {
                    var one = targetMesh.Offset(-1 * dist, false);
                    one = one.Offset(2 * dist, true);
                    if (MergeAllFaceTorF)
                    {
                        one.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                        da.SetData(0, one);
                    }
                    else da.SetData(0, one);
                }


                else if (bothsideTorF && !b_solid)
                {
                    var one = targetMesh.Offset(-1 * dist, false);
                    DuoSideMesh.Add(one);
                    one = one.Offset(2 * dist, false);
                    DuoSideMesh.Add(one);
                    // The list of both shells is output now; it is replaced below only when
                    // merging is on.
                    var outlists = DuoSideMesh.ToList();  da.SetDataList(0, outlists);

                    if (MergeAllFaceTorF)
                        foreach (var item in DuoSideMesh)
                        {
                            item.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                            solidMesh.Add(item);
                        }


                    // When merging is off, solidMesh stays empty. In that case output 0 keeps
                    // the list set just above.
                    if (MergeAllFaceTorF) da.SetDataList(0, solidMesh);
                }

                else
                {
                    // One-sided mesh offset, solid when "Solid?" is on, with optional face merging
                    // before output.
                    var one = targetMesh.Offset(dist, b_solid);

                    if (MergeAllFaceTorF) one.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                    da.SetData(0, one);
                }
            }
            #endregion 

            #region  GetGeo From SuBD Type

            else if (GeoType == "Rhino.Geometry.SubD")
            {
                var targetSubD = geo as SubD;
                var solidSubD = new List<SubD>();
                var DuoSideSubD = new List<SubD>();

                // The SubD branch follows the same three cases as the Mesh branch.
                if (bothsideTorF && b_solid)
                {
                    var one = targetSubD.Offset(-1 * dist, false);
                    one = one.Offset(2 * dist, true);
                    if (MergeAllFaceTorF)
                        one.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);

                    da.SetData(0, one);
                }


                else if (bothsideTorF && !b_solid)
                {
                    var one = targetSubD.Offset(-1 * dist, false);
                    DuoSideSubD.Add(one);
                    one = one.Offset(2 * dist, false);
                    DuoSideSubD.Add(one);
                    var outlists =DuoSideSubD.ToList(); da.SetDataList(0, outlists);

                    if (MergeAllFaceTorF)
                        foreach (var item in DuoSideSubD)
                        {
                            item.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                            solidSubD.Add(item);
                        }


                    // As in the mesh branch, output 0 keeps the list set above unless merging is
                    // on.
                    if (MergeAllFaceTorF) da.SetDataList(0, solidSubD);
                }

                else
                {
                    var one = targetSubD.Offset(dist, b_solid);
                    if (MergeAllFaceTorF)
                        one.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);

                    da.SetData(0, one);
                }
            }

            #endregion

            #region Out Data


            // Output 1 always gets the input's type name, whichever branch ran.
            da.SetData(1, GeoType);
            #endregion 
        }

        /// <summary>
        ///   Provides an Icon for every component that will be visible in the User Interface.
        ///   Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.OffsetGeometry; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("D83AD33C-9C9C-49C2-B4A7-F5393FEFE5A8");
            }
        }

        public object RhinoDocument { get; private set; }
    }
}
