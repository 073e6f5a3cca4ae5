/*
 * Extrudes one curve along a direction vector, either from the curve or centred on it. The result
 * can then have kinked faces split and planar holes capped, and can be baked into the active Rhino
 * document. The steps run in a fixed order: extrusion, splitting, capping, output, and only then
 * baking, so the baked brep matches what the output shows. The component message shows the active
 * side mode and cap state.
 */
#region

using System;
using Flexibility.Gh.Properties;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

#endregion

namespace Flexibility.Gh.surface
{
    public class Extrude2Side : GH_Component
    {
        public Extrude2Side()
            : base("Extrude2Side", "Extrude2Side",
                "Flexibility.Gh\n" + '\f' + " Extrude BothSide",
                "Flexibility.Gh", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "CurveToExtrude", GH_ParamAccess.item);
            // The vector's length is the extrusion length; the default is the unit Z axis.
            pManager.AddVectorParameter("direction", "dir", "direction", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddBooleanParameter("Bothside?", "Both?",
                "Bothside به مقدار نصف از دوطرف اکسترود میشود", GH_ParamAccess.item,
                false);
            pManager.AddBooleanParameter("SplitKinkyFaces", "Split?", "SplitKinkyFaces", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("bake?", "bake?", "bake?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("cap?", "cap?", "cap?", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            GeometryBase brp = null;
            Surface srf = null;

            Curve crv = null;
            var dir = new Vector3d();
            var bothSides = false;
            var split = false;
            var bake = false;
            // cap starts as true here, but the registered default of the cap input is false.
            var cap = true;

            da.GetData(0, ref crv);
            da.GetData(1, ref dir);
            da.GetData(2, ref bothSides);
            da.GetData(3, ref split);
            da.GetData(4, ref bake);
            da.GetData(5, ref cap);

            // With Bothside on and cap off, for example, the component shows "Bothside" above "Cap
            // off".
            if (bothSides)
            {
                if (cap)
                    Message = "Bothside\n Cap on";
                else
                    Message = "Bothside\n Cap off";
            }
            else
            {
                if (cap)
                    Message = "OneSide\n Cap on";
                else
                    Message = "OneSide\n Cap off";
            }

            if (!bothSides)
            {
                srf = Surface.CreateExtrusion(crv, dir);
            }
            else
            {
                // Moving the curve back by half the vector centres the extrusion. With dir
                // (0,0,10), the curve shifts by -5 in z and the surface spans -5 to +5 about its
                // first position.
                var trnf = Transform.Translation(-dir / 2);
                crv.Transform(trnf);
                srf = Surface.CreateExtrusion(crv, dir);
            }

            if (split)
            {
                var br = Brep.TryConvertBrep(srf);
                br.Faces.SplitKinkyFaces();
                brp = br;
            }
            else
            {
                brp = srf;
            }

            // The surface or brep is converted to a Brep first, because CapPlanarHoles is a Brep
            // method; only holes bounded by planar loops get caps.
            if (cap)
            {
                var a = brp as Brep;
                a = Brep.TryConvertBrep(brp);
                brp = a.CapPlanarHoles(DocumentTolerance());
            }

            da.SetData(0, brp);

            if (!bake)
                return;
            // Each solve with bake on adds another object to the active document. It then replaces
            // that object with the same brep, passing the split flag as Replace's third argument.
            var guid = RhinoDoc.ActiveDoc.Objects.AddBrep(Brep.TryConvertBrep(brp));
            var splitSrf = false;
            if (split)
                splitSrf = true;
            RhinoDoc.ActiveDoc.Objects.Replace(guid, Brep.TryConvertBrep(brp), splitSrf);
        }

        protected override System.Drawing.Bitmap Icon => Resources.ExtrudeBothhhh;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("888EE4CA-07BA-48DE-884B-597C36CD5C7C");
    }
}
