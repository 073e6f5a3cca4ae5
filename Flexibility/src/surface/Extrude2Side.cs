/*
 * Extrudes curves, surfaces or breps along a direction vector, either from the base or centred on
 * it. It can also split kinks, cap planar holes and add the result to the active Rhino document.
 * SolveInstance first converts the incoming goo to RhinoCommon geometry, then routes it by runtime
 * type name: curves go through Surface.CreateExtrusion, while breps go through
 * extrude.ExtrudeBrep. The component message shows the chosen side mode and cap state.
 */
using System;
// grasshopper
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
// rhino
using Rhino.Geometry;

using Rhino;
using Rhino.DocObjects;

namespace Flexibility.surface
{
    public class Extrude2Side : GH_Component

    {
        /// <summary>
        /// Holds the id of the object last added to the active document, and it persists between
        /// solves.
        /// </summary>
        private Guid id;

        public Extrude2Side()
          : base("Extrude 2Side", "Extrude2Side",
              "Flexibility\n\u000C" + " Extrude BothSide",
              "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Base", "Base", "Base To Extrude", GH_ParamAccess.item);
            pManager.AddVectorParameter("direction", "dir", "direction", GH_ParamAccess.item, Vector3d.ZAxis);
            // When true, the extrusion is split evenly across both sides of the base.
            pManager.AddBooleanParameter("Bothside?", "B?", "Bothside به مقدار نصف از دوطرف اکسترود میشود", GH_ParamAccess.item,false);
            pManager.AddBooleanParameter("SplitKinkyFaces", "Splt?", "SplitKinkyFaces", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("bake?", "bak?", "bake?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("cap?", "cap?", "cap?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            GeometryBase B = null;
            object BB = null;
            Vector3d dir = new Vector3d();
            bool B_S = false;
            bool splt = false;
            bool bak = false;
            // This initial true is overwritten by input 5, whose default is false.
            bool cap = true;

            IGH_GeometricGoo item = null;
            GeometryBase @base = null;
            // Primitive goo types are turned into NURBS curves or breps so the extrusion code gets
            // RhinoCommon geometry. Unlisted types leave @base null, and the component then
            // reports an error and stops.
            if (da.GetData(0, ref item))
            {
                switch (item)
                {
                    case GH_Circle circle:
                        @base = circle.Value.ToNurbsCurve();
                        break;
                    case GH_Rectangle rectangle:
                        @base = rectangle.Value.ToNurbsCurve();
                        break;
                    case GH_Arc arc:
                        @base = arc.Value.ToNurbsCurve();
                        break;
                    case GH_Line line:
                        @base = line.Value.ToNurbsCurve();
                        break;
                    case GH_Box box:
                        @base = box.Value.ToBrep();
                        break;
                    case GH_Surface surface:
                        @base = surface.Value;
                        break;
                    case GH_Point point:
                        @base = new Point(point.Value);
                        break;
                    case GH_Curve curve:
                        @base = curve.Value;
                        break;
                    case GH_Mesh mesh:
                        @base = mesh.Value;
                        break;
                    case GH_Brep brep:
                        @base = brep.Value;
                        break;
                    case GH_SubD subd:
                        @base = subd.Value;
                        break;
                    case GH_Extrusion extrusion:
                        @base = extrusion.Value;
                        break;
                }
            }
            
            da.GetData(1, ref dir);
            da.GetData(2, ref B_S);
            da.GetData(3, ref splt);
            da.GetData(4, ref bak);
            da.GetData(5, ref cap);

            if (@base == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Base geometry type is not supported.");
                return;
            }

            string Geometry_Input = @base.GetType().ToString();

            // The three comparisons are combined by exclusive or. For a Brep the result is false ^
            // true ^ true, which is false, and a NurbsSurface gives true ^ false ^ true, also
            // false, so both reach the else branch. Any other type makes all three comparisons
            // true and the result true, which sends it to the curve branch. The third literal
            // starts with a space, so it never equals a type name.
            if ((Geometry_Input!= "Rhino.Geometry.Brep") ^ (Geometry_Input!= "Rhino.Geometry.NurbsSurface") ^ (Geometry_Input!=" Rhino.Geometry.Surface"))
            {
                // Non-curve types reaching this branch, such as points, meshes or SubDs, stop here
                // with an error.
                var crv = @base as Curve;
                if (crv == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Base must be a curve, surface or brep.");
                    return;
                }

                if (B_S)
                {
                    if (cap) base.Message = "Bothside\n Cap on";
                    else base.Message = "Bothside\n Cap off";
                }
                else
                {
                    if (cap) base.Message = "OneSide\n Cap on";
                    else base.Message = "OneSide\n Cap off";
                }

                //Surface representation of the result
                if (B_S is false)
                    BB = Surface.CreateExtrusion(crv, dir);
                else
                {
                    //Special Bothside extrude
                    Curve C = crv.DuplicateCurve();
                    // For both-side extrusion the curve moves back by half of dir, then extrudes by
                    // dir. Example: dir (0,0,5) gives a span from z-2.5 to z+2.5.
                    Transform T = Transform.Translation(-0.5 * dir);
                    C.Transform(T);
                    BB = Surface.CreateExtrusion(C, dir);
                }

                //Split Kinky Faces
                if (splt is true)
                {
                    // The dynamic casts defer overload choice to runtime, so TryConvertBrep
                    // receives BB as its actual geometry type.
                    dynamic splitBrep = Brep.TryConvertBrep((dynamic)BB);

                    // Split the surface at kinky faces
                    splitBrep.Faces.SplitKinkyFaces();

                    B = splitBrep;
                }
                else
                    B = (dynamic)BB;

                //CAP
                if (cap is true)
                {
                    // Capping always works on a brep converted from B, whether or not kinks were
                    // split, and CapPlanarHoles uses the document tolerance and returns a new
                    // brep.
                    Brep surfBrep = B as Brep;
                    surfBrep = Brep.TryConvertBrep(B);
                    B = surfBrep.CapPlanarHoles(DocumentTolerance());
                }
            }
            else
            {
                /* convert to brep
                 */
                var brep = @base as Brep;

                if (B_S is true)
                {
                    if (cap is true)
                        base.Message = "Bothside\n Cap on";
                    else
                        base.Message = "Bothside\n Cap off";
                }
                else
                {
                    if (cap is true)
                        base.Message = "OneSide\n Cap on";
                    else
                        base.Message = "OneSide\n Cap off";
                }


                // Uses the same half shift-back scheme as the curve branch.
                if (B_S is false)
                    BB = extrude.ExtrudeBrep(brep, dir);
                else
                {
                    //Special Extrude
                    Brep C = brep.DuplicateBrep();
                    Transform T = Transform.Translation(-0.5 * dir);
                    C.Transform(T);
                    BB = extrude.ExtrudeBrep(C, dir);
                }

                B = (dynamic)BB;
            }
            // The output is set before baking, so the result is returned even when bake is off.
            da.SetData(0, B);

            /* add instance in to active doc */
            if (bak is false) return;

            // Baking adds the result to the active document and stores its id, then calls Replace
            // on that id with a fresh conversion of B, passing true only when kinky faces were
            // split.
            id = RhinoDoc.ActiveDoc.Objects.AddBrep(Brep.TryConvertBrep(B));
            bool replace = false;
            if (splt is true)
                replace = true;

            RhinoDoc.ActiveDoc.Objects.Replace(id, Brep.TryConvertBrep(B), replace);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.extrudeSrfB;
            }
        }

        public override GH_Exposure Exposure { get => GH_Exposure.tertiary; }

        public override Guid ComponentGuid
        {
            get { return new Guid("888EE4CA-07BA-48DE-884B-597C36CD5C7C"); }
        }
    }
}
