/*
 * Marks a less-than comparison node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("1A1AB747-3B27-4DE4-92F8-C90D0F8BDEBF")]
  [ComVisible(true)]
  public interface ILessThanExpression: IBinaryOperatorExpression
  {
  }
}
