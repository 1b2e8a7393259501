/*
 * Byte-array property typed hexBinary, validated as byte[] and then against MaximumLength.
 */
using System.Xml.Schema;


namespace Sage.Common.Metadata
{
  public class SMEByteArrayPropertyAttribute : SMEArrayPropertyAttribute
  {
    public SMEByteArrayPropertyAttribute()
      : this(string.Empty)
    {
    }

    public SMEByteArrayPropertyAttribute(string label)
      : base(label)
    {
      DataType = "hexBinary";
    }

    protected override void OnValidate(object value)
    {
      base.OnValidate(value, typeof(byte[]));

      // Null values and a zero limit skip the count check; 10 bytes against a limit of 8 fails
      // with "length".
      if (value != null && MaximumLength != 0)
      {
        byte[] bytes = (byte[])value;

        if (bytes.Length > MaximumLength)
          ThrowValidationFailed("length");
      }
    }
  }
}
