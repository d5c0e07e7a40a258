/*
 * Serves as the base of the segmenter transformers and as the collector that drives them. The root
 * instance is fed syntax nodes through CheckCollectNode, which picks a specialised transformer per
 * node kind via its TryApplies and records it in Transformers. TrackNodes then annotates the
 * recorded nodes in the root, and Transform calls each transformer's Process on the evolving root.
 * Because Process implementations such as BinaryArrayFuncTransformer find their node with
 * GetCurrentNode, Transform must receive the root returned by TrackNodes. Static helpers classify
 * ILNumerics array and scalar types for the TryApplies checks.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp;

namespace ILNumerics.Accelerator.Segmenter.Transformers {
    /// <summary>
    /// Basic transformer. 
    /// </summary>
    public class CSharpTransformer<TNode> : ITransformer where TNode : SyntaxNode {

        /// <summary>
        /// Compilation
        /// </summary>
        public Compilation Compilation { get; set; }
        /// <summary>
        /// Semantic model
        /// </summary>
        public SemanticModel Model { get; set; }

        /// <summary>
        /// Shared segmenter state, such as the file id and Run invocation counter used by generated
        /// calls.
        /// </summary>
        public SegmenterContext Context { get; set; }

        /// <summary>
        /// Set by Transform; callers can read it to learn whether the returned root lies in a
        /// different tree than the collected nodes.
        /// </summary>
        public bool Modified { get; set; } = false;

        /// <summary>
        /// The original, untracked node this transformer rewrites; it stays null on the collecting
        /// instance.
        /// </summary>
        protected TNode Node { get; set; }

        /// <summary>
        /// Maps each collected original node to its transformer, one entry per node; the keys are
        /// also the nodes passed to TrackNodes.
        /// </summary>
        private Dictionary<SyntaxNode, ITransformer> m_transformers = new Dictionary<SyntaxNode, ITransformer>();
        public Dictionary<SyntaxNode, ITransformer> Transformers {
            get { return m_transformers;  }
        }

        /// <summary>
        /// Copies the collector's compilation, model and segmenter context, so all transformers of
        /// one pass share them.
        /// </summary>
        protected CSharpTransformer(TNode node, ITransformer context) : this(context.Compilation, context.Model, context.Context) {
            Node = node;
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="compilation">The compilation</param>
        /// <param name="model">The semantic model</param>
        /// <param name="context">Context of the transformer functionalilty.</param>
        public CSharpTransformer(Compilation compilation, SemanticModel model, SegmenterContext context) {
            Compilation = compilation;
            Model = model;
            Context = context;
        }
        /// <summary>
        /// For unit testing.Dummy initialization
        /// </summary>
        /// <param name="context"></param>
        internal CSharpTransformer(SegmenterContext context) {
                // Compilation and Model stay null here, so helpers that query them cannot be used
                // on this instance.
                Context = context;
        }

        /// <summary>
        /// Transform the provided syntax tree. Should be overridden
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public virtual SyntaxNode Process(SyntaxNode node) {
            return null;
        }

        
        /// <summary>
        /// Test if the provided invocation node is tranformable with this transformer
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal bool CheckCollectNode(SyntaxNode node, out bool endParsing) {
            endParsing = false;
            // A node already registered counts as transformable without rerunning the checks; Add
            // below would otherwise throw on the duplicate key.
            if (Transformers.ContainsKey(node)) return true;
            ITransformer transformer = null;
            bool rv = true;
            // Case order matters: SetValue, SetRange and Subarray invocations are matched before
            // the general invocation case. A recognised name whose TryApplies returns null does
            // not fall through to StaticFuncTransformer.
            switch (node) {
                case VariableDeclarationSyntax vd:
                    // Only declarations of Mutable`6-derived array types are considered for a
                    // release before the declaration.
                    if(!isArrayVariableOrType(vd.Type, this, out ITypeSymbol arrayType, out TypeInfo obtype, "ILNumerics.Core.Arrays.Mutable`6")) break;
                    transformer = ReleaseBeforeDeclarationTransformer.TryApplies(vd, this);
                    break;
                case InvocationExpressionSyntax invocExpr 
                        when (invocExpr.Expression as MemberAccessExpressionSyntax) is var ma && ma != null && ma.Name.ToString() == "SetValue":
                    transformer = SetValueTransformer.TryApplies(invocExpr, this);
                    break;
                case InvocationExpressionSyntax invocExpr
                        when (invocExpr.Expression as MemberAccessExpressionSyntax) is var ma && ma != null && ma.Name.ToString() == "SetRange":
                    transformer = SetRangeTransformer.TryApplies(invocExpr, this);
                    break;
                case InvocationExpressionSyntax invocExpr
                        when (invocExpr.Expression as MemberAccessExpressionSyntax) is var ma && ma != null && ma.Name.ToString() == "Subarray":
                    transformer = GetRangeTransformer.TryApplies(invocExpr, this);
                    break;
                // An assignment to an indexer goes to SetIndexerTransformer; the element access on
                // its left side is excluded from the GetIndexer case below.
                case AssignmentExpressionSyntax assignm
                        when (assignm.Left as ElementAccessExpressionSyntax) is var ea && ea != null:
                    transformer = SetIndexerTransformer.TryApplies(assignm, this);
                    break;
                case ElementAccessExpressionSyntax elAcc
                        when (elAcc.Parent as AssignmentExpressionSyntax) is var parent && (parent == null || parent.Left != elAcc):
                    transformer = GetIndexerTransformer.TryApplies(elAcc, this);
                    break;
                case InvocationExpressionSyntax invoc:
                    transformer = StaticFuncTransformer.TryApplies(invoc, this);
                    rv = true;
                    endParsing = false;
                    break;
                case BinaryExpressionSyntax binExpr:
                    var tres = BinaryArrayFuncTransformer.TryApplies(binExpr, this);
                    transformer = tres;
                    if(tres != null) {
                        rv = true;
                        endParsing = false;
                    }
                    break;
            }
            // Returns true only when a transformer was found; endParsing stays false on every
            // path.
            if (transformer != null) {
                Transformers.Add(node, transformer);
                return rv;
            }
            return false;
        }

        /// <summary>
        /// Try track all nodes in root which are contained in the internal transformer dictionary.
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public SyntaxNode TrackNodes(SyntaxNode root) {
            // Roslyn's TrackNodes returns a new root in which the copies of these keys can later
            // be found with GetCurrentNode.
            var newRoot = root.TrackNodes(Transformers.Keys);
            return newRoot;
        }

        /// <summary>
        /// Collect all found transformers and apply them, in turn.
        /// </summary>
        /// <param name="root">The project to transform</param>
        /// <returns>The transformed project</returns>
        public SyntaxNode Transform(SyntaxNode root) {
            // Each Process receives the root returned by the previous one, in the dictionary's
            // enumeration order. Modified is then set when at least one transformer is registered
            // and the final root lies in a different syntax tree than the first collected node.
            foreach (var kv in Transformers) {
                root = kv.Value.Process(root);
            }
            /// transformations performed?
            if (Transformers.Count > 0 && Transformers.Keys.ElementAt(0).SyntaxTree != root.SyntaxTree)
                Modified = true;
            return root;
        }



        /// <summary>
        /// Null arguments and expressions without a type return false; the type is matched by its
        /// name, and only the Int32 check ignores case.
        /// </summary>
        protected static bool isScalarIntegerExpression(ArgumentSyntax e, ITransformer ctx) {
            if (e == null) return false;
            var expression = e.Expression;
            var info = ctx.Model.GetTypeInfo(expression);
            var type = info.Type;
            // Only the Int32, Int64 and UInt32 types pass.
            if (type == null|| !type.IsValueType || (!(type.Name?.ToLower() == "int32") && type.Name != "Int64" && type.Name != "UInt32")) return false;
            return true;
        }

        /// <summary>
        /// Create an invocation expression referencing SegmentTypeExtensions.Release(identifier)
        /// </summary>
        /// <param name="ident"></param>
        /// <returns></returns>
        protected static StatementSyntax releaseIdentifier(IdentifierNameSyntax ident) {
            // The identifier is inserted through its text and the whole call is parsed from a
            // string.
            var stmt = SyntaxFactory.ExpressionStatement(
                    SyntaxFactory.ParseExpression($"ILNumerics.Core.Internal.SegmentTypeExtensions.Release({ident})"));
            return stmt;
        }

        protected static StatementSyntax releaseAssignee(AssignmentExpressionSyntax simpleAssignment) {
            // For assignment targets such as a[i] or a.b the cast yields null.
            return releaseIdentifier(simpleAssignment.Left as IdentifierNameSyntax);
        }

        /// <summary>
        /// Resolves the expression's type and accepts it only if it derives from arrayBaseTypeName
        /// and is neither a Cell type nor matched by excludeNameFilterPattern. Generic types must
        /// have a numeric element type, returned in elementType. Non-generic types are accepted
        /// only when their name contains "Logical", with System.Boolean as element type. arrayType
        /// always receives the type info, even on failure.
        /// </summary>
        protected static bool isArrayVariableOrType(ExpressionSyntax identifier, ITransformer ctx, 
                                out ITypeSymbol elementType,  out TypeInfo arrayType,
                                string arrayBaseTypeName= "ILNumerics.BaseArray",
                                string excludeNameFilterPattern = "") {
            elementType = null;
            arrayType = ctx.Model.GetTypeInfo(identifier);
            var ssType = arrayType.Type;
            var BaseType = ctx.Compilation.GetTypeByMetadataName(arrayBaseTypeName);
            var symType = ssType as INamedTypeSymbol;
            if (symType == null) return false;
            // A type without a name is rejected as well.
            if (symType.Name?.Contains("Cell") ?? true) return false;
            if(!string.IsNullOrEmpty(excludeNameFilterPattern)) {
                if (symType.Name?.Contains(excludeNameFilterPattern) ?? true) return false;
            }
            if (CSharpSegmenter.isDerivedFrom(symType, BaseType)) {
                if (symType.IsGenericType) {
                    elementType = symType.TypeArguments[0];
                    if (!isNumericPrimitiveType(elementType)) return false;
                } else {
                    if (symType.Name.Contains("Logical")){
                        elementType = ctx.Compilation.GetTypeByMetadataName("System.Boolean");
                    } else  {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts the integer and floating-point primitives, excluding bool, char and decimal,
        /// plus ILNumerics complex and fcomplex by their full names.
        /// </summary>
        private static bool isNumericPrimitiveType(ITypeSymbol elementType) {
            if (!elementType.IsValueType) return false;
            switch (elementType.SpecialType) {
                case SpecialType.System_Byte:
                case SpecialType.System_SByte:
                case SpecialType.System_Single:
                case SpecialType.System_Double:
                case SpecialType.System_Int16:
                case SpecialType.System_UInt16:
                case SpecialType.System_Int32:
                case SpecialType.System_UInt32:
                case SpecialType.System_Int64:
                case SpecialType.System_UInt64:
                    return true;
            }
            switch(elementType.ToString()) {
                case "ILNumerics.complex":
                case "ILNumerics.fcomplex":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts at node itself, so a node of type T is returned as is; returns null when no
        /// ancestor matches.
        /// </summary>
        protected static T findParent<T>(SyntaxNode node) where T: SyntaxNode {
            while (node!=null) {
                if (node is T) return node as T;
                node = node.Parent;
            }
            return null;
        }
    }
}
