/*
 * A constant node exposing its stored value and that value's type.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("74FC2A51-4858-4ab9-8552-8DE3DAD05B12")]
  [ComVisible(true)]
  public interface ILiteralExpression : IExpression
  {
    object Value { get; }

    Type ValueType { get; }
  }
}
