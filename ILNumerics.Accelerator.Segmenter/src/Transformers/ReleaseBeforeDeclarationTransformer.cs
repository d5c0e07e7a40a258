using ILNumerics.Accelerator.Segmenter;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace ILNumerics.Accelerator.Segmenter.Transformers
{
    /// <summary>
    /// Implements some heuristics to add memory management code as early as possible after 
    /// a variable declaration statement for 'non-runtime-allocation' variables. 
    /// (the decision if runtime allocation should be taken or not is taken at runtime by context creation of the weaved assemblies.
    /// see ILNumerics.Accelerator.Types.ModelBase.Inject() and ILNumerics.Accelerator.Types.ModelBase.inject())
    /// </summary>
    internal class ReleaseBeforeDeclarationTransformer : AssignmentTransformerBase<VariableDeclarationSyntax>
    {
        public ReleaseBeforeDeclarationTransformer(VariableDeclarationSyntax node, ITransformer context, TypeInfo leftArrayType, ITypeSymbol leftElementType, bool[] isNonArray)
            : base(node, context)
        {
            this.LeftArrayType = leftArrayType;
            this.LeftElementType = leftElementType;
            this.IsNonArrayRightSide = isNonArray;
        }

        #region factory members
        /// <summary>
        /// Factory.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="Context"></param>
        public static ReleaseBeforeDeclarationTransformer TryApplies(VariableDeclarationSyntax node, ITransformer Context)
        {
            // Only declarations with an enclosing block or global statement qualify, because
            // Process needs one of these to host the hoisted declarations.
            if (findParent<BlockSyntax>(node) == null && findParent<GlobalStatementSyntax>(node) == null)
            {
                return null;    // is not direct child of local/global scope
            }
            // test here for valid types! Only those declaration statements should be valid:
            ITypeSymbol rightType; TypeInfo arrayType;
            // Only declarations of the Out type family derived from BaseArray are rewritten; all
            // others yield null and are left untouched.
            if (!isArrayVariableOrType(node.Type, Context, out rightType, out arrayType, "ILNumerics.BaseArray", "Out"))
            {
                return null;    // is not of type Out
            }
            // One flag per declarator, in declarator order; the index i in Process relies on this
            // order to pick the matching flag.
            List<bool> non_arrays = new List<bool>();
            foreach (var decl in node.Variables)
            {
                ITypeSymbol stype;
                TypeInfo arrayType2;
                // A declarator without an initializer counts as runtime handled (false), the same
                // as one initialised from an array expression.
                if (decl != null && decl.Initializer != null
                    && !isArrayVariableOrType(decl.Initializer.Value, Context, out stype, out arrayType2, "ILNumerics.BaseArray", ""))
                {
                    non_arrays.Add(true);   // explicit test for non runtime based allocation. Variables of that type are passed to the weaved assembly at creation time
                }
                else
                {
                    non_arrays.Add(false);  // require runtime handling of memory
                }
            }
            // The type checked on the declaration is passed on as the left array and element type
            // for all declarators alike.
            return new ReleaseBeforeDeclarationTransformer(node, Context, arrayType, rightType, non_arrays.ToArray());
        }
        #endregion

        public override SyntaxNode Process(SyntaxNode root)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }
            var node = root.GetCurrentNode(Node);
            if (node == null)
            {
                throw new ArgumentException(string.Format("Error modifying syntax tree: '{0}' was not found.", Node));
            }
            // insert new declarations
            SyntaxNode declInsertNode = findParent<BlockSyntax>(node);
            if (declInsertNode == null)
            {   // there is no block node above in the tree. Insert a new GlobalStatement. Insert even before first statement:
                declInsertNode = findParent<GlobalStatementSyntax>(node);
            }
            if (declInsertNode == null)
            {
                throw new InvalidOperationException("Did not find a place to insert the new declarations!\r\n" + node);
            }
            List<SyntaxNode> insertion_decl_nodes = new List<SyntaxNode>();
            List<StatementSyntax> insertion_init_nodes = new List<StatementSyntax>();
            // The leading trivia of the original type is moved to the first generated assignment
            // so comments above the declaration stay with the code in its old place.
            var leading = node.Type.GetLeadingTrivia();
            bool add_siblings_required = true;
            // With 'var' the declared type cannot be hoisted without its initializer, so the
            // resolved array type is spelled out; explicit types are reused as written.
            var LeftArrType = Node.Type.IsVar ? SyntaxFactory.ParseTypeName(LeftArrayType.Type.ToString()) : Node.Type;
            int i = 0;
            foreach (var variable in node.Variables)
            {
                // add uninitialized declaration
                var decl = SyntaxFactory.VariableDeclaration(LeftArrType.WithoutTrivia() ,
                    SyntaxFactory.SeparatedList(new VariableDeclaratorSyntax[]
                    { 
                        SyntaxFactory.VariableDeclarator(variable.Identifier.WithoutTrivia() ,null, 
                                    SyntaxFactory.EqualsValueClause(SyntaxFactory.ParseExpression("default"))) 
                    })).WithTrailingTrivia(SyntaxFactory.EndOfLine(Environment.NewLine))
                       .NormalizeWhitespace("    ", "\r\n");
                if (declInsertNode is BlockSyntax)
                {
                    insertion_decl_nodes.Add(SyntaxFactory.LocalDeclarationStatement(decl));
                }
                else
                {
                    insertion_decl_nodes.Add(SyntaxFactory.GlobalStatement(SyntaxFactory.LocalDeclarationStatement(decl)));
                }
                // create new assignment statements
                if (variable.Initializer != null)
                {
                    // The declarator index is handed on so the assignment can be built for that
                    // declarator's flag.
                    var insertion_statement = createAssignNode(SyntaxFactory.IdentifierName(variable.Identifier), variable.Initializer.Value, i)
                        .NormalizeWhitespace("    ", "\r\n");
                    // Leading trivia is attached only once, to the first assignment created;
                    // declarators without an initializer neither receive it nor consume it.
                    if (add_siblings_required && leading.Count > 0)
                    {
                        insertion_statement = insertion_statement.WithLeadingTrivia(leading);
                        add_siblings_required = false;                    
                    }
                    insertion_init_nodes.Add(insertion_statement);
                }
                i++;
            }
            // preserve trailing trivia of initializer statement node:
            var trails = node.Parent?.GetTrailingTrivia();
            if (insertion_init_nodes.Count > 0 && trails != null)
            {
                if (trails.Value.Count > 0)
                    insertion_init_nodes[insertion_init_nodes.Count - 1] =
                        insertion_init_nodes[insertion_init_nodes.Count - 1].WithTrailingTrivia(trails);
            }
            // A line break after the last hoisted declaration separates them from the original
            // first statement of the scope.
            if (insertion_decl_nodes.Count > 0)
                insertion_decl_nodes[insertion_decl_nodes.Count - 1] =
                    insertion_decl_nodes[insertion_decl_nodes.Count - 1].WithTrailingTrivia(
                    SyntaxFactory.Whitespace("\r\n"));


            // install new declarations:
            if (declInsertNode is BlockSyntax)
            {
                // The declarations go before the first statement of the enclosing block, which may
                // lie far above the original declaration, so the variables exist from the scope
                // start.
                root = root.InsertNodesBefore((declInsertNode as BlockSyntax).Statements.First(), insertion_decl_nodes);
            }
            else if (declInsertNode is GlobalStatementSyntax)
            {
                root = root.InsertNodesBefore(declInsertNode, insertion_decl_nodes);
            }
            // After the insertion the tree is new, so the tracked node must be looked up again
            // before it can be replaced.
            node = root.GetCurrentNode(Node);
            var parent = node.Parent as LocalDeclarationStatementSyntax;
            if (declInsertNode is GlobalStatementSyntax)
            {
                // At top level the whole global statement is replaced, each assignment wrapped in
                // a global statement of its own. A declaration without any initializer is replaced
                // by nothing and so removed.
                root = root.ReplaceNode(parent.Parent, insertion_init_nodes.Select(e => SyntaxFactory.GlobalStatement(e)));
            }
            else
            {
                root = root.ReplaceNode(parent, insertion_init_nodes);
            }           
            return root;
        }
    }
}
