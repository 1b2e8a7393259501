/*
 * Multi-line string property whose constructors forward the length limit and label to the string
 * base; the label-only form passes a limit of 0, and the parameterless form uses the base's
 * label-only constructor with an empty label.
 */
using System.Xml.Schema;


namespace Sage.Common.Metadata
{
  /// <summary>
  /// Defines property with a string type that is multi line text.
  /// </summary>
  public class SMEMultiLineStringPropertyAttribute : SMEStringPropertyAttribute, Model.ISMEMultiLineStringProperty
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="maxLength"></param>
    /// <param name="label"></param>
    public SMEMultiLineStringPropertyAttribute(int maxLength, string label)
      : base(maxLength, label)
    {
      // Only this constructor sets DataType itself; the others keep what the base constructor
      // assigns.
      DataType = "string";
    }
    
    public SMEMultiLineStringPropertyAttribute(int maxLength)
      : base(maxLength, string.Empty)
    {
    }
    
    public SMEMultiLineStringPropertyAttribute(string label)
      : base(0, label)
    {
    }

    public SMEMultiLineStringPropertyAttribute()
      : base(string.Empty)
    {
    }
    
  }
}
