/*
 * Marks a statement block node.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("EE630E0F-737D-42F2-94A8-10B92CEEC64D")]
  [ComVisible(true)]
  public interface ICompoundExpression: IExpression
  {
  }
}
