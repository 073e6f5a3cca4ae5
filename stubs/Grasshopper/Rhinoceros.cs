// Stand-in for Rhino 8 Grasshopper's model linetypes (Grasshopper.Rhinoceros.Drafting): a
// linetype of the model named by the value, and the parameter that carries it.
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
