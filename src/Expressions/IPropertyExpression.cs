/*
 * An assignable expression that refers to a property by PropertyName.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("AEBDBF57-BD87-466d-BC11-D0EB2C8B838A")]
  [ComVisible(true)]
  public interface IPropertyExpression : IAssignableExpression
  {
    string PropertyName { get; }
  }
}
