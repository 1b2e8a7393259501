/*
 * Schema details for strings, adding a maximum Length to ISchemaDetails.
 */
namespace Sage.Common.Expressions
{
  public interface IStringSchemaDetails : ISchemaDetails
  {
    /// <summary>
    /// The maximum length of the string.
    /// 
    /// -1 for no limit.
    /// </summary>
    int Length{ get; }
  }
}
