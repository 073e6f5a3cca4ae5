/*
 * Extrudes an open brep into a solid-like shape, either along a vector or to a tip point. Edges
 * with a single trim, which are the naked boundary edges, are extruded into side surfaces. The
 * sides are joined with the original brep and, for a vector, a translated copy that closes the far
 * end. A zero vector, a brep without naked edges, or a failed join returns the input brep
 * unchanged.
 */
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;

namespace Flexibility
{
    public static class extrude
    {
        public static Brep ExtrudeBrep(Brep brp, Vector3d dir)
        {
            Brep output_brep;
            if (!dir.IsZero)
            {
                List<Curve> outline_curve = new List<Curve>();
                for (int i = 0; i <=checked( brp.Edges.Count - 1); i = checked(i + 1))
                {
                    // An edge used by only one trim lies on the open boundary. A closed brep has
                    // none, which leads to the unchanged return below.
                    if (brp.Edges[i].TrimCount == 1)
                    {
                        outline_curve.Add(brp.Edges[i].DuplicateCurve());
                    }
                }



                if (outline_curve.Count != 0)
                {
                    List<Brep> breplist = new List<Brep>() { brp };
                    int loopTo2 = checked(outline_curve.Count - 1);
                    for (int j = 0; j <= loopTo2; j = checked(j + 1))
                    {
                        // A side that fails to extrude is skipped, which leaves a gap in the join.
                        var surface = Surface.CreateExtrusion(outline_curve[j], dir);
                        if (surface != null)
                        {
                            Brep brep = surface.ToBrep();
                            // Side surfaces from polyline edges get split at their kinks into
                            // separate faces.
                            brep.Faces.SplitKinkyFaces();
                            breplist.Add(brep);
                        }
                    }

                    // The copy moved by dir forms the far cap of the extrusion.
                    Brep brp2 = brp.DuplicateBrep();
                    brp2.Translate(dir);
                    breplist.Add(brp2);

                    var jbreps = Brep.JoinBreps(breplist, 0.0001);
                    // Only the first joined piece is returned, so any parts that fail to join are
                    // dropped.
                    output_brep = jbreps == null ? brp : jbreps[0];
                }
                else
                {
                    output_brep = brp;
                }

            }
            else
            {
                output_brep = brp;
            }

            return output_brep;
        }
        
        /// <summary>
        /// Same steps as the vector overload, but the sides taper to tip and meet there, so no cap
        /// is added.
        /// </summary>
        public static Brep ExtrudeBrep(Brep brp, Point3d tip)
        {
            Brep output_brep;
            List<Curve> outline_curve = new List<Curve>();
            for (int i = 0; i <=checked( brp.Edges.Count - 1); i = checked(i + 1))
            {
                if (brp.Edges[i].TrimCount == 1)
                {
                    outline_curve.Add(brp.Edges[i].DuplicateCurve());
                }
            }

            if (outline_curve.Count != 0)
            {
                List<Brep> breplist = new List<Brep>() { brp };

                int loopTo2 = checked(outline_curve.Count - 1);
                for (int j = 0; j <= loopTo2; j = checked(j + 1))
                {
                    var surface = Surface.CreateExtrusionToPoint(outline_curve[j], tip);
                    if (surface != null)
                    {
                        Brep brep = surface.ToBrep();
                        brep.Faces.SplitKinkyFaces();
                        breplist.Add(brep);
                    }
                }

                var jbreps = Brep.JoinBreps(breplist, 0.0001);
                output_brep = jbreps == null ? brp : jbreps[0];
            }
            else
            {
                output_brep = brp;
            }

            return output_brep;
        }
    }
}
