/*
 * Marks a logical OR node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("537E6102-AC8D-44C3-B249-F30C99C42366")]
  [ComVisible(true)]
  public interface IOrExpression: IBinaryOperatorExpression
  {
  }
}
