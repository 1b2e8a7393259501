/*
 * Marks a power node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  /// <summary>
  /// The fixed Guid keeps this interface's identity stable for COM callers.
  /// </summary>
  [Guid("204A3C3A-29B7-4814-AEDC-DCB82ED26E5C")]
  [ComVisible(true)]
  public interface IPowerExpression: IBinaryOperatorExpression
  {
  }
}
