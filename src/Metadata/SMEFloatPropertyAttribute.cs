/*
 * Default metadata of float properties: the XSD type float and an inclusive range, which validation
 * checks and which is written to and read from the XSD minInclusive and maxInclusive facets.
 */
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a float property.
    /// </summary>
    public class SMEFloatPropertyAttribute : SMEPropertyAttribute, ISMEFloatProperty
    {
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 12;

        private int _iLength;
        private int _iDecimalPlaces;
        private float _dMinimum = float.MinValue;
        private float _dMaximum = float.MaxValue;

        /// <summary>
        /// Creates a float property attribute.
        /// </summary>
        public SMEFloatPropertyAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a float property attribute with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMEFloatPropertyAttribute(string label)
            : base(label)
        {
            DataType = "float";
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
        public float Minimum
        {
            get { return _dMinimum; }
            set { _dMinimum = value; }
        }

        /// <summary>
        /// The highest value allowed, written as the maxInclusive facet.
        /// </summary>
        public float Maximum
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
            get { return base.HasFacets || Minimum != float.MinValue || Maximum != float.MaxValue; }
        }

        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            AppendRangeFacets(builder, Minimum, Maximum, float.MinValue, float.MaxValue, XmlConvert.ToString);
        }

        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            LoadRangeFacet(facet, ref _dMinimum, ref _dMaximum, XmlConvert.ToSingle);
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(float));
            if (value != null)
            {
                ValidateRange((float)value, Minimum, Maximum);
            }
        }
    }
}
