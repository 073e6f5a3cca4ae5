// Stand-in for Rhino 8 Grasshopper's model linetypes (Grasshopper.Rhinoceros.Drafting): a
// linetype of the model named by the value, and the parameter that carries it; and for its model
// objects (Grasshopper.Rhinoceros.Model): geometry with the attributes it has in the model.
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Drafting
{
    public class ModelLinetype
    {
        public ModelLinetype(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }
}

namespace Grasshopper.Rhinoceros.Drafting.Params
{
    /// <summary>A model linetype, cast from its name or from a linetype.</summary>
    public class GH_ModelLinetype : GH_Goo<ModelLinetype>
    {
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            switch (source)
            {
                case ModelLinetype m: m_value = m; return true;
                case string name: m_value = new ModelLinetype(name); return true;
                case Rhino.DocObjects.Linetype linetype: m_value = new ModelLinetype(linetype.Name); return true;
                default: return false;
            }
        }
    }

    public class Param_ModelLinetype : GH_StandInParam<GH_ModelLinetype>
    {
        public Param_ModelLinetype() : base("Linetype", "Linetype", "2c4e6a8b-0d1f-4a3c-9e5b-7f9a1c3e5d70") { }
    }
}

namespace Grasshopper.Rhinoceros.Model
{
    /// <summary>An object of the model: its geometry and its attributes; it shows as its kind.</summary>
    public class ModelObject
    {
        public ModelObject(Rhino.Geometry.GeometryBase geometry, Rhino.DocObjects.ObjectAttributes attributes)
        {
            Geometry = geometry;
            Attributes = attributes ?? new Rhino.DocObjects.ObjectAttributes();
        }
        public Rhino.Geometry.GeometryBase Geometry { get; }
        public Rhino.DocObjects.ObjectAttributes Attributes { get; }
        public override string ToString() => Geometry?.ObjectType.ToString() ?? "None";
    }
}

namespace Grasshopper.Rhinoceros.Model.Params
{
    /// <summary>A model object, cast from an object of the Rhino document (or its id) or from geometry.</summary>
    public class GH_ModelObject : GH_Goo<ModelObject>
    {
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is System.Guid id) source = Rhino.RhinoDoc.ActiveDoc?.Objects.FindId(id);
            switch (source)
            {
                case ModelObject m: m_value = m; return true;
                case Rhino.DocObjects.RhinoObject o: m_value = new ModelObject(o.Geometry, o.Attributes); return true;
                case Rhino.Geometry.GeometryBase g: m_value = new ModelObject(g, null); return true;
                default: return false;
            }
        }
    }

    public class Param_ModelObject : GH_StandInParam<GH_ModelObject>
    {
        public Param_ModelObject() : base("Model Object", "Object", "6e3b5d1a-8c4f-4b2e-9a7d-1f0c3e5a7b92") { }
    }
}
