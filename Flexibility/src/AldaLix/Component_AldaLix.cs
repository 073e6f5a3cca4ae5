/*
 * Base classes for the plugin's components and parameters; both pass "Flexibility" as the category
 * and build the subcategory from a Subcategory value with underscores turned into spaces, so a
 * value named A_B appears as "A B".
 */
using System;
using Flexibility.arch;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace AldaLix
{
    public abstract class Component_AldaLix : GH_Component
    {
        public Component_AldaLix(String name, String nickname, String description, Subcategory subcategory) : base(name, nickname, description, "Flexibility", subcategory.ToString().Replace('_', ' ')) {}
        /// <summary>
        /// Adds an optional generic list input named only with dashes, so a component can leave it
        /// unconnected.
        /// </summary>
        protected void AddSection(GH_InputParamManager pManager) => pManager.AddParameter(new Param_GenericObject { Optional = true }, "------", "---", "------", GH_ParamAccess.list);

    }

    namespace Parameters
    {
        public abstract class Param_AldaLix<T> : GH_Param<T> where T : class, IGH_Goo
        {
            /// <summary>
            /// Every parameter built on this class lands in the Element subcategory.
            /// </summary>
            public Param_AldaLix(String name, String nickname, String description, GH_ParamAccess access) : base(name, nickname, description, "Flexibility", Subcategory.Element.ToString().Replace('_', ' '), access) { }
        }
    }
}
