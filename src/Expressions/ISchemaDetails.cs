/*
 * Schema details of a function's result; the string and numerical forms extend it.
 */
namespace Sage.Common.Expressions
{
  public interface ISchemaDetails
  {
  }
}
