/*
 * Default metadata of DateTime properties: the XSD type dateTime and the type's range.
 */
using System;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    public class SMEDateTimePropertyAttribute : SMEPropertyAttribute, ISMEDateTimeProperty
    {
        public const int DefaultAverageLength = 20;

        public SMEDateTimePropertyAttribute()
            : this(null)
        {
        }

        public SMEDateTimePropertyAttribute(string label)
            : base(label)
        {
            DataType = "dateTime";
        }

        public DateTime Minimum { get; set; } = DateTime.MinValue;

        public DateTime Maximum { get; set; } = DateTime.MaxValue;

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(DateTime));
        }
    }
}
