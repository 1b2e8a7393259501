/*
 * String-based schema attribute for county properties. When no length is given, the maximum length
 * defaults to 64 characters. The parameterless constructor passes through the length-only
 * constructor, so no label is set there, while the label-only constructor pairs the label with the
 * default length. The XSD type name is fixed to the CountyType resource text plus "--type",
 * whatever maximum length was chosen. The attribute reports that it has facets and uses an average
 * length of 32.
 */
using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;
using Sage.Common.Syndication.Properties;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// The SMECountyPropertyAttribute is used to define an County property.
    /// </summary>
    public class SMECountyPropertyAttribute : SMEStringPropertyAttribute, ISMECountyProperty
    {

        #region Constants

        /// <summary>
        /// The default value for the MaxLength property, which represents how many characters the County 
        /// property can hold. This value is 64.
        /// </summary>
        public const int DefaultMaxLength = 64;

        /// <summary>
        /// The default value for the <see cref="SMEPropertyAttribute.AverageLength"/> property.
        /// </summary>
        public const int DefaultAverageLength = 32;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SMECountyPropertyAttribute"/> class.
        /// </summary>
        /// <param name="maxLength">The value that provides an upper limit to the number of 
        /// characters that the property can hold.</param>
        /// <param name="label">The label for this property.</param>
        public SMECountyPropertyAttribute( int maxLength, string label )
            : base( maxLength, label )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SMECountyPropertyAttribute"/> class.
        /// </summary>
        /// <param name="maxLength">The value that provides an upper limit to the number of 
        /// characters that the property can hold.</param>
        public SMECountyPropertyAttribute( int maxLength )
            : base( maxLength )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SMECountyPropertyAttribute"/> class.
        /// </summary>
        /// <param name="label">The label for the property.</param>
        public SMECountyPropertyAttribute( string label )
            : this( SMECountyPropertyAttribute.DefaultMaxLength, label )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SMECountyPropertyAttribute"/> class 
        /// with null as the value to use for the label.
        /// </summary>
        public SMECountyPropertyAttribute()
            : this( SMECountyPropertyAttribute.DefaultMaxLength )
        {
        }
        #endregion
        /// <summary>
        /// Gets the default average length property value.
        /// </summary>
        /// <returns>The default average length property value.</returns>
        protected override int GetDefaultAverageLength()
        {
            // Returns 32 even when a constructor set a maximum length other than 64.
            return DefaultAverageLength;
        }
        #region GetSchemaXSDType

        /// <summary>
        /// Gets the XSD name of this property.
        /// </summary>
        /// <param name="relatedTypes">
        /// <para>XSD types that are related to the returned datatype. These types must be declared along with the datatype anywhere that it is 
		/// used. These must be added to this dictionary, where the key is the name of the type and the value is the actual XSD declaration.</para>
        /// </param>
        /// <returns>The XSD name of this property.</returns>
        protected override string GetSchemaXSDType( System.Collections.Generic.IDictionary<string, string> relatedTypes )
        {
            // The name does not depend on maxLength, so every county property maps to the same XSD
            // type name. The relatedTypes dictionary is not modified here.
            return Resources.CountyType + "--type";
        }

        #endregion
        #region HasFacets

        /// <summary>
        /// Gets a value indicating whether this <see cref="SMECountyPropertyAttribute"/> has facets.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the type has facets; otherwise, <see langword="false"/>.
        /// </value>
        protected override bool HasFacets
        {
            get
            {
                // Always true for county properties, whatever constructor was used.
                return true;
            }
        }
        #endregion
    }
}
