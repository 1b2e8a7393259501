/*
 * Marks a logical NOT node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("AE7C679C-97C1-4479-A1FB-0A7F3FAAB825")]
  [ComVisible(true)]
  public interface INotExpression: IUnaryOperatorExpression
  {
  }
}
