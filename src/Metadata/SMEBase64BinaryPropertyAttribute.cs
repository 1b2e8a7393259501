/*
 * Marks a byte-array property as XSD base64Binary; the parameterless constructor chains through
 * the label constructor, so DataType is always set.
 */
using System;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// SMEBase64BinaryProperty metadata
	/// </summary>
	public class SMEBase64BinaryPropertyAttribute : SMEByteArrayPropertyAttribute, ISMEBase64BinaryProperty
	{
		public SMEBase64BinaryPropertyAttribute()
            : this(String.Empty)
		{
		}

		public SMEBase64BinaryPropertyAttribute(string label)
			: base(label)
		{
			DataType = "base64Binary";
		}
	}
}
