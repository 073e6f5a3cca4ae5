using System.Collections.Generic;
using System.Linq;

namespace Flexibility
{
    /// <summary>
    /// Shared number helpers for remapping values.
    /// </summary>
    public static class Remap
    {
        /// <summary>
        /// The numbers 0 to 1 in count equal steps, count + 1 values; Range(4) gives 0, 0.25, 0.5,
        /// 0.75, 1.
        /// </summary>
        public static List<double> Range(int count) =>
            Enumerable.Range(0, count + 1).Select(i => count == 0 ? 0.0 : (double)i / count).ToList();

        /// <summary>
        /// The values mapped linearly from their own smallest..largest onto the target; all to the
        /// target's middle when either has no length.
        /// </summary>
        public static List<double> RemapFast(List<double> values, Rhino.Geometry.Interval target)
        {
            if (values.Count == 0) return new List<double>();
            var source = new Rhino.Geometry.Interval(values.Min(), values.Max());
            return values.Select(v => source.IsSingleton || target.IsSingleton ? target.Mid : target.T0 + (v - source.T0) / source.Length * target.Length).ToList();
        }

        /// <summary>
        /// The colours at the range values along a gradient through the colours, as the colour
        /// interpolation component computes them.
        /// </summary>
        public static List<System.Drawing.Color> interpolateColor(List<System.Drawing.Color> colors, List<double> range) =>
            action.ColorInterpolate.interpolate(colors, range);
    }
}
