/*
 * Numeric schema details: the string length limit inherited from IStringSchemaDetails, plus
 * decimal places.
 */
namespace Sage.Common.Expressions
{
  public interface INumericalSchemaDetails : IStringSchemaDetails
  {
    /// <summary>
    /// The number of decimal places.
    /// 
    /// 0 for no decimals, -1 for variable.
    /// </summary>
    int DecimalPlaces { get; }
  }
}
