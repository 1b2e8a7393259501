/*
 * Default metadata of double properties: the XSD type double and an inclusive range, which validation
 * checks and which is written to and read from the XSD minInclusive and maxInclusive facets.
 */
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a double property.
    /// </summary>
    public class SMEDoublePropertyAttribute : SMEPropertyAttribute, ISMEDoubleProperty
    {
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 12;

        private int _iLength;
        private int _iDecimalPlaces;
        private double _dMinimum = double.MinValue;
        private double _dMaximum = double.MaxValue;

        /// <summary>
        /// Creates a double property attribute.
        /// </summary>
        public SMEDoublePropertyAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a double property attribute with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMEDoublePropertyAttribute(string label)
            : base(label)
        {
            DataType = "double";
        }

        /// <summary>
        /// The length of the property; zero when not set.
        /// </summary>
        public int Length
        {
            get { return _iLength; }
            set { _iLength = value; }
        }

        /// <summary>
        /// The number of decimal places the value is written with; zero when not set, and then it is
        /// written with all its digits.
        /// </summary>
        public int DecimalPlaces
        {
            get { return _iDecimalPlaces; }
            set { _iDecimalPlaces = value; }
        }

        /// <summary>
        /// The lowest value allowed, written as the minInclusive facet.
        /// </summary>
        public double Minimum
        {
            get { return _dMinimum; }
            set { _dMinimum = value; }
        }

        /// <summary>
        /// The highest value allowed, written as the maxInclusive facet.
        /// </summary>
        public double Maximum
        {
            get { return _dMaximum; }
            set { _dMaximum = value; }
        }

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override bool HasFacets
        {
            get { return base.HasFacets || Minimum != double.MinValue || Maximum != double.MaxValue; }
        }

        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            AppendRangeFacets(builder, Minimum, Maximum, double.MinValue, double.MaxValue, XmlConvert.ToString);
        }

        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            LoadRangeFacet(facet, ref _dMinimum, ref _dMaximum, XmlConvert.ToDouble);
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(double));
            if (value != null)
            {
                ValidateRange((double)value, Minimum, Maximum);
            }
        }
    }
}
