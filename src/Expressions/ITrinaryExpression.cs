/*
 * A three-operand conditional node holding test, true and false expressions, the same shape as
 * IIfExpression.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("A62F3CEB-3D43-4622-BAD7-B2081C9EA3AF")]
  [ComVisible(true)]
  public interface ITrinaryExpression : IExpression
  {
    IExpression TestExpression { get; }

    IExpression TrueExpression { get; }

    IExpression FalseExpression { get; }
  }
}
