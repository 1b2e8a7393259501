/*
 * Decimal schema attribute for percentages. The constructors that take a length or a label fix the
 * scale at 2 when calling the base class, and the label-only constructor uses a length of 11. The
 * parameterless constructor chains to the base class's parameterless constructor instead, so the
 * scale of 2 is not passed on that path. Formatting appends the Percentage resource text to the
 * base decimal output, and the attribute reports facets and a default average length of 4.
 */
using System;

using Sage.Common.Metadata.Model;
using Sage.Common.Syndication.Properties;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Defines a decimal property that indicates a percentage.
    /// </summary>
    /// <remarks>
    /// The Percentage decimal defines a decimal property that has a precision of 11
    /// digits and a scale of two, where the first two digits are after the scale. When
    /// the value is retrieved in a string format, the Percentage sign is appended to
    /// the end of the string.
    /// </remarks>
    public class SMEPercentagePropertyAttribute : SMEDecimalPropertyAttribute, ISMEPercentageProperty
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SMEPercentagePropertyAttribute class.
        /// </summary>
        /// <param name="length">The maximum number of decimal digits that the property may hold.
        /// This must be less than twenty eight, otherwise this property will be treated
        /// as a double.</param>
        /// <param name="label">The label for this property.</param>
        public SMEPercentagePropertyAttribute( int length, string label )
            : base( length, 2, label )
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEPercentagePropertyAttribute class.
        /// </summary>
        /// <param name="length">The maximum number of decimal digits that the property may hold.
        /// This must be less than twenty eight, otherwise this property will be treated
        /// as a double.</param>
        public SMEPercentagePropertyAttribute( int length )
            : this( length, String.Empty )
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEPercentagePropertyAttribute class.
        /// </summary>
        /// <param name="label">The label for this property.</param>
        public SMEPercentagePropertyAttribute( string label )
            : this( 11, label )
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEPercentagePropertyAttribute class.
        /// </summary>
        public SMEPercentagePropertyAttribute()
        {
        }
        #endregion

        #region Overrides
        #region OnFormat

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="formatProvider">The format provider to use when formatting the value represented by this object.</param>
        /// <returns>A string that represents the current object.</returns>
        protected override string OnFormat( object value, IFormatProvider formatProvider )
        {
            // The base class turns the value into decimal text before the percentage suffix is
            // considered.
            string data = base.OnFormat( value, formatProvider );

            // Empty text is returned without the suffix, so a blank value never shows a lone
            // percentage sign. For example, base text "12.50" becomes "12.50" followed by
            // Resources.Percentage.
            if( data.Length > 0 )
                return data + Resources.Percentage;

            return data;
        }

        #endregion
        #region GetDefaultAverageLength

        /// <summary>
        /// Gets the default average length property value.
        /// </summary>
        /// <returns>The default average length property value.</returns>
        protected override int GetDefaultAverageLength()
        {
            // This is fixed at 4 and does not depend on the length given to a constructor.
            return 4;
        }
        #endregion
        #region HasFacets

        /// <summary>
        /// Gets a value indicating whether this <see cref="SMEPercentagePropertyAttribute"/> has facets.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the type has facets; otherwise, <see langword="false"/>.
        /// </value>
        protected override bool HasFacets
        {
            get
            {
                // Always true, whatever constructor was used.
                return true;
            }
        }
        #endregion
        #endregion
    }
}
