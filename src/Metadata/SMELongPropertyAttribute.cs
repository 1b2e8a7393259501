/*
 * Default metadata of long properties: the XSD type long and the type's range.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    public class SMELongPropertyAttribute : SMEPropertyAttribute, ISMELongProperty
    {
        public const int DefaultAverageLength = 19;

        public SMELongPropertyAttribute()
            : this(null)
        {
        }

        public SMELongPropertyAttribute(string label)
            : base(label)
        {
            DataType = "long";
        }

        public int Length { get; set; }

        public long Minimum { get; set; } = long.MinValue;

        public long Maximum { get; set; } = long.MaxValue;

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(long));
        }
    }
}
