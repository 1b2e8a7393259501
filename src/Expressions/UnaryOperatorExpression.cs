/*
 * Base of the one-operand nodes; the operand is the only child.
 */
namespace Sage.Common.Expressions
{
	public abstract class UnaryOperatorExpression : Expression, IUnaryOperatorExpression
	{
		public UnaryOperatorExpression(IExpression operand, int startLine, int startChar, int endLine, int endChar)
			: base(startLine, startChar, endLine, endChar)
		{
			Children.Add(operand);
		}

		public IExpression Operand
		{
			get { return Children[0]; }
		}
	}
}
