/*
 * A function call node naming its function, whose schema details are obtained against a given
 * environment.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("C85E0556-1A28-492F-8045-38B06B808EAC")]
  [ComVisible(true)]
  public interface IFunctionExpression: IExpression
  {
    string FunctionName { get; }

    ISchemaDetails GetSchemaDetails(IExpressionEnvironment env);
  }
}
