/*
 * Describes a decimal property by its total digits (Length), decimal places and inclusive range.
 * Values format with the given number of decimal places, or with all their digits when none are
 * given, and validation checks the settings, which are written to and read from the XSD
 * totalDigits, fractionDigits, minInclusive and maxInclusive facets.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a decimal property by its total digits, decimal places and inclusive range.
    /// </summary>
    public class SMEDecimalPropertyAttribute : SMEPropertyAttribute, ISMEDecimalProperty
    {
        /// <summary>
        /// The decimal places when none are stated: -1, and the value is then written with all its digits.
        /// </summary>
        public const int DefaultDecimalPlaces = -1;
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 12;

        private int _iLength;
        private int _iDecimalPlaces = DefaultDecimalPlaces;
        private decimal _dMinimum = decimal.MinValue;
        private decimal _dMaximum = decimal.MaxValue;

        /// <summary>
        /// Initializes a new instance of the SMEDecimalPropertyAttribute class with no digits or places stated.
        /// </summary>
        public SMEDecimalPropertyAttribute()
        {
            DataType = "decimal";
        }

        /// <summary>
        /// Initializes a new instance of the SMEDecimalPropertyAttribute class with the given total digits and decimal places.
        /// </summary>
        public SMEDecimalPropertyAttribute(int length, int decimalPlaces)
            : this(length, decimalPlaces, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEDecimalPropertyAttribute class with the given total digits, decimal places and label.
        /// </summary>
        public SMEDecimalPropertyAttribute(int length, int decimalPlaces, string label)
            : base(label)
        {
            _iLength = length;
            _iDecimalPlaces = decimalPlaces;
            DataType = "decimal";
        }

        /// <summary>
        /// Gets or sets the total number of digits, written as the totalDigits facet; zero when not set.
        /// </summary>
        public int Length
        {
            get { return _iLength; }
            set { _iLength = value; }
        }

        /// <summary>
        /// Gets or sets the number of decimal places, written as the fractionDigits facet; DefaultDecimalPlaces when not stated.
        /// </summary>
        public int DecimalPlaces
        {
            get { return _iDecimalPlaces; }
            set { _iDecimalPlaces = value; }
        }

        /// <summary>
        /// Gets or sets the lowest value allowed, written as the minInclusive facet.
        /// </summary>
        public decimal Minimum
        {
            get { return _dMinimum; }
            set { _dMinimum = value; }
        }

        /// <summary>
        /// Gets or sets the highest value allowed, written as the maxInclusive facet.
        /// </summary>
        public decimal Maximum
        {
            get { return _dMaximum; }
            set { _dMaximum = value; }
        }

        /// <summary>
        /// The number with the given decimal places, as the data services expect it; with all its
        /// digits when no places are given.
        /// </summary>
        protected string Format(int length, int decimalPlaces, decimal number, IFormatProvider formatProvider)
        {
            return number.ToString(decimalPlaces >= 0 ? "F" + decimalPlaces.ToString(CultureInfo.InvariantCulture) : null, formatProvider);
        }

        /// <summary>
        /// Formats a decimal, double or float with the decimal places of this property.
        /// </summary>
        protected override string OnFormat(object value, IFormatProvider formatProvider)
        {
            if (value is decimal || value is double || value is float)
            {
                return Format(Length, DecimalPlaces, Convert.ToDecimal(value, CultureInfo.InvariantCulture), formatProvider);
            }
            return base.OnFormat(value, formatProvider);
        }

        /// <summary>
        /// Returns the default average length of the property.
        /// </summary>
        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        /// <summary>
        /// Gets a value indicating whether digits, places or a range are set.
        /// </summary>
        protected override bool HasFacets
        {
            get { return base.HasFacets || Length > 0 || DecimalPlaces >= 0 || Minimum != decimal.MinValue || Maximum != decimal.MaxValue; }
        }

        /// <summary>
        /// Appends the totalDigits, fractionDigits and range facets that are set.
        /// </summary>
        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            if (Length > 0)
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.TotalDigits, Length);
            }
            if (DecimalPlaces >= 0)
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.FractionDigits, DecimalPlaces);
            }
            AppendRangeFacets(builder, Minimum, Maximum, decimal.MinValue, decimal.MaxValue, XmlConvert.ToString);
        }

        /// <summary>
        /// Loads the totalDigits, fractionDigits and range facets.
        /// </summary>
        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            if (facet is XmlSchemaTotalDigitsFacet)
            {
                Length = XmlConvert.ToInt32(facet.Value);
            }
            else if (facet is XmlSchemaFractionDigitsFacet)
            {
                DecimalPlaces = XmlConvert.ToInt32(facet.Value);
            }
            LoadRangeFacet(facet, ref _dMinimum, ref _dMaximum, XmlConvert.ToDecimal);
        }

        /// <summary>
        /// Checks that the value is a number within the range, places and total digits of this property.
        /// </summary>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (value != null)
            {
                decimal number;
                try
                {
                    number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.Type);
                    return;
                }
                ValidateRange(number, Minimum, Maximum);

                // The significant digits, as the facets count them: no sign, no leading zeros and
                // no trailing zeros after the point.
                string digits = Math.Abs(number).ToString(CultureInfo.InvariantCulture);
                if (digits.IndexOf('.') >= 0)
                {
                    digits = digits.TrimEnd('0').TrimEnd('.');
                }
                int fraction = digits.IndexOf('.') < 0 ? 0 : digits.Length - digits.IndexOf('.') - 1;
                if (DecimalPlaces >= 0 && fraction > DecimalPlaces)
                {
                    ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.FractionDigits);
                }
                if (Length > 0 && digits.Replace(".", string.Empty).TrimStart('0').Length > Length)
                {
                    ThrowValidationFailed(SMERuntimeObjectProperty.XmlConstants.TotalDigits);
                }
            }
        }
    }
}
