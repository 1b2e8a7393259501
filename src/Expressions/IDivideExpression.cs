/*
 * Marks a division node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  /// <summary>
  /// The fixed Guid keeps this interface's identity stable for COM callers.
  /// </summary>
  [Guid("7002C699-2D17-4E39-ADAA-16AE6105DD92")]
  [ComVisible(true)]
  public interface IDivideExpression: IBinaryOperatorExpression
  {
  }
}
