// Stand-in for Rhino's render materials (Rhino.Render.RenderMaterial), which Rhino3dm lacks: a
// basic material and its named parameters; the parameters that a basic material has (diffuse,
// transparency, reflectivity) are kept on it too. Rendering itself is not rebuilt.
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;

namespace Rhino.Render
{
    public class RenderMaterial
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private RenderMaterial(Material material) { Material = material; }
        public Material Material { get; }
        public string Name { get => Material.Name; set => Material.Name = value; }

        public static RenderMaterial CreateBasicMaterial(Material material, RhinoDoc doc) =>
            material == null ? null : new RenderMaterial(new Material(material));

        public bool SetParameter(string parameterName, object value)
        {
            _parameters[parameterName] = value;
            switch (parameterName)
            {
                case "diffuse" when value is Color c: Material.DiffuseColor = c; break;
                case "transparency" when value is double t: Material.Transparency = t; break;
                case "reflectivity" when value is double r: Material.Reflectivity = r; break;
            }
            return true;
        }

        public object GetParameter(string parameterName) => _parameters.TryGetValue(parameterName, out var v) ? v : null;
        public Material ToMaterial() => new Material(Material);
    }
}
