/*
 * Marks a logical AND node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("1D43BD8B-C430-435F-9D7A-6097B69F401F")]
  [ComVisible(true)]
  public interface IAndExpression: IBinaryOperatorExpression
  {
  }
}
