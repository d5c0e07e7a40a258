using System.Collections.Generic;
using System.Reflection;

namespace ILNumerics.Accelerator.Segmenter.AST {
    public static class SerializableClone {
        /// <summary>
        /// A deep copy of the tree (children and a reduction's index output I included) that can be
        /// sent to the segment service. The argument nodes (InputArray, ScalarVariable, OutputArray)
        /// get the tags 0, 1, 2, ... in depth-first order, and <paramref name="tagMap"/> maps each
        /// of these to the argument's original tag (its syntax node); the service names the
        /// arguments of the segment's run function by them. All other tags are cleared.
        /// </summary>
        public static BaseNode GetSerializableClone(this BaseNode root, out Dictionary<int, object> tagMap) {
            tagMap = new Dictionary<int, object>();
            return clone(root, null, tagMap);
        }

        private static BaseNode clone(BaseNode node, BaseNode parent, Dictionary<int, object> tagMap) {
            if (node == null)
                return null;
            // The node's own parameterless constructor gives a fresh Children list; all other
            // fields of the node's classes are copied.
            var copy = (BaseNode)System.Activator.CreateInstance(node.GetType(), true);
            for (var t = node.GetType(); t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType != typeof(List<BaseNode>))
                        f.SetValue(copy, f.GetValue(node));
            copy.Parent = parent;
            if (node is InputArray || node is ScalarVariable || node is OutputArray) {
                copy.Tag = tagMap.Count;
                tagMap.Add(tagMap.Count, node.Tag);
            } else {
                copy.Tag = null;
            }
            if (copy is ReductionNode reduction)
                reduction.I = (OutputArray)clone(reduction.I, copy, tagMap);
            foreach (var child in node.Children)
                copy.Children.Add(clone(child, copy, tagMap));
            return copy;
        }
    }
}
