/*
 * Wraps the raw output array of a node evaluation and hands outputs back in plain form. The
 * constructor stores the array, and both the indexer and GetOutput return one entry. A Grasshopper
 * data structure becomes a DataTree<object> with its paths kept, and every item in it is
 * unwrapped. Any other value has its Goo and object wrappers stripped by the recursive Unwrap.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.NodeInCode;

namespace Flexibility
{
    public class GhNodeResult
    {
        private readonly object[] _rawOutputs;

        public GhNodeResult(object[] outputs)
        {
            // A null array becomes an empty one, so the Length checks in GetOutput need no null
            // test.
            _rawOutputs = outputs ?? new object[0];
        }

        /// <summary>
        /// 按索引获取输出，自动转为可操作类型
        /// </summary>
        public object this[int index]
        {
            get
            {
                return GetOutput(index);
            }
        }

        /// <summary>
        /// 获取所有原始输出
        /// </summary>
        public object[] AllOutputs => _rawOutputs;

        /// <summary>
        /// 获取指定索引的输出，自动转为可操作类型
        /// </summary>
        public object GetOutput(int index)
        {
            // An out-of-range index gives null instead of throwing, so callers cannot tell it
            // apart from a null output.
            if (index < 0 || index >= _rawOutputs.Length)
                return null;

            var raw = _rawOutputs[index];

            // 如果是 Grasshopper 数据结构，转换为 DataTree
            if (raw is Grasshopper.Kernel.Data.IGH_Structure ghStructure)
            {
                return ToDataTree(ghStructure);
            }

            // 尝试解包 Goo 类型
            return Unwrap(raw);
        }

        /// <summary>
        /// 将 Grasshopper 数据结构转换为 DataTree
        /// </summary>
        private static Grasshopper.DataTree<object> ToDataTree(Grasshopper.Kernel.Data.IGH_Structure structure)
        {
            var tree = new Grasshopper.DataTree<object>();
            // Each branch keeps its source path, so the tree has the same branching as the
            // structure.
            foreach (var path in structure.Paths)
            {
                var branch = structure.get_Branch(path);
                foreach (var item in branch)
                {
                    tree.Add(Unwrap(item), path);
                }
            }
            return tree;
        }

        /// <summary>
        /// 解包 Grasshopper Goo 类型为原始类型
        /// </summary>
        private static object Unwrap(object obj)
        {
            if (obj == null)
                return null;

            // 处理 GH_ObjectWrapper
            if (obj is GH_ObjectWrapper wrapper)
                return Unwrap(wrapper.Value);

            // 处理 IGH_Goo 类型
            if (obj is IGH_Goo goo)
            {
                // A successful cast is unwrapped again, so nested wrappers are peeled until a
                // non-Goo value remains; a failed cast returns the Goo itself.
                if (goo.CastTo(out object value))
                    return Unwrap(value);
                return goo;
            }

            return obj;
        }
    }
}
