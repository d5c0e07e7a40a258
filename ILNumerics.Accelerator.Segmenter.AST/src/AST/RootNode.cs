/*
 * Tree root that wraps node A and copies A.Type, so A must not be null.
 */
using System;
using System.Runtime.Serialization;

namespace ILNumerics.Accelerator.Segmenter.AST {
    [DataContract]
    public class RootNode : BaseNode {

        public RootNode(BaseNode A) : base("Root", A, A.Type) {
        }
        protected RootNode() : base() { }

    }
}
