/*
 * Replaces each marked segment expression in a C# syntax tree with a call to code generated by the
 * segmenter service. Process re-maps the context's segment nodes and AST tags onto the given root,
 * then visits it. Visit hands every segment node to CreateSegmentDefinition. That method sends a
 * serializable AST copy to the service and rebuilds the call arguments from the tree's own visited
 * nodes. It appends the generated class code and kernels to the shared context once per service
 * segment id, and gathers service errors in Errors.
 */
using ILNumerics.Accelerator.Segmenter.AST;
using ILNumerics.Accelerator.WCF;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using static ILNumerics.Accelerator.Segmenter.AST.ExtensionMethods;

namespace ILNumerics.Accelerator.Segmenter
{
    /// <summary>
    /// Passes false to the base constructor, so structured trivia is not visited.
    /// </summary>
    public class CSharpSegmentRewriter : CSharpSyntaxRewriter
    {
        #region Constructor

        public CSharpSegmentRewriter(Microsoft.CodeAnalysis.Compilation compilation, SemanticModel semanticModel, SegmenterContext context) : base(false)
        {
            // A missing context or service is rejected up front because CreateSegmentDefinition
            // calls the service without further checks.
            if (context == null || context.SegmenterService == null) throw new ArgumentNullException("context,context.Service");
            this.model = semanticModel;
            this.Compilation = compilation;
            this.Context = context;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Must run before visiting: segment keys refer to nodes of an earlier tree, and
        /// GetCurrentNode resolves them in root, so they must have been tracked there. Visit then
        /// matches nodes by reference against the re-keyed map. Two segments resolving to one node
        /// make Add throw.
        /// </summary>
        public SyntaxNode Process(SyntaxNode root)
        {
            var SegmentNodesMap = new Dictionary<SyntaxNode, SegmentDescription>();

            foreach (var item in Context.Segments)
            {
                SegmentNodesMap.Add(root.GetCurrentNode(item.Key), item.Value);
                // AST tags are re-pointed too, since CreateSegmentDefinition turns them back into
                // call arguments.
                updateCurrentNodes(root, item.Value.SegmentAST);
            }

            Context.Segments = SegmentNodesMap;

            return Visit(root);
        }

        #endregion Public Methods

        #region CodeAnalysis

        /// <summary>
        /// Rebuilds the already-visited file-scoped namespace as a block namespace with the same
        /// parts, reformatted with four-space indents and CRLF line breaks.
        /// </summary>
        public override SyntaxNode VisitFileScopedNamespaceDeclaration(FileScopedNamespaceDeclarationSyntax node)
        {
            node = base.VisitFileScopedNamespaceDeclaration(node) as FileScopedNamespaceDeclarationSyntax;

            // convert namespace syntax -> Normal namespace
            var ns = SyntaxFactory.NamespaceDeclaration(
                        node.AttributeLists,
                        node.Modifiers,
                        node.Name,
                        node.Externs,
                        node.Usings,
                        node.Members).WithTriviaFrom(node).NormalizeWhitespace("    ", "\r\n");

            return ns;
        }

        public override SyntaxNode Visit(SyntaxNode node)
        {
            // A segment whose definition comes back null (no AST) is visited like any other node.
            if (null != node && Context.Segments.ContainsKey(node))
            {
                var newDef = this.CreateSegmentDefinition(Context.Segments[node]);
                if (null != newDef)
                {
                    return newDef;
                }
            }
            return base.Visit(node);
        }

        public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            // The base visit runs first and reaches the receiver, which is the segment node
            // itself. So SyntaxOptimized is already set when the check below looks the segment up
            // by the unvisited receiver.
            var visited = base.VisitInvocationExpression(node);
            // An output segment that was widened to a following Dispose() call replaces the whole call.
            if (node.Expression is MemberAccessExpressionSyntax ma && Context.Segments.TryGetValue(ma.Expression, out var segment)
                && segment.SyntaxTreeRoot is InvocationExpressionSyntax widened && widened.Expression is MemberAccessExpressionSyntax wma
                && wma.Name.ToString() == nameof(IDisposable.Dispose))
                return segment.SyntaxOptimized ?? segment.SyntaxTreeRoot;
            return visited;
        }

        #endregion CodeAnlysis

        #region Private Methods

        /// <summary>
        /// Re-points each InputArray and ScalarVariable whose Tag is a syntax node to the matching
        /// tracked node in root.
        /// </summary>
        private void updateCurrentNodes(SyntaxNode root, BaseNode ast)
        {
            var taggedNodes = ast.FindMany<BaseNode>().Where(ia => (ia is InputArray || ia is ScalarVariable) && ia.Tag is SyntaxNode);

            foreach (var taggedNode in taggedNodes)
            {
                taggedNode.Tag = root.GetCurrentNode(taggedNode.Tag as SyntaxNode);
            }
        }

