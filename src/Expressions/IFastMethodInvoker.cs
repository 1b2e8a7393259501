/*
 * Calls a method on target with an argument array, returning object.
 */
namespace Sage.Common.Expressions
{
  public interface IFastMethodInvoker
  {
    object Invoke(object target, object[] parameters);
  }
}
