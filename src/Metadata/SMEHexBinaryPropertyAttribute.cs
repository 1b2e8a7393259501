/*
 * Hex-binary property that inherits byte-array validation and length handling and sets its schema
 * type to hexBinary after the byte-array constructor runs.
 */
using System.Xml.Schema;


namespace Sage.Common.Metadata
{
  public class SMEHexBinaryPropertyAttribute : SMEByteArrayPropertyAttribute, Model.ISMEHexBinaryProperty
  {
    public SMEHexBinaryPropertyAttribute()
      : this(string.Empty)
    {
    }

    public SMEHexBinaryPropertyAttribute(string label)
      : base(label)
    {
      DataType = "hexBinary";
    }
  }
}
