/*
 * Describes a city text property for schema and serialization metadata. It defaults to a maximum
 * length of 64 and an average length of 32, and names its XSD type as a resource string plus
 * "--type", with facets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Properties = Sage.Common.Syndication.Properties;
using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// SMECityProperty metadata
	/// </summary>
	public class SMECityPropertyAttribute : SMEStringPropertyAttribute, ISMECityProperty
	{

		public const int DefaultMaxLength = 64;
		public const int DefaultAverageLength = 32;

		public SMECityPropertyAttribute(int maxLength, String label)
			: base(maxLength, label)
		{
		}

		public SMECityPropertyAttribute(int maxLength)
			: base(maxLength)
		{
		}

		/// <summary>
		/// A label with no length uses DefaultMaxLength, 64.
		/// </summary>
		public SMECityPropertyAttribute(String label)
			: this(DefaultMaxLength, label)
		{
		}

		public SMECityPropertyAttribute()
			: this(DefaultMaxLength)
		{
		}


		protected override int GetDefaultAverageLength()
		{
			return DefaultAverageLength;
		}

		protected override string GetSchemaXSDType(IDictionary<string, string> relatedTypes)
		{
            // The type name is the CityType resource followed by "--type"; relatedTypes is not
            // read.
            return Properties.Resources.CityType + "--type";
		}
		/// <summary>
		/// True, so the schema type for this property carries facets.
		/// </summary>
		protected override bool HasFacets
		{
			get
			{
				return true;
			}
		}
	}
}
