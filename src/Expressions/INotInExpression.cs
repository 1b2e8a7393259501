/*
 * A negated membership node with the same shape as IInExpression: a tested expression and a
 * candidate list.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("8C1739D6-D09F-468b-B6C6-05E758F806AC")]
  [ComVisible(true)]
  public interface INotInExpression : IExpression
  {
    IExpression TestExpression { get; }

    IExpressions List { get; }
  }
}
