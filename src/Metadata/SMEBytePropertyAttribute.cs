/*
 * Describes a byte property through the string property attribute, setting its own data type name
 * and its own default average length.
 */
using System;
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// Used to represent a Byte datatype property.
	/// </summary>
	/// <remarks>
    /// Though the SME metadata model allows for SME-specific data types including
    /// Byte, the Byte data type is not supported by SDCommon and CustomU.apsx and other
    /// client technologies also do not support the Byte data type. As a result,
    /// developers should not use this attribute, and should instead just use an SMEStringPropertyAttribute
    /// that denotes a single character string, e.g.:
    /// [SMEStringProperty(1, "myData", true), XmlAttribute("myData")]
    /// public byte MyData {get; set;}
    /// </remarks>
	public class SMEBytePropertyAttribute : SMEStringPropertyAttribute, ISMEByteProperty
	{
        #region ISMEByteProperty Members

        /// <summary>
        /// Returns the default average length of the string.
        /// </summary>
        public new const int DefaultAverageLength = 3;

        #endregion

		#region Constructors

        /// <summary>
        /// Creates a byte property attribute.
        /// </summary>
		public SMEBytePropertyAttribute() : this(string.Empty)
		{
		}

        /// <summary>
        /// Creates a byte property attribute.
        /// </summary>
        /// <param name="label"></param>
		public SMEBytePropertyAttribute(string label) :base(label)
		{
			// Assigned after the base constructor has run, so it overrides any data type set
			// there.
			DataType = "byte";
		}

		#endregion // Constructors

		#region Overrides

		/// <summary>
		/// Returns the default average string length.
		/// </summary>
		/// <returns>The default average length for a byte property.</returns>
		protected override int GetDefaultAverageLength()
		{
			// The new constant only hides the base constant. This override is what lets code that
			// calls the virtual method through the base type get 3.
			return DefaultAverageLength;
        }

		#endregion
	}
}
