/*
 * A case node pairing a test expression with a matching expression, both plain IExpression
 * children.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("C5C4298D-E01F-4230-BEF0-982C08B2EE55")]
  [ComVisible(true)]
  public interface ICaseExpression: IExpression
  {
    IExpression TestExpression { get; }

    IExpression MatchingExpression { get; }
  }
}
