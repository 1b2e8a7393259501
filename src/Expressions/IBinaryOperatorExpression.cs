/*
 * Shared shape for two-operand operator nodes, exposing the left and right operand expressions.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("26ECE1D1-C709-4a9a-826E-66EEB430C4C0")]
  [ComVisible(true)]
  public interface IBinaryOperatorExpression: IExpression
  {
    IExpression Lhs { get; }

    IExpression Rhs { get; }
  }
}
