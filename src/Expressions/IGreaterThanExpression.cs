/*
 * Marks a greater-than comparison node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("73C605D6-8C67-40F6-BEBB-FA68AE496135")]
  [ComVisible(true)]
  public interface IGreaterThanExpression: IBinaryOperatorExpression
  {
  }
}
