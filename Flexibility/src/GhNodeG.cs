/*
 * Runs a named Grasshopper component from plain .NET values through Rhino's NodeInCode API and
 * wraps its outputs in a GhNodeResult. Each argument becomes one input, in order: data structures
 * pass through unchanged, collections spread one item per branch, and single values sit on path
 * {0}.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using Rhino.NodeInCode;

namespace Flexibility
{
    public static class GhNodeG
    {
        public static GhNodeResult Evaluate(string componentName, params object[] inputs)
        {
            // Find the component
            var kangarooComponent = Components.FindComponent(componentName);
            // An unknown name stops the call here, before any input is wrapped.
            if (kangarooComponent == null)
                throw new Exception($"Component not found: {componentName}");

            // Wrap inputs into GH_Path-based DataTrees
            var wrappedInputs = inputs.Select(input =>
            {
                if (input is IGH_Structure)
                    return input;

                var tree = new DataTree<object>();
                // Strings are enumerable as characters, so they are excluded and stay a single
                // item; a list [a, b] becomes branches {0} and {1}, one item each.
                if (input is IEnumerable enumerable && !(input is string))
                {
                    int i = 0;
                    foreach (var item in enumerable)
                    {
                        tree.Add(item, new GH_Path(i++));
                    }
                }
                else
                {
                    tree.Add(input, new GH_Path(0));
                }

                return tree;
            }).ToArray();

            // Call evaluation method properly
            string[] warnings;
            // Any warnings the component reports are not passed on to the caller.
            var outputs = kangarooComponent.Evaluate(wrappedInputs, true, out warnings);

            return new GhNodeResult(outputs);
        }
    }
}
