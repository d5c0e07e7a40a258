namespace ILNumerics.Accelerator.AST {
    using System;
    using System.Diagnostics;
    using ILNumerics.Accelerator.Segmenter;

    /// <summary>
    /// Implements basic functionality which is available for all node derivates with one child (or argument) only. 
    /// </summary>
    /// <remarks>
    /// Neither all unary functions have one child, nor all opertional nodes with one child have unary results.
    /// </remarks>
    [DebuggerDisplay("{" + nameof(Name) + "}")]
    public abstract class UnaryNode : OperationNode {

        /// <summary>
        /// Returns a code expression which applies the unary function to the supplied expression.
        /// </summary>
        /// <typeparam name="T">The type of code expressions output by the composer.</typeparam>
        /// <param name="varInName">The represenation of the variable to be processed. May depend on the target language.</param>
        /// <param name="composer">The composer which is solely used for composition.</param>
        /// <param name="targetOutputIndex">reserved for future version.</param>
        /// <returns>An expression which handles the operations.</returns>
        public abstract T GetComputationExpression<T>(T varInName, Composer<T> composer, int targetOutputIndex = 0) where T : class;


        /// <summary>
        /// Initializes a new instance of the UnaryNode class.
        /// </summary>
        /// <param name="name">The name of the function the node represents.</param>
        /// <param name="type">The value type the operation processes.</param>
        /// <param name="A">The child of this node..</param>
        public UnaryNode(string name, Type type, BaseNode A)
            : base(name, type, 1, 0)
        {
            // The slot is assigned even when A is null, so the single child slot always exists;
            // the parent link is only set for a real child.
            Children[0] = A;
            if (A != null) { A.Parent = this; }
        }

        // used for cloning
        /// <summary>
        /// consrtuctor for internal use only.
        /// </summary>
        protected UnaryNode(UnaryNode other)
            : base(other) {
        }

        #region NODE MEMBERS

        /// <summary>
        /// Returns a code expression that declares value type usage in the output language.
        /// </summary>
        /// <typeparam name="T">the output medium for the expressions.</typeparam>
        /// <param name="composer">Responsible for output language code generation.</param>
        /// <param name="targetOutputIndex">Not used.</param>
        /// <returns>virtual base method returns <c>default(T)</c>.</returns>
        public virtual T GetTypeDeclarationExpression<T>(Composer<T> composer, int targetOutputIndex = 0)
            where T : class {
            // Null for the reference types allowed by the constraint; callers must treat null as
            // "no declaration needed".
            return default(T);
        }

        #endregion

        #region ContextAwareBaseClasses members

        /// <summary>
        /// Returns an expression which evaluates the computational effort for this node and all its children.
        /// </summary>
        /// <param name="deviceCategory">The device category the node is considered to run on. The returned result may depend on that.</param>
        /// <returns>Expression to measure node complexity.</returns>
        /// <remarks>Unary operation nodes may evaluate only their children in general. Thus, they return '1' by default as
        /// the children are addtionally taken into considerations.
        /// </remarks>
        public override string GetCostExpression(DeviceTypes deviceCategory)
        {
            // Only this node's own cost; the children are costed separately.
            return "1";
        }

        #endregion

        #region Member overrides

        /// <summary>
        /// Returns an identifying string for use in dictionaries.
        /// </summary>
        /// <returns>A string which identifies this node instance.</returns>
        public override string getIdentifier() {
            // The identifier embeds the child identifier, so equal subtrees give equal keys. A
            // null child yields "()".
            return "<" + this.Type.Name + ">" + this.Name.ToLower()
                + '(' + this.Children[0]?.Identifier + ')';
        }

        #endregion
    }


}
