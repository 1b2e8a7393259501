/*
 * Implements BETWEEN as an expression node with three children in a fixed order: the tested value,
 * the lower bound and the upper bound. CheckTypes must run before evaluation; it requires all
 * three types to be identical, records that type and picks a PrimitiveOperator overload through
 * CustomBinder for it. Evaluate runs CheckTypes itself if no operator was picked yet, converts all
 * three values to the recorded type, and calls the chosen overload through a cached fast invoker.
 * Both bounds are inclusive.
 */
namespace Sage.Common.Expressions
{
    using System;
    using System.Reflection;

    /// <summary>
    /// This class extends the abstract Expression class to represent a 
    /// BetweenExpression in the expression language virtual machine. A BetweenExpression
    /// object has a left and right operand. When it is evaluated, it resolves
    /// the left and right operands and performs a comparison or similarity test
    /// between them.
    /// </summary>
    public class BetweenExpression : Expression, IBetweenExpression
    {
        #region Fields
        /// <summary> The Operator method that implements the operator.</summary>
        protected MethodInfo _oOperatorMethod;

        /// <summary> The CIL method invoker.</summary>
        protected IFastMethodInvoker _oMethodInvoker;

        /// <summary> The most generic type exposed by both the Left and Right operands.</summary>
        protected Type _oType;
        #endregion

        /// <summary>
        /// Create a BetweenExpression to test whether an expression is a member of a given range.
        /// </summary>
        /// <param name="test">Test expression.</param>
        /// <param name="lowerBound">Value to test whether the value is greater or equal to.</param>
        /// <param name="upperBound">Value to test whether the value is less or equal to.</param>
        /// <param name="startLine">Line number of first item in set.</param>
        /// <param name="startChar">Character in line number of first item in set.</param>
        /// <param name="endLine">Line number of last item in set.</param>
        /// <param name="endChar">Character in line number of last item in set.</param>
        public BetweenExpression(IExpression test, IExpression lowerBound, IExpression upperBound, int startLine, int startChar,
            int endLine, int endChar)
            : base(startLine, startChar, endLine, endChar)
        {
            // The order of these three adds defines TestExpression, LowerBound and UpperBound,
            // which read children 0, 1 and 2.
            Children.Add(test);
            Children.Add(lowerBound);
            Children.Add(upperBound);
        }

        /// <summary>
        /// Evaluate the operator implemented by the BetweenExpression.
        /// </summary>
        /// <param name="env">Expressions environment object.</param>
        /// <returns>The result of evaluating the operator.</returns>
        public override object Evaluate(IExpressionEnvironment env)
        {
            // A missing operator method means no type check has run yet, so evaluation does it
            // first and fills _oType and _oOperatorMethod.
            if (_oOperatorMethod == null)
            {
                CheckTypes(env);
            }

            // Each operand is evaluated and converted to the checked type before the comparison,
            // so all three arguments reach the operator in one type.
            object testValue = CustomBinder.Current.ChangeType(TestExpression.Evaluate(env), _oType, null);
            object lowerBoundValue = CustomBinder.Current.ChangeType(LowerBound.Evaluate(env), _oType, null);
            object upperBoundValue = CustomBinder.Current.ChangeType(UpperBound.Evaluate(env), _oType, null);
            // The invoker is created once from the chosen method and reused on later evaluations.
            if (_oMethodInvoker == null)
                _oMethodInvoker = FastMethodInvokerFactory.GetFastMethodInvoker(_oOperatorMethod);
            // Arguments follow the PrimitiveOperator parameter order: value, lower, upper.
            return _oMethodInvoker.Invoke(this, new object[] { testValue, lowerBoundValue, upperBoundValue });
        }

