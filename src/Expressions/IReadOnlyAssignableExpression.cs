/*
 * An assignable expression that can be asked whether it is read-only. CheckReadOnly takes an
 * environment, so the answer may differ from one environment to another.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  /// <summary>
  /// An assignable expression that may also require read only information.
  /// </summary>
  [ComVisible(true)]
  [Guid("D56B8CE7-2937-4648-B935-F1CBA328EB32")]
  public interface IReadOnlyAssignableExpression : IAssignableExpression
  {
    bool CheckReadOnly(IExpressionEnvironment env);
  }
}
