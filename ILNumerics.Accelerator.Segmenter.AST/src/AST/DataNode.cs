using System;
using System.Runtime.Serialization;

namespace ILNumerics.Accelerator.Segmenter.AST {

    /// <summary>
    /// Base of the nodes standing for data (arrays). Abstract: the XML reader and the resolver skip it.
    /// </summary>
    [DataContract]
    public abstract class DataNode : BaseNode {
        protected DataNode(string name, BaseNode A, Type type, object tag = null) : base(name, A, type, tag) { }
        protected DataNode() { }
    }

    /// <summary>
    /// Base of the nodes standing for dense arrays.
    /// </summary>
    [DataContract]
    public abstract class DenseArray : DataNode {
        protected DenseArray(string name, BaseNode A, Type type, object tag = null) : base(name, A, type, tag) { }
        protected DenseArray() { }
    }
}
