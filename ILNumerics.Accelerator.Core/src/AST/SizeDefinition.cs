/*
 * Describes an array size as a list of dimension parameters, held as children with element type
 * long. It can be built from two or three nodes, with a missing third supplied separately. It
 * renders its dimensions as a comma-separated list and names those that carry an argument name. It
 * counts as scalar only when every dimension is the integer constant 1, and as constant when all
 * dimensions are constant.
 */
using System;
using System.Linq;

namespace ILNumerics.Accelerator.AST
{
    /// <remarks>An <c>Empty</c> size definition is prohibited</remarks>
    public class SizeDefinition : Parameter
    {
        public SizeDefinition(params Parameter[] dimSpecifiers)
            : base("Size", typeof(long), dimSpecifiers, null)
        { }


        protected SizeDefinition(SizeDefinition source) : base(source) { }

        internal SizeDefinition(Segmenter.AST.SizeDefinition source, params BaseNode[] children) : base(name: "SizeDefinition",
                                                                                                        elementType: typeof(long), 
                                                                                                        children: children, argumentName: null)
        {
            Tag = source.Tag;
        }

        /// <summary>
        /// Ctor supporting .NET sequence expressed by: from:step:to 
        /// </summary>
        /// <remarks>
        /// <para>
        /// The optional third parameter is expected in case the nodes params parameter 
        /// contains only two elements.
        /// </para>
        /// </remarks>
        public static SizeDefinition From2or3Parameters(BaseNode[] nodes, Parameter optional3rdParameter)
        {
            // With two nodes, the extra parameter becomes the last child; with three, it is
            // ignored. Any other count, zero included, throws ArgumentException. Nodes that are
            // not a Parameter become null children through the as cast.
            if (nodes == null) { throw new ArgumentNullException("nodes"); }

            switch (nodes.Length)
            {
                case 2:
                    // a sequence:  from:to, where step == 1
                    if (optional3rdParameter == null) { throw new ArgumentNullException("optional3rdParameter"); }
                    return new SizeDefinition(nodes[0] as Parameter, nodes[1] as Parameter, optional3rdParameter);
                case 3:
                    return new SizeDefinition(nodes[0] as Parameter, nodes[1] as Parameter, nodes[2] as Parameter);
                default:
                    throw new ArgumentException(string.Format(
                        "Invalid number of 'Parameter' nodes provided as parameters for '{0}'. Expected: 2 or 3. Found: {1}.",
                        "SizeDefinition", nodes.Length));
            }
        }

        #region Overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new SizeDefinition(this);
        }

        /// <inheritdoc />
        public override object GetValue(bool upperVariableNames)
        {
            // E.g. a constant 2 and a parameter named n with value 3 give "2,n: 3". Each child
            // must be a Parameter.
            return String.Join(",", Children.Select(c => {
                                        var p = c as Parameter;
                                        if(!string.IsNullOrEmpty(p.ArgumentName))
                                            return String.Format("{0}: {1}",p.ArgumentName, p.GetValue(upperVariableNames));
                                        return String.Format("{0}",p.GetValue(upperVariableNames));
                                    }));
        }

        /// <inheritdoc />
        public override bool IsScalar
        {
            get 
            {
                foreach (var c in Children)
                {
                    // E.g. dimensions (1,1) count as scalar, while (1,5) or a ScalarVariable
                    // dimension do not. With no children the loop never runs and the result is
                    // true.
                    if(!(c is ScalarConstant) || !((ScalarConstant)c).HasIntegerValue(1))
                        return false;
                }
                return true;
            }
        }


        /// <inheritdoc />
        /// <remarks>Is constant, if all of its segments are constant</remarks>
        public override bool IsConstant
        {
            // As with IsScalar, a size with no children reports true.
            get { return Children.All(c => c.IsConstant); }
        }


        #endregion
    }


}
