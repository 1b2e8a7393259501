/*
 * Marks an equality comparison node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("AB9FC97A-AD6F-4B6F-B070-15FCB20FC545")]
  [ComVisible(true)]
  public interface IEqualityExpression: IBinaryOperatorExpression
  {
  }
}
