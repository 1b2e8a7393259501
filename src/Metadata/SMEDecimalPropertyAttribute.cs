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
    public class SMEDecimalPropertyAttribute : SMEPropertyAttribute, ISMEDecimalProperty
    {
        public const int DefaultDecimalPlaces = 0;
        public const int DefaultAverageLength = 12;

        private int _iLength;
        private int _iDecimalPlaces = DefaultDecimalPlaces;
        private decimal _dMinimum = decimal.MinValue;
        private decimal _dMaximum = decimal.MaxValue;

        public SMEDecimalPropertyAttribute()
        {
            DataType = "decimal";
        }

        public SMEDecimalPropertyAttribute(int length, int decimalPlaces)
            : this(length, decimalPlaces, null)
        {
        }

        public SMEDecimalPropertyAttribute(int length, int decimalPlaces, string label)
            : base(label)
        {
            _iLength = length;
            _iDecimalPlaces = decimalPlaces;
            DataType = "decimal";
        }

        public int Length
        {
            get { return _iLength; }
            set { _iLength = value; }
        }

        public int DecimalPlaces
        {
            get { return _iDecimalPlaces; }
            set { _iDecimalPlaces = value; }
        }

        public decimal Minimum
        {
            get { return _dMinimum; }
            set { _dMinimum = value; }
        }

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
            return number.ToString(decimalPlaces > 0 ? "F" + decimalPlaces.ToString(CultureInfo.InvariantCulture) : null, formatProvider);
        }

        protected override string OnFormat(object value, IFormatProvider formatProvider)
        {
            if (value is decimal || value is double || value is float)
            {
                return Format(Length, DecimalPlaces, Convert.ToDecimal(value, CultureInfo.InvariantCulture), formatProvider);
            }
            return base.OnFormat(value, formatProvider);
        }

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override bool HasFacets
        {
            get { return base.HasFacets || Length > 0 || DecimalPlaces > 0 || Minimum != decimal.MinValue || Maximum != decimal.MaxValue; }
        }

        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            if (Length > 0)
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.TotalDigits, Length);
            }
            if (DecimalPlaces > 0)
            {
                AppendFacet(builder, SMERuntimeObjectProperty.XmlConstants.FractionDigits, DecimalPlaces);
            }
            AppendRangeFacets(builder, Minimum, Maximum, decimal.MinValue, decimal.MaxValue, XmlConvert.ToString);
        }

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
                if (DecimalPlaces > 0 && fraction > DecimalPlaces)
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
