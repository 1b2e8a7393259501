/*
 * Models a conditional expression of the form test ? trueValue : falseValue, held as three
 * children in that fixed order. Type checking requires the test to be Boolean and finds a common
 * type for the two branches. Evaluation runs that check once, evaluates only the branch the test
 * selects, and converts its value to the common type.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Sage.Common.Expressions
{
	/// <summary>
	/// You probably know this as an <![CDATA[ test ? trueValue : falseValue ]]> expression.
	/// This class represents expressions that look like this. Take note that the
	/// true branch and the false branch are not strongly associated with a left or
	/// right hand side, but rather the left hand side evaluates to a boolean and depending
	/// on its value, the right hand side of either the true branch or the false branch
	/// is evaluated as such... hey. Wait a minute. Am I the only guy that thinks this
	/// thing is ternary?
	/// </summary>
	public class TrinaryExpression : Expression, ITrinaryExpression
	{
        /// <summary>
        /// Common branch type from the last CheckTypes; null until then, which Evaluate uses as its
        /// signal to check first.
        /// </summary>
        private Type _oReturnType;
        
		public TrinaryExpression(
			IExpression test,
			IExpression trueExp,
			IExpression falseExp,
			int startLine,
			int startChar,
			int endLine,
			int endChar)
			: base(startLine, startChar, endLine, endChar)
		{
			// Order matters: the TestExpression, TrueExpression and FalseExpression properties
			// read children 0, 1 and 2.
			this.Children.Add(test);
			this.Children.Add(trueExp);
			this.Children.Add(falseExp);
		}

		public override object Evaluate(IExpressionEnvironment env)
        {
            // Types are checked only on the first evaluation; later calls reuse the cached type
            // even if a different environment is passed.
            if (this._oReturnType == null)
            {
                this.CheckTypes(env);
            }
            // The cast relies on CheckTypes, which rejects any test whose type is not Boolean.
            bool truthy = (bool)TestExpression.Evaluate(env);
            if (truthy)
            {
                // Only the selected branch is evaluated, so the other branch's side effects or
                // errors never occur; the value is converted so both branches return the same
                // type.
                return CustomBinder.Current.ChangeType(TrueExpression.Evaluate(env), this._oReturnType, null);
            }
            return CustomBinder.Current.ChangeType(FalseExpression.Evaluate(env), this._oReturnType, null);
        }

        public override Type CheckTypes(IExpressionEnvironment env)
        {
            Type testReturnType = TestExpression.CheckTypes(env);
            // The message names the ? clause and the actual type, for example a test of type
            // System.Int32.
            if (testReturnType != typeof(bool))
                throw new ExpressionTypeException("Only expressions of type 'System.Boolean' can be used in an '?' clause. Supplied expression was of type '" + testReturnType.FullName + "'.", this);
            Type trueReturnType = TrueExpression.CheckTypes(env);
            Type falseReturnType = FalseExpression.CheckTypes(env);
            this._oReturnType = CustomBinder.FindCommonType(trueReturnType, falseReturnType);

            // If no common type is found the branches cannot be reconciled, so the expression is
            // rejected rather than returning values of mixed types.
            if (this._oReturnType == null)
                throw new ExpressionTypeException("True and false branch expressions are of different types.", this);

            return this._oReturnType;
        }
        /// <summary>
        /// Represents the left hand side (the test) of the trinary expression.
        /// </summary>
        public IExpression TestExpression
		{
			get { return Children[0]; }
		}

        /// <summary>
        /// Represents the expression evaluated when the test is true.
        /// </summary>
        public IExpression TrueExpression
		{
			get { return Children[1]; }
		}

        /// <summary>
        /// Represents the expression evaluated when the test is false.
        /// </summary>
        public IExpression FalseExpression
		{
			get { return Children[2]; }
		}

		/// <summary>
		/// Accepts a visitor and calls its visitation methods for each child
		/// of this expression.
		/// </summary>
		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			// Children are visited only if OnVisiting returns true; OnVisited is called either
			// way.
			if (visitor.OnVisiting(this) && this.ChildrenCount > 0)
			{
				AcceptChildren(visitor, this.Children);
			}
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			// Rebuilds the text with no parentheses around the parts.
			return this.TestExpression.ToString() + " ? " + this.TrueExpression.ToString() + " : " + this.FalseExpression.ToString();
		}
	}
}
