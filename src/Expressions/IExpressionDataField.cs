/*
 * A data field that also carries an expression, exposed through Expression.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("F3BCE742-F389-45d2-9D59-253154529521")]
  [ComVisible(true)]
  public interface IExpressionDataField : IDataField
  {
    IExpression Expression { get; }
  }
}
