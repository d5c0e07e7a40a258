/*
 * Rewrites an assignment to an indexed array element, such as A[i, j] = x, into a call to the
 * built-in SR1 segment's Run routine. TryApplies checks the syntax shape and types and records
 * three facts in the properties: the left element type, whether the right side is a non-array
 * value, and which index form to use. Process reads those flags while rebuilding the assignment in
 * the current tree. A non-array right side is cast to a return-array type. The indices are either
 * appended as separate arguments or packed into a single _params<long>.Get call.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace ILNumerics.Accelerator.Segmenter.Transformers
{
    /// <summary>
    /// Implements the transformation process of replacing the default expression in cases 
    /// of setting indexers to the underlying array.
    /// </summary>
    internal class SetIndexerTransformer : CSharpTransformer<AssignmentExpressionSyntax>
    {
        /// <summary>
        /// Element type of the left array, as reported by isArrayVariableOrType; Process uses it to
        /// pick the cast for a non-array right side.
        /// </summary>
        public ITypeSymbol ElementType { get; private set; }

        /// <summary>
        /// True when the right side is not recognized as a BaseArray; Process then wraps it in an
        /// explicit cast.
        /// </summary>
        public bool NonArrayRightSide { get; private set; }

        /// <summary>
        /// Determines whether the seg should be specialized for long or int indices
        /// </summary>
        public bool TargetsLongIndices { get; private set; }

        /// <summary>
        /// Properties are filled by the object initializer in TryApplies, not here.
        /// </summary>
        public SetIndexerTransformer(AssignmentExpressionSyntax node, ITransformer context)
            : base(node, context)
        {
            // empty ctor
        }

        #region factory members
        /// <summary>
        /// Factory.
        /// </summary>
        /// <param name="assignExpr"></param>
        /// <param name="Context"></param>
        public static SetIndexerTransformer TryApplies(AssignmentExpressionSyntax assignExpr, ITransformer Context)
        {
            // testing assignment syntax 'l.Left = x.Right':
            var left = assignExpr.Left as ElementAccessExpressionSyntax;
            // Only element-access targets qualify: A[1] = 2 passes, while A = 2 returns null.
            if (left == null)
            {
                return null;
            }
            // The array must be named directly by an identifier, so obj.A[1] or f()[1] is
            // rejected.
            var leftIndirections = left.Expression as IdentifierNameSyntax;
            if (leftIndirections == null)
            {
                return null;
            }
            // test for: left is BaseArray type
            ITypeSymbol leftType; TypeInfo leftArrayType;
            // The left identifier must be of the Mutable`6 array type; leftType receives its
            // element type.
            if (!isArrayVariableOrType(leftIndirections, Context, out leftType, out leftArrayType, "ILNumerics.Core.Arrays.Mutable`6", ""))
            {
                return null;
            }
            // test for: right is native type
            ITypeSymbol rightType; TypeInfo rightArrayType;
            // Only the boolean result is kept; rightType and rightArrayType are discarded.
            var isNonArray = !isArrayVariableOrType(assignExpr.Right, Context, out rightType, out rightArrayType, "ILNumerics.BaseArray", "");
            // Example: A[i, 2] with two arguments that pass isScalarIntegerExpression gives
            // TargetsLongIndices true; eight arguments, or any argument failing the test, gives
            // false.
            return new SetIndexerTransformer(assignExpr, Context)
            {
                ElementType = leftType,
                TargetsLongIndices = left.ArgumentList.Arguments.All(e => isScalarIntegerExpression(e, Context))
                        && left.ArgumentList.Arguments.Count <= 7,
                NonArrayRightSide = isNonArray
            };
        }
        #endregion

        public override SyntaxNode Process(SyntaxNode root)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }
            // Node belongs to the tree seen by TryApplies, so it must be located in the possibly
            // already rewritten root.
            var current = root.GetCurrentNode(Node);
            if (current == null)
            {
                throw new ArgumentException(string.Format("Error modifying syntax tree: '{0}' was not found in the current tree.", Node));
            }

            // These casts are not null-checked; they rely on the shape already verified in
            // TryApplies.
            var left = current.Left as ElementAccessExpressionSyntax;
            var leftArray = left.Expression as IdentifierNameSyntax;

            // manipulate right expression
            var rightExpression = current.Right;
            // Example for a double element type: a right side of 5 becomes
            // (ILNumerics.RetArray<double>)((double)(5)).
            if (NonArrayRightSide)
            {
                // wrap non ILArray expressions in explicit cast:
                if (ElementType.ToString() == "bool")
                {
                    // stupid rule: CS417 cast not allowed for bool (int -> bool)
                    rightExpression =
                        SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName("ILNumerics.RetLogical"),
                                                     SyntaxFactory.ParenthesizedExpression(rightExpression));
                }
                else
                {
                    // through the element type: a cast of an int straight to RetArray<double> is
                    // ambiguous, since BaseArray<double> converts from double, too
                    rightExpression =
                        SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName(string.Format("ILNumerics.RetArray<{0}>", ElementType)),
                                                     SyntaxFactory.ParenthesizedExpression(
                                                         SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName(ElementType.ToString()),
                                                                                      SyntaxFactory.ParenthesizedExpression(rightExpression))));
                }
            }

            SyntaxNode newRoutine = null;
            // Argument order here is value, array, null for reuse, the named invocCount, and then
            // the original index arguments copied unchanged.
            if (!TargetsLongIndices)
            {
                var routine = "ILNumerics.Core.Segments.BuiltIn.SR1.Instance.Run";
                var routineArgs = SyntaxFactory.SeparatedList<ArgumentSyntax>();
                // replicate building new argument list:
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(rightExpression)); // this
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(leftArray.WithoutLeadingTrivia())); // var
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(SyntaxFactory.ParseExpression("null"))); // reuse
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(SyntaxFactory.ParseExpression(string.Format("invocCount: {0} | {1}", Context.AssemblyFileIdIdentifier, Context.RunInvocationCounter++)))); // invocCount
                newRoutine = SyntaxFactory.InvocationExpression(SyntaxFactory.ParseExpression(routine),
                    SyntaxFactory.ArgumentList(routineArgs.AddRange(left.ArgumentList.Arguments)));
            }
            else
            {
                var routine = "ILNumerics.Core.Segments.BuiltIn.SR1.Instance.Run";
                var routineArgs = SyntaxFactory.SeparatedList<ArgumentSyntax>();
                // replicate building new argument list:
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(rightExpression)); // this
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(leftArray.WithoutLeadingTrivia())); // var
                // All indices are packed into one _params<long>.Get(...) argument placed before
                // reuse, so invocCount remains the last argument.
                routineArgs = routineArgs.Add(
                    SyntaxFactory.Argument(
                        SyntaxFactory.InvocationExpression(SyntaxFactory.ParseExpression("_params<long>.Get"),
                            SyntaxFactory.ArgumentList(
                                SyntaxFactory.SeparatedList<ArgumentSyntax>(left.ArgumentList.Arguments))))); // indexers - wrapped in params long[]
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(SyntaxFactory.ParseExpression("null"))); // reuse - default                
                routineArgs = routineArgs.Add(SyntaxFactory.Argument(SyntaxFactory.ParseExpression(string.Format("invocCount: {0} | {1}", Context.AssemblyFileIdIdentifier, Context.RunInvocationCounter++)))); // invocCount
                newRoutine = SyntaxFactory.InvocationExpression(SyntaxFactory.ParseExpression(routine),
                    SyntaxFactory.ArgumentList(routineArgs));
            }

            // preserve trivia of original node
            newRoutine = newRoutine.WithLeadingTrivia(current.GetLeadingTrivia())
                                   .WithTrailingTrivia(current.GetTrailingTrivia());

            // insert new expressions
            root = root.ReplaceNode(current, newRoutine);

            // The returned root is a new tree; callers must use it instead of the root they passed
            // in.
            return root;
        }
    }
}
