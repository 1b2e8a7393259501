/*
 * A method call node, identified by MethodName.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("292EB014-8785-4cec-8CEB-05C0DA9DB239")]
  [ComVisible(true)]
  public interface IMethodExpression : IExpression
  {
    string MethodName { get; }
  }
}
