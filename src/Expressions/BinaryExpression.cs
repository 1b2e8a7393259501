/*
 * Stores the two operands as the first and second children, so Lhs and Rhs depend on that order.
 */
namespace Sage.Common.Expressions
{
    public abstract class BinaryExpression : Expression, IBinaryOperatorExpression
    {
        public BinaryExpression(
                IExpression lhs, IExpression rhs, int startLine, int startChar, int endLine, int endChar) :
            base(startLine, startChar, endLine, endChar)
        {
            Children.Add(lhs);
            Children.Add(rhs);
        }

        public IExpression Lhs  { get{ return Children[0];} }
        public IExpression Rhs { get { return Children[1]; } }
    }
}
