/*
 * A switch node: one test expression and a collection of case expressions in Cases.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("8C3413E2-382C-4bc2-AA7F-260AEE94B457")]
  [ComVisible(true)]
  public interface ISwitchExpression : IExpression
  {
    IExpression TestExpression { get; }

    IExpressions Cases { get; }
  }
}
