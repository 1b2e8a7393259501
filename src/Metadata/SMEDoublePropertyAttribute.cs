/*
 * Default metadata of double properties: the XSD type double and the type's range.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    public class SMEDoublePropertyAttribute : SMEPropertyAttribute, ISMEDoubleProperty
    {
        public const int DefaultAverageLength = 12;

        public SMEDoublePropertyAttribute()
            : this(null)
        {
        }

        public SMEDoublePropertyAttribute(string label)
            : base(label)
        {
            DataType = "double";
        }

        public int Length { get; set; }

        public int DecimalPlaces { get; set; } = SMEDecimalPropertyAttribute.DefaultDecimalPlaces;

        public double Minimum { get; set; } = double.MinValue;

        public double Maximum { get; set; } = double.MaxValue;

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(double));
        }
    }
}
