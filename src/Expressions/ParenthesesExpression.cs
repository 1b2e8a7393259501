/*
 * A parenthesised expression: it has the value and type of its operand and keeps the
 * parentheses in its text form, which is how grouping survives a round trip through ToString.
 */
using System;

namespace Sage.Common.Expressions
{
	public class ParenthesesExpression : UnaryOperatorExpression
	{
		public ParenthesesExpression(IExpression operand, int startLine, int startChar, int endLine, int endChar)
			: base(operand, startLine, startChar, endLine, endChar)
		{
		}

		public override object Evaluate(IExpressionEnvironment env)
		{
			return Operand.Evaluate(env);
		}

		public override Type CheckTypes(IExpressionEnvironment env)
		{
			return Operand.CheckTypes(env);
		}

		protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && ChildrenCount > 0)
				AcceptChildren(visitor, Children);
			visitor.OnVisited(this);
		}

		public override string ToString()
		{
			return "(" + Operand.ToString() + ")";
		}
	}
}
