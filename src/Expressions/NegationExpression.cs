/*
 * Unary minus node, defined for int, long, double, decimal and TimeSpan operands; the result
 * has the operand's type.
 */
using System;

namespace Sage.Common.Expressions
{
	public class NegationExpression : UnaryOperatorExpression
	{
		#region Constructors
		/// <summary>Initializes a new instance of the <see cref="NegationExpression"/> class.</summary>
		public NegationExpression(IExpression operand, int startLine, int startChar, int endLine, int endChar)
			: base(operand, startLine, startChar, endLine, endChar)
		{
		}
		#endregion
		#region Standard Expression Methods

		/// <summary>Evaluates this expression using the supplied <see cref="IExpressionEnvironment"/>.</summary>
		public override object Evaluate(IExpressionEnvironment env)
		{
			object value = Operand.Evaluate(env);
			if (value is int)
				return -(int)value;
			if (value is long)
				return -(long)value;
			if (value is double)
				return -(double)value;
			if (value is decimal)
				return -(decimal)value;
			return -(TimeSpan)value;
		}

		/// <summary>Checks the operand and returns the type of this expression.</summary>
		public override Type CheckTypes(IExpressionEnvironment env)
		{
			Type type = Operand.CheckTypes(env);
			if (type != typeof(int) && type != typeof(long) && type != typeof(double) && type != typeof(decimal) && type != typeof(TimeSpan))
				throw new ExpressionTypeException("'-' is not defined for objects of type " + type.FullName, this);
			return type;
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
			return "-" + Operand.ToString();
		}
		#endregion
	}
}
