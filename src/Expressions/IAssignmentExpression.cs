/*
 * An assignment node: Field is the assignable target and RValue the expression on the right-hand
 * side.
 */
using System.Runtime.InteropServices;
using System;

namespace Sage.Common.Expressions
{
  [Guid("8955C4C1-7F05-476f-8A14-6FDA366E4E10")]
  [ComVisible(true)]
  public interface IAssignmentExpression : IExpression
  {
    IAssignableExpression Field{ get; }
    IExpression RValue{ get; }
  }
}
