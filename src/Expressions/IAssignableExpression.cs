/*
 * An expression that can be written as well as read; SetValue stores a value within the supplied
 * environment.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("1B246A0A-CD8C-409a-874E-50E13830EC61")]
  [ComVisible(true)]
  public interface IAssignableExpression : IExpression
  {
    void SetValue(object value, IExpressionEnvironment environment);
  }
}
