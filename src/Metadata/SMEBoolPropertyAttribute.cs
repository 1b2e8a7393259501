/*
 * Describes a boolean property; values format as the True and False resource words.
 */
using System;

using Sage.Common.Syndication.Properties;

namespace Sage.Common.Metadata
{
    public class SMEBoolPropertyAttribute : SMEPropertyAttribute
    {
        public SMEBoolPropertyAttribute()
            : this(null)
        {
        }

        public SMEBoolPropertyAttribute(string label)
            : base(label)
        {
            DataType = "boolean";
        }

        protected override string OnFormat(object value, IFormatProvider formatProvider)
        {
            if (value is bool)
            {
                return (bool)value ? Resources.True : Resources.False;
            }
            return base.OnFormat(value, formatProvider);
        }

        protected override int GetDefaultAverageLength()
        {
            return Math.Max(Resources.True.Length, Resources.False.Length);
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(bool));
        }
    }
}
