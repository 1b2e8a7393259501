/*
 * An ordered list of expressions, as held by a node's Children.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("4C5206C8-6C56-420B-902A-D3F75087F3A6")]
  [ComVisible(true)]
  public interface IExpressions: IList<IExpression>
  {
  }
}
