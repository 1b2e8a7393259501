/*
 * Default metadata of float properties: the XSD type float and the type's range.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    public class SMEFloatPropertyAttribute : SMEPropertyAttribute, ISMEFloatProperty
    {
        public const int DefaultAverageLength = 12;

        public SMEFloatPropertyAttribute()
            : this(null)
        {
        }

        public SMEFloatPropertyAttribute(string label)
            : base(label)
        {
            DataType = "float";
        }

        public int Length { get; set; }

        public int DecimalPlaces { get; set; } = SMEDecimalPropertyAttribute.DefaultDecimalPlaces;

        public float Minimum { get; set; } = float.MinValue;

        public float Maximum { get; set; } = float.MaxValue;

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(float));
        }
    }
}
