/*
 * Describes a currency property as a decimal property with currency defaults, and turns its values
 * into the entry strings the data services use. The constructors chain down to the base decimal
 * attribute. OnFormat converts numbers to decimal before handing them to the base Format with the
 * configured length and decimal places.
 */
using System;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// Used to represent a currency property.
	/// </summary>
	public class SMECurrencyPropertyAttribute : SMEDecimalPropertyAttribute, ISMECurrencyProperty
	{
		#region ISMECurrencyProperty Members

		/// <summary>
		/// Returns the default number of decimal places for currency properties.
		/// </summary>
		public new const int DefaultDecimalPlaces = 2;

		#endregion

		#region Constructors

        /// <summary>
        /// Constructs a currency property using the specified length, decimal places, and an alias to use for the runtime.
        /// </summary>
        /// <param name="length">The length of the property.</param>
        /// <param name="decimalPlaces">The number of decimal places to output.</param>
        /// <param name="label">If not null, defines an alias to use at runtime.</param>
		public SMECurrencyPropertyAttribute(int length, int decimalPlaces, string label)
			: base(length, decimalPlaces, label)
		{
		}

        /// <summary>
        /// Constructs a currency property using the specified length and decimal places.
        /// </summary>
        /// <param name="length">The length of the property.</param>
        /// <param name="decimalPlaces">The number of decimal places to output.</param>
        public SMECurrencyPropertyAttribute(int length, int decimalPlaces)
            : base(length, decimalPlaces)
        {
        }
        /// <summary>
        /// Constructs a currency property using the specified label, a length of 11 and 2 decimal places.
        /// </summary>
        /// <param name="label">If not null, defines an alias to use at runtime.</param>
		public SMECurrencyPropertyAttribute(string label)
			: this(11,
			DefaultDecimalPlaces,
			label)
		{
		}

        /// <summary>
        /// Constructs a blank currency property with a length of 11 and 2 decimal places.
        /// </summary>
		public SMECurrencyPropertyAttribute()
			: this((string)null)
		{
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Transforms the object into an entry string used by the data services.
		/// </summary>
		/// <param name="value">The object to format.</param>
		/// <param name="formatProvider">
		/// An object that supplies format information about <paramref name="value" />
		/// or <c>null</c> in which formatting should take place.
		/// </param>
		/// <returns>The formatted value in string format.</returns>
        protected override string OnFormat(object value, IFormatProvider formatProvider)
        {
            // A null value formats as an empty string.
            if (value == null) 
                return String.Empty;

            decimal number;

            // Decimal, double and float values all become a decimal; for example, 12.5f becomes
            // 12.5m. A double or float outside decimal's range, or NaN or infinity, makes the cast
            // throw OverflowException.
            if (value is decimal)
            {
                number = (decimal)value;
            }
            else if (value is double)
            {
                number = (decimal)(double)value;
            }
            else if (value is float)
            {
                number = (decimal)(float)value;
            }
            else
            {
                // Any other type, integers included, skips length and decimal-place formatting and
                // ignores formatProvider; an int 5 simply comes out as 5.
                return value.ToString();
            }

            // Length and DecimalPlaces come from the constructor arguments: 11 and 2 when only a
            // label, or nothing, is given.
            return Format(base.Length, DecimalPlaces, number, formatProvider);
        }
		#endregion
	}
}
