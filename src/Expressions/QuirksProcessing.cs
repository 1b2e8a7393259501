/*
 * Flag set of tolerated behaviours during evaluation. The values are powers of two, so
 * DivByZeroIsZero | MemberAccessOnNullObjectsIsNull gives 3 and enables both together.
 */
using System;

namespace Sage.Common.Expressions
{
  /// <summary>
  /// Determines whether certain behaviours within the evaluation process will result in masked
  /// exceptions whilst returning a value to emulate the behaviour of the old core.
  /// </summary>
  [Flags]
  public enum QuirksProcessing
  {
    /// <summary>
    /// No quirks processing is enabled and all behaviours will throw as per their natural course.
    /// </summary>
    None = 0x000,

    DivByZeroIsZero = 0x001,

    MemberAccessOnNullObjectsIsNull = 0x002,
  }
}
