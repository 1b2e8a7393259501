/*
 * A statement block that holds a sequence of child expressions, runs them in order, and produces
 * no value. CheckTypes accepts only statement-like children: if, switch, function call and
 * assignment expressions. It type-checks each one and reports void for the block. ToString renders
 * a begin/end block with each statement on its own tab-indented line, ending in a semicolon.
 */
using System;
using System.Text;

namespace Sage.Common.Expressions
{
    /// <summary>
    /// Describes a series of expressions
    /// </summary>
    public class CompoundExpression : Expression, ICompoundExpression
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CompoundExpression"/> class.
        /// </summary>
        /// <param name="expressions">The expressions.</param>
        /// <param name="startLine">The start line.</param>
        /// <param name="startChar">The start char.</param>
        /// <param name="endLine">The end line.</param>
        /// <param name="endChar">The end char.</param>
        public CompoundExpression( IExpression[] expressions, int startLine, int startChar, int endLine, int endChar )
            : base( startLine, startChar, endLine, endChar )
        {
            // A null array gives an empty block. An empty block evaluates to null, type-checks to
            // void, and prints as "begin" followed by "end".
            if( expressions != null )
            {
                foreach( IExpression expression in expressions )
                {
                    Children.Add( expression );
                }
            }
        }

        #endregion

        #region IExpression Members

        /// <summary>
        /// Evaluates this expression using the supplied <see cref="IExpressionEnvironment"/>.
        /// </summary>
        public override object Evaluate( IExpressionEnvironment env )
        {
            // The value of each statement is discarded, so effects reach the caller only through
            // the environment. An exception stops the statements that follow it.
            foreach( IExpression expression in Children )
            {
                expression.Evaluate( env );
            }
            return null;
        }

        public override Type CheckTypes( IExpressionEnvironment env )
        {
            // The allowed statement kinds are matched by interface, so any class implementing one
            // of these interfaces is accepted.
            Type[] validTypes = new Type[]
			{
				typeof( IIfExpression ),
				typeof( ISwitchExpression ),
				typeof( IFunctionExpression ),
				typeof( IAssignmentExpression ),
			};
            foreach( IExpression expression in Children )
            {
                Type t = expression.GetType();
                bool found = false;
                foreach( Type validType in validTypes )
                {
                    // IsAssignableFrom is tested against the child's runtime type. An expression
                    // such as `a = b` built as an equality node is rejected even though it returns
                    // a value.
                    if( validType.IsAssignableFrom( t ) )
                    {
                        found = true;
                        break;
                    }
                }

                // The first child that is not allowed aborts the check. Children after it are
                // neither validated nor type-checked.
                if( !found )
                    throw new ExpressionTypeException( "Only flow control and function call expressions can be used as statements.", expression );

                expression.CheckTypes( env );
            }

            // Void marks the block as a statement rather than a value.
            return typeof( void );
        }
        #endregion
        #region Visitor Pattern

        protected override void AcceptCore( ExpressionVisitor visitor )
        {
            if( visitor.OnVisiting( this ) && ChildrenCount > 0 )
            {
                AcceptChildren( visitor, Children );
            }
            visitor.OnVisited( this );
        }
        #endregion

        #region Miscellaneous

        /// <summary>
        /// Returns a functional string representation of this expression, used for providing custom transformations such as SQL from this expression.
        /// </summary>
        /// <returns>A string containing a pseudocode expression that is functionally identical to this expression,
        ///		this string can be used to created an identical expression using the ExpressionFactory.CreateExpression function.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // For children f() and g(x), the output is the lines "begin", "\tf();", "\tg(x);" and
            // "end", each followed by a line break.
            sb.AppendLine( "begin" );
            foreach( IExpression expr in Children )
            {
                sb.Append( "\t" );
                sb.Append( expr.ToString() );
                sb.AppendLine( ";" );
            }
            sb.AppendLine( "end" );

            return sb.ToString();
        }
        #endregion
    }
}
