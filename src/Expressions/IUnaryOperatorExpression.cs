/*
 * Shared shape for one-operand operator nodes, exposing the single Operand.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("255E73A8-F9B7-4563-ACF0-97E2742EBC04")]
  [ComVisible(true)]
  public interface IUnaryOperatorExpression: IExpression
  {
    IExpression Operand { get; }
  }
}
