/*
 * A between test node holding the tested expression and its lower and upper bound expressions as
 * separate children.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("464230EE-F832-4933-9E8F-C64C03A7FB38")]
  [ComVisible(true)]
  public interface IBetweenExpression : IExpression
  {
    IExpression TestExpression { get; }

    IExpression LowerBound { get; }

    IExpression UpperBound { get; }
  }
}
