/*
 * Describes a GUID property, written to the schema with the string data type and sized at an
 * average of 32 characters. Validation sends null and real Guid values to the base type check
 * against Guid. Any other value is judged by its text, which must contain a dash and must parse as
 * a Guid, otherwise a format-mask validation failure is raised.
 */
namespace Sage.Common.Metadata
{
    using System;
    using Sage.Common.Metadata.Model;

    /// <summary>
    /// Attribute for describing a GUID property on an object.
    /// </summary>
    public class SMEGuidPropertyAttribute : SMEPropertyAttribute, ISMEGuidProperty
    {
        /// <summary>
        /// Default average character length of property.
        /// </summary>
        public const int DefaultAverageLength = 32;

        /// <summary>
        /// Instantiates a new instance of the <see cref="SMEGuidPropertyAttribute"/> class.
        /// </summary>
        public SMEGuidPropertyAttribute()
            : this(String.Empty)
        {
        }

        /// <summary>
        /// Instantiates a new instance of the <see cref="SMEGuidPropertyAttribute"/> class.
        /// </summary>
        /// <param name="label">The label for the property.</param>
        public SMEGuidPropertyAttribute(string label)
            : base(label)
        {
            // Declared as a string in the schema, so GUIDs travel as text rather than a separate
            // GUID type.
            this.DataType = "string"; // Follow SData
        }

        /// <summary>
        /// Returns a default average character length.
        /// </summary>
        /// <returns>Integer with recommended default string length.</returns>
        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        /// <summary>
        /// Calls base PropertyAttribute methods to ensure value is the type that is specified
        /// in this property attribute object.
        /// </summary>
        /// <param name="value">Value to create compare type to and check.</param>
        protected override void OnValidate(object value)
        {
            // Null and boxed Guid values take the base check against typeof(Guid); only other
            // values reach the text checks.
            if (value == null || value is Guid)
            {
                base.OnValidate(value, typeof(Guid));
            }
            else
            {
                // Other values, such as strings, are judged by their ToString text.
                string strValue = value.ToString();

                // The string representation of a Guid must include the dash character...
                if (!strValue.Contains("-"))
                {
                    // Requiring a dash rejects the 32-digit form with no dashes even though the
                    // Guid constructor would accept it.
                    this.ThrowValidationFailed(FormatMaskName);
                }

                // Be sure it actually is a valid Guid..
                try
                {
                    // Parsing is done only to test the text; the resulting Guid is discarded.
                    new Guid(strValue);
                }
                catch
                {
                    // Any parse exception is turned into the same format-mask failure as a missing
                    // dash.
                    this.ThrowValidationFailed(FormatMaskName);
                }
            }
        }
    }
}