        /// <summary>
        /// Returns the cached call from SyntaxOptimized when present; otherwise builds and caches
        /// it. Returns null when the segment has no AST.
        /// </summary>
        private SyntaxNode CreateSegmentDefinition(SegmentDescription segment)
        {
            if (segment.SyntaxOptimized != null) return segment.SyntaxOptimized;

            //call service
            if (segment.SegmentAST != null)
            {
                var sTreeRoot = segment.SyntaxTreeRoot;

                // An output-array segment whose value is unused gets no ReturnArray wrapper. The
                // return-value check, made only for output segments, may widen the root to an
                // enclosing Dispose() call, and that wider root is stored back. All other segments
                // get a ReturnArray wrapper unless they already contain one.
                var isOutput = segment.SegmentAST.Find<OutputArray>() != null;

                if (isOutput && isReturnValueRequired(ref sTreeRoot, model) == false)
                {
                    if (sTreeRoot != segment.SyntaxTreeRoot) segment.SyntaxTreeRoot = sTreeRoot;
                }
                else
                {
                    var outputs = segment.SegmentAST.FindMany<ReturnArray>();

                    if (outputs.Count() < 1) segment.SegmentAST = new ReturnArray(segment.SegmentAST.Type, segment.SegmentAST);
                }


                // The RootNode tag is the possibly widened syntax root.
                if (segment.SegmentAST.Find<RootNode>() == null) segment.SegmentAST = new RootNode(segment.SegmentAST) { Tag = sTreeRoot };

                //obtains serializable copy of AST + node to syntax mappings (.Tag)
                //tags will be stored in map
                Dictionary<int, object> tagMap;
                // tagMap links the integer ids in the clone to the original tags; the service
                // returns these ids as strings.
                var astClone = segment.SegmentAST.GetSerializableClone(out tagMap);
                var input = new SegmentWriterInput
                {
                    CompilerSettings = segment.CompilerSettings,
                    SegmentAST = astClone,
                    SegmentNamespace = segment.SegmentNamespace,
                };

                var result = Context.SegmenterService.GenerateSegmentCSharp(input);

                if (result.Errors != null && result.Errors.Count > 0)
                {
                    Errors[segment.SyntaxTreeRoot.Span] = string.Join(Environment.NewLine, result.Errors);
                    // On any service error the original expression is kept, and the errors are
                    // recorded together against the segment span.
                    return segment.SyntaxTreeRoot; //normal csharp assumed
                }

                // A repeated SegmentId reuses the first result's run function name and skips
                // emitting code and kernels again.
                bool segmentAlreadyProcessedEarlier = false;
                if (processedSegments.ContainsKey(result.SegmentId))
                {
                    //already created final code for that. Just use other function:
                    result.SegmentRunFunctionFullyQualifiedName = processedSegments[result.SegmentId].SegmentRunFunctionFullyQualifiedName;
                    segmentAlreadyProcessedEarlier = true;
                }
                else
                {
                    processedSegments[result.SegmentId] = result;
                }

                // Two extra slots follow the tagged arguments, so three tags give five entries.
                // The first extra slot holds an id expression 'AssemblyFileIdIdentifier | n'. The
                // post-incremented RunInvocationCounter gives each generated call its own n (1,
                // then 2, and so on). The second is a trailing null literal.
                SyntaxNode[] finalInvocationArgs = new SyntaxNode[result.InvocationSyntaxArgumentListTags.Count() + 2];
                int finalArgCount = 0;
                for (; finalArgCount < result.InvocationSyntaxArgumentListTags.Count(); finalArgCount++)
                {
                    // Visiting the tagged node also replaces segments nested inside the argument.
                    finalInvocationArgs[finalArgCount] = (tagMap[int.Parse(result.InvocationSyntaxArgumentListTags[finalArgCount])] as SyntaxNode);

                    finalInvocationArgs[finalArgCount] = Visit(finalInvocationArgs[finalArgCount]);

                    //for deserilization compatibility, we might have to convert arguments
                    if (!string.IsNullOrWhiteSpace(result.InvocationArgumentConversions[finalArgCount]))
                    {
                        // A conversion is a format string whose {0} receives the argument's source
                        // text; conversions are indexed in parallel with the tags.
                        var conversionStr = result.InvocationArgumentConversions[finalArgCount];
                        finalInvocationArgs[finalArgCount] = SyntaxFactory.Argument(SyntaxFactory.ParseExpression(String.Format(conversionStr, finalInvocationArgs[finalArgCount].ToString())));
                    }
                }

                convertScalarArguments(finalInvocationArgs, result);

                //add service and kernel args
                finalInvocationArgs[finalArgCount++] = SyntaxFactory.Argument(
                                                                              SyntaxFactory.ParseExpression(String.Format("{0} | {1}",
                                                                                            Context.AssemblyFileIdIdentifier,
                                                                              Context.RunInvocationCounter++)
                                                                             )
                                                                             );
                finalInvocationArgs[finalArgCount] = SyntaxFactory.Argument(SyntaxFactory.LiteralExpression(SyntaxKind.NullLiteralExpression));
                SyntaxNode invoke = null;
                // Entries already built as ArgumentSyntax are kept; plain visited expressions are
                // wrapped as arguments.
                invoke = SyntaxFactory.InvocationExpression(
                                                           SyntaxFactory.IdentifierName(result.SegmentRunFunctionFullyQualifiedName),
                                                           SyntaxFactory.ArgumentList(
                                                            SyntaxFactory.SeparatedList(
                                                              finalInvocationArgs.Select(
                                                               fa => { var arg = fa as ArgumentSyntax; if (arg == null) { return SyntaxFactory.Argument(fa as ExpressionSyntax); } return arg; }
                                                               )
                                                              )
                                                            )
                                                           );

                // Copying the trivia keeps the comments and spacing around the replaced
                // expression.
                invoke = invoke.WithLeadingTrivia(segment.SyntaxTreeRoot.GetLeadingTrivia()).WithTrailingTrivia(segment.SyntaxTreeRoot.GetTrailingTrivia());

                // Each distinct SegmentId adds its header, class and subsegment definitions and
                // kernels to the context only once.
                if (!segmentAlreadyProcessedEarlier)
                {
                    Context.SegmentsCode.AppendLine("// Created by '" + result.ServiceUri + "', version: " + result.VersionAPI + ", on: " + DateTime.Now.ToString("yyyy-MM-dd-HHmmss"));
                    Context.SegmentsCode.AppendLine("// ILN(enabled = false)");
                    Context.SegmentsCode.AppendLine(result.ClassDefinition);
                    Context.SegmentsCode.AppendLine(result.SubsegmentDefinitions);

                    //register "kernel" blobs
                    foreach (var kernelTuple in result.DynamicKernels)
                    {
                        // Kernel payloads arrive base64-encoded and are stored as bytes under
                        // their key.
                        Context.Kernels.Add(kernelTuple.Key, Convert.FromBase64String(kernelTuple.Value));
                    }
                }

                segment.SyntaxOptimized = invoke;

                return invoke;
            }
            return null;
        }
        private void convertScalarArguments(SyntaxNode[] finalArguments, SegmentWriterResult result)
        {
            for (int i = 0; i < finalArguments.Length; i++)
            {
                var arg = finalArguments[i];

                if (arg != null)
                {
                    switch (arg.Kind())
                    {
                        case SyntaxKind.TrueLiteralExpression:
                            break;
                        case SyntaxKind.FalseLiteralExpression:
                            break;
                        case SyntaxKind.StringLiteralExpression:
                            break;
                        case SyntaxKind.Utf8StringLiteralExpression:
                            break;
                        case SyntaxKind.NumericLiteralExpression:
                            break;
                    }
                }
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Void calls and bare expression statements need no value, while an initializer value, as
        /// in var a = expr;, does. For expr.Dispose(); with no arguments, node becomes the whole
        /// Dispose invocation and false is returned, so that call gets replaced as well. Any other
        /// position returns true.
        /// </summary>
        internal static bool isReturnValueRequired(ref SyntaxNode node, SemanticModel model)
        {
            var symbol = model.GetSymbolInfo(node);

            if ((symbol.Symbol as IMethodSymbol)?.ReturnsVoid ?? false) //depends on the related syntax element (to exclude dispose)
                return false;

            if (node.Parent is EqualsValueClauseSyntax && (node.Parent as EqualsValueClauseSyntax).Value == node) //non void return assigned
                return true;

            if (node.Parent is ExpressionStatementSyntax) return false; //return value not used 

            if (node.Parent is MemberAccessExpressionSyntax && (node.Parent as MemberAccessExpressionSyntax).Kind() == SyntaxKind.SimpleMemberAccessExpression
                && (node.Parent as MemberAccessExpressionSyntax).Name.ToString() == nameof(IDisposable.Dispose)
                && (((node.Parent as MemberAccessExpressionSyntax).Parent is InvocationExpressionSyntax) && ((node.Parent as MemberAccessExpressionSyntax).Parent as InvocationExpressionSyntax).ArgumentList.Arguments.Count == 0))
            {
                node = node.Parent.Parent;

                return false;
            }

            return true;
        }
        #region Fields

        /// <summary>
        /// Keyed by the service's SegmentId and holds the first result for each id.
        /// </summary>
        public Dictionary<string, SegmentWriterResult> processedSegments = new();
        private readonly SemanticModel model;
        private readonly Compilation Compilation;
        private readonly SegmenterContext Context;
        public readonly StringBuilder SegmentsCode = new();
        /// <summary>
        /// Keyed by the span of the segment root; several messages are joined by newlines.
        /// </summary>
        public readonly Dictionary<TextSpan, string> Errors = new();
        public bool Modified { get; internal set; }

        public readonly Dictionary<SyntaxNode, SyntaxNode> SyntaxNodeReplaced = new();

        #endregion Fields
    }

}
