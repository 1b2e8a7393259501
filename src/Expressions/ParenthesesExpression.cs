/*
 * A parenthesised expression: it has the value and type of its operand and keeps the
 * parentheses in its text form, which is how grouping survives a round trip through ToString.
 */
using System;

namespace Sage.Common.Expressions
{
	public class ParenthesesExpression : UnaryOperatorExpression
	{
		#region Constructors
		/// <summary>Initializes a new instance of the <see cref="ParenthesesExpression"/> class.</summary>
		public ParenthesesExpression(IExpression operand, int startLine, int startChar, int endLine, int endChar)
			: base(operand, startLine, startChar, endLine, endChar)
		{
		}
		#endregion
		#region Standard Expression Methods

		/// <summary>Evaluates this expression using the supplied <see cref="IExpressionEnvironment"/>.</summary>
		public override object Evaluate(IExpressionEnvironment env)
		{
			return Operand.Evaluate(env);
		}

		/// <summary>Checks the operand and returns the type of this expression.</summary>
		public override Type CheckTypes(IExpressionEnvironment env)
		{
			return Operand.CheckTypes(env);
		}
		#endregion

		#region Visitor Pattern

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}
		#endregion

		#region Miscellaneous
		/// <summary>Returns the text of this expression, which parses back to an identical expression.</summary>
		public override string ToString()
		{
			return "(" + Operand.ToString() + ")";
		}
		#endregion
	}
}
