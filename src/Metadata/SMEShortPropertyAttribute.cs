/*
 * Default metadata of short properties: the XSD type short and the type's range.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    public class SMEShortPropertyAttribute : SMEPropertyAttribute, ISMEShortProperty
    {
        public const int DefaultAverageLength = 5;

        public SMEShortPropertyAttribute()
            : this(null)
        {
        }

        public SMEShortPropertyAttribute(string label)
            : base(label)
        {
            DataType = "short";
        }

        public int Length { get; set; }

        public short Minimum { get; set; } = short.MinValue;

        public short Maximum { get; set; } = short.MaxValue;

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(short));
        }
    }
}
