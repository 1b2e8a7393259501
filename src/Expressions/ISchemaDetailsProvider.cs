/*
 * Internal lookup returning schema details for any object passed in.
 */
namespace Sage.Common.Expressions
{
  internal interface ISchemaDetailsProvider
  {
    ISchemaDetails GetSchemaDetails(object o);
  }
}
