/*
 * An assignable expression that refers to a data field by FieldName.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("85211B84-7A49-46d3-932D-14CCE32D2386")]
  [ComVisible(true)]
  public interface IFieldExpression : IAssignableExpression
  {
    string FieldName { get; }
  }
}
