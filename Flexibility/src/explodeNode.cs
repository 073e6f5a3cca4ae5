/*
 * Runs the Grasshopper Explode component through NodeInCode. explode calls it on each curve. It
 * puts output 0 (the segments) into Edges and output 1 (the vertices) into Vertices, both under
 * branch {n} for the nth input curve.
 */
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.NodeInCode;

namespace Flexibility
{
    public static class explodeNode
    {
        public static object Explode(Curve crv, bool res)
        {
            // The component is looked up by name. If it is not found, null is returned and the
            // dynamic indexing in explode will fail.
            var function = Components.FindComponent("Explode");
            object[] inputs = new object[]
            {
            crv, res,
            };

            if (function != null)
            {
                string[] errors;
                var results = function.Evaluate(
                inputs,
                true,
                out errors);

                // The raw per-output array is returned, with one entry per component output.
                object[] outsojb = results;
                return outsojb;
            }
            return null;
        }

        public static DataTree<Curve> explode(List<Curve> pl,out DataTree<Point3d> Vertices)
        {
            DataTree<Curve> Edges = new DataTree<Curve>();
            int n = 0;
            List<object> treeBranch = new List<object>();
            foreach (Curve item in pl)
            {
                // Output 0 is flattened with AllData and cast to Curve. Branch n pairs with the
                // same branch of the vertex tree.
                treeBranch = ((dynamic)Explode(item, true))[0].AllData();
                Edges.AddRange(treeBranch.ConvertAll(p => (Curve)p), new GH_Path(n));
                n++;
            }
            DataTree<Point3d> verticestree = new DataTree<Point3d>();
            n = 0;
            foreach (Curve item in pl)
            {
                // The component is evaluated a second time per curve to read output 1, the
                // vertices.
                treeBranch = ((dynamic)Explode(item, true))[1].AllData();
                verticestree.AddRange(treeBranch.ConvertAll(p => (Point3d)p), new GH_Path(n));
                n++;
            }
            Vertices = verticestree;
            return Edges;
        }




    }

    
}
