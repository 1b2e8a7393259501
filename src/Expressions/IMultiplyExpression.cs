/*
 * Marks a multiplication node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  /// <summary>
  /// The fixed Guid gives COM callers a stable identity for this member-less interface.
  /// </summary>
  [Guid("D5802810-B34B-4134-8536-E77E5B4D9505")]
  [ComVisible(true)]
  public interface IMultiplyExpression: IBinaryOperatorExpression
  {
  }
}
