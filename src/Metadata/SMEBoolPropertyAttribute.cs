/*
 * Describes a boolean property; values format as the True and False resource words.
 */
using System;

using Sage.Common.Syndication.Properties;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a boolean property.
    /// </summary>
    public class SMEBoolPropertyAttribute : SMEPropertyAttribute
    {
        /// <summary>
        /// Initializes a new instance of the SMEBoolPropertyAttribute class.
        /// </summary>
        public SMEBoolPropertyAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SMEBoolPropertyAttribute class with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMEBoolPropertyAttribute(string label)
            : base(label)
        {
            DataType = "boolean";
        }

        /// <summary>
        /// Returns the True or False resource text for a bool value; the base formats other values.
        /// </summary>
        protected override string OnFormat(object value, IFormatProvider formatProvider)
        {
            if (value is bool)
            {
                return (bool)value ? Resources.True : Resources.False;
            }
            return base.OnFormat(value, formatProvider);
        }

        /// <summary>
        /// Returns the length of the longer of the True and False resource texts.
        /// </summary>
        protected override int GetDefaultAverageLength()
        {
            return Math.Max(Resources.True.Length, Resources.False.Length);
        }

        /// <summary>
        /// Validates a value with the base checks and requires it to be a bool.
        /// </summary>
        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(bool));
        }
    }
}
