/*
 * Equality comparison node. Evaluate makes sure an operator method has been chosen, then evaluates
 * both sides. It settles any null operand itself, converts non-null values through CustomBinder to
 * the operand types recorded on the node, and calls the operator through a cached fast invoker.
 * OperatorName gives the CLR name of the equality operator overload. The static PrimitiveOperator
 * overloads define equality for int, double and Enum operands, and DefPrimitiveOperator does so
 * for objects.
 */
using System;

namespace Sage.Common.Expressions
{
    public class EqualsExpression : ComparisonOperatorExpression, IEqualityExpression
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EqualsExpression"/> class.
        /// </summary>
        /// <param name="lhs">The Lhs.</param>
        /// <param name="rhs">The Rhs.</param>
        /// <param name="startLine">The start line.</param>
        /// <param name="startChar">The start char.</param>
        /// <param name="endLine">The end line.</param>
        /// <param name="endChar">The end char.</param>
        public EqualsExpression( IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar )
            : base( lhs, rhs, startLine, startChar, endLine, endChar )
        {
        }
        #endregion
        #region Standard Methods
        /// <summary>
        /// Evaluates this expression using the supplied <see cref="IExpressionEnvironment"/>.
        /// </summary>
        public override object Evaluate( IExpressionEnvironment env )
        {
            // Type checking runs only before the first evaluation. Unlike
            // FunctionAccessExpression, passing a different environment later does not choose a
            // new operator method.
            if( _oOperatorMethod == null ) // Always check types to get the right method.
            {
                CheckTypes( env );
            }

            // Both sides are always evaluated, in left-then-right order, before any null check.
            object lhs = Lhs.Evaluate( env );
            object rhs = Rhs.Evaluate( env );

            // Nulls never reach the operator method. Two nulls are equal, and exactly one null is
            // unequal.
            if( lhs == null
                && rhs == null )
            {
                return true;
            }
            else if( lhs == null
                 && rhs != null )
            {
                return false;
            }
            else if( lhs != null
                 && rhs == null )
            {
                return false;
            }

            // Each value is converted to the operand type recorded on the node, so an int value
            // compared against a double operand is handed over as a double.
            lhs = CustomBinder.Current.ChangeType( lhs, _oLhsType, null );
            rhs = CustomBinder.Current.ChangeType( rhs, _oRhsType, null );

            if( _oMethodInvoker == null )
            {
                // The invoker is built once, on the first non-null comparison, and reused on later
                // evaluations.
                _oMethodInvoker = FastMethodInvokerFactory.GetFastMethodInvoker( _oOperatorMethod );
            }

            // The operator is called as a static method, so the target argument is null.
            return _oMethodInvoker.Invoke( null, new object[] { lhs, rhs } );
        }

        protected override string OperatorName
        {
            get
            {
                return "op_Equality";
            }
        }

        public static bool DefPrimitiveOperator( object lhs, object rhs )
        {
            return object.Equals( lhs, rhs );
        }

        /// <summary>
        /// Evaluates the int.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        public static bool PrimitiveOperator( int lhs, int rhs )
        {
            return ( lhs == rhs );
        }

        /// <summary>
        /// Evaluates the double.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        public static bool PrimitiveOperator( double lhs, double rhs )
        {
            // Doubles count as equal when they differ by less than _dSmallValue. A NaN operand
            // never compares equal, because any comparison involving NaN is false.
            return ( Math.Abs( lhs - rhs ) < EqualsExpression._dSmallValue );
        }

        /// <summary>
        /// Evaluates the enum.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        public static bool PrimitiveOperator( Enum lhs, Enum rhs )
        {
            // Enum.Equals is true only when both operands are of the same enum type and hold the
            // same value.
            return lhs.Equals( rhs );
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
            // The output uses a single "=", which is this expression language's equality syntax.
            return Lhs.ToString() + " = " + Rhs.ToString();
        }
        #endregion
    }
}