        /// <summary>
        /// Perform semantic analysis walking the parse tree.
        /// </summary>
        /// <param name="env">Expression environment.</param>
        /// <returns>Most generic type needed to perform operation.</returns>
        public override Type CheckTypes(IExpressionEnvironment env)
        {
            // Children are checked first, so errors inside an operand are reported before the
            // range check.
            Type tTestType = TestExpression.CheckTypes(env);
            Type tLowType = LowerBound.CheckTypes(env);
            Type tHighType = UpperBound.CheckTypes(env);

            // Types must be identical, not merely compatible: a mismatch in either bound throws,
            // naming all three types.
            if ((tTestType != tLowType) || (tTestType != tHighType))
                throw new ExpressionTypeException(
                    @"Type mismatch - cannot compare value of type '" + tTestType.FullName + 
                    @"' to range of type '" + tLowType.FullName + 
                    @"' and '" + tHighType.FullName + @"'", this);
            _oType = tTestType;

            // CustomBinder chooses among the public PrimitiveOperator overloads for three
            // arguments of the tested type; a type it cannot bind leaves the method null.
            _oOperatorMethod = GetType().GetMethod("PrimitiveOperator", BindingFlags.Public | BindingFlags.Instance |
                BindingFlags.Static, CustomBinder.Current, new Type[] { tTestType, tTestType, tTestType }, null);
            // Types with no matching overload are rejected here, at analysis time, instead of
            // during evaluation.
            if (_oOperatorMethod == null) 
                throw new ExpressionTypeException("BETWEEN is not defined for objects of type " + tTestType.FullName, this);
            
            // BETWEEN always yields a boolean, whatever the operand type.
            return typeof(bool);
        }

        /// <summary>
        /// Return result of default comparison between the operands.
        /// </summary>
        /// <param name="value">Test value.</param>
        /// <param name="lower">Lower value.</param>
        /// <param name="upper">Upper value.</param>
        /// <returns>Result of comparison.</returns>
        public static bool PrimitiveOperator(double value, double lower, double upper)
        {
            // Both ends are inclusive: 5 between 1 and 5 gives true, 5.1 gives false.
            return value >= lower && value <= upper;
        }

        /// <summary>
        /// Return result of default comparison between the operands.
        /// </summary>
        /// <param name="value">Test value.</param>
        /// <param name="lower">Lower value.</param>
        /// <param name="upper">Upper value.</param>
        /// <returns>Result of comparison.</returns>
        public static bool PrimitiveOperator(IComparable value, IComparable lower, IComparable upper)
        {
            // Also inclusive; both comparisons are made from the tested value, so only its
            // CompareTo implementation is used.
            return value.CompareTo(lower) >= 0 && value.CompareTo(upper) <= 0;
        }

        #region IBetweenExpression Members
        /// <summary>
        /// Gets the expression to test.
        /// </summary>
        public IExpression TestExpression { get { return Children[0]; } }

        /// <summary>
        /// Gets the expression to use for lower bounds.
        /// </summary>
        public IExpression LowerBound { get { return Children[1]; } }
        /// <summary>
        /// Gets the expression to use for upper bounds.
        /// </summary>
        public IExpression UpperBound { get { return Children[2]; } }
        #endregion

        #region Visit/Copy methods
        /// <summary>
        /// Visit this expression and all its children.
        /// </summary>
        /// <param name="visitor">Visitor object.</param>
        protected override void AcceptCore(ExpressionVisitor visitor)
        {
            // Children are visited only when OnVisiting returns true, but OnVisited runs in every
            // case.
            if (visitor.OnVisiting(this) && ChildrenCount > 0)
            {
                AcceptChildren(visitor, this.Children);
            }
            visitor.OnVisited(this);
        }
        #endregion

        #region Implemented abstract Expression members
        /// <summary>
        /// Retrieve a text representation of the expression.
        /// </summary>
        /// <returns>String representation of the expression.</returns>
        public override string ToString()
        {
            // Rebuilds the source-like form from each child's text, with no parentheses added.
            return TestExpression.ToString() + " BETWEEN " + LowerBound.ToString() + " AND " + UpperBound.ToString();
        }
        #endregion
    }
}
