/*
 * Builds segmentation graphs from the source of a method symbol. AnalyseMethod walks every
 * expression in the method's declaring syntax that is not already in methodExpressionsDispatched,
 * and gives each one its own root node taken from nodePool. A recursive local delegate then
 * classifies each expression by its syntax kind. Arithmetic and bitwise binary expressions, when
 * the method returns a supported primitive type, become typed nodes such as AddNode<double> with
 * two operand nodes. Everything else becomes an OpaqueNode that keeps the original syntax. Every
 * created node gets its Origin from methodFromSymbol and is linked both ways to its parent through
 * Parent and Children.
 */
using ILNumerics.Accelerator.Segmenter.AST;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace ILNumerics.Accelerator.Segmenter {

  public partial class CSharpSegmenter : Segmenter {


    /// <summary>
    /// Extracts all expression nodes from a given method node. 
    /// </summary>
    /// <param name="method">Method symbol to use. The symbol define the analyse 'root'.</param>
    /// <returns>A list of AST nodes. Each node represents one expression. </returns>
    public override List<BaseNode> AnalyseMethod(IMethodSymbol method) {
      // Collects one root per analysed candidate expression, and it is the method's result. If the
      // declaring syntax contains no ExpressionSyntax that passes the filter below, the list comes
      // back empty.
      List<BaseNode> roots = new List<BaseNode>();
      // Since Roslyn-CSharp is a managed code analyser - that is written in C# - we will follow the C# concepts.
      /*
          Structure: 
                Method Symbol            
          >>>>>       |                                                                                                           Source nodes            Syntax nodes                    
                IMethod |                                                                               |
                  |    IBody                                                                             |                           |
                  |       |                                                                              |                           |
                  |    IBlockSyntax                                                                      |                           |
                  |       |                                                                              |                           |
                  | ------/ \............(nested expressions).............(other syntax elements).....   |                           |
                  |  ExpressionSyntax                                                                    |                           |
                  ^     |                                                                                ^                           |
                  |     create source node                                                               |                           |
                  |     |                                                                                |                           |
                  |     |                                                                                |                           v
                  |     |                                                                                |              switch and recurse source nodes
                  |     |                                                                                |                           |
                  |  ExpressionSyntax                                                                    |                           |
                  |     |                                                                                |                           |
                  |     ---->>> recurse ExpressionSyntax                                                 |                           |
                  |                   |                                                                  |                           v                            
                  |                   ^                                                                  |                  recurse graph rep.
                  ^                   create source node                                                 |                           
                  |                                                                                      ^                           
          <<<<<<<<        <<<<<<   back up                                                               | <<<<<<<<<<<<<<<<<            
          
        The decision if to descent the syntax tree into depth (graph oriented) or stop at the deepest level and then 
        ascend n steps to the root nodes depends on the concrete analyser implementation. 
        The Csharp implementation does the latter. While ascending, the constituting nodes are wrapped into typed 
        segmentation nodes, depending on the actual operation they receive. If the operation can not be translated into
        a segment (typed node) OpuqueSegments are created, based on language specific syntax elements. 
        The Csharp analysier is written in this way that the resulting segmentation graph contains syntactic information like 
        'hanging chads' - in order to provide a clue about the semantics of the expression.
      */

      // analyse candidate expression 
      Action<ExpressionSyntax, BaseNode> recurse = null;
      // The delegate is declared as null first so the lambda can call itself through the captured
      // variable, since C# rejects a self-reference while the variable is not yet definitely
      // assigned. Each call attaches exactly one node, either a typed binary node or an
      // OpaqueNode, to parentSourceNode.Children and sets that node's Parent.
      recurse = new Action<ExpressionSyntax, BaseNode>((exprSyntax, parentSourceNode) => {
        // create a source node, if necessary
        BaseNode sourceNode = null;
        // Kind() looks only at the Roslyn syntax kind, and the operand types are never inspected
        // in this switch. The element type of a typed node is decided later from the method's
        // return type.
        switch (exprSyntax.Kind()) {
          // All of these binary kinds get two operand holders and have their operands visited.
          // Only the arithmetic kinds and bitwise And, Or and Xor can map to a typed node below.
          // Shifts, logical operators and comparisons always end in the opaque branch after their
          // operands have been visited.
          case SyntaxKind.AddExpression:
          case SyntaxKind.MultiplyExpression:
          case SyntaxKind.SubtractExpression:
          case SyntaxKind.DivideExpression:
          case SyntaxKind.ModuloExpression:
          case SyntaxKind.LeftShiftExpression:
          case SyntaxKind.RightShiftExpression:
          case SyntaxKind.LogicalOrExpression:
          case SyntaxKind.LogicalAndExpression:
          case SyntaxKind.BitwiseOrExpression:
          case SyntaxKind.BitwiseAndExpression:
          case SyntaxKind.ExclusiveOrExpression:
          case SyntaxKind.NotEqualsExpression:
          case SyntaxKind.EqualsExpression:
          case SyntaxKind.LessThanExpression:
          case SyntaxKind.LessThanOrEqualExpression:
          case SyntaxKind.GreaterThanExpression:
          case SyntaxKind.GreaterThanOrEqualExpression:
            BaseNode l, r;
            bool left = true;
            // l and r are intermediate holders taken from the shared pool. Each recursive call
            // adds its resulting node to their Children, and the holders themselves become the two
            // constructor arguments of the typed node.
            l = nodePool.PopOrNew();
            r = nodePool.PopOrNew();
            // For a binary expression, ChildNodes yields the left and right operand. The operator
            // is a token, not a node, so it is not enumerated here.
            foreach (var child in exprSyntax.ChildNodes()) {
              if (left) {
                recurse(child as ExpressionSyntax, l);
                left = false;
              } else {
                // The left flag is cleared after the first child, so every later child is recursed
                // into r. Only the first child ever reaches l.
                recurse(child as ExpressionSyntax, r);
              }
            }
            // create a wrapper source node - as close as possible to the types of source expression.
            Func<BaseNode, BaseNode, BaseNode> createNode = exprSyntax.Kind() switch {
              SyntaxKind.AddExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Double => (n, n2) => new AddNode<double>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Single => (n, n2) => new AddNode<float>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int32 => (n, n2) => new AddNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new AddNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new AddNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new AddNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new AddNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new AddNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              SyntaxKind.SubtractExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Double => (n, n2) => new SubtractNode<double>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Single => (n, n2) => new SubtractNode<float>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int32 => (n, n2) => new SubtractNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new SubtractNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new SubtractNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new SubtractNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new SubtractNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new SubtractNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              SyntaxKind.MultiplyExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Double => (n, n2) => new MultiplyNode<double>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Single => (n, n2) => new MultiplyNode<float>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int32 => (n, n2) => new MultiplyNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new MultiplyNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new MultiplyNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new MultiplyNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new MultiplyNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new MultiplyNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              SyntaxKind.DivideExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Double => (n, n2) => new DivideNode<double>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Single => (n, n2) => new DivideNode<float>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int32 => (n, n2) => new DivideNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new DivideNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new DivideNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new DivideNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new DivideNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new DivideNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              SyntaxKind.ModuloExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Double => (n, n2) => new ModuloNode<double>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Single => (n, n2) => new ModuloNode<float>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int32 => (n, n2) => new ModuloNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new ModuloNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new ModuloNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new ModuloNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new ModuloNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new ModuloNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              SyntaxKind.BitwiseAndExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Int32 => (n, n2) => new BitAndNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new BitAndNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new BitAndNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new BitAndNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new BitAndNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new BitAndNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              SyntaxKind.BitwiseOrExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Int32 => (n, n2) => new BitOrNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new BitOrNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new BitOrNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new BitOrNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new BitOrNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new BitOrNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              SyntaxKind.ExclusiveOrExpression => method.ReturnType.SpecialType switch {
                SpecialType.System_Int32 => (n, n2) => new BitXOrNode<int>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt32 => (n, n2) => new BitXOrNode<uint>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int16 => (n, n2) => new BitXOrNode<short>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt16 => (n, n2) => new BitXOrNode<ushort>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_Int64 => (n, n2) => new BitXOrNode<long>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                SpecialType.System_UInt64 => (n, n2) => new BitXOrNode<ulong>(n, n2, null) {
                  Origin = methodFromSymbol(method)
                },
                _ => (Func<BaseNode, BaseNode, BaseNode>)null,
              },
              _ => null,
            };
            // The factory was chosen first by syntax kind and then by
            // method.ReturnType.SpecialType, not by the operand types. Example: x * 2.0 in a
            // method returning double selects MultiplyNode<double>. The same expression in a
            // method returning bool, or a bitwise & in a method returning double, leaves
            // createNode null, so sourceNode is null too.
            sourceNode = createNode?.Invoke(l, r);

            // A typed node takes l and r as its operands. Both holders are re-parented to it
            // before it is linked into the parent, so the graph can be walked both upward and
            // downward.
            if (sourceNode != null) {
              l.Parent = sourceNode;
              r.Parent = sourceNode;
              parentSourceNode.Children.Add(sourceNode);
              sourceNode.Parent = parentSourceNode;
            } else {
              // An untranslatable kind keeps its full syntax in an OpaqueNode. That node becomes
              // the leaf attached to the parent in place of a typed node.
              OpaqueNode opaque = new OpaqueNode(exprSyntax);
              // Origin is computed from the same method symbol for every node created in this
              // analysis, whether typed or opaque.
              opaque.Origin = methodFromSymbol(method);
              opaque.Parent = parentSourceNode;
              parentSourceNode.Children.Add(opaque);
              // The holders go back to nodePool so a later PopOrNew can reuse them, and they are
              // not linked to the opaque node. The node graphs already added to their Children by
              // the recursion above stay attached to them.
              nodePool.Push(l);
              nodePool.Push(r);
            }
            break;

          // Every other expression kind ends the descent here as an opaque leaf whose children are
          // not visited. This includes identifiers, literals, invocations, casts and parenthesized
          // expressions. For example, in (a + b) * c the left operand is a
          // ParenthesizedExpression, so it becomes opaque inside the multiplication's graph even
          // though it contains an addition.
          default:
            OpaqueNode deflt = new OpaqueNode(exprSyntax);
            deflt.Origin = methodFromSymbol(method);
            deflt.Parent = parentSourceNode;
            parentSourceNode.Children.Add(deflt);
            break;
        } // end switch ExpressionSyntax       
      }); // end define recurse call

      // Each declaring syntax reference is expanded to all of its descendant nodes, or to the node
      // itself when it has none; a partial method can have more than one reference. The result is
      // then filtered to ExpressionSyntax that is not a key in methodExpressionsDispatched, and
      // this method never adds to that dictionary. Because DescendantNodes includes nested
      // expressions, for a + b * c the outer addition, the multiplication and each identifier all
      // get their own root. They also appear inside the outer expression's graph.
      foreach (var exprSyntax in method.DeclaringSyntaxReferences
        .Select(r => r.GetSyntax().DescendantNodes().DefaultIfEmpty(r.GetSyntax()))
        .SelectMany(r => r.OfType<ExpressionSyntax>()
          .Where(e => !methodExpressionsDispatched.ContainsKey(e)))) {
        // Each candidate gets a root holder from the pool. The root carries no operation itself;
        // it only receives the single node that recurse attaches to its Children.
        BaseNode root = nodePool.PopOrNew();
        // The root is added before analysis, so the result list keeps the walk order even though
        // the graph under the root is filled in afterwards.
        roots.Add(root);
        // After this call the root has exactly one child: a typed binary node or an OpaqueNode.
        recurse(exprSyntax, root); // analyse expressions and create segment graph
      }

      // Roots follow the order of the syntax walk: declaring references in order, and within each
      // one the depth-first order in which DescendantNodes returns nodes.
      return roots;
    } // end AnalyseMethod
  }
}
