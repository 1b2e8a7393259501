/*
 * A membership test node: the tested expression and the list of candidate expressions.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("2E22E7D8-5293-4f81-A2E8-561A1809C40C")]
  [ComVisible(true)]
  public interface IInExpression: IExpression
  {
    IExpression TestExpression { get; }

    IExpressions List { get; }
  }
}
