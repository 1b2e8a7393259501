/*
 * Default metadata of int properties: the XSD type int and the type's range.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    public class SMEIntegerPropertyAttribute : SMEPropertyAttribute, ISMEIntegerProperty
    {
        public const int DefaultAverageLength = 10;

        public SMEIntegerPropertyAttribute()
            : this(null)
        {
        }

        public SMEIntegerPropertyAttribute(string label)
            : base(label)
        {
            DataType = "int";
        }

        public int Length { get; set; }

        public int Minimum { get; set; } = int.MinValue;

        public int Maximum { get; set; } = int.MaxValue;

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(int));
        }
    }
}
