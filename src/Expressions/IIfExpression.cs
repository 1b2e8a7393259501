/*
 * An if node with the condition and the expressions for its true and false branches.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("A067E60D-B744-4a38-8984-A3696D0B8592")]
  [ComVisible(true)]
  public interface IIfExpression: IExpression
  {
    IExpression TestExpression { get; }
    
    IExpression TrueExpression { get; }
    
    IExpression FalseExpression { get; }
  }
}
