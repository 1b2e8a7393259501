/*
 * Default metadata of long properties: the XSD type long and an inclusive range, which validation
 * checks and which is written to and read from the XSD minInclusive and maxInclusive facets.
 */
using System.Text;
using System.Xml;
using System.Xml.Schema;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Describes a long property.
    /// </summary>
    public class SMELongPropertyAttribute : SMEPropertyAttribute, ISMELongProperty
    {
        /// <summary>
        /// The default average length of the property.
        /// </summary>
        public const int DefaultAverageLength = 19;

        private int _iLength;
        private long _iMinimum = long.MinValue;
        private long _iMaximum = long.MaxValue;

        /// <summary>
        /// Creates a long property attribute.
        /// </summary>
        public SMELongPropertyAttribute()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a long property attribute with a label.
        /// </summary>
        /// <param name="label">The label of the property.</param>
        public SMELongPropertyAttribute(string label)
            : base(label)
        {
            DataType = "long";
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
        /// The lowest value allowed, written as the minInclusive facet.
        /// </summary>
        public long Minimum
        {
            get { return _iMinimum; }
            set { _iMinimum = value; }
        }

        /// <summary>
        /// The highest value allowed, written as the maxInclusive facet.
        /// </summary>
        public long Maximum
        {
            get { return _iMaximum; }
            set { _iMaximum = value; }
        }

        protected override int GetDefaultAverageLength()
        {
            return DefaultAverageLength;
        }

        protected override bool HasFacets
        {
            get { return base.HasFacets || Minimum != long.MinValue || Maximum != long.MaxValue; }
        }

        protected override void OnGetSchemaFacets(StringBuilder builder)
        {
            base.OnGetSchemaFacets(builder);
            AppendRangeFacets(builder, Minimum, Maximum, long.MinValue, long.MaxValue, XmlConvert.ToString);
        }

        protected override void OnLoadFacet(XmlSchemaFacet facet)
        {
            base.OnLoadFacet(facet);
            LoadRangeFacet(facet, ref _iMinimum, ref _iMaximum, XmlConvert.ToInt64);
        }

        protected override void OnValidate(object value)
        {
            OnValidate(value, typeof(long));
            if (value != null)
            {
                ValidateRange((long)value, Minimum, Maximum);
            }
        }
    }
}
